/*
 * Exposes warehouse operations as thin wrappers, each running one SQL Server stored procedure and,
 * in most cases, handing its result back as JSON text. Each method follows the same path. It
 * decrypts the shared login secret held in lclave_log and builds a connection string from the
 * shared fields lservidor, lbasedatos and lusuario_log. It then loads positional values into a
 * fresh clsStoredProcedure, executes, writes two trace records and closes the connection. The
 * arguments pAmbiente through Forma_Base go only to the trace calls; the procedure itself receives
 * Id_Usuario plus the method's own ids. Exceptions inside the try are caught, passed to three
 * recording calls and, in the string-returning methods, returned as "ERROR[...]" text instead of
 * being rethrown.
 */
using Security;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Security.Cryptography;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Runs emu_armado_CerrarTM_pUP with three values in this order: Id_Usuario, pNum_Posicion,
        /// pId_Fol_TarimaMaestra. Returns the result DataSet as JSON, or "ERROR[message]" when
        /// anything inside the try throws.
        /// </summary>
        public string emu_armado_CerrarTM_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pNum_Posicion, int pId_Fol_TarimaMaestra)
        {
            // lErrores stays empty on the success path; only the catch fills it, and there it
            // becomes both the logged text and the return value.
            string lErrores="";
            DataSet dsT;
            // The connection is created without a connection string and handed to
            // clsStoredProcedure at once; the string is only assigned later, inside the try.
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            // Decryption and the connection string are built before the try, so an exception
            // thrown by Decrypt reaches the caller directly instead of becoming an "ERROR[...]"
            // return.
            string lclave = ObjA.Decrypt(lclave_log);
            // With Encrypt=True and TrustServerCertificate=False, SqlClient encrypts the link and
            // validates the server certificate, so a certificate that does not validate makes the
            // call fail and land in the catch.
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                // Values are added without names, so only the order of these add calls tells them
                // apart. Each int is widened to long, which keeps every value, negatives included,
                // without overflow.
                storedProcedure.parametros.add((long)Id_Usuario);

                storedProcedure.parametros.add((long)pNum_Posicion);
                // Keep this after pNum_Posicion: swapping the two add calls would hand the
                // procedure the position where it reads the folio and the other way round, with no
                // compile error since both are long.
                storedProcedure.parametros.add((long)pId_Fol_TarimaMaestra);

                // The procedure name is passed exactly as written, trailing space included; the
                // DataSet that exec returns is what gets serialized below.
                dsT = storedProcedure.exec("emu_armado_CerrarTM_pUP ");
                // Both trace calls read storedProcedure.sql after exec, so they record the text
                // built for this call, and both run before the connection is closed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                // On this path the connection is closed only after tracing; if exec or a trace
                // call throws, the catch does the closing instead.
                conexion.Close();
                // Json.NET writes a DataSet as a JSON object keyed by table name, so success text
                // begins with "{" while failure text begins with "ERROR[", which is how a caller
                // can tell them apart.
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                // Example: an exception whose Message is "Timeout expired" yields "ERROR[Timeout
                // expired]"; the exception type and stack trace are not kept.
                lErrores = "ERROR[" + lError.Message + "]";

                // The State check limits Close to a connection that actually reached the open
                // state before the failure.
                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                // The trailing true and lErrores mark this session record as a failure and attach
                // the message; storedProcedure.sql is read as it stands when the exception was
                // thrown.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                // GrabaError receives only the message, without user or session, so the two trace
                // calls above are what link an error to its caller.
                GrabaError( lErrores);

                // Returning the text instead of rethrowing means the caller gets a string either
                // way and must check for the "ERROR[" prefix.
                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rpe_ValidarTarimaMaestra_Datos_pUP with Id_Usuario then pId_Fol_TarimaMaestra,
        /// and returns the DataSet as JSON or "ERROR[message]" on failure.
        /// </summary>
        public string emu_rpe_ValidarTarimaMaestra_Datos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                // The folio is the second and last value; the procedure gets no position number
                // here, unlike emu_armado_CerrarTM_pUP.
                storedProcedure.parametros.add((long)pId_Fol_TarimaMaestra);

                dsT = storedProcedure.exec("emu_rpe_ValidarTarimaMaestra_Datos_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                // Closed after both trace writes; a failure in either trace call skips this line
                // and falls to the catch.
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                // Same guard as the other methods: Close runs only if the connection is still open
                // at the moment of failure.
                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rpe_CargarTarimaMaestra_pUP with the same two values, in the same order, as the
        /// validation method above; only the procedure name differs, so the two can be told apart
        /// only by the name string.
        /// </summary>
        public string emu_rpe_CargarTarimaMaestra_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                // pId_Fol_TarimaMaestra goes second, after Id_Usuario; a folio of 0 or a negative
                // value is sent unchanged, since nothing here checks it.
                storedProcedure.parametros.add((long)pId_Fol_TarimaMaestra);

                dsT = storedProcedure.exec("emu_rpe_CargarTarimaMaestra_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                // The message is wrapped unchanged, so any text the database raises reaches the
                // caller inside the brackets.
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rpe_RecuperarTarea_pUP with Id_Usuario and pId_Tarea, returning the result as
        /// JSON or "ERROR[message]".
        /// </summary>
        public string emu_rpe_RecuperarTarea_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                // The task id is the only value besides the user; no pallet folio is sent by this
                // method.
                storedProcedure.parametros.add((long)pId_Tarea);

                dsT = storedProcedure.exec("emu_rpe_RecuperarTarea_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                // The connection is opened and closed within this single call; no connection is
                // kept between calls to these methods.
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }

        /// <summary>
        /// Runs emu_rpe_TerminarTarea_pUP with Id_Usuario and pId_Tarea; its signature matches
        /// emu_rpe_RecuperarTarea_pUP, so only the procedure name decides which database action
        /// happens.
        /// </summary>
        public string emu_rpe_TerminarTarea_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                storedProcedure.parametros.add((long)pId_Tarea);

                // A failure here skips both success traces and the close, and control goes
                // straight to the catch.
                dsT = storedProcedure.exec("emu_rpe_TerminarTarea_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                // Failure traces are written after the connection is closed, the reverse of the
                // success path, where tracing comes first.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_pzt_DesAsignar_pUP with Id_Usuario and pId_Tarea; see emu_rzt_DesAsignar_pUP
        /// for the method that takes the same arguments but calls a different procedure.
        /// </summary>
        public string emu_pzt_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                // Second and last value; with only Id_Usuario before it, the procedure receives
                // exactly two values.
                storedProcedure.parametros.add((long)pId_Tarea);

                dsT = storedProcedure.exec("emu_pzt_DesAsignar_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                // The message is recorded three times in total: session trace, user trace and
                // error log.
                GrabaError(lErrores);

                return lErrores;
            }
        }

        /// <summary>
        /// Runs emu_pzt_ConfirmarCodigo_pUP with four values in this order: Id_Usuario, pId_Tarea,
        /// pId_Fol_Tarima, pCant_Empaque. It returns JSON or "ERROR[message]".
        /// </summary>
        public string emu_pzt_ConfirmarCodigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea, int pId_Fol_Tarima, int pCant_Empaque)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                // The task id precedes the pallet folio; reordering these add calls would swap
                // them silently, since every value is sent as a long.
                storedProcedure.parametros.add((long)pId_Tarea);
                storedProcedure.parametros.add((long)pId_Fol_Tarima);
                // Example: a pCant_Empaque of 12 is sent as 12L. Zero or negative amounts pass
                // through unchecked, so any limit is left to the procedure.
                storedProcedure.parametros.add((long)pCant_Empaque);

                dsT = storedProcedure.exec("emu_pzt_ConfirmarCodigo_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_pzt_PonerEnProceso_pUP with Id_Usuario and pId_Tarea and returns the DataSet as
        /// JSON or "ERROR[message]".
        /// </summary>
        public string emu_pzt_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                 
                // As in the other task methods, the task id follows the user id as the second
                // positional value.
                storedProcedure.parametros.add((long)pId_Tarea);

                dsT = storedProcedure.exec("emu_pzt_PonerEnProceso_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError( lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_pzt_Terminarla_pUP with Id_Usuario as its only value. Unlike
        /// emu_rzt_Terminarla_pUP, this method takes no task id, so the procedure has nothing but
        /// the user to work from.
        /// </summary>
        public string emu_pzt_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                // The single value sent; the session arguments still reach the trace calls but not
                // the procedure.
                storedProcedure.parametros.add((long)Id_Usuario);

                dsT = storedProcedure.exec("emu_pzt_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rzt_DesAsignar_pUP with Id_Usuario and pId_Tarea, mirroring
        /// emu_pzt_DesAsignar_pUP apart from the procedure called.
        /// </summary>
        public string emu_rzt_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                storedProcedure.parametros.add((long)pId_Tarea);

                // Only this name string separates the behaviour of this method from its pzt
                // counterpart.
                dsT = storedProcedure.exec("emu_rzt_DesAsignar_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }

        /// <summary>
        /// Runs emu_rzt_ValidarTarima_pUP with Id_Usuario and pId_Fol_Tarima, a plain pallet folio
        /// rather than the pId_Fol_TarimaMaestra used by the rpe methods.
        /// </summary>
        public string emu_rzt_ValidarTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                // The folio is sent second; no task id accompanies it, so the procedure receives
                // only the user and the pallet.
                storedProcedure.parametros.add((long)pId_Fol_Tarima);

                dsT = storedProcedure.exec("emu_rzt_ValidarTarima_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rzt_PonerEnProceso_pUP with Id_Usuario and pId_Tarea, returning JSON or
        /// "ERROR[message]".
        /// </summary>
        public string emu_rzt_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                storedProcedure.parametros.add((long)pId_Tarea);

                // The returned DataSet is serialized whole, including every table the procedure
                // produces.
                dsT = storedProcedure.exec("emu_rzt_PonerEnProceso_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs emu_rzt_Terminarla_pUP with Id_Usuario and pId_Tarea; this is the rzt counterpart
        /// that does carry a task id.
        /// </summary>
        public string emu_rzt_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                // Second value; without it the argument list would match emu_pzt_Terminarla_pUP,
                // which sends the user id alone.
                storedProcedure.parametros.add((long)pId_Tarea);

                dsT = storedProcedure.exec("emu_rzt_Terminarla_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
                return lRetJSon_;
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                GrabaError(lErrores);

                return lErrores;
            }
        }
        /// <summary>
        /// Runs CrearSesion_pUP with Id_Usuario only. It returns nothing, so the caller cannot see
        /// whether the procedure succeeded; the outcome appears only in the trace and error
        /// records.
        /// </summary>
        public void CrearSesion_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lErrores = "";

            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);

                // Whatever exec returns is not kept; this method relies only on the procedure's
                // side effects.
                storedProcedure.exec("CrearSesion_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                // The catch ends after recording, so the exception stops here and the caller
                // continues as if the call had finished.
                GrabaError(lErrores);
            }
        }
        /// <summary>
        /// Runs emu_BuscarTrabajo_pUP with three values in this order: Id_Usuario,
        /// pId_Cnsc_TipoTarea, pId_Tarea. Like CrearSesion_pUP_, it returns nothing to the caller,
        /// whether it succeeds or fails.
        /// </summary>
        public void emu_BuscarTrabajo_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_TipoTarea, int pId_Tarea)
        {
            string lErrores = "";
            DataSet dsT;
            SqlConnection conexion = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conexion);

            Cipher ObjA = new Cipher();
            string lclave = ObjA.Decrypt(lclave_log);
            string lstrConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                conexion.ConnectionString = lstrConn;
                storedProcedure.reset();
                storedProcedure.parametros.add((long)Id_Usuario);
                // pId_Cnsc_TipoTarea goes second, before the task id; both are widened to long
                // like every other value here.
                storedProcedure.parametros.add((long)pId_Cnsc_TipoTarea);


                storedProcedure.parametros.add((long)pId_Tarea);

                dsT = storedProcedure.exec("emu_BuscarTrabajo_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conexion.Close();
                string lRetJSon_ = JsonConvert.SerializeObject(dsT);
            }
            catch (Exception lError)
            {
                lErrores = "ERROR[" + lError.Message + "]";

                if (conexion.State == ConnectionState.Open) { conexion.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, lErrores);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, lErrores);
                // After this the method simply returns, so a failure is visible only through the
                // session trace, the user trace and the error log written above.
                GrabaError(lErrores);
            }
        }
    }
}
