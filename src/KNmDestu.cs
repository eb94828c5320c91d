/*
 * Forwards COM calls to a remote service over a session-based proxy channel and turns most
 * failures into COMException. Set_Appserver must run first to create the channel, and ProgramLogin
 * stores the login payload. InicializaServer replays both to rebuild a lost session. After a
 * communication failure, six of the seven AS_ methods and EjecutarSQL reconnect and repeat the
 * call once; AS_GetRecords also does so after a timeout, and the other methods only report the
 * failure. DBNull or scalar values are reshaped into object arrays where the proxy expects them.
 * Dispose aborts or closes the channel depending on its state.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDestuBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel.Channels;

namespace KNmDestuBD
{
    /// <summary>
    /// AutoDual exposes the class's public members through a generated dual interface, and the
    /// ProgId lets COM clients create the object by name; both rely on the public parameterless
    /// constructor.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("39CB3FA2-2A62-41D4-9885-93ACF9A786AF")]
    [ProgId("KNmDestuBD.KNmDestu")]
    public class KNmDestu : IKNmDestu, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel to the service; it stays null until Set_Appserver runs, so a call made
        /// earlier fails with a NullReferenceException that the general catch wraps as a
        /// COMException.
        /// </summary>
        private IKNmDestuWCF com = null;
        /// <summary>
        /// g_data_in keeps the last login payload for InicializaServer to replay; g_data_out and
        /// g_Txterror receive that replayed login's results.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Address arguments saved by Set_Appserver, so InicializaServer can rebuild the channel
        /// with the same values.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// User-facing text appended to the exception type name when a call times out or, in
        /// several methods, loses its connection.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        #region IAppServer Members

        /// <summary>
        /// Retries once after a communication failure. After a timeout it reconnects but does not
        /// send the delta again, since the server may already have applied it; the timeout is
        /// reported with the inactivity message. An exception thrown by the retry is not caught
        /// again here, so it reaches the COM caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null reply becomes DBNull.Value, which COM interop passes as a null variant
                // rather than an empty one.
                object objd = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objd == null) return System.DBNull.Value;
                return objd;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch has to come
                // first. A fault carries the server's own error, which is passed on as is and
                // never retried.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                object objd = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (objd == null) return System.DBNull.Value;
                return objd;
            }
            catch (TimeoutException timeEx)
            {
                InicializaServer();
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
            finally
            {
            }
        }



        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText from COM becomes an empty string before it is sent.
            if (CommandText == null) CommandText = "";
            // A DBNull Params becomes an empty string, which the next step wraps, so the service
            // receives {""} instead of a null.
            if (Params is DBNull) Params = ""; 
            object[] objv; 
            // Arrays pass through unchanged; any other value is wrapped into a one-element array,
            // for example Params = 5 becomes {5}.
            if (Params is object[])
            objv = (object[])Params;
            else
            { objv = new object[1]; objv[0] = Params; }
            try
            {
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objv, ref OwnerData);
                // The caller's Params is reset to an empty string, so values the service writes
                // back into objv do not reach COM.
                Params = "";
                return obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objv, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException timeEx)
            {
                // Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read. An
                // exception from the repeated call leaves the catch without being wrapped.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objv, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (Exception e)
            {

                // The exception's full type name is prefixed to its text. For example,
                // "System.NullReferenceException" is followed directly by the message when the
                // channel was never created.
                throw new COMException(e.GetType().FullName + e.Message);
            }
            finally
            {
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objv;
            // Any value other than DBNull is cast straight to object[]. The cast is outside the
            // try, so a scalar raises an InvalidCastException that reaches COM unwrapped. DBNull
            // becomes the one-element array {""}.
            if (!(Data is DBNull))
                objv = (object[])Data;
            else
            { objv = new object[1]; objv[0] = ""; }
            try
            {
                return com.AS_DataRequest(ProviderName, objv);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                // The repeated request runs inside the catch, so its failure is neither retried
                // nor wrapped again.
                return com.AS_DataRequest(ProviderName, objv);
            }
            catch (TimeoutException timeEx)
            {
                // A timeout is reported without reconnecting, here and in the next three methods,
                // so the following call still uses the current channel.
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference, so the value the service returns in it reaches
                // the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row is forwarded as received, without the DBNull or array reshaping that
                // AS_DataRequest applies to Data.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                // A lost connection is not retried here. It is reported with the transport's own
                // message, and the channel is not rebuilt.
                throw new COMException(Ce.Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region IKNmDestu Members


        /// <summary>
        /// Does no work. COM creation needs a public parameterless constructor, and the channel is
        /// only made by Set_Appserver.
        /// </summary>
        public KNmDestu()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored arguments, then logs in again with the stored
        /// payload. If ProgramLogin returns 1, it throws with its error text, which stops the retry
        /// in the caller.
        /// </summary>
        void InicializaServer()
        {
            // The channel is rebuilt before the login, so the replayed login travels on the new
            // session rather than on the channel that failed.
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Aborts the previous channel, which a lost connection may have faulted.
            if (com != null) ((IClientChannel)com).Abort();
            // The contract requires a session, so a new channel starts a new session; this is why
            // InicializaServer follows this call with a login.
            com = new ServiceWrapper<IKNmDestuWCF>(host, port).Channel;
        }

        /// <summary>
        /// The payload is stored before the call, so InicializaServer reuses it even if this login
        /// fails. A communication failure or a timeout returns 1, with the transport message in
        /// p_txtError and 0 in p_data_out; they are not thrown.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int ret_value;
            try
            {
                g_data_in = p_data_in;
                // A non-array payload fails this cast and is wrapped by the general catch using
                // only its message. g_data_in has already been stored one line earlier.
                object[] objv = (object[])p_data_in;
                object[] obj;
                ret_value = com.ProgramLogin(objv, out obj, out p_txtError);
                p_data_out = obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                // The boxed integer 0 goes into the out object, so on this path a COM caller
                // receives 0, not an array.
                p_data_out = 0;
                p_txtError = Ce.Message;
                ret_value = 1;
            }
            catch (TimeoutException timeEx)
            {
                p_data_out = 0;
                p_txtError = timeEx.Message;
                ret_value = 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
            finally
            {
            }
            return ret_value;
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objv;
            // DBNull becomes a one-element array holding a fixed text, so the service gets a
            // non-null argument. Any other value is cast outside the try, so a non-array raises an
            // InvalidCastException unwrapped.
            if (pDataIN is DBNull)
            { objv = new object[1]; objv[0] = "Un parámetro NULO produce un \"COMException\" en NET"; }
            else
                objv = (object[])pDataIN;
            int ret_value;
            try
            {
                object[] obj;
                ret_value = com.Generic(objv, out obj);
                pDataOUT = obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                // From Generic through AsignaEmpresa, a lost connection is not retried. It is
                // reported as the exception type name followed by Message.
                throw new COMException(Ce.GetType().FullName + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
            finally
            {
            }
            return ret_value;
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime. The error texts here and in the next four
                // methods separate the type name from the message with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                throw new COMException(Ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                throw new COMException(Ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array pArrPrograma is reported as a
                // COMException whose text starts with System.InvalidCastException.
                object[] objv = (object[])pArrPrograma;
                object[] obj;
                com.BuscarPathProgramaArreglo(objv, pStParams, pStTipUsua, pStCodUsua, out obj);
                pDataOUT = obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                throw new COMException(Ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            int ret_value;
            try
            {
                // As in BuscarPathProgramaArreglo, a failing cast is wrapped. The int from the
                // service is returned unchanged.
                object[] objv = (object[])pDataIN;
                ret_value = com.GenerarRMT(objv);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                throw new COMException(Ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
            return ret_value;
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Nothing is returned, so success is known only by the absence of an exception.
                object[] objv = (object[])pDataIN;
                com.AsignaEmpresa(objv);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                throw new COMException(Ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeEx)
            {
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Retries once after a communication failure. After a timeout it reconnects but does not
        /// send the statement again, since the server may already have executed it; the timeout is
        /// reported with the inactivity message. The cast is repeated inside the catch because objv
        /// goes out of scope when the try block ends.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int rev;
            try
            {
                object[] objv = (object[])pDataIN;
                object[] obj;
                rev = com.EjecutarSQL(objv, out obj, out pStError);
                pDataOUT = obj;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException Ce)
            {
                InicializaServer();
                object[] objv = (object[])pDataIN;
                object[] obj;
                rev = com.EjecutarSQL(objv, out obj, out pStError);
                pDataOUT = obj;
            }
            catch (TimeoutException timeEx)
            {
                InicializaServer();
                throw new COMException(timeEx.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
            finally
            {
            }
            return rev;
        }
        #endregion

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Close on a faulted channel would throw, so a faulted channel is aborted. Any other
            // state is closed, and Close can still throw, for example on a timeout while closing.
            if (com != null)
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else ((IClientChannel)com).Close();

        }

        #endregion
    }
}
