/*
 * Relays calls from a COM client to a session-based WCF service. It turns COM-style arguments into
 * the object arrays the service contract expects, and turns WCF failures into COMException. The
 * client must call Set_Appserver first to open the channel, and ProgramLogin so that its input is
 * kept for reconnects. When some methods hit a CommunicationException, or for a few methods a
 * TimeoutException, InicializaServer rebuilds the channel, replays the stored login and repeats
 * the call once. The other methods report the failure with the inactivity message instead. Dispose
 * closes the channel, or aborts it if it is faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.ServiceModel;

namespace KGnReUscBD
{
    /// <summary>
    /// COM-visible interface for the non-provider operations of KGnReUsc. The fixed Guid is the
    /// identity that registered COM clients bind to, so changing it breaks them.
    /// </summary>
    [Guid("CB09F3FB-F46A-4B57-B931-A401D34B8614")]
    [ComVisible(true)]
    public interface IAppServerComClient
    {

        /// <summary>
        /// Must be called before any other member, because it creates the channel that every other
        /// call uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        /// <summary>
        /// Input and output travel as untyped objects so COM variants can pass through. The
        /// implementation expects the input to be an object array.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }

    /// <summary>
    /// ProgId is the name COM clients create the object by. AutoDual also exposes the public
    /// members as a dual class interface, besides the interfaces listed.
    /// </summary>
    [Guid("D30FEE34-24D6-4AE4-A37F-2C60411051C4")]
    [ProgId("KGnReUscBD.KGnReUsc")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class KGnReUsc : Midas.IAppServer, IDisposable, IAppServerComClient
    {

        private ServiceReference.IKGnReUscWCF com = null;
        /// <summary>
        /// Text appended to the exception type name when some methods report a communication or
        /// timeout failure. It asks the user to sign in again after inactivity and replaces the
        /// underlying error text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input passed to ProgramLogin. InicializaServer replays it after the channel
        /// is rebuilt.
        /// </summary>
        private Object g_data_in = null;
        private Object g_data_out = null;
        /// <summary>
        /// Receives the error text of a replayed login. InicializaServer reads it when the replay
        /// reports failure.
        /// </summary>
        private string g_Txterror = null;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused when reconnecting.
        /// </summary>
        private string g_valueA = null;
        private string g_valueB = null;


        /// <summary>
        /// Rebuilds the channel and logs in again with the stored values, so the session-based
        /// service has a fresh session before a call is retried. A login result of 1 becomes a
        /// COMException carrying the server's error text. Any other result lets the caller go on
        /// with its retry, including the 0 that ProgramLogin returns on a communication or timeout
        /// failure.
        /// </summary>
        private void InicializaServer()
        {

            Set_Appserver(g_valueA, g_valueB);
            // Passing g_data_in back into ProgramLogin stores the same value again, so the saved
            // login survives repeated reconnects.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Remembers the endpoint values for later reconnects and replaces the current channel; the
        /// old channel is aborted, since it may be broken.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // Null only on the first call, so nothing is aborted then.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnReUscWCF>(valueA, valueB).Channel;
        }
        /// <summary>
        /// FaultException derives from CommunicationException, so it is caught first. That way a
        /// fault raised by the service is reported as a COMException with the server's message
        /// instead of triggering a reconnect.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, System.Object Delta, int MaxErrors, out int ErrorCount, ref System.Object OwnerData)
        {
            try
            {
                object rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant.
                if (rta == null)
                {
                    return DBNull.Value;
                }

                return rta;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects and retries once. An exception from the retry or from
                // InicializaServer is raised inside this catch block, so it leaves the method as
                // thrown, without COMException wrapping.
                InicializaServer();
                object rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }

                return rta;
            }
            catch (TimeoutException e)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler. Here it is treated like a broken channel and retried the same way.
                InicializaServer();
                object rta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (rta == null)
                {
                    return DBNull.Value;
                }

                return rta;
            }
            catch (Exception e)
            {
                // The type name is prefixed with no separator. For example,
                // "System.InvalidCastException" is followed directly by the message text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments into the shapes the service contract demands: a non-null
        /// command text and an object array of parameters.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref System.Object Params, ref System.Object OwnerData)
        {

            if (CommandText == null)
            {
                CommandText = "";
            }

            // DBNull becomes an empty string, which the next step wraps. A missing parameter list
            // therefore reaches the service as the one-element array {""}.
            if (Params is System.DBNull)
            {
                Params = "";
            }

            object[] P_Params;

            // An array is passed as is. Any other single value, e.g. 5, is wrapped as {5}.
            if (Params is object[] && !(Params is System.DBNull))
            {
                P_Params = (object[])Params;
            }
            else
            {
                P_Params = new object[1];
                P_Params[0] = Params;
            }

            try
            {
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_Params, ref OwnerData);
                // After a successful call, the caller's Params is reset to an empty string. Values
                // the service returns in P_Params are not copied back.
                Params = "";
                return rta;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same reconnect-and-retry path as AS_ApplyUpdates, reusing the already normalized
                // P_Params.
                InicializaServer();
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_Params, ref OwnerData);
                Params = "";
                return rta;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object rta = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref P_Params, ref OwnerData);
                Params = "";
                return rta;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Precondition: Data is either DBNull or an object array. The cast runs before the try
        /// block, so any other value fails with an InvalidCastException that reaches the caller
        /// unwrapped.
        /// </summary>
        public object AS_DataRequest(string ProviderName, System.Object Data)
        {

            object[] P_Data;

            if (!(Data is System.DBNull))
            {
                P_Data = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array {""}.
                P_Data = new object[1];
                P_Data[0] = "";
            }


            try
            {
                return com.AS_DataRequest(ProviderName, P_Data);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Only communication failures are retried here. A timeout is reported with the
                // inactivity message and no reconnect.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, P_Data);
            }
            catch (TimeoutException e)
            {
                // The type name is followed immediately by the inactivity message, with no
                // separator.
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
                // Unlike AS_ApplyUpdates, a null result is returned unchanged.
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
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

        public object AS_GetParams(string ProviderName, ref System.Object OwnerData)
        {

            try
            {
                // OwnerData is ref on both sides, so the service's value for it comes back to the
                // COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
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

        public object AS_RowRequest(string ProviderName, System.Object Row, int RequestType, ref System.Object OwnerData)
        {
            try
            {

                // Row is passed through untyped. The contract lists object[] as a known type, so
                // arrays can be serialized.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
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
        /// There is no reconnect path here: every failure becomes a COMException. A broken channel
        /// stays broken until Set_Appserver, or a later method with a retry path, rebuilds it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref System.Object Params, ref System.Object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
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


        /// <summary>
        /// Stores the input before calling, even if the call then fails, so later reconnects replay
        /// this login.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                object[] _pDataOUT;

                // The cast is inside the try, so a non-array input surfaces as a COMException from
                // the general handler. InicializaServer treats a result of 1 as a failed login.
                int rta = com.ProgramLogin((object[])p_data_in, out _pDataOUT, out p_txtError);

                p_data_out = _pDataOUT;
                return rta;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Communication and timeout failures do not throw. The method returns 0, with the
                // exception text in p_txtError and a boxed 0 as output, so callers must check
                // p_txtError as well as the result.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }


        /// <summary>
        /// Like the methods up to EjecutarSQL, this one has no reconnect path. Communication and
        /// timeout failures are reported as the exception type name, two spaces, then the
        /// inactivity message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The call returns nothing, so success is known only by the absence of an exception.
        /// </summary>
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
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] _pDataOUT;

                // The service fills a typed array, which is handed back to COM as a plain object.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _pDataOUT);

                pDataOUT = _pDataOUT;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Input must be an object array. A mismatch is caught by the general handler and reported
        /// with the InvalidCastException type name.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Same error mapping as GenerarRMT, but the service returns no value to pass on.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Both communication failures and timeouts trigger one reconnect and retry, like
        /// AS_ApplyUpdates and AS_GetRecords.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {

            object[] _pDataOUT;
            int rta;

            try
            {
                // pStError and the result code come straight from the service. This wrapper does
                // not interpret them.
                rta = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);

                pDataOUT = _pDataOUT;

                return rta;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // The input is cast again on retry. It cannot fail here, because a failed first
                // cast would have gone to the general handler instead.
                rta = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);

                pDataOUT = _pDataOUT;

                return rta;

            }
            catch (TimeoutException e)
            {
                InicializaServer();
                rta = com.EjecutarSQL((object[])pDataIN, out _pDataOUT, out pStError);

                pDataOUT = _pDataOUT;

                return rta;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws. A healthy
        /// one is closed so the service session ends normally.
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

        /// <summary>
        /// DBNull input is sent as {""}. Any other value must be an object array; this cast is
        /// outside the try, so a mismatch escapes as an InvalidCastException.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            int rta = 0;

            if (pDataIN is System.DBNull)
            {
                _pDataIN = new object[1];
                _pDataIN[0] = "";
            }
            else
            {
                _pDataIN = (object[])pDataIN;
            }


            try
            {

                object[] _pDataOUT;

                rta = com.Generic(_pDataIN, out _pDataOUT);

                pDataOUT = _pDataOUT;
                return rta;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No failure is retried here. Communication and timeout errors both report the
                // inactivity message after the type name.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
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
    }
}
