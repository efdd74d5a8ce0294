/*
 * Runs a family of stored procedures whose results never reach the caller. Each public method
 * builds its own SqlConnection from the class fields for server, database and login, decrypting
 * the stored password first. It then passes a fixed, ordered list of values to a
 * clsStoredProcedure bound to that connection and executes the procedure whose name matches the
 * method without its trailing underscore. On success, the SQL text held in proceso.sql goes to the
 * session trace and the user trace. If an exception is thrown inside the try block, the connection
 * is closed if it is open, both traces are written with an error flag and message, GrabaError
 * records the message, and nothing is rethrown.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {        
        /// <summary>
        /// Executes emu_treu_PonerEnProceso_pUP with Id_Usuario and pId_Tarea. pAmbiente, pClave,
        /// pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion and Forma_Base are only forwarded to
        /// Graba_Sesion_Trace, and pUsuario also goes to GrabaTrace; none of them reach the
        /// procedure.
        /// </summary>
        public void emu_treu_PonerEnProceso_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Stays empty on the success path; only the catch block fills it, in the form
            // ERROR[message], and then reuses it for both traces and GrabaError.
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            // Created without a connection string so it can be handed to clsStoredProcedure first;
            // the string is assigned inside try. It is declared outside try because the catch
            // block reads its State.
            SqlConnection cnn = new SqlConnection();
            // Bound to cnn at construction; SqlConnection is a reference type, so the connection
            // string set on cnn later applies to the same object proceso holds.
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            // The login password is kept encrypted in lclave_log and decrypted again on every
            // call. This line and the next run before try, so an exception here reaches the caller
            // with no trace or GrabaError entry.
            string lpassword = AA.Decrypt(lclave_log);
            // Joins lservidor, lbasedatos, lusuario_log and the decrypted password into a SQL
            // Server connection string; Encrypt=True with TrustServerCertificate=False makes
            // SqlClient require a certificate that validates.
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // Must be set before exec runs, since exec works through the same connection
                // object.
                cnn.ConnectionString = vDb;
                // Comes before any parameter is added; new parameters must be appended after it.
                proceso.reset();
                // Values are added without names, so their order is the only thing matching them
                // to the procedure's parameters: Id_Usuario first, then pId_Tarea.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // The name is passed exactly as written, trailing space included. If exec throws,
                // control jumps to catch and neither success trace is written.
                ds = proceso.exec("emu_treu_PonerEnProceso_pUP ");
                // Reads proceso.sql only after exec has returned, so the session trace records the
                // text for this call together with the caller's session context.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                // User trace keyed by pUsuario; this success form leaves out the error flag and
                // message that the catch block adds.
                GrabaTrace(pUsuario, proceso.sql, 1);
                // Closes the connection on the success path. If either trace call above throws,
                // the catch block handles the close instead.
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                // For example, an exception whose Message is "Timeout expired" gives mensaje =
                // "ERROR[Timeout expired]".
                mensaje = "ERROR[" + ex.Message + "]";
                // The exception can come from exec or from a trace call after it, so the
                // connection may or may not still be open; Close is attempted only while the state
                // is Open.
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                // Same session trace as the success path, but with the error flag set and mensaje
                // attached, so failed calls are logged with whatever proceso.sql holds at this
                // point.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                // Error form of the user trace, with the same flag and message as the session
                // trace above.
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                // Final step of the failure path. The exception is not rethrown, so the caller
                // returns normally and only these three records show the failure.
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Same sequence as the method above, but runs emu_treu_Terminarla_pUP; again Id_Usuario
        /// and pId_Tarea are the only values sent to the procedure.
        /// </summary>
        public void emu_treu_Terminarla_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            // The password is decrypted fresh here as well; nothing is cached between methods or
            // between calls.
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                // Same two-value order as the other task methods: user id, then task id.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                ds = proceso.exec("emu_treu_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                // Success-path close; the catch block covers failures that happen after exec.
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                // Built only when something in the try block throws; its bracketed format matches
                // the other methods.
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_reabpickemp_DesAsignar_pUP with Id_Usuario and pId_Tarea, following the same
        /// connect, execute, trace and close order as the treu methods.
        /// </summary>
        public void emu_reabpickemp_DesAsignar_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                // Id_Usuario leads the parameter list here, as in every method in this file.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                ds = proceso.exec("emu_reabpickemp_DesAsignar_pUP ");
                // Trace calls sit after exec inside try, so a failure in one of them also leads to
                // the error traces in catch.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                // Logs the failure without rethrowing, so a caller that needs to know whether the
                // call worked has no return value or exception to check.
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_reabpickemp_PonerEnProceso_pUP with the user id and task id; the
        /// session-context arguments are used only for tracing.
        /// </summary>
        public void emu_reabpickemp_PonerEnProceso_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                // The task id is the second and last value; a procedure expecting more parameters
                // would receive only these two.
                proceso.parametros.add(pId_Tarea);
                ds = proceso.exec("emu_reabpickemp_PonerEnProceso_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                // Guards the close because a failure can occur before the connection is ever
                // opened, for example in exec itself.
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_reabpickemp_Terminarla_pUP for pId_Tarea on behalf of Id_Usuario, with the same
        /// error handling and trace order as its sibling methods.
        /// </summary>
        public void emu_reabpickemp_Terminarla_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // Executes through the connection configured a few lines above; the procedure name
                // again keeps its trailing space.
                ds = proceso.exec("emu_reabpickemp_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_sos_tc_DesAsignar_pUP with Id_Usuario and pId_Tarea; the rest of the signature
        /// feeds only the traces.
        /// </summary>
        public void emu_sos_tc_DesAsignar_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // Any result set returned here goes into ds, and this method does not return it to
                // its caller.
                ds = proceso.exec("emu_sos_tc_DesAsignar_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_sos_tc_PonerEnProceso_pUP with the same two values and the same connect, trace
        /// and close flow.
        /// </summary>
        public void emu_sos_tc_PonerEnProceso_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // A failure here skips both success traces and the success-path close; the catch
                // block takes over both duties.
                ds = proceso.exec("emu_sos_tc_PonerEnProceso_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_sos_tc_Terminarla_pUP for the given task, with the same logging on success and
        /// failure.
        /// </summary>
        public void emu_sos_tc_Terminarla_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // The procedure receives the user id and task id in the order they were added just
                // above.
                ds = proceso.exec("emu_sos_tc_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Unlike the task methods, this one sends pId_Fol_Tarima as the second value to
        /// emu_sos_tc_ValidarTarima_pUP instead of a task id.
        /// </summary>
        public void emu_sos_tc_ValidarTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                // The second value here is the pallet folio rather than a task id; the procedure
                // binds it by position, not by the argument's name.
                proceso.parametros.add(pId_Fol_Tarima);
                ds = proceso.exec("emu_sos_tc_ValidarTarima_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                // Only the failure records what went wrong; no value or exception tells the caller
                // whether emu_sos_tc_ValidarTarima_pUP succeeded.
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_sos_tv_PonerEnProceso_pUP with Id_Usuario and pId_Tarea, using the shared
        /// connect, execute, trace and close order.
        /// </summary>
        public void emu_sos_tv_PonerEnProceso_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // Executes with two positional values; session data such as pNom_Equipo is never
                // sent to the procedure.
                ds = proceso.exec("emu_sos_tv_PonerEnProceso_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Sends four values to emu_sos_tv_ConfirmarCodigoViaje_pUP: the user id, then task id,
        /// task detail id and package quantity, in that order.
        /// </summary>
        public void emu_sos_tv_ConfirmarCodigoViaje_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea, int pId_Tarea_Detalle, int pCant_Empaque)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                // Order is significant: Id_Usuario, pId_Tarea, pId_Tarea_Detalle, pCant_Empaque.
                // Swapping the two task ids would send each one to the other's parameter slot,
                // even though both are int.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                proceso.parametros.add(pId_Tarea_Detalle);
                proceso.parametros.add(pCant_Empaque);

                // Runs only after all four values are in place; a failure here goes to the catch
                // block with mensaje built from the exception.
                ds = proceso.exec("emu_sos_tv_ConfirmarCodigoViaje_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Runs emu_sos_tv_Terminarla_pUP with the user id and task id, following the same pattern
        /// as the other Terminarla methods.
        /// </summary>
        public void emu_sos_tv_Terminarla_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pId_Tarea);
                // The result goes into ds, as in the other methods, and this method does not
                // return it.
                ds = proceso.exec("emu_sos_tv_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Sends six values to emu_Emb_SubirTarima_pUP: the user id, the movement key string,
        /// pallet folio, location, pId_Fol_Emb and pId_Fol_GuiaEmb.
        /// </summary>
        public void emu_Emb_SubirTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Fol_Tarima, int pId_Num_Localidad, int pId_Fol_Emb, int pId_Fol_GuiaEmb)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                // The only string value, pCve_Movimiento, comes second; the rest are int. All six
                // are matched to the procedure by position.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pCve_Movimiento);
                proceso.parametros.add(pId_Fol_Tarima);
                proceso.parametros.add(pId_Num_Localidad);
                proceso.parametros.add(pId_Fol_Emb);
                proceso.parametros.add(pId_Fol_GuiaEmb);

                // A single procedure call covers the whole operation; nothing here splits it into
                // steps or retries it.
                ds = proceso.exec("emu_Emb_SubirTarima_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Same shape and value order as emu_Emb_SubirTarima_pUP_, except the location value is
        /// pId_Num_LocalidadDest and the procedure is emu_Emb_BajarTarima_pUP.
        /// </summary>
        public void emu_Emb_BajarTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Fol_Tarima, int pId_Num_LocalidadDest, int pId_Fol_Emb, int pId_Fol_GuiaEmb)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pCve_Movimiento);
                proceso.parametros.add(pId_Fol_Tarima);
                // The destination location sits where the sibling method passes pId_Num_Localidad,
                // fourth in the list.
                proceso.parametros.add(pId_Num_LocalidadDest);
                proceso.parametros.add(pId_Fol_Emb);
                proceso.parametros.add(pId_Fol_GuiaEmb);

                ds = proceso.exec("emu_Emb_BajarTarima_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                // Error messages use the same ERROR[...] format as the rest of the file, so they
                // look alike in GrabaError output.
                mensaje = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
        /// <summary>
        /// Sends seven values to emu_Emb_CerrarTienda_pUP. It takes no pallet folio and adds
        /// pId_Num_Destino and pNum_Secuencia.
        /// </summary>
        public void emu_Emb_CerrarTienda_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Num_Localidad, int pId_Num_Destino, int pId_Fol_Emb, int pId_Fol_GuiaEmb, int pNum_Secuencia)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure proceso = new clsStoredProcedure(cnn);
            Security.Cipher AA = new Security.Cipher();
            string lpassword = AA.Decrypt(lclave_log);
            string vDb = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpassword + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = vDb;
                proceso.reset();
                // Order sent: Id_Usuario, pCve_Movimiento, pId_Num_Localidad, pId_Num_Destino,
                // pId_Fol_Emb, pId_Fol_GuiaEmb, pNum_Secuencia. Changing this list means keeping
                // it in step with the procedure's parameter order.
                proceso.parametros.add(Id_Usuario);//id_usuario
                proceso.parametros.add(pCve_Movimiento);
                proceso.parametros.add(pId_Num_Localidad);
                proceso.parametros.add(pId_Num_Destino);
                proceso.parametros.add(pId_Fol_Emb);
                proceso.parametros.add(pId_Fol_GuiaEmb);
                proceso.parametros.add(pNum_Secuencia);

                // Runs the procedure with all seven values; on failure the catch block closes the
                // connection, writes both error traces and calls GrabaError.
                ds = proceso.exec("emu_Emb_CerrarTienda_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql);
                GrabaTrace(pUsuario, proceso.sql, 1);
                cnn.Close();
                string json = JsonConvert.SerializeObject(ds);
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                // Close is attempted only while the state is Open, so a connection that never
                // opened is left as it is.
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, proceso.sql, true, mensaje);
                GrabaTrace(pUsuario, proceso.sql, 1, true, mensaje);
                GrabaError(mensaje);
            }
        }
    }
}
