/*
 * Exposes a session-based WCF service to COM clients by forwarding each public method to the
 * same-named operation on the channel that Set_Appserver builds. Along the way it turns COM
 * variants such as DBNull or a single value into the object[] shapes the contract expects. Most
 * failures inside the calls come back as COMException: service faults keep only their message, and
 * other exceptions are prefixed with their type name. Set_Appserver must run first, and
 * ProgramLogin should follow, because InicializaServer rebuilds a lost session from the stored
 * host, port and login input. AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams and
 * AS_RowRequest repeat the call once after that reconnect, AS_ApplyUpdates and EjecutarSQL only
 * reconnect, and the other methods just report the error.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;

namespace AppServerGateway
{
    /// <summary>
    /// AutoDual builds a COM class interface from every public method, so COM clients can reach
    /// both the AS_ operations and the login and business helpers; the Guid and ProgId are the
    /// identity under which COM clients find this class.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [Guid("15D50F92-FF51-4B5C-A3BE-77C857D03DA2")]
    [ProgId("KNmHpesuBD.KNmHpesu")]
    public class AppServerFacade : IAppServerFacade, IAppServer, IDisposable
    {
        /// <summary>
        /// Stays null until Set_Appserver runs, so an operation called earlier fails with a
        /// NullReferenceException, which the method's general catch turns into a COMException.
        /// </summary>
        ServiceReference.IAppServerWcf channel;
        /// <summary>
        /// g_data_in, g_host and g_port keep the last login input and endpoint values so
        /// InicializaServer can rebuild the session without the COM caller.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror receive the output of the re-login done by InicializaServer;
        /// g_Txterror becomes the exception text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;
        /// <summary>
        /// Added after the exception type name on communication and timeout errors, so a caller
        /// sees, for example, System.TimeoutException followed by this inactivity notice; the later
        /// business methods put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public AppServerFacade ()
        {
        }

        /// <summary>
        /// Only a login result of 1 raises an error here. ProgramLogin also returns 0 when its own
        /// call hits a communication or timeout error, and that 0 does not throw, so the caller's
        /// retry goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Host and port are stored before the channel is built, so a later reconnect always
        /// targets the most recent endpoint.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            channel = new ServiceWrapper<ServiceReference.IAppServerWcf>(host, port).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {

            try
            {
                object result = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop marshals as a null
                // variant rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException エラー)
            {
                // Service faults keep only their own message, without the type name that the other
                // branches add.
                throw new COMException(エラー.Message);
            }
            catch (CommunicationException エラー)
            {
                // Reconnects for the next call but does not send the delta again, because the
                // server may already have applied it.
                InicializaServer();
                throw new COMException(エラー.GetType().FullName + Message);
            }
            catch (TimeoutException エラー)
            {
                InicializaServer();
                throw new COMException(エラー.GetType().FullName + Message);
            }
            catch (System.Exception エラー)
            {
                throw new COMException(エラー.GetType().FullName + エラー.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null command text becomes an empty string, and DBNull parameters become an empty
            // string before wrapping. Examples: DBNull gives {""}, the value 5 gives {5}, and an
            // object[] is passed through unchanged.
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] get_param;
            if (Params is object[])
            {
                get_param = (object[])Params;
            }
            else
            {
                get_param = new object[1];
                get_param[0] = Params;
            }

            try
            {
                object buscar = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref get_param, ref OwnerData);
                // Params is reset to an empty string, so any values the service writes back into
                // get_param are not returned to the COM caller.
                Params = "";
                return buscar;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // After a dropped connection the session is rebuilt and the same converted request
                // is sent once more; an exception from this second call propagates as it is, since
                // it is thrown inside the catch block.
                InicializaServer();
                object buscar = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref get_param, ref OwnerData);
                Params = "";
                return buscar;

            }
            catch (TimeoutException)
            {
                // Timeouts take the same reconnect-and-retry path here, whereas AS_DataRequest,
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest report a timeout without
                // reconnecting.
                InicializaServer();
                object buscar = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref get_param, ref OwnerData);
                Params = "";
                return buscar;

            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] get_data;
            // DBNull becomes the one-element array {""}; any other value must already be an
            // object[] for the cast to succeed.
            if (!(Data is DBNull))
            {
                get_data = (object[])Data;
            }
            else
            {
                get_data = new object[1];
                get_data[0] = "";
            }

            try
            {
                return channel.AS_DataRequest(ProviderName, get_data);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the session and repeats the request once; a timeout below is only
                // reported.
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, get_data);
            }
            catch (TimeoutException ex)
            {

                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {

            try
            {
                return channel.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);

            }
            catch (CommunicationException)
            {
                // Same single retry after reconnect as AS_DataRequest.
                InicializaServer();
                return channel.AS_GetProviderNames();

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Retries once on the rebuilt session; OwnerData is passed by ref again, so the
                // second call sees whatever the first left in it.
                return channel.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Same single retry after reconnect as AS_GetParams.
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // AS_Execute never reconnects, and a communication error here carries only the WCF
                // message, without the type name or the inactivity notice.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // The input is saved before the cast and the call, so InicializaServer replays
                // exactly what the caller sent, even when this login fails.
                g_data_in = p_data_in;
                // A COM array of variants arrives as object[]; any other value fails this cast and
                // is reported through the general catch.
                object[] p_data_inObj = (object[])p_data_in;
                object[] p_data_outObj;
                int get_login = channel.ProgramLogin(p_data_inObj, out p_data_outObj, out p_txtError);
                p_data_out = p_data_outObj;
                // The service's result code is returned unchanged; InicializaServer treats 1 as a
                // failed login.
                return get_login;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Connection and timeout failures come back as result 0, with the message in
                // p_txtError and a boxed integer 0 as output, instead of an exception.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new COMException(ex.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;
            // DBNull input becomes {""}, the same as in AS_DataRequest; any other input must
            // already be an object[].
            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;
            try
            {
                object[] pDataOUTTemp;
                int resultado = channel.Generic(dataIN, out pDataOUTTemp);
                pDataOUT = pDataOUTTemp;
                return resultado;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                // Generic and the methods after it never reconnect, so after a lost session the
                // COM client has to call Set_Appserver and ProgramLogin again.
                throw new COMException(communicationException.GetType().FullName + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + Message);

            }
            catch (System.Exception exception)
            {

                throw new COMException(exception.GetType().FullName + exception.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The array cast sits inside the try block here, so a non-array argument is
                // reported as a COMException that names System.InvalidCastException.
                object[] p_data_inObj = (object[])pArrPrograma;
                object[] p_data_outObj;
                channel.BuscarPathProgramaArreglo(p_data_inObj, pStParams, pStTipUsua, pStCodUsua, out p_data_outObj);
                pDataOUT = p_data_outObj;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same in-try cast as BuscarPathProgramaArreglo; the service's integer result is
                // returned unchanged.
                object[] p_data_inObj = (object[])pDataIN;
                return channel.GenerarRMT(p_data_inObj);

            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Same in-try cast; the call has no result, so success is signalled only by the
                // absence of an exception.
                object[] p_data_inObj = (object[])pDataIN;
                channel.AsignaEmpresa(p_data_inObj);
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }


        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {

            try
            {

                object[] p_data_inObj = (object[])pDataIN;
                object[] p_data_outObj;
                // pStError is filled by the service and passed straight through; this method does
                // not inspect get_valid.
                int get_valid = channel.EjecutarSQL(p_data_inObj, out p_data_outObj, out pStError);
                pDataOUT = p_data_outObj;
                return get_valid;
            }
            catch (FaultException faultException)
            {
                throw new COMException(faultException.Message);
            }
            catch (CommunicationException communicationException)
            {
                // Reconnects for the next call but does not run the statement again, because the
                // first attempt may already have reached the server.
                InicializaServer();
                throw new COMException(communicationException.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException timeoutException)
            {
                // Timeouts reconnect without rerunning the statement, in the same way as
                // communication errors.
                InicializaServer();
                throw new COMException(timeoutException.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public void Dispose()
        {
            // A channel that was never created needs no cleanup.
            if (channel != null)
            {
                // Close throws on a faulted WCF channel, so a faulted channel is aborted instead;
                // either way the session with the service ends.
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)channel).Abort();
                }
                else
                {
                    ((IClientChannel)channel).Close();
                }
            }
        }


    }

}
