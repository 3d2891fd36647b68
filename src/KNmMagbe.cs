/*
 * Exposes a session-based WCF service to COM clients: each public method forwards its arguments to
 * the channel held in com and turns service errors into COMException. Set_Appserver must run first
 * to create the channel, then ProgramLogin, whose input is kept so that the private
 * InicializaServer can rebuild the channel and log in again with the stored endpoint and input.
 * Several methods call InicializaServer after a CommunicationException and retry the request once,
 * others only report the error, and ProgramLogin and Procesar return 0 with the message instead of
 * throwing. Every method that catches them puts FaultException before CommunicationException,
 * because the first derives from the second. Dispose closes the channel, or aborts it when it has
 * faulted.
 */
namespace KNmMagbeBD
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KactusDiscovery;

    /// <summary>
    /// AutoDual gives COM a dual class interface holding every public member of the class, the
    /// Midas.IAppServer methods included, next to IKNmMagbe, and the ProgId lets late-bound clients
    /// create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("12A58E60-B1E8-4C7F-8251-5EABAECC5E53"), ProgId("KNmMagbeBD.KNmMagbe")]
    public class KNmMagbe : IKNmMagbe, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text shown to the COM caller after a timeout, and in several methods after a
        /// communication error, appended to the exception's type name; in the AS_ methods and
        /// Generic it follows the name with no space between them, in the rest after two spaces.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel proxy for the service; it is null until Set_Appserver runs, so a call made
        /// before then ends in the generic catch as a COMException naming NullReferenceException.
        /// Set_Appserver and InicializaServer replace it, and Dispose closes it.
        /// </summary>
        private ServiceReference.IKNmMagbeWCF com;
        /// <summary>
        /// g_data_in, g_servidor and g_puerto keep the last login input and endpoint values so that
        /// InicializaServer can rebuild the session without the caller.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login that InicializaServer repeats and is not read anywhere
        /// else in the class.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from that repeated login, used as the COMException message when the login
        /// fails.
        /// </summary>
        private string g_Txterror;
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Leaves com null, so Set_Appserver has to be called before any service method.
        /// </summary>
        public KNmMagbe()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored endpoint and repeats the last login. Only a result
        /// of 1 counts as a failed login and throws. Any other result, including the 0 that
        /// ProgramLogin returns on a communication error or timeout, lets the caller go on to its
        /// retry.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_servidor, this.g_puerto);
            if (1 == this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror))
            {
                throw new COMException(this.g_Txterror);
            }
        }

        /// <summary>
        /// Forwards a Midas delta to the service. A null result becomes DBNull.Value after both the
        /// first call and the retry, so the COM caller gets a null variant rather than an empty
        /// one.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object resultado = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                // After a CommunicationException the channel is rebuilt, the login is repeated and
                // the same delta is sent once more. An exception from this retry leaves the method
                // as it is, because later catch clauses of the same try do not handle exceptions
                // thrown inside a catch block.
                this.InicializaServer();
                object resultado = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                {
                    return DBNull.Value;
                }
                return resultado;
            }
            catch (TimeoutException exception)
            {
                // A timeout gets the same reconnect as a communication error, but no retry: the
                // server may already have applied the delta, and a second call would apply it again.
                this.InicializaServer();
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                // Any other exception, such as a failed cast or a null channel, becomes a
                // COMException whose text is the type name directly followed by the message.
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call. A null CommandText becomes "", and Params
        /// is always sent as an array: an object[] passes through as is, and anything else is
        /// wrapped as a single element, with DBNull first replaced by "". For example Params = 7 is
        /// sent as {7}, DBNull as {""} and null as {null}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] parametros = new object[] { Params };
            if (Params is object[])
            {
                parametros = (object[]) Params;
            }
            try
            {
                object resultado = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // The ref Params handed back to the caller is always an empty string. Whatever the
                // service returns in parametros is dropped.
                Params = "";
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object resultado = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is handled like a communication error:
                // reconnect, log in again and repeat the read.
                this.InicializaServer();
                object resultado = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// A DBNull Data is sent as {""}. Any other value is cast to object[] before the try, so a
        /// value that is not an array raises InvalidCastException straight to the caller instead of
        /// a COMException, while null passes through as a null array.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] datos;
            if (Data is DBNull)
            {
                datos = new object[] { "" };
            }
            else
            {
                datos = (object[]) Data;
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, datos);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, datos);
            }
            catch (TimeoutException exception)
            {
                // A timeout only reports the fixed text, with no reconnect and no retry.
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest, shared by AS_GetParams and AS_RowRequest: one reconnect
        /// and retry after a communication error, and only a message after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// The only Midas call with no reconnect. A communication error becomes a COMException
        /// holding just the exception message, and the channel is left as it is.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel. The input is stored before the call, so InicializaServer
        /// replays it even when this login failed. A non-array input fails the cast inside the try
        /// and surfaces as a COMException with only the message. A communication error or timeout
        /// does not throw: the method returns 0, sets p_data_out to the boxed integer 0 and puts
        /// the exception message in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                this.g_data_in = p_data_in;
                object[] salida;
                int resultado = this.com.ProgramLogin((object[]) p_data_in, out salida, out p_txtError);
                p_data_out = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (TimeoutException exception)
            {
                p_data_out = 0;
                p_txtError = exception.Message;
                return 0;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as {""}, and any other value is cast before the try, so a
        /// non-array raises InvalidCastException unwrapped. Communication errors and timeouts both
        /// become the type name followed by the fixed text, with no reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] entrada;
            if (pDataIN is DBNull)
            {
                entrada = new object[] { "" };
            }
            else
            {
                entrada = (object[]) pDataIN;
            }
            try
            {
                object[] salida;
                int resultado = this.com.Generic(entrada, out salida);
                pDataOUT = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
        }

        /// <summary>
        /// Closes the channel normally unless it has faulted, where Close would throw, so it is
        /// aborted instead. Nothing is done when Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                IClientChannel channel = (IClientChannel) this.com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                }
                else
                {
                    channel.Close();
                }
            }
        }

        /// <summary>
        /// No reconnect here. A communication error and a timeout both become a COMException with
        /// the type name, two spaces and the fixed Message text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Errors are mapped the same way as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// The program array is cast inside the try, so a non-array input becomes a COMException
        /// naming InvalidCastException. pDataOUT is assigned only on success, and every failure
        /// throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] salida;
                this.com.BuscarPathProgramaArreglo((object[]) pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out salida);
                pDataOUT = salida;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Returns the service's result unchanged, with errors mapped as in BuscarFechaServidor, a
        /// failed cast of pDataIN included.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[]) pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Sends pDataIN as an array and returns nothing, with errors mapped as in
        /// BuscarFechaServidor.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[]) pDataIN);
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // The SQL call reconnects on both a communication error and a timeout, but it is
                // retried only after a communication error: after a timeout the server may already
                // have run it. The input is cast again for the retry.
                object[] salida;
                int resultado = this.com.EjecutarSQL((object[]) pDataIN, out salida, out pStError);
                pDataOUT = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                object[] salida;
                int resultado = this.com.EjecutarSQL((object[]) pDataIN, out salida, out pStError);
                pDataOUT = salida;
                return resultado;
            }
            catch (TimeoutException exception)
            {
                // InicializaServer can itself throw when the repeated login returns 1, and then
                // its message replaces this timeout message.
                this.InicializaServer();
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Same error mapping as BuscarFechaServidor; pDataOut and pStError are set only when the
        /// service call returns.
        /// </summary>
        public int Procedimiento(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] salida;
                int resultado = this.com.Procedimiento((object[]) pDataIn, out salida, out pStError);
                pDataOut = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Handled exactly like Procedimiento, forwarding to the service's Timer operation.
        /// </summary>
        public int Timer(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] salida;
                int resultado = this.com.Timer((object[]) pDataIn, out salida, out pStError);
                pDataOut = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Unlike Procedimiento and Timer, a communication error or timeout does not throw. The
        /// result is 0, pDataOut is the boxed integer 0 and pStError holds the exception message,
        /// as in ProgramLogin. A caller therefore has to read pStError to tell such a failure from
        /// a 0 returned by the service.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] salida;
                int resultado = this.com.Procesar((object[]) pDataIn, out salida, out pStError);
                pDataOut = salida;
                return resultado;
            }
            catch (FaultException exception)
            {
                throw new COMException(exception.Message);
            }
            catch (CommunicationException exception)
            {
                pDataOut = 0;
                pStError = exception.Message;
                return 0;
            }
            catch (TimeoutException exception)
            {
                pDataOut = 0;
                pStError = exception.Message;
                return 0;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// The endpoint values are kept for InicializaServer. Each call aborts the old channel and
        /// replaces com with a new one, and calls made on the old channel do not move to the new one.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            this.g_servidor = servidor;
            this.g_puerto = puerto;
            // On the first call com is still null, so there is no old channel to abort.
            if (this.com != null)
            {
                ((IClientChannel) this.com).Abort();
            }
            // The new channel is built from the servidor and puerto strings and no login happens
            // here; InicializaServer follows this call with ProgramLogin.
            this.com = new ServiceWrapper<ServiceReference.IKNmMagbeWCF>(servidor, puerto).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
    }
}
