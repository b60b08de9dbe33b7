/*
 * Exposes a WCF service to COM clients. Each method forwards its arguments to the channel proxy in
 * com and turns WCF failures into COMException. Set_Appserver must run first to build the channel
 * and store the endpoint, and ProgramLogin should follow, because the input it records is what
 * InicializaServer replays to reconnect. Most AS_ methods and EjecutarSQL reconnect and retry once
 * on a channel error, while the rest report the error with the inactivity text. Dispose closes the
 * channel, or aborts it if it is faulted.
 */
namespace KBiCDianBD
{
    using System.Runtime.InteropServices;
    using Midas;
    using System.ServiceModel;
    using System;
    using KactusDiscovery;
    /// <summary>
    /// COM clients create the object through this ProgId. AutoDual builds a dual class interface
    /// from the public members, so changing their order or signatures changes the layout that
    /// compiled COM callers use.
    /// </summary>
    [ProgId("KBiCDianBD.KBiCDian"), ClassInterface(ClassInterfaceType.AutoDual), Guid("76A48402-BEFC-4D12-85FD-DABB794E8DE5")]
    [ComVisible(true)]
    public class KBiCDian : IKBiCDian, IAppServer, IDisposable
    {
        /// <summary>
        /// Placed after the exception's full type name in the COM error text for channel errors and
        /// timeouts, so callers see a prompt to log in again instead of the WCF message.
        /// </summary>
        string InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Built by Set_Appserver and null until then. Before that, each call fails with a
        /// NullReferenceException inside its try and reaches the caller through the final catch as
        /// a COMException.
        /// </summary>
        private ServiceReference.IKBiCDianWCF com;
        /// <summary>
        /// Last ProgramLogin input, replayed by InicializaServer to log in again on a new channel.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        /// <summary>
        /// Receives the error text of a replayed login and becomes the COMException message when
        /// that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Set by Set_Appserver so that InicializaServer can rebuild the channel to the same
        /// endpoint.
        /// </summary>
        private string g_server;
        private string g_service;


