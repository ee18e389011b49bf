/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients set
 * the server endpoint, log in and run remote operations; KAcResta implements it and forwards each
 * call to a WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KAcRestaBD
{

	[ComVisible(true), Guid("008F2217-C5C7-46A8-95BF-71E4B8DA497B")]
	public interface IKAcResta
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                    out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
