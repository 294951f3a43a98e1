/*
 * Exposes a COM object that forwards data-provider and program calls from a COM client to a WCF
 * service whose contract requires a session, over one channel held in a field. Set_Appserver must
 * run first: it saves the config file and endpoint name and builds the channel. ProgramLogin saves
 * its input so InicializaServer can rebuild the channel and log in again after a channel failure.
 * Most failures reach the caller as COMException, with the inactivity Message after the exception
 * type name for most channel failures. The record-reading methods reconnect and repeat the call
 * once, AS_ApplyUpdates and EjecutarSQL reconnect without repeating, and the rest only report.
 */
using System;
using KactusDiscovery;
using KNmCcxcbBD.ServiceReference;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmCcxcbBD
{
    /// <summary>
    /// COM clients bind to this interface by its fixed GUID and by the order of its members, so
    /// changing either breaks clients built against the current layout.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B599735F-2722-46FD-9FD3-C97453F6FB7E")]
    [System.Runtime.InteropServices.ComVisible(true)]
    public interface IAppServerBridge
    {
        void Set_Appserver(String valueA, string valueB);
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
    /// <summary>
    /// The ProgId is the name COM clients use to create the object. AutoDual also publishes a class
    /// interface whose layout follows the public members, so reordering or adding public members
    /// changes that interface.
    /// </summary>
    [System.Runtime.InteropServices.Guid("839D961E-BD19-43A5-9DD3-111F7E3530FB")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("KNmCcxcbBD.KNmCcxcb")]
    public class KNmCcxcb : IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Proxy channel that every call goes through. It is null until Set_Appserver runs, and any
        /// call before that fails with a NullReferenceException.
        /// </summary>
        IKNmCcxcbWCF com;
        /// <summary>
        /// Appended to the exception type name in channel-failure messages, for example
        /// "System.TimeoutException" followed directly by this text, or after two spaces in the
        /// later methods.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Last login input, replayed by InicializaServer. It stays null if ProgramLogin was never
        /// called.
        /// </summary>
        object g_data_in;
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Set by Set_Appserver and reused by InicializaServer to rebuild the channel with the same
        /// settings.
        /// </summary>
        string g_configFile;
        string g_endpointName;

        /// <summary>
        /// COM activation needs a public parameterless constructor. No channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KNmCcxcb()
        {
        }

        /// <summary>
        /// Función que reestablece la conexion en caso de presentarse error de timeout.
        /// </summary>
        private void InicializaServer()
        {
            // Replaces the channel first, because the login below must go over the new one.
            Set_Appserver(this.g_configFile, this.g_endpointName);
            
            // Only a return of 1 counts as a failed login here. ProgramLogin returns 0 on a
            // channel failure, so a second failure during reconnect does not throw at this point.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }



        #region Implementation of IAppServer

        /// <summary>
        /// FaultException comes first in every catch list because it derives from
        /// CommunicationException. A server fault is reported as is, with no reconnect.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, so the COM caller gets a null variant
                // instead of an empty one.
                if (data == null)
                    return DBNull.Value;
                else
                    return data;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                // The delta is not sent again, as the server may have applied it before the
                // failure. The session is rebuilt for the next call and the failure is reported.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException tex)
            {
                InicializaServer();
                throw new COMException(tex.GetType().FullName + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object  Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string. A DBNull Params is sent as an empty
            // string wrapped in an array.
            if (CommandText == null) { CommandText = ""; }
            if (Equals(Params, DBNull.Value)) { Params = "";}

            object[] param2;
            // The contract takes object[]. An array is passed through unchanged, and any other
            // value is wrapped, for example 5 becomes { 5 } and "" becomes { "" }.
            if (Params is object[] && !Equals(Params, DBNull.Value))
                param2 = (object[])Params;
            else
            {
                param2 = new object[1];
                param2[0] = Params;
            }

            try
            {
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param2, ref OwnerData);
                // Params is reset to an empty string instead of receiving param2, so changes the
                // server makes to the parameters do not reach the caller.
                Params = "";
                return tmp;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                // Repeats the read with the same arguments on the rebuilt channel. An exception
                // from this second call or from the login is not passed through the later catch
                // clauses.
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param2, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (TimeoutException)
            {
                // Unlike the other read methods, a timeout here also triggers a reconnect and a
                // repeated call.
                InicializaServer();
                object tmp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param2, ref OwnerData);
                Params = "";
                return tmp;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }

        }


        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] param2;
            // Any value other than DBNull must be an object[]. The cast runs before the try block,
            // so a wrong type escapes as InvalidCastException rather than COMException.
            if (!Equals(Data, DBNull.Value))
                param2 = (object[])Data;
            else
            {
                param2 = new object[1];
                param2[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, param2);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // Reconnects and repeats the request once, but only after a communication failure.
                // A timeout is only reported.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, param2);
            }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // A reading call, so repeating it after reconnecting does not change server state.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                // OwnerData is passed by reference again. The repeated call therefore sees any
                // value the failed attempt had already written to it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // Failures are only reported here. Communication errors carry just their own message,
            // and the channel is not rebuilt, so later calls keep using it until Set_Appserver or
            // a reconnect elsewhere replaces it.
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }
        #endregion

        /// <summary>
        /// Configura el servidor en tiempo de ejecución.
        /// </summary>
        /// <param name="valueA">Fichero de configuración</param>
        /// <param name="valueB">Endpoint del enlace</param>
        public void Set_Appserver(String valueA, string valueB)
        {
            // Saved before the channel is built, so a reconnect uses these values even if building
            // the channel throws.
            g_configFile = valueA;
            g_endpointName = valueB;

            //Cargamos el proxy dependiendo de la información del fichero de cpnfiguración
            IKNmCcxcbWCF previous = com;
            // Dispose later casts this channel to IClientChannel, so the object ServiceWrapper
            // exposes must support that interface.
            com = new ServiceWrapper<IKNmCcxcbWCF>(valueA, valueB).Channel;
            // The channel replaced here, such as the failed one before a reconnect, is released.
            if (previous != null) ((IClientChannel)previous).Abort();
        }

        /// <summary>
        /// Función de login de programa, comprueba programa, fecha, licencias y devuelve las advertencias y password.
        /// </summary>
        /// <param name="p_data_in"></param>
        /// <param name="p_data_out"></param>
        /// <param name="p_txtError"></param>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the call, so InicializaServer replays this input even
                // if this login fails.
                g_data_in = p_data_in;
                // A value that is not an object[] makes the cast throw InvalidCastException. The
                // last catch reports it as COMException with its message alone.
                object[] p_data_in3 = (object[])p_data_in;
                object[] p_data_out2;
                int tmp = com.ProgramLogin(p_data_in3, out p_data_out2, out p_txtError);
                p_data_out = p_data_out2;
                return tmp;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                // On a channel failure or timeout the caller receives 0 as both the result and the
                // output data, and the exception message as the error text, instead of an
                // exception.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException tex)
            {
                p_data_out = 0;
                p_txtError = tex.Message;
                return 0;
            }
            catch (Exception ex) { throw new COMException(ex.Message); }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] param2;
            // A DBNull input becomes a one-element array holding an empty string. Any other value
            // is cast outside the try block.
            if (Equals(pDataIN, DBNull.Value))
            {
                param2 = new object[1];
                param2[0] = "";
            }
            else
                param2 = (object[])pDataIN;

            try
            {
                object[] out2;
                // Generic does not reconnect: channel failures and timeouts are reported together
                // with the inactivity Message.
                int tmp = com.Generic(param2, out out2);
                pDataOUT = out2;
                return tmp;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public DateTime BuscarFechaServidor()
        {
            // From here on, messages put two spaces between the exception type name and the text.
            try { return com.BuscarFechaServidor(); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + "  " + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try { com.ActualizarSalidas(pStCodProg); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + "  " + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// Busca el path del archivo o programa relacionado al codigo del módulo indicado
        /// BuscarPathProgramaArreglo
        /// pStParams: (String)
        /// pStTipUsua: (String) Tipo de usuario
        /// pStCodUsua: (String) Código de usuario
        /// </summary>
        /// <param name="pArrPrograma"></param>
        /// <param name="pDataOUT"></param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
            out object pDataOUT)
        {
            try
            {
                // The cast is inside the try block, so input that is not an array comes back as
                // COMException through the last catch. GenerarRMT, AsignaEmpresa and EjecutarSQL
                // handle it the same way.
                object[] param = (object[])pArrPrograma;
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo(param, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                // The contract's out array is handed back to COM as a plain object.
                pDataOUT = pDataOUT2;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + "  " + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] param = (object[])pDataIN;
                // Returns the service's integer result unchanged. No reconnect happens on failure.
                return com.GenerarRMT(param);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + "  " + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] param = (object[])pDataIN;
                com.AsignaEmpresa(param);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + "  " + Message); }
            catch (TimeoutException tex) { throw new COMException(tex.GetType().FullName + "  " + Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        /// <summary>
        /// Función que permite ejecutar un statment SQL tipo insert, update o delete, con la ventaja de incluir campos BLOB
        /// pDataIN CodEmpresa, CodSucursal, Sql, Param
        /// </summary>
        /// <param name="pDataIN"></param>
        /// <param name="pDataOUT"></param>
        /// <param name="pStError"></param>
        /// <returns></returns>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // Per the summary, the array carries company code, branch code, SQL text and
                // parameters in that order.
                object[] param = (object[])pDataIN;
                object[] pDataOUT2;
                int tmp = com.EjecutarSQL(param, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return tmp;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                // The statement is not run again, as it may have taken effect before the failure.
                // The session is rebuilt for the next call and the failure is reported.
                InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException tex)
            {
                // A timeout is handled like a communication failure: the session is rebuilt and
                // the error is still reported.
                InicializaServer();
                throw new COMException(tex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }

        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Close on a faulted channel throws, so a faulted channel is aborted instead. Nothing
        /// happens if Set_Appserver never ran.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel channel = (IClientChannel)com;

                if (channel.State == CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }

        }
    }
}