        /// <summary>
        /// Retries once after a reconnect on CommunicationException. A second failure in the retry
        /// is not caught here, so it escapes as the raw WCF exception, not as a COMException. After
        /// a TimeoutException it reconnects but does not send the update again.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM interop passes DBNull.Value as a Null variant, so a null result reaches the
                // caller as Null rather than an empty variant.
                if (result == null) return DBNull.Value;
                return result;
            }
            catch (FaultException fault)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. A server-side fault is reported with its own message and
                // never leads to a reconnect.
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Runs only if the relogin in InicializaServer did not return 1. Delta and
                // OwnerData are sent again exactly as the caller gave them.
                object retry = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (retry == null) return DBNull.Value;
                return retry;
            }
            catch (TimeoutException e)
            {
                // The update may already have reached the server, so it is not sent again.
                this.InicializaServer();
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                // Any other failure, such as a failed cast, is reported as the full type name
                // followed directly by the message, with no separator.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                // The service receives an empty string in place of a null command text.
                CommandText = "";
            }
            if (Params is DBNull)
            {
                // A DBNull then falls through to the wrap below, so it is sent as a one-element
                // array holding an empty string.
                Params = "";
            }
            object[] paramArray = null;
            // The service takes object[]. An array passes through unchanged, and any other value,
            // for example the string "abc", is wrapped as { "abc" }.
            if (Params is object[])
            {
                paramArray = (object[])Params;
            }
            else
            {
                paramArray = new object[1];
                paramArray[0] = Params;
            }
            object result;
            try
            {
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                // On success the caller's Params is reset to an empty string, so what the service
                // wrote back into paramArray is not returned to COM.
                Params = "";
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object retry = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return retry;
            }
            catch (TimeoutException)
            {
                // Unlike the other provider methods, a timeout here also reconnects and repeats
                // the read. An exception from the repeat is thrown inside a catch block, so it
                // escapes uncaught as the raw exception.
                this.InicializaServer();
                object retry = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramArray, ref OwnerData);
                Params = "";
                return retry;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataArray = null;
            if (!(Data is DBNull))
            {
                // This cast runs before the try, so a value that is neither DBNull nor object[]
                // escapes as an InvalidCastException instead of a COMException.
                dataArray = (object[])Data;
            }
            else
            {
                dataArray = new object[1];
                dataArray[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The same array is sent again on the new channel. A failure here escapes this
                // catch unconverted.
                return this.com.AS_DataRequest(ProviderName, dataArray);
            }
            catch (TimeoutException e)
            {
                // A timeout is neither retried nor followed by a reconnect here, whereas
                // AS_ApplyUpdates reconnects before throwing.
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }


        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The call takes no arguments, so the repeat is an identical request after the
                // relogin.
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }


        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // OwnerData is passed by ref again, so the service sees whatever value the
                // variable holds after the failed attempt.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }


        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // Row and RequestType are resent unchanged. As in the other retries, a second
                // failure is not converted to a COMException.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }


        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException communication)
            {
                // Channel errors are not retried here. The WCF message goes to COM as it is,
                // without the type name or the inactivity text.
                throw new COMException(communication.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }


        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call and even when the login fails, so InicializaServer always
                // replays the most recent input.
                this.g_data_in = p_data_in;
                object[] dataOut = null;
                // The cast accepts only an object[] or null. Anything else fails inside the try
                // and ends in the final catch.
                int result = this.com.ProgramLogin((object[])p_data_in, out dataOut, out p_txtError);
                p_data_out = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // Channel errors and timeouts come back as return code 1, with the message in
                // p_txtError and p_data_out set to 0, instead of being thrown. InicializaServer
                // relies on this code to detect a failed relogin.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception exception)
            {
                // Only the message is used here, without the type name that most other methods
                // prepend.
                throw new COMException(exception.Message);
            }
        }

        /// <summary>
        /// Opens a new channel with the stored endpoint values and logs in again with the stored
        /// input. A login result of 1, a refusal or a channel failure, is turned into a COMException
        /// carrying its error text. This throws inside the caller's catch block, so the original
        /// call is abandoned.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_server, this.g_service);
            // The out arguments write straight into the fields. ProgramLogin also stores g_data_in
            // again, with the value it already held.
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }

        public void Set_Appserver(string server, string service)
        {
            // Stored before the channel is built, so InicializaServer can reuse them even if
            // building the channel below throws.
            this.g_server = server;
            this.g_service = service;
            // The old channel is aborted rather than closed, so a faulted channel does not throw
            // here. The cast in this block and in Dispose requires the proxy to implement
            // IClientChannel.
            if (this.com != null)
            {
                ((IClientChannel)this.com).Abort();
            }
            this.com = new ServiceWrapper<ServiceReference.IKBiCDianWCF>(server, service).Channel;
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIn;
            if (pDataIN is DBNull)
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }
            else
            {
                // This cast is outside the try, so a value that is not an object[] escapes as an
                // InvalidCastException.
                dataIn = (object[])pDataIN;
            }
            try
            {
                object[] dataOut = null;
                int result = this.com.Generic(dataIn, out dataOut);
                pDataOUT = dataOut;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // Neither channel errors nor timeouts are retried. Both report the exception type
                // followed directly by the inactivity text.
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The service's DateTime is returned as received. Errors from here to the end of
                // the class join the type name and the text with two spaces.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // Nothing is returned, so the caller learns of a failure only through a
                // COMException.
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOut;
                // pArrPrograma must be an object[] or null. The service's array reaches the caller
                // only through pDataOUT.
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOut);
                pDataOUT = pDataOut;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast is inside the try, so a non-array input reaches COM as a COMException
                // whose text starts with System.InvalidCastException.
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Uses the same cast and error mapping as GenerarRMT, with no result to return.
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Retried once after reconnecting on a channel error. The SQL can run twice if the first
        /// request reached the server. After a timeout it reconnects but does not send the SQL again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOut;
                // The first attempt stays inside the try, so its failures go through the catches
                // below. A failure of the retry in the next catch does not.
                int c = this.com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return c;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] pDataOut;
                // pDataIN is cast again and the same statement is resent on the new channel.
                int c = this.com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return c;
            }
            catch (TimeoutException e)
            {
                this.InicializaServer();
                // The channel is rebuilt before throwing, so the caller's next call runs on a
                // fresh, logged-in channel.
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public object GenerarReporteWeb(ref object pDataIn, out object pDataOut)
        {
            try
            {
                // Only the local pArr receives the array that the service sends back. pDataIn is
                // not reassigned, so the caller's variable keeps the array it passed.
                object[] pArr = (object[])pDataIn;
                object[] pDataOut1;
                object result = this.com.GenerarReporteWeb(ref pArr, out pDataOut1);
                pDataOut = pDataOut1;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public object ReeplazarTag(ref object pDataIn, ref object pTexCer, out object pDataOut)
        {
            try
            {
                object[] pArr = (object[])pDataIn;
                // pTexCer is handled the same way: both ref arrays are sent, but neither caller
                // variable is updated from the reply.
                object[] pArrTxt = (object[])pTexCer;
                object[] pDataOut1;
                
                object result = this.com.ReeplazarTag(ref pArr, ref pArrTxt, out pDataOut1);
                pDataOut = pDataOut1;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public object EnviarCorreo(ref object pDataIn, out object pDataOut)
        {
            try
            {
                object[] pArr = (object[])pDataIn;
                object[] pDataOut1;

                // As in GenerarReporteWeb, pDataIn is only read, and the service's output reaches
                // the caller through the return value and pDataOut.
                object result = this.com.EnviarCorreo(ref pArr, out pDataOut1);
                pDataOut = pDataOut1;
                return result;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + this.InactivityMessage);

            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel)this.com;
                // Close on a faulted channel would throw, so a faulted channel is aborted instead.
                // Close itself can still throw if the service cannot be reached.
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }
    }
}
