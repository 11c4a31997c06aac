/*
 * Exposes a COM-creatable object that forwards each of its AS_ and service operations to a WCF
 * session channel held in one field, and turns failures into COMException for the COM caller.
 * Set_Appserver must run before any other call: it saves its two values and builds the channel.
 * ProgramLogin saves its input. InicializaServer replays both to open a fresh session, and several
 * methods call it on CommunicationException or TimeoutException and then repeat the request once.
 * The other methods raise COMException, mostly with the session-expired text. ProgramLogin and
 * Procesar instead return 0 with the exception message.
 */
using System;
using System.Runtime.InteropServices;
using Midas;
using System.ServiceModel;
using AppServerBridge.ServiceReference;
using KactusDiscovery;

namespace AppServerBridge
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A888BB52-088A-43F7-BBCB-CF49F82CB65C")]
    [ProgId("KBpCapahBD.KBpCapah")]
    public class KBpCapah : IAppServerCom, IAppServer, IDisposable
    {
        /// <summary>
        /// Every method shares this channel, and it is null until Set_Appserver runs. A call made
        /// earlier fails inside its try and surfaces through the generic clause as a COMException
        /// naming NullReferenceException.
        /// </summary>
        private IAppServerWcf channel;

        //Variables para poder inicializar la cnx si falla
        /// <summary>
        /// These hold the last server values and login input so InicializaServer can reconnect and
        /// log in again without the client's help.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the login output when InicializaServer logs in again; the COM caller never sees
        /// it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from that re-login, used as the COMException message when the re-login
        /// returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// The two Set_Appserver arguments, replayed unchanged by InicializaServer.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Sends a delta of changes to the named provider. On a connection or timeout failure it
        /// reconnects and sends the same delta once more. An exception from that second attempt
        /// leaves unconverted, because sibling catch clauses do not cover code inside a catch.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null reply reaches the COM caller as DBNull.Value instead of null.
                return channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // first. A server-side fault is reported with its own message and never triggers a
                // reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own clause to get the same reconnect-and-retry.
                InicializaServer();
                return channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, e.g. a cast failure
                // reads System.InvalidCastException immediately followed by its message.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Fetches up to Count records. Before the call, Params is normalized into the object array
        /// that the WCF contract requires.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object[] dataIN;

            // A null command is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string, and the else branch below then wraps it, so the
            // server receives a one-element array holding "".
            if (Params is DBNull)
                Params = "";
            if (Params is object[])
                dataIN = (object[])Params;
            else
            {
                // Any single non-array value is wrapped, e.g. Params = 5 is sent as {5}; an
                // existing object array is passed through as is.
                dataIN = new object[1];
                dataIN[0] = Params;
            }

            try
            {
                object pDataOut = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                // Params is reset to an empty string after the call, so whatever the server wrote
                // back into dataIN is not returned to the caller.
                Params = "";
                return pDataOut;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object pDataOut = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                Params = "";
                return pDataOut;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object pDataOut = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIN, ref OwnerData);
                Params = "";
                return pDataOut;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Sends a free-form request to the named provider. A DBNull Data is replaced by a
        /// one-element array holding an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn;


            // The cast runs before the try, so a Data that is neither DBNull nor an object array
            // surfaces as InvalidCastException rather than COMException.
            if (!(Data is DBNull))
                dataIn = (object[])Data;
            else
            {
                dataIn = new object[1];
                dataIn[0] = "";
            }

            try
            {
                return channel.AS_DataRequest(ProviderName, dataIn);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return channel.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException ex)
            {
                // On a timeout the caller gets the session-expired text instead of the
                // exception's own text, and no reconnect is attempted.
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same recovery as AS_DataRequest: a connection failure reconnects and retries
        /// once, while a timeout is reported with the session-expired text and not retried.
        /// </summary>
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
                InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same recovery rules as AS_GetProviderNames.
        /// </summary>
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
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Follows the same recovery rules as AS_GetProviderNames.
        /// </summary>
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
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, this one never reconnects. A connection failure reports
        /// only the exception message, and a timeout reports the session-expired text.
        /// </summary>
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
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Logs in on the current channel. A return of 1 is what InicializaServer treats as a
        /// failed login; connection and timeout problems do not throw here but yield 0.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer can replay this input even when this
                // login fails or throws.
                g_data_in = p_data_in;
                object[] pDataOUT;
                // The input must be an object array; anything else fails the cast and is reported
                // through the generic clause.
                int ret = channel.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);
                p_data_out = pDataOUT;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out becomes a boxed 0 and the error text is the exception message.
                // Because InicializaServer checks only for 1, a re-login that fails this way does
                // not stop the retried call.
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
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the generic server operation. DBNull input is sent as a one-element array holding
        /// an empty string, and failures are never retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dataIN;

            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else
                dataIN = (object[])pDataIN;

            try
            {
                object[] outData;
                int ret = channel.Generic(dataIN, out outData);
                pDataOUT = outData;
                return ret;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. From here on, messages put two spaces between the
        /// exception type name and the text, e.g. System.TimeoutException, two spaces, then the
        /// session-expired message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return channel.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Fills pDataOUT with the server's array. pArrPrograma must be an object array, and
        /// failures are never retried.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT)
        {
            try
            {
                object[] outData;
                channel.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out outData);
                pDataOUT = outData;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Passes an object array to the server and returns its integer result. Connection and
        /// timeout failures are reported as an expired session.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return channel.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Same error handling as GenerarRMT, and the input must also be an object array.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                channel.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + SessionExpiredMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Connection and timeout failures reconnect and repeat the call once. On that path,
        /// pStError and pDataOUT come from the repeated call.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] outData;
                int ret = channel.EjecutarSQL((object[])pDataIN, out outData, out pStError);
                pDataOUT = outData;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] outData;
                int ret = channel.EjecutarSQL((object[])pDataIN, out outData, out pStError);
                pDataOUT = outData;
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] outData;
                int ret = channel.EjecutarSQL((object[])pDataIN, out outData, out pStError);
                pDataOUT = outData;
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Like ProgramLogin, connection and timeout failures return 0 with no reconnect, putting
        /// the exception message in pStError and a boxed 0 in pDataOut.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] outData;
                int ret = channel.Procesar((object[])pDataIn, out outData, out pStError);
                pDataOut = outData;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Shares EjecutarSQL's reconnect-and-retry handling.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] outData;
                int ret = channel.Progreso((object[])pDataIn, out outData, out pStError);
                pDataOut = outData;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] outData;
                int ret = channel.Progreso((object[])pDataIn, out outData, out pStError);
                pDataOut = outData;
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] outData;
                int ret = channel.Progreso((object[])pDataIn, out outData, out pStError);
                pDataOut = outData;
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        #region Inicializar Variables

        /// <summary>
        /// Text appended to the COMException when a connection or timeout failure is not retried.
        /// </summary>
        string SessionExpiredMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. The channel
        /// stays null until Set_Appserver runs.
        /// </summary>
        public KBpCapah()
        {
        }

        //Inicializa 
        private void InicializaServer()
        {
            // Rebuilds the channel from the values last passed to Set_Appserver.
            Set_Appserver(g_valueA, g_valueB);
            // Logs in again with the saved input. A return of 1 raises a COMException carrying the
            // server's error text, so the caller's retry never runs.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        //Inicializar las cnx de WCF
        public void Set_Appserver(string valueA, string valueB)
        {
            // Saved before the channel is built, so a later InicializaServer can replay them.
            g_valueA = valueA;
            g_valueB = valueB;
            // This replaces the channel. The previous one is aborted so that its connection is
            // released; calls made after this point use the new session.
            if (channel != null)
                ((IClientChannel)channel).Abort();
            // The contract requires a session, so each new channel starts a fresh one on which the
            // login has to run again; InicializaServer does that after rebuilding.
            channel = new ServiceWrapper<IAppServerWcf>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        //Implementamos el codigo del interface Idisposable
        public void Dispose()
        {
            if (channel != null)
            {
                // Close on a faulted WCF channel throws, so a faulted channel is aborted instead;
                // otherwise Close lets it shut down gracefully.
                if (((IClientChannel)channel).State == CommunicationState.Faulted)
                    ((IClientChannel)channel).Abort();
                else
                    ((IClientChannel)channel).Close();
            }
        }

        #endregion
    }
}
