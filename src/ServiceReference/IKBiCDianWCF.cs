namespace KBiCDianBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBiCDianWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKBiCDianWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBiCDianWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_GetRecords", ReplyAction="http://kactus/IKBiCDianWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_DataRequest", ReplyAction="http://kactus/IKBiCDianWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBiCDianWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_GetParams", ReplyAction="http://kactus/IKBiCDianWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_RowRequest", ReplyAction="http://kactus/IKBiCDianWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AS_Execute", ReplyAction="http://kactus/IKBiCDianWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/ProgramLogin", ReplyAction="http://kactus/IKBiCDianWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/Generic", ReplyAction="http://kactus/IKBiCDianWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBiCDianWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBiCDianWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBiCDianWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/GenerarRMT", ReplyAction="http://kactus/IKBiCDianWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBiCDianWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/EjecutarSQL", ReplyAction="http://kactus/IKBiCDianWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/GenerarReporteWeb", ReplyAction="http://kactus/IKBiCDianWCF/GenerarReporteWebResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object GenerarReporteWeb(ref object[] pDataIn, out object[] pDataOut);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/ReeplazarTag", ReplyAction="http://kactus/IKBiCDianWCF/ReeplazarTagResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object ReeplazarTag(ref object[] pDataIn, ref object[] pTexCer, out object[] pDataOut);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBiCDianWCF/EnviarCorreo", ReplyAction="http://kactus/IKBiCDianWCF/EnviarCorreoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object EnviarCorreo(ref object[] pDataIn, out object[] pDataOut);
    }
}
