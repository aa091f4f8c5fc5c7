/*
 * Exposes to COM clients, such as the VB6 code the existing comments mention, a set of
 * data-provider and program operations, and forwards each one over a WCF session channel to the
 * service described by IKNmReintWCF. Set_Appserver builds the channel. ProgramLogin logs in and
 * keeps its input so the class can later reconnect by itself. Methods turn COM Variant inputs
 * (DBNull, or arrays boxed as object) into the object[] shapes the contract expects, and turn
 * service faults and most other exceptions into COMException. In the methods that retry, a
 * CommunicationException (and in some a TimeoutException) makes InicializaServer rebuild the
 * channel and repeat the login from the saved values, and then the call is made once more.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KNmReintBD.ServiceReference;

namespace KNmReintBD
{
    #region ////////// Interface IKNmReint
    /// <summary>
    /// COM clients bind to this interface through its Guid, so its member order and signatures form
    /// the contract with them; KNmReint implements every member by forwarding to the service.
    /// </summary>
    [ComVisible(true)]
    [Guid("C6773712-FE4C-402A-84B1-BA298AA61706")]
    public interface IKNmReint
    {
        /// <summary>
        /// Every other member uses the channel that this call builds, so it has to run first; both
        /// values are passed to ServiceWrapper as received and kept for reconnection.
        /// </summary>
        void Set_Appserver(string valueA,string valueB);

        /// <summary>
        /// Returns the service's login code; on a channel failure or a timeout it returns 0 with
        /// output 0 instead of throwing.
        /// </summary>
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
    #endregion

    #region ///////// Classe KNmReint
    /// <summary>
    /// AutoDual makes the runtime generate a class interface holding every public member, and
    /// late-bound COM clients create the object by this ProgId.
    /// </summary>
    [ComVisible(true)]
    [ProgId("KNmReintBD.KNmReint")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("7BBC1872-5B5E-4B0E-95A6-D4E33936C870")]
    public class KNmReint : IKNmReint, IAppServer, IDisposable
    {
        /// <summary>
        /// Current channel to the service; Set_Appserver replaces it, and it is cast to
        /// IClientChannel for Abort, Close and State.
        /// </summary>
        IKNmReintWCF com;
        /// <summary>
        /// Text sent to the COM caller for communication failures and timeouts that are not
        /// retried, placed after the exception's type name.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Input of the last ProgramLogin call, which InicializaServer replays to log in again on a
        /// new channel; it is null until ProgramLogin has run.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; a boxed int here means that login hit a
        /// channel failure or a timeout.
        /// </summary>
        private object g_data_out = null;
        /// <summary>
        /// Error text of the replayed login, used as the message of the COMException that
        /// InicializaServer throws.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint values from the last Set_Appserver call, which InicializaServer reuses to build
        /// a fresh channel.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        
        // En el momento de utilizar el método ProgramLogin, este guarda los valores asociados a la concaccion del appserver
        // para que en caso de que se reinicie el mismo se recupere la conaccion.
        private void InicializaServer()
        {
            // The failed channel is replaced before the login is repeated; this depends on
            // Set_Appserver and ProgramLogin having run earlier, because their saved values are
            // reused here.
            Set_Appserver(g_valueA,g_valueB);
            // A return of 1 from login, or the 0 with output 0 that ProgramLogin gives when the
            // channel fails, raises its error text. Otherwise the caller retries its request.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
                throw new COMException(g_Txterror);
        }
               
        public void Set_Appserver(string valueA,string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;

            // The previous channel is released before it is replaced.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Every later call goes through this new channel, and the values stored just above let
            // InicializaServer repeat this exact step.
            com = new ServiceWrapper<IKNmReintWCF>(valueA, valueB).Channel;
            
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region Métodos dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <remarks>
        /// Cierre de la comunicación con el servidor.
        /// </remarks>
        public void Dispose()
        {
            //por lo menos en mda de batch se demora mucho en deshabilitarse la consola mientras se ejecuta esto
            //lo cual produce el error de HRESULT: 0x800706F4
            if (com != null)
            {
                // A faulted channel cannot be closed gracefully, so it is only aborted, and
                // Dispose returns without trying Close.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                    return;
                }
                try
                {
                    ((IClientChannel)com).Close();
                }
                catch (Exception)
                {
                    // A Close that fails still releases the channel.
                    ((IClientChannel)com).Abort();
                    // The Close error still reaches the caller after the abort.
                    throw;
                }
            }
        }
        #endregion



        #region "IAppServer Members"
        /// <summary>
        /// Reconnects and repeats the call once for both CommunicationException and
        /// TimeoutException; the repeated call sits outside the try, so an exception it raises
        /// reaches the COM caller without being wrapped in COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object valoresSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, which COM sees as a Null Variant
                // rather than an Empty one.
                if(valoresSalida == null)
                    return DBNull.Value;
                else
                    return valoresSalida;
            }
            catch (FaultException fex)
            {
                // FaultException derives from CommunicationException, so this catch has to stay
                // ahead of that one; service-side faults are reported with their message and are
                // never retried.
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                //En el caso de que se reinicie el disponibilizador el método toma una nueva conección
                //mediante los datos guardados en el método ProgramLogin y realiza el método
                //que se estaba llamando.
                InicializaServer();
                object valoresSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (valoresSalida == null)
                    return DBNull.Value;
                else
                    return valoresSalida;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object valoresSalida = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (valoresSalida == null)
                    return DBNull.Value;
                else
                    return valoresSalida;
            }
            catch (Exception e)
            {
                // Every other exception becomes a COMException whose message starts with the
                // exception's full type name; this includes NullReferenceException when
                // Set_Appserver has not run.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        //Realizar la misma operación que IAppServer.GetRecords.
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is DBNull)
                Params = "";

            // The contract takes Params as object[], so the Variant is normalized: DBNull becomes
            // "" and then the array [""], a string "x" becomes ["x"], and an object[] is passed as
            // it is.
            object[] lsttmp;
            if (Params is object[] && !(Params is DBNull))
            {
                lsttmp = (object[])Params;
            }
            else
            {
                lsttmp = new object[1];
                lsttmp[0] = Params;
            }

            try
            {
                object valoresSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lsttmp, ref OwnerData);

                //Se limpia el valor de salida por referencia.
                //Cambiamos el valor por referencia lsttmp por Params, para que no rompa la interfáz con el VB6
                //El vb6 está esperando que Params(dato de salida) venga como una cadena y no como un arreglo
                Params = "";
                
                // Only the return value carries data back; whatever the service wrote into lsttmp
                // is dropped.
                return valoresSalida;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                //En el caso de que se reinicie el disponibilizador el método toma una nueva conección
                //mediante los datos guardados en el método ProgramLogin y realiza el método
                //que se estaba llamando.
                InicializaServer();
                
                object valoresSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lsttmp, ref OwnerData);

                //Se limpia el valor de salida por referencia.
                Params = "";
                return valoresSalida;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object valoresSalida = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lsttmp, ref OwnerData);

                //Se limpia el valor de salida por referencia.
                Params = "";
                return valoresSalida;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        
        /// <summary>
        /// Unlike AS_ApplyUpdates, this retries only on CommunicationException; a timeout is
        /// reported as an error.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lsttmp;
            // Data must be DBNull or an object[]: the cast runs before the try, so any other type
            // raises InvalidCastException directly to the caller. DBNull is sent as the
            // one-element array [""].
            if (!(Data is DBNull))
            {
                lsttmp = (object[])Data;
            }
            else
            {
                lsttmp = new object[1];
                lsttmp[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, lsttmp);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, lsttmp);
            }
            catch (TimeoutException toex)
            {
                // The message is the type name followed directly by Message with no separator,
                // whereas the Cross-Talk methods put two spaces between them.
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same pattern as AS_DataRequest: on CommunicationException it reconnects and asks once
        /// more; a timeout ends in an error.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so the value the service returns for it comes back to
        /// the COM caller.
        /// </summary>
        public object AS_GetParams(string ProviderName,ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName,ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Row is forwarded as received, without the DBNull or array normalization that
        /// AS_DataRequest applies.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This is the one IAppServer member with no reconnect: a CommunicationException is
        /// reported with its own message and nothing is repeated.
        /// </summary>
        public void AS_Execute(string ProviderName,string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message); 
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }
        #endregion

        #region "Métodos Cross-Talk" 
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast and the service call, so the input is kept for
                // InicializaServer even when this login fails.
                g_data_in = p_data_in;
                // Convert input data to object
                object[] pDatosIn = (object[])p_data_in;    //transforma el arreglo Variant del VB en un objeto (object)

                //Envia el objeto y obtiene un arreglo de estructura que retorna el servicio
                object[] pDatosOut = null;
                // The return code passes through unchanged; InicializaServer treats 1 as a failed
                // login.
                int pRetorno = com.ProgramLogin(pDatosIn, out pDatosOut, out p_txtError);

                //Envía el objeto con los datos de retorno y lo transforma en un arreglo Variant para enviarlo al exe
                p_data_out = pDatosOut;

                // Retorno.  
                return pRetorno;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                // Return data.
                p_data_out = 0;
                // The error is returned through the out parameter rather than thrown;
                // InicializaServer recognizes the output 0 and raises it.
                p_txtError = cex.Message;

                // Retorno.  
                return 0;
            }
            catch (TimeoutException toex)
            {
                // A timeout is handled like a channel failure: output 0, the message in
                // p_txtError, and a return of 0.
                p_data_out = 0;
                p_txtError = toex.Message;

                // Retorno.  
                return 0;
            }
            catch (Exception ex)
            {
                // Error.
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// No reconnect here: channel failures and timeouts become COMException with the inactivity
        /// text. pDataIN must be DBNull or an object[], because its cast runs before the try.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatosIn;
            if (pDataIN is DBNull)
            {
                // DBNull is sent as [""], so the service always receives an array.
                pDatosIn = new object[1];
                pDatosIn[0] = "";
            }
            else
            {
                pDatosIn = (object[])pDataIN;
            }


            try
            {
                object[] pDatosOut = null;
                int pReturn = com.Generic(pDatosIn, out pDatosOut);

                pDataOUT = pDatosOut;

                return pReturn;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date; every failure becomes a COMException whose type name and
        /// message are separated by two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


	    /// <summary>
	    /// Forwarded with no retry, and errors are formatted the same way as in
	    /// BuscarFechaServidor.
	    /// </summary>
	    public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Here the cast runs inside the try, so a non-array pArrPrograma becomes a COMException;
        /// pDataOUT is assigned only on success, since every failure path throws.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDatosIn = (object[])pArrPrograma;
                
                object[] pDatosOut = null;
                com.BuscarPathProgramaArreglo(pDatosIn, pStParams, pStTipUsua, pStCodUsua, out pDatosOut);
                
                // Return data.  
                pDataOUT = pDatosOut;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Returns the service's result for the array, with the same error mapping as
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pDatosIn = (object[])pDataIN;
                return com.GenerarRMT(pDatosIn);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// A non-array pDataIN, DBNull included, ends in a COMException naming
        /// System.InvalidCastException.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pDatosIn = (object[])pDataIN;
                com.AsignaEmpresa(pDatosIn);
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException cex)
            {
                throw new COMException(cex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException toex)
            {
                throw new COMException(toex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region "Métodos específicos de KNomina"
        /// <summary>
        /// Like AS_ApplyUpdates, this reconnects and repeats once for both CommunicationException
        /// and TimeoutException; pStError holds the service's error text from whichever call
        /// returned.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            Object[] pDatosOut;

            try
            {
                // The retry paths cast pDataIN again, and the retried call fills pDatosOut anew, so
                // the first attempt's partial output is never returned.
                Object[] pDatosIn = (Object[])pDataIN;
                int valorRetorno = com.EjecutarSQL(pDatosIn, out pDatosOut, out pStError);

                pDataOUT = pDatosOut;

                return valorRetorno;
            }
            catch (FaultException fex)
            {
                throw new COMException(fex.Message);
            }
            catch (CommunicationException)
            {
                //En el caso de que se reinicie el disponibilizador el método toma una nueva conección
                //mediante los datos guardados en el método ProgramLogin y realiza el método
                //que se estaba llamando.
                InicializaServer();

                Object[] pDatosIn = (Object[])pDataIN;

                int valorRetorno = com.EjecutarSQL(pDatosIn, out pDatosOut, out pStError);

                pDataOUT = pDatosOut;

                return valorRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] pDatosIn = (Object[])pDataIN;

                int valorRetorno = com.EjecutarSQL(pDatosIn, out pDatosOut, out pStError);

                pDataOUT = pDatosOut;

                return valorRetorno;
            }
            catch (Exception ex)
            {
                // This also covers the InvalidCastException from a non-array pDataIN, which always
                // fails at the first cast, before any retry path is reached.
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
    }
    #endregion
}
