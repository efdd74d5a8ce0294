/*
 * Each public method runs one SQL Server stored procedure for a task or a pallet folio, sending
 * the calling user id and one integer key, and returns the resulting DataSet as a JSON string. All
 * of them follow the same sequence: decrypt the logging password held by the class, build an
 * encrypted connection string, pass the two arguments to the procedure through clsStoredProcedure,
 * record the executed SQL with Graba_Sesion_Trace and GrabaTrace, close the connection, then
 * serialize. On any exception inside the try, the method returns "ERROR[" + message + "]" and
 * records that text through both trace calls and GrabaError. Callers therefore get either JSON or
 * an ERROR[...] string from the same return value.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System;


namespace wmsProPlus
{

    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Runs emu_trs_Terminarla_pUP with the user id and pId_Tarea. pAmbiente, pClave,
        /// pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion and Forma_Base are not sent to the
        /// procedure; they are only forwarded to Graba_Sesion_Trace.
        /// </summary>
        public string emu_trs_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Only the catch block assigns this; the success path returns the JSON directly.
            string sRegreso = string.Empty;
            // Placeholder value; it is replaced by whatever oStored.exec returns.
            DataSet oDataSet = new();
            // The connection starts with no connection string; it is filled in inside the try,
            // after the password has been decrypted.
            SqlConnection conn = new SqlConnection();
            // oStored holds a reference to conn, so setting conn.ConnectionString later also
            // changes the connection that the stored procedure call uses.
            clsStoredProcedure oStored = new(conn);

            // The cipher is used only to turn the stored lclave_log value into the plain password
            // for the connection string.
            Security.Cipher CLA = new();
            string lClaveLog = "";
            // Runs before the try, so an exception from Decrypt reaches the caller instead of
            // being turned into an ERROR[...] string and logged.
            lClaveLog = CLA.Decrypt(lclave_log);
            // Encrypt=True with TrustServerCertificate=False makes SqlClient require TLS and
            // validate the server certificate, so a server without a trusted certificate fails at
            // connect time and the failure reaches the catch.
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    // Must happen before exec; oStored has no other way to learn the server,
                    // database or credentials.
                    conn.ConnectionString = conexion;

                    // Called before any parameter is added, so the two adds below are the full
                    // argument list for this call.
                    oStored.reset();
                    // Arguments are added by position: user id first, task id second. Swapping
                    // these two lines would hand the procedure the values in the wrong slots
                    // without any compile error, because both are int.
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // The procedure name is passed exactly as written, including its trailing
                    // space. The returned DataSet is what gets serialized below.
                    oDataSet = oStored.exec("emu_trs_Terminarla_pUP ");

                    // Runs only after exec returns. If this call or the next one throws, control
                    // goes to the catch, which returns an ERROR[...] string even though the
                    // procedure has already run.
                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    // The trailing 1 and the absence of the error flag mark a success entry; the
                    // catch calls the same method with true and the error text.
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    // A DataSet is an in-memory copy of the results, so closing the connection
                    // before serializing does not lose data.
                    conn.Close();
                    // Newtonsoft writes a DataSet as an object keyed by table name with an array
                    // of row objects, e.g. one table "Table" holding a row with Col = 5 becomes
                    // {"Table":[{"Col":5}]}.
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                // For an exception whose message is "Timeout expired" the caller receives exactly
                // ERROR[Timeout expired]; callers can tell failure from JSON by this prefix.
                sRegreso = "ERROR[" + ex.Message + "]";
                // Checks State first so Close is only called on an open connection. A failure
                // before the connection was opened leaves it closed, and the check skips the call.
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                // Same arguments as the success call, plus true and the error text. oStored.sql
                // holds whatever text the helper had when the exception occurred.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                // The error text is recorded a third time, separate from the two trace entries.
                GrabaError(sRegreso);
                // Returned rather than rethrown, so no exception from inside the try reaches the
                // caller.
                return sRegreso;
            }
        }


        //DESASIGNAR
        public string emu_zes_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Same sequence as emu_trs_Terminarla_pUP, but runs emu_zes_DesAsignar_pUP with the
            // user id and pId_Tarea; the extra session arguments only reach the trace call.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            // Decrypted again on every call; nothing is cached between calls, so each call builds
            // its own connection string and connection.
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    // A new clsStoredProcedure is created per call, so no parameter list carries
                    // over from another method.
                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // The DataSet returned by the procedure is sent back unchanged; this method
                    // does not inspect it to decide success.
                    oDataSet = oStored.exec("emu_zes_DesAsignar_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                // Same ERROR[...] format as the other methods, so one caller-side check covers
                // every procedure here.
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //VALIDAR TARIMA
        public string emu_zes_ValidarTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            // Unlike the task methods, the second argument sent is the pallet folio
            // pId_Fol_Tarima, not a task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    // Second positional argument is the folio. The procedure receives (Id_Usuario,
                    // pId_Fol_Tarima) in that order.
                    oStored.parametros.add(pId_Fol_Tarima);
                    // Whatever validation result the procedure produces comes back as rows in the
                    // DataSet; this code does not check it, and an invalid folio still returns
                    // JSON unless the procedure raises an error.
                    oDataSet = oStored.exec("emu_zes_ValidarTarima_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    // An empty result set still serializes as valid JSON (a table with an empty
                    // array, or an empty object if no table came back), so an empty result is not
                    // reported as an error.
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                // Only exceptions raised inside the try produce this string; the Decrypt call
                // above is outside it.
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //PONER EN PROCESO
        public string emu_zes_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_zes_PonerEnProceso_pUP with the user id and pId_Tarea. Apart from the
            // procedure name, the body is the same as the other task methods.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // Only the procedure name differs from the DesAsignar and Terminarla variants;
                    // the arguments are the same two ints in the same order.
                    oDataSet = oStored.exec("emu_zes_PonerEnProceso_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                // Closing here keeps the connection from staying open when the method returns an
                // error.
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //TERMINAR LA TAREA
        public string emu_zes_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_zes_Terminarla_pUP, which is a different procedure from
            // emu_trs_Terminarla_pUP at the top even though both take the same user id and task
            // id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // Passing the wrong prefixed name here would execute another module's
                    // procedure with the same argument shape, since every Terminarla variant takes
                    // (user, task).
                    oDataSet = oStored.exec("emu_zes_Terminarla_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    // The connection is closed explicitly on the success path; there is no using
                    // block or finally.
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }







        //DESASIGNAR TAREA
        public string emu_treu_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_treu_DesAsignar_pUP for pId_Tarea on behalf of Id_Usuario and returns its
            // DataSet as JSON.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // The treu procedures take the same two ints as the zes ones; only the name
                    // selects which set of rules runs.
                    oDataSet = oStored.exec("emu_treu_DesAsignar_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    // The JSON keeps the DataSet's table and column names, so renaming columns
                    // inside the procedure changes the keys the caller reads.
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //PONER EN PROCESO TAREA
        public string emu_treu_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_treu_PonerEnProceso_pUP with the user id and task id; the session and form
            // arguments go only to Graba_Sesion_Trace.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_treu_PonerEnProceso_pUP ");

                    // Both trace calls receive oStored.sql, the text the helper built for this
                    // execution, so log entries show what was sent to the server.
                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //TERMINAR LA TAREA TAREA
        public string emu_treu_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_treu_Terminarla_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_treu_Terminarla_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    // Close runs before serialization; a serialization exception would reach the
                    // catch with the connection already closed, and the State check there skips a
                    // second Close.
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }



        //EMU_REABPICKEMP DESASIGNAR
        public string emu_reabpickemp_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_reabpickemp_DesAsignar_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // As with the other prefixes, the procedure name string alone chooses the
                    // target; the arguments are built identically.
                    oDataSet = oStored.exec("emu_reabpickemp_DesAsignar_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //EMU_REABPICKEMP PONER EN PROCESO
        public string emu_reabpickemp_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_reabpickemp_PonerEnProceso_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_reabpickemp_PonerEnProceso_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                // A connection that was never opened, or one already closed by a failed open, is
                // left as is.
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //EMU_REABPICKEMP TERMINAR LA TAREA
        public string emu_reabpickemp_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_reabpickemp_Terminarla_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_reabpickemp_Terminarla_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    // On success, the JSON string is the only thing returned; sRegreso stays empty
                    // on this path.
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }









        //SOS_TC DESASIGNAR
        public string emu_sos_tc_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_sos_tc_DesAsignar_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    // The sos_tc group has the same three task actions as the treu and reabpickemp
                    // groups, plus a folio validation below.
                    oDataSet = oStored.exec("emu_sos_tc_DesAsignar_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //SOS_TC PONER EN PROCESO
        public string emu_sos_tc_PonerEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_sos_tc_PonerEnProceso_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_sos_tc_PonerEnProceso_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    // Success entries pass only the user, SQL text and 1; the error flag and
                    // message are added only in the catch.
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //SOS_TC TERMINAR LA TAREA
        public string emu_sos_tc_Terminarla_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
        {
            // Runs emu_sos_tc_Terminarla_pUP with the user id and task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    oStored.parametros.add(pId_Tarea);
                    oDataSet = oStored.exec("emu_sos_tc_Terminarla_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                // The message comes straight from the exception, so SQL Server errors raised by
                // the procedure reach the caller inside ERROR[...].
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

        //SOS_TC VALIDAR TARIMA
        public string emu_sos_tc_ValidarTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            // Runs emu_sos_tc_ValidarTarima_pUP. Like emu_zes_ValidarTarima_pUP, its second
            // argument is a pallet folio rather than a task id.
            string sRegreso = string.Empty;
            DataSet oDataSet = new();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure oStored = new(conn);

            Security.Cipher CLA = new();
            string lClaveLog = "";
            lClaveLog = CLA.Decrypt(lclave_log);
            string conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lClaveLog + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                {
                    conn.ConnectionString = conexion;

                    oStored.reset();
                    oStored.parametros.add(Id_Usuario);
                    // Keep the folio after the user id; the procedure receives the arguments in
                    // the order they are added.
                    oStored.parametros.add(pId_Fol_Tarima);
                    oDataSet = oStored.exec("emu_sos_tc_ValidarTarima_pUP ");

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql);
                    GrabaTrace(pUsuario, oStored.sql, 1);
                    conn.Close();
                    // The validation outcome is whatever rows the procedure returned, serialized
                    // unchanged.
                    string sJson2 = JsonConvert.SerializeObject(oDataSet);
                    return sJson2;
                }


            }
            catch (Exception ex)
            {
                // Same failure handling as every other method here: close if open, log through
                // both trace calls and GrabaError, then return the string.
                sRegreso = "ERROR[" + ex.Message + "]";
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, oStored.sql, true, sRegreso);
                GrabaTrace(pUsuario, oStored.sql, 1, true, sRegreso);
                GrabaError(sRegreso);
                return sRegreso;
            }
        }

    }
}
