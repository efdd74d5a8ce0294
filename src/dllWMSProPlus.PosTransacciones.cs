/*
 * Wraps point-of-sale and catalog operations so that each one runs a single stored procedure of
 * the same name and returns its result set as JSON text. Every method follows the same path. It
 * decrypts the stored login password and builds an encrypted SQL Server connection string from the
 * class's server, database and login fields. It then loads positional parameters into a
 * clsStoredProcedure bound to a new SqlConnection, executes the procedure, writes two trace
 * entries, closes the connection and serializes the returned DataSet. A failure inside the try
 * block is not rethrown: it is traced, passed to GrabaError and returned as a string of the form
 * ERROR[message]. Calls share only the class-level connection fields.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Security;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Registers a card payment for one transaction of a POS session. It sends the amount, the
        /// commission flag and percentage, and the extra rows of poDS flattened into a single XML
        /// string. The commission values go through exactly as received, so any arithmetic on them
        /// happens inside the procedure. The eight leading parameters, except Id_Usuario, are used
        /// only for tracing and never reach the procedure.
        /// </summary>
        public string posGenerarPagoTarjeta_PinPadExterno_pUP(Int32 Id_Usuario,
            Int32 pAmbiente,
            string pUsuario, string pClave,
            Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
            Int32 pId_SesionPOS, Int32 pId_Transaccion, decimal pImp_Pago, Int32 pBit_ComisionPagaCliente, decimal pPorc_Comision, DataSet poDS)
        {
            // Stays empty on success and is only filled in the catch block, where it becomes both
            // the logged text and the return value.
            string lcError = string.Empty;
            // Defaults to an empty string, so this variable has a value even if GetXml is never
            // reached.
            string poDataXML = string.Empty;
            DataSet lrDataSet = new DataSet();
            // Created with no connection string. The same object is handed to lSP right away and
            // gets its connection string inside the try, before exec runs.
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);


            // Decryption runs outside the try block. If it throws, the exception goes straight to
            // the caller as an exception instead of an ERROR[...] string, and nothing is traced or
            // logged.
            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            // Encrypt=True with TrustServerCertificate=False makes SqlClient require TLS and
            // validate the server certificate. A certificate that does not validate makes the call
            // fail, and that failure comes back through the catch as an ERROR[...] string.
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                // DataSet.GetXml serializes every table of poDS into one XML document. Because the
                // call is inside the try, a null poDS becomes a NullReferenceException that is
                // returned as an ERROR[...] string rather than thrown.
                poDataXML = poDS.GetXml();
                lSP.reset();

                // No parameter names are given, so the order of these add calls is the only thing
                // that matches each value to the procedure's parameters. Inserting or reordering
                // one shifts all the values after it.
                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                lSP.parametros.add(pImp_Pago);
                lSP.parametros.add(pBit_ComisionPagaCliente);
                lSP.parametros.add(pPorc_Comision);
                lSP.parametros.add(poDataXML);
                // The DataSet that exec returns replaces the empty one created above, and that is
                // the set serialized to JSON below.
                lrDataSet = lSP.exec("posGenerarPagoTarjeta_PinPadExterno_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                // Both trace calls run after the procedure has already executed. If either one
                // throws, the catch block runs and the caller gets an ERROR[...] string even
                // though the procedure's work is done.
                GrabaTrace(pUsuario, lSP.sql, 1);
                // There is no using or finally block, so the connection is closed only here on
                // success or in the catch when it is still open.
                lConn.Close();

                // Newtonsoft writes a DataSet as one JSON object with a property per table name,
                // each holding an array of row objects. A procedure that returns no result set
                // therefore produces an empty object.
                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                // For example, an exception with message "Timeout expired" produces "ERROR[Timeout
                // expired]". Callers can only tell this apart from a JSON result by looking at the
                // text.
                lcError = "ERROR[" + ex.Message + "]";

                // The state check avoids closing a connection that never opened, such as when the
                // failure happened before or during opening.
                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                // This is the failure form of the session trace. It carries the same sql text plus
                // a true flag and the error string, so failed calls are recorded alongside
                // successful ones.
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                // The error is logged as well as traced before being returned, and no exception
                // leaves the method from here.
                GrabaError(lcError);
                return lcError;
            }
        }

        /// <summary>
        /// Records a partial cash withdrawal of pImp_Retiro from a POS session. Only the user, the
        /// session and the amount reach the procedure, with no transaction id. The amount is passed
        /// unchecked, so zero or negative values are left for the procedure to accept or reject.
        /// </summary>
        public string posGenerarRetiroParcial_pUP(Int32 Id_Usuario,
            Int32 pAmbiente,
            string pUsuario, string pClave,
            Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
            Int32 pId_SesionPOS, decimal pImp_Retiro)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            // The helper receives the connection before its connection string is set, so the
            // assignment inside the try must happen before exec.
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            // As in every method here, this decryption sits outside the try, so its exceptions
            // escape to the caller untranslated.
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";




            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pImp_Retiro);
                // Three positional values, in the order user, session, amount. The procedure's
                // result is returned whatever it contains, including a DataSet with no tables.
                lrDataSet = lSP.exec("posGenerarRetiroParcial_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                // Closing after the trace calls means the connection stays open while both trace
                // entries are written.
                lConn.Close();

                // The JSON text is the only success output. No field of the class is changed by
                // this call.
                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                // Exception messages are wrapped verbatim, so any text the server or driver
                // includes in the message reaches the caller.
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                // Returned as an ordinary string, so a caller that parses every result as JSON has
                // to check for the ERROR[ prefix first.
                return lcError;
            }
        }

        /// <summary>
        /// Asks the procedure for a POS session for a cash-register machine named by
        /// pNom_Equipo_Caja. pNom_Equipo is a different value: it describes the calling machine and
        /// goes only to the trace calls. Whatever the procedure returns reaches the caller only
        /// inside the serialized DataSet.
        /// </summary>
        public string posGenerarSesion_pUP(Int32 Id_Usuario,
                 Int32 pAmbiente,
                 string pUsuario, string pClave,
                 Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
                 string pNom_Equipo_Caja)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            // A new helper and connection are built on every call. Nothing from a previous call is
            // reused except the class-level server, database and login fields.
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                // The register name is passed as given. An empty or null string is not replaced
                // here, and the procedure decides what to do with it.
                lSP.parametros.add(pNom_Equipo_Caja);
                // The procedure name string must match the database object exactly, because it is
                // the only link between this method and the SQL side.
                lrDataSet = lSP.exec("posGenerarSesion_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                // On this path the connection was opened by the helper, not by this method, and it
                // is closed here after tracing.
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                // Same error format as the other methods: the message is wrapped in ERROR[ and ],
                // with nothing else added.
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }


        }

        /// <summary>
        /// Asks for a transaction inside an existing POS session, sending only the user and session
        /// ids. Any identifier the procedure creates comes back inside the JSON and must be read
        /// from there by later calls that take pId_Transaction.
        /// </summary>
        public string posGenerarTransaccion_pUP(Int32 Id_Usuario,
             Int32 pAmbiente,
             string pUsuario, string pClave,
             Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
             Int32 pId_SesionPOS)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                // The session id is sent without any local check. A zero or unknown id is left for
                // the procedure to reject.
                lSP.parametros.add(pId_SesionPOS);
                // A null result from exec would still be serialized below; Newtonsoft writes a
                // null DataSet as the JSON literal null.
                lrDataSet = lSP.exec("posGenerarTransaccion_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                // The trace call records the sql text the helper holds after exec, so it reflects
                // this procedure call.
                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                // GrabaError receives the same wrapped string that is returned, so the log and the
                // caller see identical text.
                GrabaError(lcError);
                return lcError;
            }


        }
        /// <summary>
        /// Removes a quantity of one SKU from a transaction in a POS session. Its five positional
        /// values (user, session, transaction, SKU, quantity) have the same shape and order as
        /// posRegistrarCompra_pUP, so the two calls differ only in which procedure they name.
        /// </summary>
        public string posQuitarCantidadTransaccion_pUP(Int32 Id_Usuario,
              Int32 pAmbiente,
              string pUsuario, string pClave,
              Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
              Int32 pId_SesionPOS, Int32 pId_Transaccion, Int32 pId_Num_SKU,
              decimal pCantidad)

        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                lSP.parametros.add(pId_Num_SKU);
                // Quantity is a decimal, so fractional amounts pass through. Zero or negative
                // values are not filtered here.
                lSP.parametros.add(pCantidad);
                // Any stock or total checks belong to the procedure. This method only relays its
                // result or its error.
                lrDataSet = lSP.exec("posQuitarCantidadTransaccion_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                // The catch reads the connection state because the failure may have happened at
                // any point, including inside exec after the connection opened.
                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }


        }

        /// <summary>
        /// Fetches a transaction of a POS session by session and transaction id and returns
        /// whatever result sets the procedure produces, serialized as JSON.
        /// </summary>
        public string posRecuperarTransaccion_pUP(Int32 Id_Usuario,
                     Int32 pAmbiente,
                     string pUsuario, string pClave,
                     Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,

                     Int32 pId_SesionPOS, Int32 pId_Transaccion)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                // Transaction id follows session id, the same order used by the other transaction
                // methods in this class.
                lSP.parametros.add(pId_Transaccion);
                lrDataSet = lSP.exec("posRecuperarTransaccion_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                // Read-style calls are traced exactly like changing ones, so every procedure call
                // leaves both trace entries.
                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                // On failure the caller receives only the wrapped message. No partial DataSet is
                // returned even if exec had produced one before a later step failed.
                return lcError;
            }


        }

        /// <summary>
        /// Adds a quantity of a SKU to a transaction, with the same parameters in the same order as
        /// posQuitarCantidadTransaccion_pUP. Swapping the procedure name between the two would
        /// silently reverse the effect.
        /// </summary>
        public string posRegistrarCompra_pUP(Int32 Id_Usuario,
            Int32 pAmbiente,
            string pUsuario, string pClave,
            Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
            Int32 pId_SesionPOS, Int32 pId_Transaccion, Int32 pId_Num_SKU, decimal pCantidad)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                lSP.parametros.add(pId_Num_SKU);
                // The decimal quantity goes through unchanged. A value such as 1.5 reaches the
                // procedure as 1.5, with no rounding here.
                lSP.parametros.add(pCantidad);
                lrDataSet = lSP.exec("posRegistrarCompra_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                // GrabaTrace gets the user login and sql text; its third argument is passed as 1
                // in every call in this class.
                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }


        }


        /// <summary>
        /// Sets the opening cash amount of a POS session to pImp_Inicial_CajaPOS. The method does
        /// not check whether an amount was already set; that rule, if any, is enforced by the
        /// procedure.
        /// </summary>
        public string posSaldoInicialCaja_pUP(Int32 Id_Usuario,
            Int32 pAmbiente,
            string pUsuario, string pClave,
            Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
            Int32 pId_SesionPOS, decimal pImp_Inicial_CajaPOS)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                // Decimal keeps the exact amount as given. For example 1500.50 is sent as 1500.50,
                // not converted through a floating-point type.
                lSP.parametros.add(pImp_Inicial_CajaPOS);
                lrDataSet = lSP.exec("posSaldoInicialCaja_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                // Same guarded close as elsewhere, needed because the success-path Close was
                // skipped when the exception was thrown.
                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }

        }


        /// <summary>
        /// Marks or queries a transaction as in process, using only the user, session and
        /// transaction ids. The result is returned as JSON like every other call here.
        /// </summary>
        public string posTransaccionEnProceso_pUP(Int32 Id_Usuario,
            Int32 pAmbiente,
            string pUsuario, string pClave,
            Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
            Int32 pId_SesionPOS, Int32 pId_Transaccion)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                // The procedure name carries the whole meaning of this call, since its parameters
                // are identical to those of the recover, cancel and finish methods.
                lrDataSet = lSP.exec("posTransaccionEnProceso_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                // Returned without rethrowing, so a caller sees success or failure only through
                // the returned text.
                return lcError;
            }

        }
        /// <summary>
        /// Ends a transaction as cancelled. Its parameters match posTransaccionTerminarOK_pUP
        /// exactly, so the method name chosen by the caller is the only thing that decides between
        /// cancel and successful finish.
        /// </summary>
        public string posTransaccionTerminarCancelada_pUP(Int32 Id_Usuario,
               Int32 pAmbiente,
               string pUsuario, string pClave,
               Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
               Int32 pId_SesionPOS, Int32 pId_Transaccion)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                // Whether an already finished or cancelled transaction can be cancelled again is
                // decided by the procedure. This method sends the ids regardless.
                lrDataSet = lSP.exec("posTransaccionTerminarCancelada_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                // Failure reporting is identical to the other methods: traced, logged, then
                // returned as ERROR[message].
                return lcError;
            }

        }
        /// <summary>
        /// Ends a transaction as successfully completed, sending user, session and transaction ids
        /// in that order.
        /// </summary>
        public string posTransaccionTerminarOK_pUP(Int32 Id_Usuario,
               Int32 pAmbiente,
               string pUsuario, string pClave,
               Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
               Int32 pId_SesionPOS, Int32 pId_Transaccion)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pId_SesionPOS);
                lSP.parametros.add(pId_Transaccion);
                // Any completion rules, such as required payments, are outside this method. It
                // only forwards the ids and relays the procedure's result.
                lrDataSet = lSP.exec("posTransaccionTerminarOK_pUP");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                // The serialized result is returned as is, with no checks on which tables or
                // columns it contains.
                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }

        }


        /// <summary>
        /// Searches item codes by up to three description strings and two Int32 flags. The flags
        /// are sent as integers exactly as given, so any value, not only 0 or 1, reaches the
        /// procedure.
        /// </summary>
        public string BuscarCodigo_pUP(Int32 Id_Usuario,
                                 Int32 pAmbiente,
                             string pUsuario, string pClave,
                             Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
                             string pDescripcion, string pDescripcion_C1, string pDescripcion_C2,
                             Int32 pBit_SubEnsamble, Int32 pBit_Ensamble)
        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                // The three description strings are passed without trimming or null replacement,
                // in the order main, C1, C2.
                lSP.parametros.add(pDescripcion);
                lSP.parametros.add(pDescripcion_C1);
                lSP.parametros.add(pDescripcion_C2);
                lSP.parametros.add(pBit_SubEnsamble);
                lSP.parametros.add(pBit_Ensamble);
                lrDataSet = lSP.exec("BuscarCodigo_pUP ");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                // Search calls are traced the same way as calls that change data.
                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }

        }

        /// <summary>
        /// Searches with the same three description strings as BuscarCodigo_pUP but without the two
        /// flags, through a separate procedure.
        /// </summary>
        public string BuscarCodigo_Ensamble_pUP(Int32 Id_Usuario,
                              Int32 pAmbiente,
                             string pUsuario, string pClave,
                             Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
                             string pDescripcion, string pDescripcion_C1, string pDescripcion_C2)

        {
            string lcError = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);

            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {

                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pDescripcion);
                lSP.parametros.add(pDescripcion_C1);
                lSP.parametros.add(pDescripcion_C2);
                // Only four positional values are sent, so this procedure's parameter list must
                // start with user followed by the three descriptions.
                lrDataSet = lSP.exec("BuscarCodigo_Ensamble_pUP ");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }

        }

        /// <summary>
        /// Sends an operation code, folio, code, type, supplier, client, three dates, destination
        /// and the XML of poDS to the purchase-order procedure. The dates are strings passed
        /// unparsed, so their format is whatever the caller supplies and is interpreted only by the
        /// database.
        /// </summary>
        public string cat_Orden_Compra_pUP(Int32 Id_Usuario,
                         Int32 pAmbiente,
                       string pUsuario, string pClave,
                       Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base,
                       string pCve_Operacion, Int32 pId_Fol_OC, string pId_Cve_OC,
                       Int32 pStipo, Int32 pId_Num_Prov, Int32 pId_Num_Cliente,
                       string pFec_OC, string pFec_IniOC, string pFec_FinOC,
                       Int32 pId_Num_Destino, DataSet poDS)
        {
            string lcError = string.Empty;

            string poDataXML = string.Empty;
            DataSet lrDataSet = new DataSet();
            SqlConnection lConn = new SqlConnection();
            clsStoredProcedure lSP = new clsStoredProcedure(lConn);



            Cipher cipher = new Cipher();
            string lClave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos;
            connectionString += ";uid=" + lusuario_log + ";pwd=" + lClave;
            connectionString += ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                // Unlike the card-payment method, GetXml runs before the connection string is set,
                // so a null poDS fails before any database work and is returned as an ERROR[...]
                // string.
                poDataXML = poDS.GetXml();


                lConn.ConnectionString = connectionString;

                lSP.reset();

                lSP.parametros.add(Id_Usuario);
                lSP.parametros.add(pCve_Operacion);
                lSP.parametros.add(pId_Fol_OC);
                lSP.parametros.add(pId_Cve_OC);
                lSP.parametros.add(pStipo);
                lSP.parametros.add(pId_Num_Prov);
                lSP.parametros.add(pId_Num_Cliente);

                // These three date strings go to the procedure as text. Converting them, and
                // rejecting formats it cannot read, happens on the SQL side.
                lSP.parametros.add(pFec_OC);
                lSP.parametros.add(pFec_IniOC);
                lSP.parametros.add(pFec_FinOC);

                lSP.parametros.add(pId_Num_Destino);
                // The XML goes last, after the twelve other positional values counted from
                // Id_Usuario. Adding a parameter anywhere before it shifts its position.
                lSP.parametros.add(poDataXML);
                lrDataSet = lSP.exec("cat_Orden_Compra_pUP ");




                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                   lSP.sql
                    );

                GrabaTrace(pUsuario, lSP.sql, 1);
                lConn.Close();

                string json = JsonConvert.SerializeObject(lrDataSet);
                return json;

            }
            catch (Exception ex)
            {
                // Errors from an XML or date conversion inside the procedure arrive here as an
                // ordinary exception message and are wrapped like any other failure.
                lcError = "ERROR[" + ex.Message + "]";

                if (lConn.State == System.Data.ConnectionState.Open) lConn.Close();
                Graba_Sesion_Trace(
                    Id_Usuario,
                    pAmbiente,
                    pUsuario, pClave,
                    pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base,
                     lSP.sql, true, lcError
                    );
                //  Graba Traceo de SP's y funciones utilizados por el Sistema
                GrabaTrace(pUsuario, lSP.sql, 1, true, lcError);
                GrabaError(lcError);
                return lcError;
            }

        }

    }
}
