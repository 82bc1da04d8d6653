/*
 * Exposes a WCF service to COM clients: the KBiEdfor class implements the COM interface and the
 * Midas IAppServer members by forwarding each call to a channel that Set_Appserver builds from a
 * server and port. Callers must run Set_Appserver and then ProgramLogin first, because the channel
 * starts null and ProgramLogin records the login input that reconnects replay. Each method turns
 * COM-style arguments such as DBNull or a single value into the object[] the service expects, and
 * turns WCF failures into COMException. On a CommunicationException some methods rebuild the
 * channel, log in again through InicializaServer and retry the call once; the others only report
 * the failure.
 */
using System;

using System.ServiceModel;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KBiEdforBD
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F239F074-C8D1-467F-9681-CAABB2E924C1")]
    [ProgId("KBiEdforBD.KBiEdfor")]
    public class KBiEdfor : IKBiEdfor, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel used by every remote call. It stays null until Set_Appserver runs, so
        /// earlier calls fail with a NullReferenceException that the general catch reports as a
        /// COMException.
        /// </summary>
        private KBiEdforBD.ServiceReference.IKBiEdforWCF com;
        /// <summary>
        /// Appended to the exception type name for communication and timeout failures. In Spanish
        /// it tells the user the inactivity time was exceeded and asks them to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// Does nothing; the channel and the stored login data are set later by Set_Appserver and
        /// ProgramLogin.
        /// </summary>
        public KBiEdfor() { }


        /// <summary>
        /// Last input passed to ProgramLogin, replayed by InicializaServer after a reconnect. The
        /// next two fields receive that replay's output and error text.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Rebuilds the channel from the stored server and port, then repeats the last login. Only
        /// a result of 1 throws. ProgramLogin returns 1 on communication or timeout errors, so a
        /// failed reconnect reaches the caller as a COMException carrying that error text.
        /// </summary>
        void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer Members

        /// <summary>
        /// If the service returns null, the caller receives DBNull.Value instead.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object ret = null;
            try
            {
                ret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return System.DBNull.Value;
                return ret;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // before the next one. Server faults are passed on as their message, without a
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Retries once on the rebuilt channel. An exception from the retry is thrown from
                // inside this catch block, so the later catch clauses do not convert it.
                InicializaServer();
                ret = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                    return System.DBNull.Value;
                return ret;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                // The channel is rebuilt but the call is not retried, so the next call uses the
                // fresh channel. The message is the exception type name followed directly by
                // Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a cast error, is reported as the type name joined to
                // its message with no separator.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null CommandText becomes "" and DBNull Params becomes "", so the service never
            // receives these as null or DBNull.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";
            // A value that is not an array is wrapped in a one-element array. For example, Params
            // = 5 gives new object[] { 5 }, and DBNull gives new object[] { "" } through the
            // previous line.
            object[] param = (Params is object[] && !(Params is DBNull) ? (object[])Params : new object[] { Params });

            object ret;
            try
            {
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                // Params is reset to "" after each call. Values the service writes back arrive in
                // the local param array only.
                Params = "";
                return ret;
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                // Unlike most methods here, a timeout also reconnects and retries the call once.
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // DBNull becomes new object[] { "" }. Any other value is cast directly, and this cast
            // runs before the try block, so an InvalidCastException reaches the caller
            // unconverted.
            object[] param = (!(Data is DBNull) ? (object[])Data : new object[] { "" });
            try
            {

                return com.AS_DataRequest(ProviderName, param);

            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param);
            }
            catch (TimeoutException e)
            {
                // Timeouts are reported without rebuilding the channel.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_GetParams and AS_RowRequest: a communication error triggers a
        /// reconnect and a single retry, and a timeout only throws.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method never reconnects: a communication error becomes a COMException with its own
        /// message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so InicializaServer can replay the login even when this
                // attempt fails.
                g_data_in = p_data_in;
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int iResult = this.com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return iResult;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Communication and timeout errors are returned as result 1 with the error text
                // instead of being thrown. InicializaServer relies on this to detect a failed
                // reconnect. p_data_out is set to 0 because an out parameter must be assigned.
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
            catch (Exception ex)
            {
                // Unlike other methods, the message here omits the exception type name.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            // DBNull becomes new object[] { "" }. The cast runs outside the try block, so a
            // non-array argument throws InvalidCastException without conversion.
            object[] param = (pDataIN is DBNull ? new object[] { "" } : (object[])pDataIN);
            try
            {
                object[] pDataOut;
                int iResult = this.com.Generic(param, out pDataOut);
                pDataOUT = pDataOut;
                return iResult;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // No reconnect: communication and timeout errors become a COMException with the
                // type name and Message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void Set_Appserver(string servidor, string puerto)
        {
            // Kept for InicializaServer. Each call builds a new wrapper and replaces the channel
            // that every other method uses.
            g_servidor = servidor;
            g_puerto = puerto;
            ServiceWrapper<KBiEdforBD.ServiceReference.IKBiEdforWCF> wrapper = new ServiceWrapper<KBiEdforBD.ServiceReference.IKBiEdforWCF>(servidor, puerto);
            com = wrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel throws if closed, so it is aborted instead. Otherwise it is closed
        /// normally. The cast relies on the wrapper's channel also being an IClientChannel.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion

        #region IKBiEdfor Members


        /// <summary>
        /// Returns the server's date. None of the methods from here through GenerarRMT reconnect;
        /// their messages separate the type name and text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try block, so a non-array argument, including DBNull,
                // becomes a COMException with the InvalidCastException type name. A null argument
                // passes through as null.
                object[] pApp = (object[])pArrPrograma;
                object[] pData;
                com.BuscarPathProgramaArreglo(pApp, pStParams, pStTipUsua, pStCodUsua, out pData);
                pDataOUT = pData;
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged. The argument must be an object array, as
        /// in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pApp = (object[])pDataIN;
                return this.com.GenerarRMT(pApp);
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion and error handling as GenerarRMT, with no result.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pApp = (object[])pDataIN;
                com.AsignaEmpresa(pApp);
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL (object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pApp=(object[])pDataIN;
                object[] pData;
                int iResult=this.com.EjecutarSQL(pApp, out pData, out pStError);
                pDataOUT=pData;
                return iResult;
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel, logs in again and repeats the call once. Errors from the
                // retry propagate without conversion.
                InicializaServer();
                object[] pApp = (object[])pDataIN;
                object[] pData;
                int iResult = this.com.EjecutarSQL(pApp, out pData, out pStError);
                pDataOUT = pData;
                return iResult;
            }
            catch (TimeoutException e)
            {
                // The channel is rebuilt for later calls, but this call is not retried.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same conversion as EjecutarSQL, but communication errors are reported without a
        /// reconnect.
        /// </summary>
        public int DiviPol(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pApp = (object[])pDataIn;
                object[] pData;
                int iResult = this.com.DiviPol(pApp, out pData,out pStError);
                pDataOut = pData;
                return iResult;
            }

            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
    }
}
