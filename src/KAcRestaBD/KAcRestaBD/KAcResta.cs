/*
 * Exposes a WCF service to COM clients: each public method passes its arguments over one shared
 * channel to the matching IKAcRestaWCF operation and returns the result. Set_Appserver must run
 * first, since it builds the channel and stores the host and port; ProgramLogin then records its
 * input so that InicializaServer can rebuild the channel and log in again. The IAppServer methods
 * except AS_Execute retry once through that path after a CommunicationException, and the other
 * methods do not. Most failures reach the caller as COMException, while ProgramLogin reports a
 * timeout through its return code.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using KactusDiscovery;
using KAcRestaBD.ServiceReference;

namespace KAcRestaBD
{
    /// <summary>
    /// The fixed GUID and ProgId let COM clients create the class by name, and AutoDual gives them
    /// an early-bound interface as well as late binding.
    /// </summary>
    [ComVisible(true), Guid("CC799E74-52C2-428E-A647-C51C0C23A14A"), ProgId("KAcRestaBD.KAcResta")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KAcResta : IKAcResta, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, replaced on every Set_Appserver call; it stays null until then,
        /// so an earlier call fails with a NullReferenceException that the general catch wraps into
        /// a COMException.
        /// </summary>
        private IKAcRestaWCF com;
        /// <summary>
        /// Fixed user-facing text, saying the inactivity time was exceeded and asking the user to
        /// log in again, appended after the exception type name for timeouts and, in the
        /// non-IAppServer methods, for communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// g_data_in keeps the last login input so InicializaServer can replay the login;
        /// g_data_out and g_Txterror only receive that replayed login's outputs.
        /// </summary>
        object g_data_in, g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port are kept so a reconnect targets the same endpoint the caller last chose.
        /// </summary>
        string g_host;
        string g_port;
        
        /// <summary>
        /// Leaves the object without a channel; Set_Appserver has to be called before any service
        /// method.
        /// </summary>
        public KAcResta()
        {
        }

        /// <summary>
        /// Reconnects in a fixed order: a new channel to the stored endpoint, then a login with the
        /// stored input, because the remote contract is session-based and a new channel needs its
        /// own login.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) != 0)
            {
                // A non-zero login result stops the retry here, and the server's error text
                // becomes the COMException message.
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint before opening the channel so InicializaServer can reuse it later.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;

            this.com = new ServiceWrapper<IKAcRestaWCF>(host, port).Channel;
        }
        #region IAppServer Members

        /// <summary>
        /// Passes the delta through unchanged and retries once after a communication failure.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object objResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value so the COM caller gets an empty variant
                // rather than a null reference.
                if (objResult == null)
                    return DBNull.Value;
                else
                    return objResult;
            }
            catch (FaultException fault)
            {
                // FaultException derives from CommunicationException, so catching it first means
                // errors reported by the server are rethrown with their message and never trigger
                // a reconnect.
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // An exception thrown inside this catch, from the reconnect or the repeated call,
                // is not caught by the later catch clauses and reaches the caller unwrapped.
                InicializaServer();
                object objResult = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objResult == null)
                    return DBNull.Value;
                else
                    return objResult;
            }
            catch (TimeoutException e)
            {
                // TimeoutException is not a CommunicationException, so a timeout is not retried;
                // the caller sees the type name plus the inactivity text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + this.Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes COM inputs into the shapes the service contract requires, then calls it and
        /// retries once after a communication failure.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // A null CommandText is sent as an empty string.
                if (CommandText == null)
                    CommandText = "";

                // A DBNull Params becomes "", which the next step wraps: for example DBNull turns
                // into {""}, the value 5 into {5}, and an object[] is sent as it is.
                if (Params is DBNull)
                    Params = "";

                object[] objArrParam;

                if (Params is object[] && !(Params is System.DBNull) )
                    objArrParam = (object[])Params;
                else
                {
                    objArrParam = new object[1];
                    objArrParam[0] = Params;
                }

                object objResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArrParam, ref OwnerData);
                // The caller's Params is always reset to "" after the call; whatever the service
                // returned in objArrParam is not passed back.
                Params = "";
                return objResult;
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the array is rebuilt from Params, and CommandText and Params
                // keep the normalized values set before the first attempt.
                InicializaServer();

                object[] objArrParam;
                if (Params is object[] && !(Params is System.DBNull))
                    objArrParam = (object[])Params;
                else
                {
                    objArrParam = new object[1];
                    objArrParam[0] = Params;
                }
                
                object objResult = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objArrParam, ref OwnerData);
                Params = "";
                return objResult;
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Builds the array before the try, so a Data that is neither DBNull nor an object[] raises
        /// an InvalidCastException that is not converted to a COMException.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objArrData;

            // DBNull is sent as the single-element array {""}.
            if (!(Data is DBNull))
                objArrData = (object[])Data;
            else
            {
                objArrData = new object[1];
                objArrData[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, objArrData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the array the same way before repeating the request on the new channel.
                InicializaServer();
                object[] objArrData2;
                if (!(Data is DBNull))
                    objArrData2 = (object[])Data;
                else
                {
                    objArrData2 = new object[1];
                    objArrData2[0] = "";
                }

                return this.com.AS_DataRequest(ProviderName, objArrData2);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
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
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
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
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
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
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, a communication failure here is not retried; it is
        /// rethrown at once as a COMException.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fault)
            {
                throw new System.Runtime.InteropServices.COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region KAcRestaBD
        /// <summary>
        /// Returns the service's status code; InicializaServer treats any non-zero value as a
        /// failed login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call so a reconnect can replay this login even if this attempt
                // fails.
                g_data_in = p_data_in;
                object[] pDataOut;
                int retorno = this.com.ProgramLogin((object[])p_data_in, out pDataOut, out p_txtError);
                p_data_out = pDataOut;
                return retorno;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                if (((IClientChannel)this.com).State != CommunicationState.Opened)
                {
                    throw new COMException(e.Message);
                }
                else
                {
                    throw new COMException(e.Message);
                }
            }
            catch (TimeoutException e)
            {
                // A timeout is reported without an exception: status 1, p_data_out set to a boxed
                // 0, and the timeout message placed in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull input is replaced before the try, and any other value must be an object[]; a
        /// failed cast here is not wrapped.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objArrDatIn;

            // DBNull is sent as {""} because the service expects an array.
            if (pDataIN is DBNull)
            {
                objArrDatIn = new object[1];
                objArrDatIn[0] = "";
            }
            else
                objArrDatIn = (object[])pDataIN;

            try
            {
                object[] pOut;
                int retorno = this.com.Generic(objArrDatIn, out pOut);
                pDataOUT = pOut;
                return retorno;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect is tried here; a communication failure is reported with the
                // inactivity text so the user logs in again.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time; every failure becomes a COMException carrying the
        /// type name and either the inactivity text or the original message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[], since a failed cast ends as a COMException; pDataOUT
        /// receives the service's array only when the call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUTTmp;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUTTmp);
                pDataOUT = pDataOUTTmp;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly; pDataIN must be an object[].
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Sends the object[] input to the service, with the same exception mapping and no retry.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's status code with its output array and error text; no retry is
        /// attempted on communication errors.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUTTmp;
                int retorno = this.com.EjecutarSQL((object[])pDataIN, out pDataOUTTmp, out pStError);
                pDataOUT = pDataOUTTmp;
                return retorno;
            }
            catch (FaultException fault)
            {
                throw new COMException(fault.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion




        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Releases the channel when one was created; nothing happens if Set_Appserver was never
        /// called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                // Close on a faulted channel would throw, so a faulted channel is aborted and any
                // other channel is closed.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
}
