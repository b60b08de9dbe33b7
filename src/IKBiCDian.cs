/*
 * Declares the contract that COM clients bind to for login, generic requests, SQL, reports, tag
 * replacement, mail and the server date. Arrays are typed as object so COM variants can pass
 * through, and the implementing class casts them to object[].
 */
namespace KBiCDianBD
{
    using System;
    using System.Runtime.InteropServices;
   
    /// <summary>
    /// The fixed Guid is how COM clients identify this interface, so changing it or reordering
    /// members breaks clients already built against it.
    /// </summary>
    [ComVisible(true), Guid("7F79B684-B88B-439E-B0B3-54963452230A")]
    public interface IKBiCDian
    {

        void Set_Appserver(string server, string service);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        object GenerarReporteWeb(ref object pDataIn, out object pDataOut);
        object ReeplazarTag(ref object pDataIn, ref object pTexCer, out object pDataOut);
        object EnviarCorreo(ref object pDataIn, out object pDataOut);

        
    }
}
