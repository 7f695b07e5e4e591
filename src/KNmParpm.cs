/*
 * Exposes a COM-visible client that forwards each call to a remote WCF data service over the
 * channel held in com. Set_Appserver builds that channel, and ProgramLogin must follow it.
 * InicializaServer replays the stored host, port and login input to rebuild the channel and log in
 * again. Service errors mostly come back as COMException. After a communication error some methods
 * reconnect and retry once, while others only report it. Timeout handling also varies: some
 * methods retry, some reconnect and report, and the rest only report.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KNmParpmBD.ServiceReference;
using KactusDiscovery;

namespace KNmParpmBD
{
    /// <summary>
    /// Implements the COM interface above plus Midas.IAppServer, whose AS_ methods pass through to
    /// the service operations of the same name. An instance holds one channel at a time.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("904DF353-85AC-48F6-8708-52350A800B5E"), ProgId("KNmParpmBD.KNmParpm")]
    public class KNmParpm : IKNmParpm, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, replaced by Set_Appserver and closed or aborted by Dispose. It
        /// is null until Set_Appserver runs, so an earlier call fails with a NullReferenceException
        /// that the generic catch turns into a COMException.
        /// </summary>
        private IRemoteDataService com;
        private object g_data_in;
        /// <summary>
        /// Outputs of the replayed login. InicializaServer reads g_Txterror only when that login
        /// returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved so InicializaServer can rebuild the channel to the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended after an exception type name when reporting timeouts and some communication
        /// errors. There is no separator in the AS_ methods and Generic, and two spaces in the
        /// other methods.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public KNmParpm()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then replays the saved login on it.
        /// The contract requires a session, so a new channel needs its own login. This relies on
        /// values stored by earlier Set_Appserver and ProgramLogin calls.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // ProgramLogin swallows communication and timeout errors and returns 0, so a reconnect
            // that cannot reach the server is not reported here. The retried call that follows, or
            // the timeout reported after it, is what surfaces the error.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the endpoint first, so later reconnects reuse it even when called from
        /// InicializaServer with the same values.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Abort rather than Close, because Close throws on a faulted channel and this runs
            // during reconnects after errors.
            if (com != null) { ((IClientChannel)com).Abort(); }
            var factory = new ServiceWrapper<IRemoteDataService>(host, port);
            com = factory.Channel;
        }

        /// <summary>
        /// On a communication error this reconnects and sends the same updates once more. Only that
        /// single retry happens; an exception from it leaves this method unconverted. On a timeout
        /// the updates may have been applied, so it reconnects and reports the timeout without
        /// sending them again.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object res;

            // FaultException derives from CommunicationException, so its earlier catch keeps
            // server-side faults from triggering a reconnect; only the fault text is passed on.
            try
            {
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a Null
                // variant rather than Empty.
                if (res == null) { return System.DBNull.Value; }
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (res == null) { return System.DBNull.Value; }
                return res;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes Params into the array the contract needs: DBNull becomes {""}, a single value
        /// such as 7 becomes {7}, and an object[] passes through unchanged. Communication errors
        /// and timeouts both reconnect and repeat the read once, and the retry's own errors are not
        /// converted.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] loData;
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "" first, so the wrapping below yields {""} rather than {DBNull}.
            if (Params is System.DBNull)
            {
                Params = "";
            }
            if (Params is object[])
            {
                loData = (object[])Params;
            }
            else
            {
                loData = new object[] { Params };
            }
            object res;
            try
            {
                // loData goes by ref, but whatever the service writes back into it is not copied
                // to the caller.
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loData, ref OwnerData);
                // After any successful call the caller's Params comes back as "", whatever it held
                // before.
                Params = "";
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loData, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here reconnects and repeats
                // the call.
                InicializaServer();
                res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref loData, ref OwnerData);
                Params = "";
                return res;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object[], and DBNull is sent as {""}. The cast runs before the
        /// try, so other types fail there. A communication error reconnects and retries once, while
        /// a timeout is only reported, without reconnecting.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] loData;
            if (!(Data is System.DBNull)) { loData = (object[])Data; } else { loData = new object[] { "" }; }
            try { return com.AS_DataRequest(ProviderName, loData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, loData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: one retry after a communication error, and a timeout
        /// reported without reconnecting.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// OwnerData is passed by ref, so after a retry the caller sees the value set by the second
        /// call.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Row is passed to the service unchanged, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// This method never retries. A communication error is reported with only its message and
        /// the channel is not rebuilt, so reconnecting is left to a later call of a retrying
        /// method.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }


        /// <summary>
        /// The service's return value is passed through, and InicializaServer treats 1 as a failed
        /// login. Communication errors and timeouts come back with the exception message in
        /// p_txtError and a boxed 0 in p_data_out. A non-array input fails the cast inside the try
        /// and is raised as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                //Esto es para almacenar los datos en caso de que el servidor se caiga y se requiera reinicializar
                g_data_in = p_data_in;
                // g_data_in is assigned before this cast, so even an input that fails here
                // replaces the saved login.
                object[] loData = (object[])p_data_in;
                object[] loData2;
                int res;
                res = com.ProgramLogin(loData, out loData2, out p_txtError);
                p_data_out = loData2;
                return res;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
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
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull becomes {""} as in AS_DataRequest, with the cast before the try. Communication
        /// errors are not retried; both they and timeouts are reported as the type name followed by
        /// the inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] loData;
            int liResult;
            if (!(pDataIN is System.DBNull)) { loData = (object[])pDataIN; } else { loData = new object[] { "" }; }
            try
            {
                object[] loData2;
                liResult = com.Generic(loData, out loData2);
                pDataOUT = loData2;
                return liResult;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception e) { throw new COMException(e.GetType().FullName + e.Message); }
        }

        /// <summary>
        /// Communication errors and timeouts are reported without reconnecting. The methods through
        /// AsignaEmpresa follow the same pattern, separating type name and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object[]. The cast is inside the try, so any other type comes
        /// back as a COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] loData = (object[])pArrPrograma;
                object[] loData2;

                com.BuscarPathProgramaArreglo(loData, pStParams, pStTipUsua, pStCodUsua, out loData2);
                pDataOUT = loData2;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] loData = (object[])pDataIN;
                return com.GenerarRMT(loData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Like GenerarRMT, the input must be an object[], and the cast happens inside the try.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] loData = (object[])pDataIN;
                com.AsignaEmpresa(loData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Communication errors reconnect and run the statement one more time. The retry's own
        /// errors are not converted. On a timeout the statement may have run, so it reconnects and
        /// reports the timeout without running it again.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] loData;
            int liResultado;
            object[] loData2;
            try
            {
                loData = (object[])pDataIN;
                liResultado = com.EjecutarSQL(loData, out loData2, out pStError);
                pDataOUT = loData2;
                return liResultado;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // pDataIN is cast again because loData, assigned inside the try, is not definitely
                // assigned in this catch block.
                loData = (object[])pDataIN;
                liResultado = com.EjecutarSQL(loData, out loData2, out pStError);
                pDataOUT = loData2;
                return liResultado;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// A faulted channel is aborted because Close would throw on it; otherwise Close ends the
        /// session normally.
        /// </summary>
        public void Dispose()
        {

            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }



        }
    }
}
