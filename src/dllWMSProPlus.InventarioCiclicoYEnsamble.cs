/*
 * Runs a set of SQL Server stored procedures for cyclic inventory, system parameters and assembly
 * catalogs, and returns their results to the caller as strings. Each method decrypts the stored
 * login password and builds its own connection string from class fields. It then builds a fresh
 * connection and command, adds its arguments in a fixed order and runs one named procedure. After
 * that it writes a session trace and a general trace with the SQL text the command produced, and
 * serializes the returned DataSet to JSON. If anything inside the try block throws, the method
 * closes the connection if it is open, writes the same traces flagged as errors plus an error
 * record, and returns "ERROR[message]" instead. Nothing is shared between calls except the class
 * fields that are read.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        #region METODOS BD

        //genera el stored procedure InvCiclico_Config_pUP
        public string InvCiclico_Config_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                  string pCve_Operacion, int pTiempo_Meses, int pBit_Lunes, int pBit_Martes,
                            int pBit_Miercoles, int pBit_Jueves, int pBit_Viernes, int pBit_Sabado, int pBit_Domingo)
        {
            // Stays empty on success and is set only in the catch block, so callers tell success
            // from failure by whether the returned string starts with "ERROR[" rather than by an
            // exception.
            string error = string.Empty;
            // Holds the DataSet returned by the procedure; it is only read after exec succeeds, so
            // the catch path never serializes it.
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            // The command is bound to this connection object before the connection string is set,
            // so the string assigned inside the try is what the command's execution uses.
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption runs before the try block, so any exception it raises reaches the caller
            // directly instead of being turned into an ERROR[...] string and traced.
            string psswd = desen.Decrypt(lclave_log);

            // Joins the server, database, login and decrypted password fields into one string; for
            // example, server "S1" and database "WMS" produce
            // "server=S1;database=WMS;uid=...;pwd=...;Encrypt=True; TrustServerCertificate=False",
            // which asks for an encrypted link and rejects certificates that cannot be validated.
            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                //Commad InvCiclico
                Cmd.reset();
                // Values are added without names, so the order of these ten add calls is the only
                // thing that decides which procedure parameter receives which value; inserting or
                // swapping a line shifts every later value into the wrong slot.
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pTiempo_Meses);
                // The seven day flags follow Monday to Sunday order and are passed as plain ints,
                // so whatever values the caller sends reach the procedure unchanged, with no check
                // that they are 0 or 1.
                Cmd.parametros.add(pBit_Lunes);
                Cmd.parametros.add(pBit_Martes);
                Cmd.parametros.add(pBit_Miercoles);
                Cmd.parametros.add(pBit_Jueves);
                Cmd.parametros.add(pBit_Viernes);
                Cmd.parametros.add(pBit_Sabado);
                Cmd.parametros.add(pBit_Domingo);
                // exec returns the procedure's result sets as a DataSet; the trailing space in the
                // name is passed through exactly as written.
                Rs = Cmd.exec("InvCiclico_Config_pUP ");

                // The session trace is written only after exec has returned, so Cmd.sql holds the
                // text of the call that just ran; if this call throws, control still goes to the
                // catch block and the method returns an error string even though the procedure
                // already executed.
                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                // The general trace records the user name and the same SQL text; the literal 1 is
                // passed unchanged on both the success and the error path.
                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closing before serialization is enough, because a DataSet keeps its rows in
                // memory and no longer needs the connection to be read.
                cnn.Close();
                // Newtonsoft writes a DataSet as an object keyed by table name with an array of
                // row objects, for example {"Table":[{"Col":1}]}; an empty result still yields a
                // JSON object rather than an empty string.
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Wraps the exception text in a fixed prefix, so a message "Timeout expired"
                // becomes "ERROR[Timeout expired]"; this prefix is the only failure signal a
                // caller receives.
                error = "ERROR[" + ex.Message + "]";
                // The state check closes the connection only if it is still open when the failure
                // happens, which covers failures that occur after a connection was opened during
                // exec.
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                // The error variant of the session trace passes true and the error text; Cmd.sql
                // here holds whatever the command had built before the failure.
                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // The general trace gets the same error flag and text, and GrabaError records the
                // message separately, so one failure leaves three records.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure InvCiclico_Inventario_pUP
        public string InvCiclico_Inventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            // Empty until the catch block runs; a successful call returns JSON, never this value.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            // Each call builds its own connection and command, so concurrent calls on the same
            // object do not share command parameters.
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Runs outside the try block, so an exception from decryption propagates to the caller
            // instead of producing an ERROR string.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                //Commad InvCiclico
                Cmd.reset();
                // The user id is the only value this procedure receives; every other argument of
                // the method is used only in the trace calls.
                Cmd.parametros.add(Id_Usuario);
                // Returns the procedure's result sets, which are sent back unchanged as JSON after
                // tracing.
                Rs = Cmd.exec("InvCiclico_Inventario_pUP ");

                // Logged after a successful exec with the executed SQL text; an exception here
                // lands in the catch block below.
                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // The connection is closed before serialization, and the DataSet stays readable
                // because its rows are held in memory.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Produces "ERROR[" + message + "]", the same shape every method in this class
                // returns on failure.
                error = "ERROR[" + ex.Message + "]";
                // Closes only a connection that is still open at the moment of failure.
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // Writes the failure to the general trace and then to the error log, after the
                // session trace above.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure InvCiclico_Manual_pUP
        public string InvCiclico_Manual_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                 DataSet dsSel)
        {
            string error = string.Empty;
            // Holds the XML text of the caller's DataSet; it stays empty if GetXml is never
            // reached.
            string xmlfile = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decrypted outside the try block, so a decryption failure is not converted into an
            // ERROR string.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // GetXml runs inside the try block, so a null dsSel causes a
                // NullReferenceException that returns an ERROR string before any procedure runs;
                // the XML it produces carries the data without a schema.
                xmlfile = dsSel.GetXml();
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;
                 
                //Commad InvCiclico
                Cmd.reset();
                // The user id goes first and the selection XML second; the procedure receives the
                // XML as one string argument.
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(xmlfile);
                // Unlike the first two procedure names, this one has no trailing space.
                Rs = Cmd.exec("InvCiclico_Manual_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closed before the DataSet is serialized, since serialization reads only
                // in-memory rows.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Produces the same ERROR[...] shape as the other methods, so callers can test for
                // one prefix.
                error = "ERROR[" + ex.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // The failure is traced with the error flag and then logged through GrabaError,
                // mirroring the success-path trace order.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure InvCiclico_Consulta_pUP
        public string InvCiclico_Consulta_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                  string pCve_Operacion, string Fec_Inventario)
        {
            // Set only in the catch block; the success path returns JSON.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Runs before the try block, so any decryption exception reaches the caller instead of
            // becoming an ERROR string.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                //Commad InvCiclico
                Cmd.reset();
                // Three values are passed in this fixed order: user id, operation key and
                // inventory date.
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                // The date is passed as the caller's string with no parsing here, so its format is
                // whatever the caller supplies and any format problem shows up only as a procedure
                // error.
                Cmd.parametros.add(Fec_Inventario);
                // The query results come back as a DataSet that is returned as JSON after tracing.
                Rs = Cmd.exec("InvCiclico_Consulta_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closing here releases the connection before the potentially large DataSet is
                // serialized.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // A failure anywhere from setting the connection string to writing the traces ends
                // here with "ERROR[message]".
                error = "ERROR[" + ex.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // Records the failure in the general trace and the error log after the session
                // trace.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure InvCiclico_Ajustes_pUP
        public string InvCiclico_Ajustes_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                  string pCve_Operacion, int pId_Num_Folio, int pId_Num_SKU)
        {
            // Stays empty unless the catch block runs.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption is not inside the try block, so its exceptions propagate to the caller.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                //Commad InvCiclico
                Cmd.reset();
                // Four values are passed in this fixed order: user id, operation key, folio and
                // SKU id.
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                // The folio and SKU ids are passed as raw ints; zero or negative values are not
                // filtered here and reach the procedure as given.
                Cmd.parametros.add(pId_Num_Folio);
                Cmd.parametros.add(pId_Num_SKU);
                // Returns whatever result sets the procedure produces for the given operation key.
                Rs = Cmd.exec("InvCiclico_Ajustes_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // The connection is closed before serialization, and the DataSet remains readable
                // afterward.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // The exception message is wrapped as "ERROR[...]" and returned after logging.
                error = "ERROR[" + ex.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // Logs the failure to the general trace and then to the error log.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure Parametro_pUP
        public string Parametro_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                  string pCve_Operacion, string pDesc_Param, string pAbrev_Param, int pStipo,
                            string pValor_Cadena, int pValor_Entero, decimal pValor_Decimal, int pValor_Boleano, int pId_Num_Param)
        {
            // Empty on success; the catch block is the only place it is set.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption happens before the try block, so its exceptions are not caught by this
            // method.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                // The command is reset before parameters are added; the ten values below must stay
                // in the order the procedure expects, because none of them is named.
                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pDesc_Param);
                Cmd.parametros.add(pAbrev_Param);
                // Every value slot below is sent whatever pStipo holds, so a caller must fill the
                // unused value arguments with placeholders; nothing here selects a slot by type.
                Cmd.parametros.add(pStipo);
                Cmd.parametros.add(pValor_Cadena);
                Cmd.parametros.add(pValor_Entero);
                // A decimal travels in the same positional list as the ints and strings, so its
                // position, not its type, decides which parameter receives it.
                Cmd.parametros.add(pValor_Decimal);
                // The boolean value is carried as an int and is passed as given, with no check
                // that it is 0 or 1.
                Cmd.parametros.add(pValor_Boleano);
                Cmd.parametros.add(pId_Num_Param);
                // Executes the parameter procedure and keeps its result sets for serialization.
                Rs = Cmd.exec("Parametro_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closed before serialization; the returned JSON comes from the in-memory DataSet.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Wraps the failure message in ERROR[...] for the caller.
                error = "ERROR[" + ex.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // Records the failure in the general trace and the error log.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        #region Ensamble

        //genera el stored procedure cat_ebZonaEnsamble_pUP
        public string cat_ebZonaEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,
            string pDesc_ZonaEnsamble, string pAbrev_ZonaEnsamble, int pId_Num_ZonaEnsamble)
        {
            // Set only if an exception is caught.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Runs outside the try block, so a decryption error propagates to the caller.
            string psswd = desen.Decrypt(lclave_log);

            // string.Format builds the same string as the concatenation used earlier in this
            // class; for example, {0}="S1" and {1}="WMS" give "server=S1;database=WMS;...".
            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                // Five values are passed in this order: user id, operation key, description,
                // abbreviation and zone id.
                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pDesc_ZonaEnsamble);
                Cmd.parametros.add(pAbrev_ZonaEnsamble);
                Cmd.parametros.add(pId_Num_ZonaEnsamble);
                // The zone catalog procedure's result sets come back as a DataSet and are returned
                // as JSON.
                Rs = Cmd.exec("cat_ebZonaEnsamble_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // The connection is closed before serialization.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // string.Format yields the same "ERROR[message]" text as the concatenation in the
                // earlier methods.
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                // The arguments are the same as in the multi-line success call, plus the error
                // flag and the message.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure cat_ebZonaEnsamble_LineaProd_pUP
        public string cat_ebZonaEnsamble_LineaProd_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,
            int pId_Num_ZonaEnsamble, string pDesc_LineaProd, string pAbrev_LineaProd, int pId_Num_LineaProd)
        {
            // Empty until the catch block runs.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decrypted before the try block, so failures here are not turned into ERROR strings.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                // The parent zone id comes before the line's own description, abbreviation and id;
                // the procedure receives the values in that order.
                Cmd.parametros.add(pId_Num_ZonaEnsamble);
                Cmd.parametros.add(pDesc_LineaProd);
                Cmd.parametros.add(pAbrev_LineaProd);
                Cmd.parametros.add(pId_Num_LineaProd);
                // Runs the production-line procedure and keeps its result sets.
                Rs = Cmd.exec("cat_ebZonaEnsamble_LineaProd_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closed before serializing the in-memory results.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Same ERROR[...] format as the other Format-based methods.
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                // Session trace with the error flag, followed by the general trace and the error
                // log.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure cat_ebZonaEnsamble_LineaProd_EstacionTrabajo_pUP
        public string cat_ebZonaEnsamble_LineaProd_EstacionTrabajo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,
            int pId_Num_LineaProd, int pId_Cnsc_Estacion, string pDesc_EstacionTrabajo, string pAbrev_EstacionTrabajo, int pId_Num_EstacionTrabajo)
        {
            // Set only in the catch block.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Runs outside the try block, so its exceptions propagate to the caller.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                // Seven values follow in a fixed order, with two ids, the line id and the station
                // sequence, ahead of the station's own text fields and id.
                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pId_Num_LineaProd);
                // Passed as an int immediately after the line id; a swap with the following lines
                // would put the wrong values into both slots.
                Cmd.parametros.add(pId_Cnsc_Estacion);
                Cmd.parametros.add(pDesc_EstacionTrabajo);
                Cmd.parametros.add(pAbrev_EstacionTrabajo);
                Cmd.parametros.add(pId_Num_EstacionTrabajo);
                // Runs the workstation procedure and keeps its result sets for serialization.
                Rs = Cmd.exec("cat_ebZonaEnsamble_LineaProd_EstacionTrabajo_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // The connection is closed before the JSON is built.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Failure text is wrapped in ERROR[...] and returned after logging.
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;
            }
        }

        //genera el stored procedure cat_ebCodEnsamble_pUP
        public string cat_ebCodEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, 
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
            string pCve_Operacion, string pDesc_Codigo, DataSet poDS, int pId_Num_SKUEnsamble)
        {
            // Empty on success; set in the catch block.
            string error = string.Empty;
            // Receives the component DataSet as XML; it stays empty if GetXml throws.
            string xmlfile = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption is outside the try block, so its errors are not caught here.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                // Serialized inside the try block, so a null poDS returns an ERROR string before
                // any procedure call.
                xmlfile = poDS.GetXml();
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pDesc_Codigo);
                // The component XML sits fourth, between the description and the assembly SKU id,
                // as a single string value.
                Cmd.parametros.add(xmlfile);
                Cmd.parametros.add(pId_Num_SKUEnsamble);
                // Runs the assembly-code procedure with the five positional values.
                Rs = Cmd.exec("cat_ebCodEnsamble_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closed before the results are serialized.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Wraps the caught message in ERROR[...].
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure cat_ebCodSubEnsamble_pUP
        public string cat_ebCodSubEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
            string pCve_Operacion, string pDesc_Codigo, DataSet poDS, int pId_Num_SKUSubEnsamble)
        {
            // Set only when an exception is caught.
            string error = string.Empty;
            // Receives the XML form of poDS inside the try block.
            string xmlfile = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption runs before the try block, so failures here reach the caller.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                // A null poDS fails here inside the try block and returns an ERROR string without
                // calling the procedure.
                xmlfile = poDS.GetXml();
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pDesc_Codigo);
                // The parameter layout matches the assembly-code method: user id, operation key,
                // description, XML and SKU id, in that order.
                Cmd.parametros.add(xmlfile);
                Cmd.parametros.add(pId_Num_SKUSubEnsamble);
                // Runs the subassembly-code procedure.
                Rs = Cmd.exec("cat_ebCodSubEnsamble_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // The connection is closed before serialization.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Formats the failure as ERROR[message].
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //genera el stored procedure cat_ebZonaEnsamble_CodEnsamble_pUP
        public string cat_ebZonaEnsamble_CodEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
            string pCve_Operacion, int pId_Num_ZonaEnsamble, int pId_Num_SKUSubEnsamble)
        {
            // Empty on success.
            string error = string.Empty;
            DataSet Rs;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Runs outside the try block; decryption errors are not caught by this method.
            string psswd = desen.Decrypt(lclave_log);

            string conexionLocal = string.Format("server={0};database={1};uid={2};pwd={3};Encrypt=True; TrustServerCertificate=False", lservidor, lbasedatos, lusuario_log, psswd);

            try
            {
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pId_Num_ZonaEnsamble);
                // The SKU id follows the zone id; both are plain ints passed as given.
                Cmd.parametros.add(pId_Num_SKUSubEnsamble);
                // Runs the procedure that relates a zone to a code and keeps its result sets.
                Rs = Cmd.exec("cat_ebZonaEnsamble_CodEnsamble_pUP");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // Closed before the DataSet is serialized.
                cnn.Close();
                String json = JsonConvert.SerializeObject(Rs);
                return json;
            }
            catch (Exception ex)
            {
                // Formats the caught message as ERROR[...] before tracing.
                error = string.Format("ERROR[{0}]", ex.Message);
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, Cmd.sql, true, error);
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        //Guardar configuracion de ensamble, se actualiza data en varias tablas
        public string GuardarConfigEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave,
                 int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                  string pCve_Operacion, int pId_Num_SKUEnsamble, DataSet pEntrada, DataSet pSalida, DataSet pLeadTime)
        {
            // Stays empty on success and is returned as is, so this method returns "" rather than
            // JSON when it succeeds.
            string error = string.Empty;
            // The three strings hold the XML of the input, output and lead-time DataSets, in that
            // order.
            string xmlfile1 = string.Empty;
            string xmlfile2 = string.Empty;
            string xmlfile3 = string.Empty;
            //dim variables para conexion y comandos
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure Cmd = new clsStoredProcedure(cnn);

            Security.Cipher desen = new Security.Cipher();
            // Decryption happens before the try block, so its exceptions propagate instead of
            // being returned as ERROR strings.
            string psswd = desen.Decrypt(lclave_log);

            // The same connection string shape as the other methods, built by concatenation.
            string conexionLocal = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + psswd + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // All three DataSets are converted before the connection string is set, so a null
                // in any of them returns an ERROR string and nothing is sent to the database.
                xmlfile1 = pEntrada.GetXml();
                xmlfile2 = pSalida.GetXml();
                xmlfile3 = pLeadTime.GetXml();
                //Armar la cadena de conexión con los datos proporcionados
                cnn.ConnectionString = conexionLocal;

                // Six values are passed in order: user id, operation key, assembly SKU id, then
                // the input, output and lead-time XML.
                Cmd.reset();
                Cmd.parametros.add(Id_Usuario);
                Cmd.parametros.add(pCve_Operacion);
                Cmd.parametros.add(pId_Num_SKUEnsamble);
                Cmd.parametros.add(xmlfile1);
                Cmd.parametros.add(xmlfile2);
                Cmd.parametros.add(xmlfile3);
                // Any result sets from the procedure are discarded; only success or an exception
                // matters to this method.
                Cmd.exec("GuardarConfigEnsamble_pUP ");

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql
                     );

                GrabaTrace(pUsuario, Cmd.sql, 1);

                // After closing, the still-empty error string is returned as the success result.
                cnn.Close();
                return error;
            }
            catch (Exception ex)
            {
                // A failure returns "ERROR[message]", which is the only non-empty value this
                // method returns.
                error = "ERROR[" + ex.Message + "]";
                if (cnn.State == System.Data.ConnectionState.Open) { cnn.Close(); }

                Graba_Sesion_Trace(
                         Id_Usuario,
                         pAmbiente,
                         pUsuario,
                         pClave,
                         pId_Num_Aplicacion,
                         pNom_Equipo,
                         Id_Num_cnxSesion,
                         Forma_Base,
                         Cmd.sql,
                         true,
                         error
                     );

                // Writes the failure to the general trace and then to the error log.
                GrabaTrace(pUsuario, Cmd.sql, 1, true, error);
                GrabaError(error);
                return error;

            }
        }

        #endregion
        #endregion
    }
}
