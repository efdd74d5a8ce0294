/*
 * Each public method runs one SQL Server stored procedure and returns its result sets as a JSON
 * string. Every method follows the same path. It decrypts the login password held in lclave_log
 * and builds a connection string from lservidor, lbasedatos and lusuario_log. It then wraps a new
 * SqlConnection in a clsStoredProcedure, adds Id_Usuario and then the method's own arguments, and
 * executes. After that it writes the session and trace records, closes the connection and
 * serializes the DataSet. If anything throws inside the try, the method logs the failure through
 * Graba_Sesion_Trace, GrabaTrace and GrabaError and returns "ERROR[message]" instead of JSON.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
namespace wmsProPlus
{
    public partial class dllWMSProPlus

    {
        /// <summary>
        /// Runs AvanceReciboMciaDestino_pUP with Id_Usuario as its only argument. The session
        /// values pAmbiente through Forma_Base are never sent to the procedure; they only feed
        /// Graba_Sesion_Trace. Callers must check the result: a string starting with "ERROR[" is a
        /// failure, and anything else is the serialized DataSet. No check is made here on
        /// Id_Usuario, so zero or negative ids go to the procedure unchanged.
        /// </summary>
        public string AvanceReciboMciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {

            // Only the catch block assigns this, so on success it stays empty and is never
            // returned.
            string resultado = string.Empty;
            // This empty DataSet is replaced by whatever exec returns. If exec throws, it is
            // simply discarded and never serialized.
            DataSet cds = new DataSet();
            // The connection is created without a connection string so the wrapper can be built
            // around it first. The string is assigned inside the try.
            SqlConnection cnn = new SqlConnection();
            // The wrapper is created before the try because the catch block reads
            // cStoredProcedure.sql and needs this object to exist even when the failure happens
            // early.
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            // Decryption and the connection-string concatenation below run outside the try. An
            // exception from either one reaches the caller directly instead of becoming an
            // ERROR[...] result, and no trace or error record is written for it.
            string clave = cDec2.Decrypt(lclave_log);
            // With Encrypt=True and TrustServerCertificate=False, SqlClient requires an encrypted
            // channel and validates the server certificate. If the certificate does not validate,
            // the connection attempt throws inside the try and the method returns ERROR[...].
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                // Clears the wrapper's parameter list before any add, so only the values added
                // below reach this procedure.
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                // exec receives only the procedure name; the connection came in through the
                // constructor and the values through parametros. The DataSet it returns may hold
                // several tables, and all of them end up in the JSON.
                cds = cStoredProcedure.exec("AvanceReciboMciaDestino_pUP");
                // Both trace writes run before cnn.Close. If either one throws, control jumps to
                // the catch, which closes the still-open connection and writes the trace records a
                // second time with the error flag set.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                // Newtonsoft writes a DataSet as a JSON object with one property per table, each
                // holding an array of row objects. A procedure that returns two result sets
                // therefore gives two properties. A serialization exception still lands in the
                // catch, after the connection is already closed.
                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                // Example: an exception whose Message is "Timeout expired" produces "ERROR[Timeout
                // expired]". This prefix is the only thing that separates a failure from the JSON,
                // which begins with "{".
                resultado = "ERROR[" + error.Message + "]";
                // Close is called only when the connection reports Open. A failure that happened
                // before any connection was made therefore skips it.
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                // The trailing true and resultado mark the same session record as failed and
                // attach the message. The sql value is whatever the wrapper held when the
                // exception occurred, which may be from before exec ran.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                // GrabaError gets only the message text. The user, session and statement context
                // were recorded by the two trace calls above.
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs ConsultarReciboMciaDestino_AcuseRecibo_pUP with Id_Usuario alone, using the same
        /// steps as AvanceReciboMciaDestino_pUP. Only the procedure name differs, so the shape of
        /// the returned JSON depends entirely on the tables that procedure returns.
        /// </summary>
        public string ConsultarReciboMciaDestino_AcuseRecibo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cds = cStoredProcedure.exec("ConsultarReciboMciaDestino_AcuseRecibo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                // The DataSet is an in-memory copy, so closing here does not affect the
                // serialization below.
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                // Because there is no finally block, this check and the Close in the try are the
                // only two places the connection gets closed.
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs GenerarReAbrirReciboMciaDestino_pUP with two values: Id_Usuario, then
        /// pId_Fol_Recibo. The add calls pass no parameter names, so the order of the calls is the
        /// only thing that decides which procedure argument each value fills.
        /// </summary>
        public string GenerarReAbrirReciboMciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                // This value is added second. Swapping it with the line above would send the folio
                // in the slot meant for the user id.
                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                // The procedure name is a literal that must match the database object. Renaming
                // the method does not change which procedure is called.
                cds = cStoredProcedure.exec("GenerarReAbrirReciboMciaDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs GenerarAcuseReciboMciaDestino_pUP with Id_Usuario, then pId_Fol_Recibo, in that
        /// order. The argument list and handling match GenerarReAbrirReciboMciaDestino_pUP; only
        /// the procedure name differs.
        /// </summary>
        public string GenerarAcuseReciboMciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cds = cStoredProcedure.exec("GenerarAcuseReciboMciaDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                // This Close runs only after both success trace writes have completed.
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs AcuseReciboMciaDestino_pUP with Id_Usuario, then pId_Fol_Recibo. It is not related
        /// to GenerarAcuseReciboMciaDestino_pUP in this code: each method opens its own connection,
        /// and neither calls the other.
        /// </summary>
        public string AcuseReciboMciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                // Each call builds and discards its own connection and wrapper, so no parameter or
                // connection state carries over from an earlier method call.
                cds = cStoredProcedure.exec("AcuseReciboMciaDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs CanelarTarimaCodigoReciboDestino_pUP with four integers in this order: Id_Usuario,
        /// pId_Fol_Recibo, pId_Fol_Tarima, pId_Num_SKU. All three trailing ids have the same type,
        /// so the compiler cannot catch a swapped call order. Only the sequence of adds keeps each
        /// one in its intended position.
        /// </summary>
        public string CanelarTarimaCodigoReciboDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo,
              int pId_Fol_Tarima,
              int pId_Num_SKU)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cStoredProcedure.parametros.add(pId_Fol_Tarima);

                // pId_Num_SKU is added last and must stay in fourth position.
                cStoredProcedure.parametros.add(pId_Num_SKU);

                cds = cStoredProcedure.exec("CanelarTarimaCodigoReciboDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs AcuseRecibo_Impresion_MciaDestino_pUP with Id_Usuario, then pId_Fol_Recibo.
        /// Whatever the procedure returns is passed back as JSON; no formatting happens in this
        /// method.
        /// </summary>
        public string AcuseRecibo_Impresion_MciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cds = cStoredProcedure.exec("AcuseRecibo_Impresion_MciaDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                // The connection may still be open here if exec succeeded and a later step threw.
                // The state check ensures it is closed before the error is logged.
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Cap_March_Valida_Folio with Id_Usuario, then pId_Fol_Recibo. Any outcome the
        /// procedure reports as rows comes back inside the JSON, not as an ERROR[...] string. Only
        /// exceptions take the error path.
        /// </summary>
        public string emu_rd_Cap_March_Valida_Folio(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                // A procedure that returns no result set still yields a DataSet, which serializes
                // to an object with no table properties.
                cds = cStoredProcedure.exec("emu_rd_Cap_March_Valida_Folio");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Cap_March_Grabar_Marchamo with four values in order: Id_Usuario,
        /// pId_Fol_Recibo, pEstado, pCve_Marchamo. pCve_Marchamo is the only string argument sent
        /// to a procedure in this file. Null or empty values are passed on unchanged, because this
        /// method makes no check.
        /// </summary>
        public string emu_rd_Cap_March_Grabar_Marchamo(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo,
              int pEstado,
              string pCve_Marchamo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cStoredProcedure.parametros.add(pEstado);

                // Added fourth, after the integer pEstado. Its position, not its type, decides
                // which procedure argument receives it.
                cStoredProcedure.parametros.add(pCve_Marchamo);

                cds = cStoredProcedure.exec("emu_rd_Cap_March_Grabar_Marchamo");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Cap_March_Finalizar_Captura with Id_Usuario, then pId_Fol_Recibo. Calling it
        /// twice for the same folio sends the same two values twice. Whether the repeat is accepted
        /// is up to the procedure.
        /// </summary>
        public string emu_rd_Cap_March_Finalizar_Captura(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cds = cStoredProcedure.exec("emu_rd_Cap_March_Finalizar_Captura");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                // The session record is written even on failure, so each call leaves one success
                // or one failure entry. The exception is a trace write failing on the success
                // path, which leaves a second, failed entry.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Rec_Mcia_Valida_Folio with Id_Usuario, then pId_Fol_Recibo. Its arguments
        /// match emu_rd_Cap_March_Valida_Folio; only the procedure name differs.
        /// </summary>
        public string emu_rd_Rec_Mcia_Valida_Folio(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cds = cStoredProcedure.exec("emu_rd_Rec_Mcia_Valida_Folio");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Rec_Mcia_Valida_Tarima with three integers in order: Id_Usuario,
        /// pId_Fol_Recibo, pId_Fol_Tarima.
        /// </summary>
        public string emu_rd_Rec_Mcia_Valida_Tarima(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo,
              int pId_Fol_Tarima)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                // The pallet folio goes third. The receipt folio before it must stay in second
                // place.
                cStoredProcedure.parametros.add(pId_Fol_Tarima);

                cds = cStoredProcedure.exec("emu_rd_Rec_Mcia_Valida_Tarima");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Rec_Mcia_Obtener_Datos_Codigo with Id_Usuario and a decimal code. This is
        /// the only method here whose extra argument is not an int. A 13-digit value such as
        /// 1234567890123 exceeds the int maximum of 2,147,483,647 but fits in a decimal exactly.
        /// </summary>
        public string emu_rd_Rec_Mcia_Obtener_Datos_Codigo(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              decimal pId_Num_CodBarra)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                // The decimal is added with no conversion, so any fractional part the caller
                // supplies is passed on as is.
                cStoredProcedure.parametros.add(pId_Num_CodBarra);

                cds = cStoredProcedure.exec("emu_rd_Rec_Mcia_Obtener_Datos_Codigo");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Rec_Mcia_Grabar_Recibo with six integers in order: Id_Usuario,
        /// pId_Fol_Recibo, pId_Fol_Tarima, pId_Num_SKU, pId_Num_TipoCondicionTarima, pCantidad.
        /// This is the longest parameter list in the file, and every value is an int. A reordered
        /// add would compile and run silently with values in the wrong slots.
        /// </summary>
        public string emu_rd_Rec_Mcia_Grabar_Recibo(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo,
              int pId_Fol_Tarima,
              int pId_Num_SKU,
              int pId_Num_TipoCondicionTarima,
              int pCantidad)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                cStoredProcedure.parametros.add(pId_Fol_Tarima);

                cStoredProcedure.parametros.add(pId_Num_SKU);

                cStoredProcedure.parametros.add(pId_Num_TipoCondicionTarima);

                // pCantidad is sent as given; zero or negative quantities are not rejected here.
                cStoredProcedure.parametros.add(pCantidad);

                // The six values above are passed in a single exec, so everything this method
                // sends goes in one procedure call.
                cds = cStoredProcedure.exec("emu_rd_Rec_Mcia_Grabar_Recibo");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }

        /// <summary>
        /// Runs emu_rd_Fin_Rec_Valida_Folio with Id_Usuario, then pId_Fol_Recibo, following the
        /// same try and catch flow as the other single-folio methods.
        /// </summary>
        public string emu_rd_Fin_Rec_Valida_Folio(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
              string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
              int pId_Fol_Recibo)
        {

            string resultado = string.Empty;
            DataSet cds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cStoredProcedure = new clsStoredProcedure(cnn);
            Security.Cipher cDec2 = new Security.Cipher();
            string clave = cDec2.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectionString;
                cStoredProcedure.reset();
                cStoredProcedure.parametros.add(Id_Usuario);

                cStoredProcedure.parametros.add(pId_Fol_Recibo);

                // After this call, the wrapper's sql property holds the statement that both trace
                // calls below record.
                cds = cStoredProcedure.exec("emu_rd_Fin_Rec_Valida_Folio");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1);
                cnn.Close();

                var json = JsonConvert.SerializeObject(cds);

                return json;
            }
            catch (Exception error)
            {
                resultado = "ERROR[" + error.Message + "]";
                // Closing before the trace calls means the failure records are written without
                // this method's connection still held open.
                if (cnn.State == System.Data.ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cStoredProcedure.sql, true, resultado);
                GrabaTrace(pUsuario, cStoredProcedure.sql, 1, true, resultado);
                GrabaError(resultado);
                return resultado;
            }
        }
    }
}
