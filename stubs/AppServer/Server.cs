// A plain stand-in for the application server behind the WCF contract IKBiCDianWCF, not the real
// one: it keeps its providers' records in memory and answers each call simply, so that every call
// of KBiCDian runs end to end.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KBiCDianBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Server : IKBiCDianWCF
    {
        /// <summary>
        /// Every provider's records, by the provider's name, shared by all sessions.
        /// </summary>
        private static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private string user;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(Server));
            host.AddServiceEndpoint(typeof(IKBiCDianWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KBiCDian");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            Open(port);
            Console.WriteLine("Stand-in application server listening on net.tcp://localhost:" + port + "/KBiCDian");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Show(object value)
        {
            var array = value as object[];
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", array.Select(Show)) + "}";
        }

        private void Log(string operation, params object[] received)
        {
            Console.WriteLine((this.user ?? "-") + " " + operation + " " + Show(received));
        }

        /// <summary>
        /// Logs the call and refuses it until the session has logged in.
        /// </summary>
        private void Check(string operation, params object[] received)
        {
            this.Log(operation, received);
            if (this.user == null)
            {
                throw new FaultException("Sesión no iniciada");
            }
        }

        private static List<string> Records(string name, bool create)
        {
            List<string> records;
            if (!providers.TryGetValue(name, out records))
            {
                if (!create)
                {
                    throw new FaultException("Proveedor no existe: " + name);
                }
                providers[name] = records = new List<string>();
            }
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Check("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                Records(ProviderName, true).AddRange(Convert.ToString(Delta).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Check("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (providers)
            {
                var found = Records(ProviderName, false).Where(record => record.Contains(CommandText));
                var records = (Count == -1 ? found : found.Take(Count)).ToArray();
                RecsOut = records.Length;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Check("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            this.Check("AS_GetProviderNames");
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Check("AS_GetParams", ProviderName, OwnerData);
            lock (providers)
            {
                return Records(ProviderName, false).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Check("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (providers)
            {
                return Records(ProviderName, false).FirstOrDefault(record => record.StartsWith(Convert.ToString(Row)));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Check("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (providers)
            {
                Records(ProviderName, true).Add(CommandText);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Log("ProgramLogin", pDataIN[0]);
            string name = Convert.ToString(pDataIN[0]);
            if (name == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            this.user = name;
            pDataOUT = new object[] { name, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Check("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Check("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Check("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)string.Join(" ", program, pStParams, pStTipUsua, pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Check("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Check("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Check("EjecutarSQL", pDataIN);
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacía";
                return 0;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public object GenerarReporteWeb(ref object[] pDataIn, out object[] pDataOut)
        {
            this.Check("GenerarReporteWeb", pDataIn);
            pDataOut = pDataIn;
            return string.Join(",", pDataIn);
        }

        public object ReeplazarTag(ref object[] pDataIn, ref object[] pTexCer, out object[] pDataOut)
        {
            this.Check("ReeplazarTag", pDataIn, pTexCer);
            var tags = pDataIn;
            pDataOut = pTexCer.Select(text =>
            {
                string replaced = Convert.ToString(text);
                for (int i = 0; i + 1 < tags.Length; i += 2)
                {
                    replaced = replaced.Replace(Convert.ToString(tags[i]), Convert.ToString(tags[i + 1]));
                }
                return (object)replaced;
            }).ToArray();
            return pTexCer.Length;
        }

        public object EnviarCorreo(ref object[] pDataIn, out object[] pDataOut)
        {
            this.Check("EnviarCorreo", pDataIn);
            pDataOut = pDataIn;
            return true;
        }
    }
}
