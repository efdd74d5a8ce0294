/*
 * Wraps a set of SQL Server stored procedures, one per public method, each procedure sharing its
 * method's name. Every method builds a connection string from the instance fields lservidor,
 * lbasedatos and lusuario_log and the decrypted lclave_log, then binds a clsStoredProcedure helper
 * to a new SqlConnection. It queues only the procedure's own values as parameters, executes the
 * procedure, writes a session trace and a general trace from the helper's sql text, closes the
 * connection and returns the resulting DataSet as JSON. An exception inside the try block becomes
 * an "ERROR[message]" string that is traced with an error flag, passed to GrabaError and returned
 * in place of JSON. Callers therefore tell success from failure by inspecting the returned text,
 * not by catching exceptions.
 */
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;
using System.Data;

namespace wmsProPlus {
    public partial class dllWMSProPlus {

        /// <summary>
        /// Runs emu_BuscarTrabajo_pUP with Id_Usuario, pId_Cnsc_TipoTarea and pId_Tarea, in that
        /// order. The other session arguments (pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
        /// pNom_Equipo, Id_Num_cnxSesion, Forma_Base) are never sent to the procedure and only feed
        /// the two trace calls.
        /// </summary>
        public string emu_BuscarTrabajo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_TipoTarea, int pId_Tarea)
        {
            // Stays empty on the success path. Only the catch block assigns it, with the formatted
            // error text that is then logged and returned.
            String ls_respuesta = String.Empty;
            // Overwritten by the result of exec. If exec fails, control jumps to the catch block,
            // so this initial empty DataSet is never serialized.
            DataSet lds_valores = new DataSet();
            // Created without a connection string so the helper can be bound to it immediately.
            // The string is assigned inside the try block, just before first use.
            SqlConnection lcnn_datos = new SqlConnection();
            // The helper owns the parameter list and records the text of the call in its sql
            // member. Both trace calls read that member afterwards, on the success path and on the
            // failure path.
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            // Decrypt runs before the try block. If it throws, the exception reaches the caller
            // directly instead of becoming an "ERROR[...]" string, and no trace or GrabaError
            // entry is written.
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            // Encrypt=True with TrustServerCertificate=False makes SqlClient require an encrypted
            // channel and validate the server certificate. If the client does not trust that
            // certificate, the connection fails and the failure is reported through the catch
            // block.
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                // Assigned inside the try block, so a malformed string that SqlConnection rejects
                // is reported as an "ERROR[...]" result rather than thrown.
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                // Values are added without names, so the order of the add calls is the only thing
                // pairing each value with a procedure parameter. Here Id_Usuario comes first, the
                // task type second and the task id third; swapping two adds would swap what the
                // procedure receives.
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Cnsc_TipoTarea);
                lsql.parametros.add(pId_Tarea);

                // The DataSet returned by exec replaces the empty one created above. An exception
                // here skips both success traces and goes straight to the catch block.
                lds_valores = lsql.exec("emu_BuscarTrabajo_pUP ");

                // Success-path session trace. It passes every session argument plus lsql.sql but
                // leaves out the error flag and message that the catch block adds.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                // General trace keyed by the login name with the same call text. The catch block
                // calls it with the same first three arguments plus true and the error message.
                GrabaTrace(pUsuario, lsql.sql, 1);

                // A DataSet holds its rows in memory once filled, so closing here does not affect
                // the serialization on the next line.
                lcnn_datos.Close();

