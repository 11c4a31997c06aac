namespace AppServerBridge.ServiceReference {
    using System;


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKBpCapahWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IAppServerWcf {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKBpCapahWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_GetRecords", ReplyAction="http://kactus/IKBpCapahWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_DataRequest", ReplyAction="http://kactus/IKBpCapahWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKBpCapahWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_GetParams", ReplyAction="http://kactus/IKBpCapahWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_RowRequest", ReplyAction="http://kactus/IKBpCapahWCF/AS_RowRequestResponse")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AS_Execute", ReplyAction="http://kactus/IKBpCapahWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/ProgramLogin", ReplyAction="http://kactus/IKBpCapahWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/Generic", ReplyAction="http://kactus/IKBpCapahWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKBpCapahWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/ActualizarSalidas", ReplyAction="http://kactus/IKBpCapahWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKBpCapahWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/GenerarRMT", ReplyAction="http://kactus/IKBpCapahWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/AsignaEmpresa", ReplyAction="http://kactus/IKBpCapahWCF/AsignaEmpresaResponse")]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/EjecutarSQL", ReplyAction="http://kactus/IKBpCapahWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/Procesar", ReplyAction="http://kactus/IKBpCapahWCF/ProcesarResponse")]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKBpCapahWCF/Progreso", ReplyAction="http://kactus/IKBpCapahWCF/ProgresoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
