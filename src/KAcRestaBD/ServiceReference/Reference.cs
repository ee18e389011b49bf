namespace KAcRestaBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKAcRestaWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKAcRestaWCF {
        
        #region Original code
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKAcRestaWCF/AS_ApplyUpdatesResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_GetRecords", ReplyAction="http://kactus/IKAcRestaWCF/AS_GetRecordsResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_DataRequest", ReplyAction="http://kactus/IKAcRestaWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKAcRestaWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_GetParams", ReplyAction="http://kactus/IKAcRestaWCF/AS_GetParamsResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		object AS_GetParams(string ProviderName, ref object OwnerData);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_RowRequest", ReplyAction="http://kactus/IKAcRestaWCF/AS_RowRequestResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AS_Execute", ReplyAction="http://kactus/IKAcRestaWCF/AS_ExecuteResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        #endregion
        
		#region KAcRestaBD
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/ProgramLogin", ReplyAction="http://kactus/IKAcRestaWCF/ProgramLoginResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/Generic", ReplyAction="http://kactus/IKAcRestaWCF/GenericResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKAcRestaWCF/BuscarFechaServidorResponse")]
		System.DateTime BuscarFechaServidor();
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/ActualizarSalidas", ReplyAction="http://kactus/IKAcRestaWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKAcRestaWCF/BuscarPathProgramaArregloResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/GenerarRMT", ReplyAction="http://kactus/IKAcRestaWCF/GenerarRMTResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		int GenerarRMT(object[] pDataIN);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/AsignaEmpresa", ReplyAction="http://kactus/IKAcRestaWCF/AsignaEmpresaResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);
		
		[System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKAcRestaWCF/EjecutarSQL", ReplyAction="http://kactus/IKAcRestaWCF/EjecutarSQLResponse")]
		[System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
		int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        #endregion
    }
}