                // Newtonsoft writes a DataSet as one JSON object whose properties are table names,
                // each holding an array of row objects keyed by column name. For example, one
                // table named Table with a single row gives {"Table":[{"col":value}]}. If
                // serialization throws, the success traces have already been written, so the
                // failure also produces error traces for the same call.
                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                // For example, an exception message "Timeout expired" becomes "ERROR[Timeout
                // expired]". JSON from a DataSet starts with an opening brace, so the ERROR[
                // prefix separates the two kinds of result.
                ls_respuesta = "ERROR[" + ex.Message + "]";
                // Close is attempted only when the connection reports Open. If the failure came
                // after the Close above, or before any connection was made, nothing is closed
                // here.
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                // Same session trace as the success path, but with the flag set to true and the
                // error text appended. If this call throws, the exception leaves the method,
                // because nothing in the catch block handles it.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                // Records the failed call's text and message under the login name, mirroring the
                // success-path GrabaTrace call.
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                // GrabaError receives only the formatted message, without user or call text. Those
                // details are captured by the two trace calls just above.
                GrabaError(ls_respuesta);
                // Returned in place of JSON. The catch block never rethrows, so any exception
                // raised inside the try block ends here as a string.
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs FinalizarSesion_pUP with only Id_Usuario. Unlike every other method here, it
        /// ignores exec's result and returns the still-empty ls_respuesta on success. Success is
        /// therefore an empty string and failure is "ERROR[...]", never JSON.
        /// </summary>
        public string FinalizarSesion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            String ls_respuesta = String.Empty;
            // No DataSet is declared here, because nothing from the procedure is returned to the
            // caller.
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);

                // Any rows the procedure selects are discarded. Only the absence of an exception
                // signals success.
                lsql.exec("FinalizarSesion_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);

                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                // ls_respuesta is still String.Empty here, because only the catch block assigns
                // it.
                return ls_respuesta;
            }
            catch (Exception ex) {
                // An empty string means success for this method, so a caller needs only a
                // non-empty check to detect a failure.
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_TrabajoAsignado with Id_Usuario as its single parameter and returns the result
        /// sets as JSON. The result depends only on that id and the database state.
        /// </summary>
        public string emu_TrabajoAsignado(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);

                // The procedure name is the only thing that distinguishes this call from
                // emu_CargarInfoCitaRecibo_pUP, which also sends only Id_Usuario.
                lds_valores = lsql.exec("emu_TrabajoAsignado ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_BuscarMenu_pUP with only Id_Usuario. emu_BuscarMenu_pUP_v2 below sends
        /// pId_Num_Aplicacion as well.
        /// </summary>
        public string emu_BuscarMenu_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);

                lds_valores = lsql.exec("emu_BuscarMenu_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                // Written only after exec returns. A failed exec is traced solely by the
                // error-flagged calls in the catch block.
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Same flow as emu_BuscarMenu_pUP but with a second parameter. This is the only method in
        /// the file that passes pId_Num_Aplicacion to its procedure as well as to the traces.
        /// </summary>
        public string emu_BuscarMenu_pUP_v2(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                // Added after Id_Usuario, so the procedure receives the user first and
                // pId_Num_Aplicacion second.
                lsql.parametros.add(pId_Num_Aplicacion);

                lds_valores = lsql.exec("emu_BuscarMenu_pUP_v2 ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_InicioRecibo_pUP with Id_Usuario, pCve_Movimiento, pId_Num_Cita and
        /// pId_Num_Localidad, in that order. emu_FinalizarRecibo_pUP sends the same four values in
        /// the same order.
        /// </summary>
        public string emu_InicioRecibo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Num_Cita, int pId_Num_Localidad)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                // The only string among these values, added second. This method passes
                // pCve_Movimiento on without checking or trimming it.
                lsql.parametros.add(pCve_Movimiento);
                lsql.parametros.add(pId_Num_Cita);
                lsql.parametros.add(pId_Num_Localidad);

                lds_valores = lsql.exec("emu_InicioRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                // Closing before serialization means that if SerializeObject throws, the catch
                // block finds the connection already closed and skips Close.
                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_CargarInfoCitaRecibo_pUP with only Id_Usuario. No pId_Num_Cita is sent, so the
        /// rows returned depend only on the user id and the database state.
        /// </summary>
        public string emu_CargarInfoCitaRecibo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);

                lds_valores = lsql.exec("emu_CargarInfoCitaRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_ValidaTarima_pUP with Id_Usuario and pId_Fol_Tarima. emu_trs_ValidarTarima_pUP
        /// sends the same two values in the same order but runs a different procedure.
        /// </summary>
        public string emu_ValidaTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                // pId_Fol_Tarima is added as the second positional value, after Id_Usuario.
                lsql.parametros.add(pId_Fol_Tarima);

                lds_valores = lsql.exec("emu_ValidaTarima_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_RecibirTarima_pUP with six values: Id_Usuario, pId_Fol_Tarima, pId_Num_SKU,
        /// pCap_Empaque, pCant_Recibida and pCve_UnidadMedida. emu_RecibirTarima_Calidad_pUP sends
        /// these same six and adds pFecCad seventh.
        /// </summary>
        public string emu_RecibirTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima,
            int pId_Num_SKU, decimal pCap_Empaque, decimal pCant_Recibida, string pCve_UnidadMedida)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Fol_Tarima);
                lsql.parametros.add(pId_Num_SKU);
                // pCap_Empaque and pCant_Recibida are both decimals and sit next to each other. A
                // caller that swaps them at the call site would swap them in the procedure with no
                // type error to catch it.
                lsql.parametros.add(pCap_Empaque);
                lsql.parametros.add(pCant_Recibida);
                lsql.parametros.add(pCve_UnidadMedida);

                // Any check on quantities or units is left to the procedure. This method passes
                // the values on unchanged and reports whatever exec raises as "ERROR[...]".
                lds_valores = lsql.exec("emu_RecibirTarima_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Differs from emu_RecibirTarima_pUP only in the procedure it runs and the trailing
        /// pFecCad parameter.
        /// </summary>
        public string emu_RecibirTarima_Calidad_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima,
            int pId_Num_SKU, decimal pCap_Empaque, decimal pCant_Recibida, string pCve_UnidadMedida, string pFecCad)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Fol_Tarima);
                lsql.parametros.add(pId_Num_SKU);
                lsql.parametros.add(pCap_Empaque);
                lsql.parametros.add(pCant_Recibida);
                lsql.parametros.add(pCve_UnidadMedida);
                // pFecCad is a string, not a DateTime. This method neither parses nor checks its
                // format before adding it as the seventh value.
                lsql.parametros.add(pFecCad);

                lds_valores = lsql.exec("emu_RecibirTarima_Calidad_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_FinalizarRecibo_pUP with the same four values, in the same order, as
        /// emu_InicioRecibo_pUP. Unlike FinalizarSesion_pUP, it returns the procedure's result sets
        /// as JSON.
        /// </summary>
        public string emu_FinalizarRecibo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Num_Cita, int pId_Num_Localidad)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pCve_Movimiento);
                lsql.parametros.add(pId_Num_Cita);
                lsql.parametros.add(pId_Num_Localidad);

                // Same parameter list as emu_InicioRecibo_pUP, so only the procedure name
                // separates the two calls.
                lds_valores = lsql.exec("emu_FinalizarRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_trs_DesAsignar_pUP with Id_Usuario and pId_Tarea. emu_trs_PonerEnProceso_pUP
        /// has the same signature and parameter order but runs its own procedure.
        /// </summary>
        public string emu_trs_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                // pId_Tarea is the second positional value, after Id_Usuario.
                lsql.parametros.add(pId_Tarea);

                lds_valores = lsql.exec("emu_trs_DesAsignar_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Same parameters as emu_ValidaTarima_pUP, but this method runs emu_trs_ValidarTarima_pUP.
        /// Each method executes only its own procedure, so changing the method called changes which
        /// procedure runs.
        /// </summary>
        public string emu_trs_ValidarTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Fol_Tarima);

                lds_valores = lsql.exec("emu_trs_ValidarTarima_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_trs_PonerEnProceso_pUP with Id_Usuario and pId_Tarea, and returns the result
        /// sets as JSON or "ERROR[...]".
        /// </summary>
        public string emu_trs_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Tarea);

                lds_valores = lsql.exec("emu_trs_PonerEnProceso_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                // Both traces are written only after exec succeeds. A failure is traced once, by
                // the error-flagged calls in the catch block.
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

        /// <summary>
        /// Runs emu_trs_CambioLocalidad_pUP with Id_Usuario, pId_Tarea and
        /// pId_LocalidadDestino_Nueva. The new destination is added last, so it is the third
        /// positional value.
        /// </summary>
        public string emu_trs_CambioLocalidad_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea,
            int pId_LocalidadDestino_Nueva)
        {
            String ls_respuesta = String.Empty;
            DataSet lds_valores = new DataSet();
            SqlConnection lcnn_datos = new SqlConnection();
            clsStoredProcedure lsql = new clsStoredProcedure(lcnn_datos);
            Security.Cipher desen = new Security.Cipher();
            String ls_clave_log = desen.Decrypt(lclave_log); //Desensamble de la clave
            String ls_cnnstr = "server=" + lservidor + ";database=" + lbasedatos +
                              ";uid=" + lusuario_log + ";pwd=" + ls_clave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                lcnn_datos.ConnectionString = ls_cnnstr;
                lsql.reset();
                lsql.parametros.add(Id_Usuario);
                lsql.parametros.add(pId_Tarea);
                // Added after pId_Tarea. Both are ints, so swapping their order here would compile
                // and silently exchange them for the procedure.
                lsql.parametros.add(pId_LocalidadDestino_Nueva);

                lds_valores = lsql.exec("emu_trs_CambioLocalidad_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                       pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql);
                GrabaTrace(pUsuario, lsql.sql, 1);

                lcnn_datos.Close();

                String ls_json_string = JsonConvert.SerializeObject(lds_valores);
                return ls_json_string;
            }
            catch (Exception ex) {
                // Same error contract as the other methods in this file: the message is wrapped as
                // ERROR[...], traced, logged through GrabaError and returned instead of JSON.
                ls_respuesta = "ERROR[" + ex.Message + "]";
                if (lcnn_datos.State == ConnectionState.Open)
                    lcnn_datos.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
                                      pNom_Equipo, Id_Num_cnxSesion, Forma_Base, lsql.sql, true, ls_respuesta);
                GrabaTrace(pUsuario, lsql.sql, 1, true, ls_respuesta);
                GrabaError(ls_respuesta);
                return ls_respuesta;
            }
        }

    }


}
