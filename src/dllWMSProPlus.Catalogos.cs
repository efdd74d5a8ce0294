/*
 * Each public method on this part of dllWMSProPlus runs the stored procedure of the same name and
 * returns its result set as JSON text. Every method follows the same path. It decrypts the stored
 * login key, builds a SQL Server connection string from the class fields, resets a fresh
 * clsStoredProcedure, adds its values in a fixed order and executes. It then writes a session
 * trace and a general trace of SP.sql, closes the connection and serializes the returned DataSet.
 * When an exception is caught inside the try, the method instead returns text shaped as
 * ERROR[message], after closing the connection if it is open and writing both traces marked as
 * failed plus an error entry. Each call builds its own connection, command helper and cipher, so
 * the class fields read for the connection are the only state the methods share.
 */
using System;
using System.Data;
using Newtonsoft.Json;


namespace wmsProPlus
{
 public partial class dllWMSProPlus
 {
        /// <summary>
        /// Only Id_Usuario reaches the procedure. pAmbiente, pUsuario, pClave, pId_Num_Aplicacion,
        /// pNom_Equipo, Id_Num_cnxSesion and Forma_Base go only to the two trace calls, so they
        /// change what is logged but not the result.
        /// </summary>
        public string AvanceEmbarque_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            // Stays empty on success and holds the ERROR[...] text on failure; that same text is
            // what the method returns and what the traces and GrabaError receive.
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            // The connection starts without a connection string; the string is assigned inside the
            // try, once the credentials below are ready.
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            // Decrypt runs before the try, so an exception thrown while decrypting lclave_log
            // leaves the method directly instead of coming back as ERROR[...] text and being
            // traced.
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            // The string is built from the class fields lservidor, lbasedatos and lusuario_log
            // plus the decrypted key. With lservidor "srv" and lbasedatos "db" it begins
            // "server=srv;database=db;uid=". Encrypt=True together with
            // TrustServerCertificate=False makes SqlClient require an encrypted channel and
            // validate the server certificate, so a certificate that does not validate causes an
            // error at connect time.
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                // reset is called before the first add, so this instance's value list is filled
                // only by the adds that follow.
                SP.reset();
                // Values are added without names. The order of the add calls is the order the call
                // carries, so it must stay in step with the procedure's parameter list.
                SP.parametros.add(Id_Usuario);
                ds = SP.exec("AvanceEmbarque_pUP");
                // Both traces are written after exec returns and before the connection is closed,
                // and both record the text SP.sql holds after the call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                // The connection is closed before the result is serialized; the DataSet is already
                // filled, so serializing does not depend on the connection.
                cnx.Close();
                String json;
                // Newtonsoft writes a DataSet as one object keyed by table name. A set holding one
                // table named Table with a single row Id=5 becomes {"Table":[{"Id":5}]}, and a set
                // with no tables becomes {}.
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                // An exception whose Message is "Timeout expired" yields ERROR[Timeout expired]. A
                // successful result always starts with "{", so callers can tell the two apart by
                // the first character.
                lerrores = "ERROR[" + ex.Message + "]";
                // The State check means Close is called here only when the connection was left
                // open. A failure before it opened skips this step.
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                // These are the same trace calls as on success, with true and the error text
                // added, so a failed call is logged with whatever SP.sql held when the exception
                // was thrown.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                // GrabaError receives only the ERROR[...] text, with none of the session details
                // passed to the trace calls.
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends five values to the procedure: the user id, the operation key pCve_Operacion, the
        /// description, the abbreviation and the group number. Which action a given pCve_Operacion
        /// selects is decided inside the procedure, not here.
        /// </summary>
        public string cat_Grupo_Surtido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pDesc_GpoSurtido, string pAbrev_GpoSurtido, int pId_Num_GpoSurtido)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // pCve_Operacion comes second in this method and in every other method here that
                // has one, directly after Id_Usuario.
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pDesc_GpoSurtido);
                SP.parametros.add(pAbrev_GpoSurtido);
                // The group number goes last, after the text fields.
                SP.parametros.add(pId_Num_GpoSurtido);
                ds = SP.exec("cat_Grupo_Surtido_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                // On this path the connection is closed unconditionally once both traces are
                // written.
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Links a supply group to a category through the procedure, sending the user id,
        /// pCve_Operacion, then group before category. No values are checked here; zero or negative
        /// ids are passed on unchanged.
        /// </summary>
        public string cat_Grupo_Surtido_Categoria_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_GpoSurtido, int pId_Num_Categoria)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                // Group comes before category in this method, while cat_Grupo_Surtido_Linea_pUP
                // adds category before group. Each method keeps its own order, so copying a
                // neighbour's add sequence can swap two ints without any compile error.
                SP.parametros.add(pId_Num_GpoSurtido);
                SP.parametros.add(pId_Num_Categoria);
                ds = SP.exec("cat_Grupo_Surtido_Categoria_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, category, group and line, in that order. Because all
        /// three ids are int, a wrong order still compiles and only shows up in what the procedure
        /// does.
        /// </summary>
        public string cat_Grupo_Surtido_Linea_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Categoria, int pId_Num_GpoSurtido, int pId_Num_Linea)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                // The category is added before the group here, which is the reverse of the order
                // in cat_Grupo_Surtido_Categoria_pUP.
                SP.parametros.add(pId_Num_Categoria);
                SP.parametros.add(pId_Num_GpoSurtido);
                // The line id goes last, after the two ids it is grouped under.
                SP.parametros.add(pId_Num_Linea);
                ds = SP.exec("cat_Grupo_Surtido_Linea_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, line, group and SKU, in that order. The line precedes
        /// the group here, unlike the category methods above.
        /// </summary>
        public string cat_Grupo_Surtido_Codigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Linea, int pId_Num_GpoSurtido, int pId_Num_SKU)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                // Line first, then group, then SKU; all three are ints, so the compiler gives no
                // warning if they are swapped.
                SP.parametros.add(pId_Num_Linea);
                SP.parametros.add(pId_Num_GpoSurtido);
                SP.parametros.add(pId_Num_SKU);
                // The procedure name passed to exec matches the method name, as it does in every
                // method here.
                ds = SP.exec("cat_Grupo_Surtido_Codigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, the category id and pBit_Calidad. pBit_Calidad is an
        /// int handed on without any range check, so values other than 0 or 1 reach the procedure
        /// as given.
        /// </summary>
        public string cat_Calidad_Categoria_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Categoria, int pBit_Calidad)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pId_Num_Categoria);
                // The flag goes last, after the category it applies to.
                SP.parametros.add(pBit_Calidad);
                ds = SP.exec("cat_Calidad_Categoria_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, category, line and pBit_Calidad, in that order, with
        /// the flag again last and unchecked.
        /// </summary>
        public string cat_Calidad_Linea_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Categoria, int pId_Num_Linea, int pBit_Calidad)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pId_Num_Categoria);
                SP.parametros.add(pId_Num_Linea);
                // pBit_Calidad stays in last position, as in the category and code variants.
                SP.parametros.add(pBit_Calidad);
                ds = SP.exec("cat_Calidad_Linea_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, line, SKU and pBit_Calidad. Compared with
        /// cat_Calidad_Linea_pUP, the category slot is replaced by the line and the line slot by
        /// the SKU.
        /// </summary>
        public string cat_Calidad_Codigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Linea, int pId_Num_SKU, int pBit_Calidad)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pId_Num_Linea);
                // The SKU follows the line here, whereas in cat_Grupo_Surtido_Codigo_pUP the group
                // sits between them.
                SP.parametros.add(pId_Num_SKU);
                SP.parametros.add(pBit_Calidad);
                ds = SP.exec("cat_Calidad_Codigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, description, abbreviation, the contents of oSel as
        /// XML text, and the profile number. This is one of only two methods here that take a
        /// DataSet argument.
        /// </summary>
        public string cat_Perfil_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pDesc_Perfil, string pAbrev_Perfil, DataSet oSel, int pId_Num_Perfil)
        {
            string lerrores = string.Empty;
            string xml = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // GetXml turns oSel's tables and rows into one XML string. This happens inside the
                // try but before reset, so a null oSel throws a NullReferenceException that
                // becomes ERROR[...] text before any value is added, and the traces then record
                // whatever SP.sql holds on the fresh instance.
                xml = oSel.GetXml();
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pDesc_Perfil);
                SP.parametros.add(pAbrev_Perfil);
                // The XML travels as a plain string in fifth position, between the abbreviation
                // and pId_Num_Perfil.
                SP.parametros.add(xml);
                SP.parametros.add(pId_Num_Perfil);
                ds = SP.exec("cat_Perfil_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                // As in the other methods, the connection is closed only after both traces are
                // written.
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, the position key, name and abbreviation, and
        /// pId_Cnsc_Puesto, in that order. The three strings are added back to back, so swapping
        /// two of them compiles cleanly and changes the stored data.
        /// </summary>
        public string cat_Puesto_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pCve_Puesto, string pNom_Puesto, string pAbrev_Puesto, int pId_Cnsc_Puesto)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pCve_Puesto);
                SP.parametros.add(pNom_Puesto);
                SP.parametros.add(pAbrev_Puesto);
                // The int identifier goes last, after the three text fields.
                SP.parametros.add(pId_Cnsc_Puesto);
                ds = SP.exec("cat_Puesto_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends thirteen values to the procedure. This method, unlike the others here, calls
        /// SP.parametros.oculta on both the success and failure paths. Id_Usuario, sent first, and
        /// pId_Usuario, sent last, are separate arguments, and both reach the procedure.
        /// </summary>
        public string cat_Usuario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Cnsc_Puesto, int pId_Num_Perfil, string pId_Login, string pCve_Usuario, string pCveSinCifrar, string pApellido_Paterno, string pApellido_Materno, string pNombre, int pNumero_Empleado, int pId_Num_Destino, int pId_Usuario)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                // This is the calling user's id, not the user record being edited, which is
                // pId_Usuario at the end of the list.
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pId_Cnsc_Puesto);
                SP.parametros.add(pId_Num_Perfil);
                // pId_Login and pCve_Usuario go fifth and sixth, just before the value hidden
                // later.
                SP.parametros.add(pId_Login);
                SP.parametros.add(pCve_Usuario);
                // pCveSinCifrar is passed on exactly as received, right after pCve_Usuario. The
                // traces store SP.sql with it masked.
                SP.parametros.add(pCveSinCifrar);
                SP.parametros.add(pApellido_Paterno);
                SP.parametros.add(pApellido_Materno);
                SP.parametros.add(pNombre);
                SP.parametros.add(pNumero_Empleado);
                SP.parametros.add(pId_Num_Destino);
                // pId_Usuario is the thirteenth and last value, so the procedure sees it apart
                // from the leading Id_Usuario.
                SP.parametros.add(pId_Usuario);
                ds = SP.exec("cat_Usuario_pUP");
                // oculta runs only after exec, so the procedure still gets the real value, and
                // before both trace calls. Counting from zero in the add order above,
                // pCveSinCifrar sits at position 6, so adding or removing an earlier value moves
                // it away from this index.
                SP.parametros.oculta(6);
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                // The failure path repeats the call with the same index after closing the
                // connection and before the failed traces, so both paths apply oculta(6) before
                // SP.sql is logged.
                SP.parametros.oculta(6);
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Like AvanceEmbarque_pUP, this sends only Id_Usuario. The remaining arguments feed the
        /// traces and do not change the result.
        /// </summary>
        public string ValidaCodigosCita_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                // With a single value in the list, the call carries nothing but the user id.
                SP.parametros.add(Id_Usuario);
                ds = SP.exec("ValidaCodigosCita_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                // The tables the procedure returns are serialized unchanged, so their number and
                // names decide the keys of the resulting JSON object.
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id, pCve_Operacion, pStipo and oSel as XML text, in that order. As in
        /// cat_Perfil_pUP, a null oSel is caught and returned as ERROR[...] text before any value
        /// is added.
        /// </summary>
        public string CrearFolioInventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pStipo, DataSet oSel)
        {
            string lerrores = string.Empty;
            string xml = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // The XML is taken from oSel before reset and before the connection string is
                // assigned, so a failure here leaves the connection unopened and the State check
                // in the catch skips Close.
                xml = oSel.GetXml();
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                // pStipo is an int passed through unchanged, with no check on its range.
                SP.parametros.add(pStipo);
                // Here the XML comes last, whereas in cat_Perfil_pUP another value follows it.
                SP.parametros.add(xml);
                ds = SP.exec("CrearFolioInventario_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
        /// <summary>
        /// Sends the user id and the inventory folio number pId_Fol_Inv. Nothing here checks that
        /// the folio exists; an unknown folio gives whatever result set the procedure returns.
        /// </summary>
        public string AvanceFolioInventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Inv)
        {
            string lerrores = string.Empty;
            DataSet ds = new DataSet();
            Microsoft.Data.SqlClient.SqlConnection cnx = new Microsoft.Data.SqlClient.SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string clave = cipher.Decrypt(lclave_log);

            String Conexion;
            Conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnx.ConnectionString = Conexion;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // The folio number goes second, directly after the user id, with no operation key
                // in this method.
                SP.parametros.add(pId_Fol_Inv);
                ds = SP.exec("AvanceFolioInventario_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                cnx.Close();
                String json;
                // An empty result still serializes to a JSON object, so an empty result set is
                // told apart from a failure by the leading "{" rather than by an empty string.
                json = JsonConvert.SerializeObject(ds);
                return json;
            }
            catch (Exception ex)
            {
                // The failure path matches every other method here, returning ERROR[...] text in
                // place of JSON.
                lerrores = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, SP.sql, true, lerrores);
                GrabaTrace(pUsuario, SP.sql, 1, true, lerrores);
                GrabaError(lerrores);
                return lerrores;
            }
        }
    }
}
