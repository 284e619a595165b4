/*
 * Bridges COM callers to a session-based WCF service. KNmPasso implements the IAppServer methods
 * and IKNmPasso by forwarding each call to the channel held in com. Before forwarding, it turns
 * COM-style arguments such as DBNull or boxed arrays into the object[] shapes the service contract
 * takes. Set_Appserver must run first to build the channel, and the input to ProgramLogin is kept
 * so that InicializaServer can rebuild the channel and log in again. Some methods retry once after
 * a communication or timeout failure, and most failures that are not retried reach the caller as a
 * COMException.
 */
using System;
using System.ServiceModel;
using Midas;
using System.Runtime.InteropServices;
using KNmPassoBD.ServiceReference;

namespace KNmPassoBD
{
    [ComVisible(true)]
    [Guid("7959E39D-1954-4AF9-B542-32034EDF4C94")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmPassoBD.KNmPasso")]

    public class KNmPasso : IKNmPasso, IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced whenever Set_Appserver or InicializaServer runs. Set_Appserver aborts the old
        /// channel once the new one is built.
        /// </summary>
        IKNmPassoWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, kept so InicializaServer can replay the same login
        /// after a rebuild; g_data_out receives that replay's output.
        /// </summary>
        Object g_data_in, g_data_out;
        /// <summary>
        /// Error text from the login replayed in InicializaServer, used as the COMException message
        /// when that login returns 1.
        /// </summary>
        string g_Txterror;
        /// <summary>
        /// Last arguments given to Set_Appserver, reused by InicializaServer to build a fresh
        /// channel with the same settings.
        /// </summary>
        string g_valueA, g_valueB;

        /// <summary>
        /// Appended after the exception type name in COMException messages for communication and
        /// timeout failures that are not retried.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Forwards to the service and maps a null result to DBNull.Value for the COM caller.
        /// FaultException must be caught before CommunicationException because it derives from it,
        /// and the reverse order would not compile. A communication or timeout failure triggers one
        /// rebuild-and-login and a single retry; that retry runs outside the try, so its exceptions
        /// reach the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;

            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                    return DBNull.Value;
                return result;
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Resp == null)
                    return DBNull.Value;
                return Resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object Resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (Resp == null)
                    return DBNull.Value;
                return Resp;
            }
            catch (Exception e)
            {

                // Type name and message are joined with no separator between them.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding. A null CommandText becomes an empty
        /// string, and Params is passed as is when it is already an object[], otherwise it is
        /// wrapped in a one-element array. For example, Params = DBNull first becomes "" and then
        /// dataIn = [""], while Params = 5 gives dataIn = [5].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
                                    string CommandText, ref object Params,
                                    ref object OwnerData)

        {

            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";

            object[] dataIn;
            if ((Params is object[]) && (!(Params is DBNull)))
            {
                dataIn = (object[])Params;
            }
            else
            {
                dataIn = new object[1];
                dataIn[0] = Params;
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                // On success the caller's Params is reset to an empty string, and any change the
                // service makes to dataIn through its ref parameter is not passed back.
                Params = "";
                return result;
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                // The retry reuses the dataIn array that was already normalized above.
                InicializaServer();
                object Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return Resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object Resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref dataIn, ref OwnerData);
                Params = "";
                return Resp;
            }
            catch (Exception E)
            {
                throw new COMException(E.GetType().FullName + E.Message);
            }
        }

        /// <summary>
        /// A DBNull Data becomes a one-element array holding an empty string, and any other value
        /// is cast to object[]. That cast is inside the try, so a non-array value reaches the
        /// caller as a COMException. Here only communication failures are retried, while a timeout
        /// is reported with Message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] dataIn = null;
            try
            {
                if (!(Data is DBNull))
                    dataIn = (object[])Data;
                else
                {
                    dataIn = new object[1];
                    dataIn[0] = "";
                }
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, dataIn);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Uses the same error mapping as AS_DataRequest: one rebuild-and-retry on
        /// CommunicationException, and a COMException carrying Message on timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData flows both ways through the ref parameter, and errors are mapped as in
        /// AS_GetProviderNames.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Row and OwnerData are forwarded as received, without the DBNull or array normalization
        /// that AS_GetRecords and AS_DataRequest apply.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return
                      com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// None of the failures here is retried. A communication failure becomes a COMException
        /// carrying only its own message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText,
                                          ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Stores the input in g_data_in before the cast so InicializaServer can replay this login
        /// later, even when that input then fails the cast. Communication and timeout failures do
        /// not throw: they return 0, set p_data_out to a boxed 0 and put the exception message in
        /// p_txtError.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] indata = (object[])p_data_in;
                object[] outdata;
                Int32 retorno = com.ProgramLogin(indata, out outdata, out p_txtError);
                p_data_out = outdata;

                return retorno;
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                // InicializaServer throws only on a return of 1, so when a replayed login fails
                // this way, the retry in the calling method still goes ahead.
                p_data_out = 0;
                p_txtError = T.Message;
                return 0;
            }
            catch (TimeoutException t)
            {
                p_data_out = 0;
                p_txtError = t.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Only the message is kept here, without the type name used elsewhere.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes a one-element array with an empty string. Any other value is cast
        /// to object[] before the try, so a non-array input throws InvalidCastException to the
        /// caller without being wrapped. No failure is retried.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] indata;

            if (pDataIN is DBNull)
            {
                indata = new object[1];
                indata[0] = "";
            }
            else
                indata = (object[])pDataIN;

            try
            {
                object[] outData;
                int result = com.Generic(indata, out outData);
                pDataOUT = outData;

                return result;
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Forwards with no retry. From here on, messages put two spaces between the exception type
        /// name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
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
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The indata variable is reused as the out argument, so after the call it holds the array
        /// the service returned, and that array becomes pDataOUT.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] indata = (object[])pArrPrograma;
                com.BuscarPathProgramaArreglo(indata, pStParams, pStTipUsua, pStCodUsua, out indata);
                pDataOUT = indata;
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned unchanged, and no failure is retried.
        /// </summary>
        public Int32 GenerarRMT(object pDataIN)
        {
            try
            {
                object[] indata = (object[])pDataIN;
                return com.GenerarRMT(indata);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast to object[] is inside the try, so a non-array argument reaches the caller as a
        /// COMException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] indata = (object[])pDataIN;
                com.AsignaEmpresa(indata);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException T)
            {
                throw new COMException(T.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException t)
            {
                throw new COMException(t.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after a communication or timeout failure. The retry repeats the cast and
        /// the call after InicializaServer has rebuilt the channel and logged in again, and it sits
        /// outside the try, so a second failure is not wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] indata = (object[])pDataIN;
                object[] outdata;

                int retorno = com.EjecutarSQL(indata, out outdata, out pStError);

                pDataOUT = outdata;

                return (retorno);
            }
            catch (FaultException W)
            {
                throw new COMException(W.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] indata = (object[])pDataIN;
                object[] outdata;

                int retorno = com.EjecutarSQL(indata, out outdata, out pStError);

                pDataOUT = outdata;

                return (retorno);
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] indata = (object[])pDataIN;
                object[] outdata;

                int retorno = com.EjecutarSQL(indata, out outdata, out pStError);

                pDataOUT = outdata;

                return (retorno);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from g_valueA and g_valueB, then replays the login with g_data_in,
        /// so both Set_Appserver and ProgramLogin must have run before any retry path. If that
        /// login returns 1, it throws a COMException with the server's error text; any other result
        /// lets the caller retry its call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// The new channel is created before the old one is touched, so if creating it throws, com
        /// still holds the previous channel. The old channel is aborted rather than closed, which
        /// tears it down at once without a graceful exchange with the service.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            IKNmPassoWCF anterior = com;
            com = new KactusDiscovery.ServiceWrapper<IKNmPassoWCF>(valueA, valueB).Channel;
            if (anterior != null)
                ((IClientChannel)anterior).Abort();
        }

        /// <summary>
        /// A faulted channel is aborted because Close on a faulted WCF channel throws, and a
        /// channel in any other state is closed normally. com keeps its reference to the closed
        /// channel afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;
                if (channel.State == CommunicationState.Faulted)
                {
                    channel.Abort();
                    return;
                }
                channel.Close();
            }
        }
    }
}
