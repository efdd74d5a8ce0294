/*
 * Runs one SQL Server stored procedure per public method and returns its result as a string. Each
 * method decrypts lclave_log, builds an encrypted connection string from the instance fields,
 * binds a fresh SqlConnection to a new clsStoredProcedure, adds unnamed values, calls exec with
 * the procedure name and serializes the returned DataSet to JSON with Newtonsoft. cmCarga_pUP and
 * GuardarFaltantesReciboMcia_pUP first turn an incoming DataSet into one XML string parameter.
 * Except Configuracion_pUP, every method records the call through Graba_Sesion_Trace and
 * GrabaTrace on both success and failure. Exceptions raised inside the try come back as
 * ERROR[message] and are also passed to GrabaError.
 */
namespace wmsProPlus
{
    using System;
    using System.Data;
    using Microsoft.Win32;
    using System.Web;
    using Newtonsoft.Json;
    using Microsoft.Data.SqlClient;

    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Calls admLogAplicacion_pUP with the user id, operation key, log type and a start and end
        /// date, and returns JSON or an ERROR[...] string. The dates stay strings and are passed on
        /// unparsed, so any format rule lives in the procedure. pAmbiente, pClave,
        /// pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion and Forma_Base reach only the trace
        /// calls, never the procedure.
        /// </summary>
        public string admLogAplicacion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pTipoLog, string pFec_Inicio, string pFec_Final)
        {
            // Stays empty on success; on failure it holds the exact text that is returned, traced
            // and logged.
            string lerror = string.Empty;
            // Replaced by the result of exec; if exec throws, this empty set is never serialized.
            DataSet ds = new DataSet();
            
            // Created without a connection string; clsStoredProcedure receives this same object,
            // so the string assigned later inside the try still applies to it.
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            // Decryption and the string building below run outside the try, so an exception here
            // reaches the caller directly, with no ERROR[...] text, no trace and no GrabaError
            // entry.
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            // With server S, database D, user U and decrypted password P this yields
            // server=S;database=D;uid=U;pwd=P;Encrypt=True; TrustServerCertificate=False, so the
            // link is encrypted and the server certificate is validated rather than trusted
            // blindly.
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                // The ConnectionString setter parses its value, so a malformed string throws here
                // inside the try and comes back as an ERROR[...] result.
                cnx.ConnectionString = cadenaCnx;
                // Called on the new instance before any value is added, the same first step as in
                // every method here.
                sqlsp.reset();
                // Values carry no names, so this order is the only link to the procedure's
                // parameters: Id_Usuario, pCve_Operacion, pTipoLog, pFec_Inicio, pFec_Final.
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                sqlsp.parametros.add(pTipoLog);
                sqlsp.parametros.add(pFec_Inicio);
                sqlsp.parametros.add(pFec_Final);
                // The method never calls Open itself; whatever opening the query needs is left to
                // clsStoredProcedure, and the returned DataSet is what gets serialized.
                ds = sqlsp.exec("admLogAplicacion_pUP");
                // Both traces read sqlsp.sql after exec, so they record the text built for this
                // call; they run before Close, so an exception from either one also lands in the
                // catch.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                // Closing before serializing is fine because a filled DataSet keeps no link to its
                // connection.
                cnx.Close();
                // Newtonsoft writes a DataSet as an object keyed by table name, each table an
                // array of rows; one table T holding a row Id=1 gives {"T":[{"Id":1}]}. An empty
                // set gives {}.
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                // A message of Timeout expired becomes ERROR[Timeout expired], which differs from
                // the success result because JSON for a DataSet always opens with a brace.
                lerror = "ERROR[" + ex.Message + "]";
                // The state check lets this path run whether the failure came before or after the
                // connection was opened.
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                // The failure form adds true and the error text; sqlsp.sql holds whatever was
                // built when the exception struck, which can be from before exec ran.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                // GrabaError receives the same ERROR[...] text the caller gets.
                GrabaError(lerror);
                return lerror;
            }
        }

        /// <summary>
        /// Calls cmCombos_pUP with the user id, Cve_Operacion, pId_Num_TipoArchivo,
        /// pBit_CargaAutomatica and pId_Num_Tabla, and returns JSON or an ERROR[...] string.
        /// pBit_CargaAutomatica is an int passed unchanged, so nothing here limits it to 0 or 1.
        /// </summary>
        public string cmCombos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string Cve_Operacion, int pId_Num_TipoArchivo, int pBit_CargaAutomatica, int pId_Num_Tabla)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            // lclave_log is decrypted again on every call; no decrypted value is kept between
            // calls.
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                // Three of these five are ints added back to back, so swapping two of them still
                // compiles; a misorder shows only in what the procedure does.
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(Cve_Operacion);
                sqlsp.parametros.add(pId_Num_TipoArchivo);
                sqlsp.parametros.add(pBit_CargaAutomatica);
                sqlsp.parametros.add(pId_Num_Tabla);

                ds = sqlsp.exec("cmCombos_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                // Same error handling as every traced method: build the text, close if open, trace
                // with the error flag, log, return.
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }

        /// <summary>
        /// Sends a whole DataSet to cmCarga_pUP as one XML string, together with the user id,
        /// pCve_Operacion, pId_Num_Tabla, pNom_Archivo and pId_Num_Carga, and returns JSON or an
        /// ERROR[...] string.
        /// </summary>
        public string cmCarga_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Tabla, string pNom_Archivo,int pId_Num_Carga,System.Data.DataSet poDS)
        {
            string lerror = string.Empty;
            // Holds the XML text of poDS; it stays empty if GetXml throws.
            string pXml = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                // GetXml writes data without schema, so column types are dropped and values reach
                // the procedure as text; a set named NewDataSet with table T and row Col=5 becomes
                // <NewDataSet><T><Col>5</Col></T></NewDataSet>. Being inside the try, a null poDS
                // comes back as an ERROR[...] string.
                pXml = poDS.GetXml();

                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                sqlsp.parametros.add(pId_Num_Tabla);
                sqlsp.parametros.add(pNom_Archivo);
                sqlsp.parametros.add(pId_Num_Carga);
                // The XML is the sixth and last value; the whole DataSet travels as this single
                // string, so its size grows with the number of rows.
                sqlsp.parametros.add(pXml);

                // The result set returned here is independent of poDS; the input set is only read,
                // never changed.
                ds = sqlsp.exec("cmCarga_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, 
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }

        /// <summary>
        /// Calls cmProcesaCargaMasiva_pUP with the user id and Id_Num_Carga only, and returns JSON
        /// or an ERROR[...] string. Unlike cmCarga_pUP it sends no rows; the procedure gets just
        /// the id.
        /// </summary>
        public string cmProcesaCargaMasiva_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int Id_Num_Carga)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // Id_Num_Carga is passed unchecked, so zero or a negative id reaches the procedure
                // as is.
                sqlsp.parametros.add(Id_Num_Carga);
                ds = sqlsp.exec("cmProcesaCargaMasiva_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }

        /// <summary>
        /// Passes the user id and Fecha to cmConsultaCargasMasivas_pUP and returns JSON or an
        /// ERROR[...] string. Fecha is neither parsed nor checked here, so an empty value goes
        /// straight to the procedure and its handling is decided there.
        /// </summary>
        public string cmConsultaCargasMasivas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string Fecha)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // Fecha goes second, right after Id_Usuario, as a string.
                sqlsp.parametros.add(Fecha);
                ds = sqlsp.exec("cmConsultaCargasMasivas_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }


        /// <summary>
        /// Calls cmSalida_pUP with the user id, pCve_Operacion, pId_Fol_smSalida, pStipo, pNom_Host
        /// and pNom_Archivo, and returns JSON or an ERROR[...] string. pStipo is an int with no
        /// range check here.
        /// </summary>
        public string cmSalida_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,int pId_Fol_smSalida,int pStipo,string pNom_Host,string pNom_Archivo)
         {
            
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                // Six unnamed values in this order; pNom_Host and pNom_Archivo are adjacent
                // strings, so swapping them would go unnoticed until the procedure runs.
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                sqlsp.parametros.add(pId_Fol_smSalida);
                sqlsp.parametros.add(pStipo);
                sqlsp.parametros.add(pNom_Host);
                sqlsp.parametros.add(pNom_Archivo);
                // pNom_Archivo is only a name passed as text; no file is opened or read in this
                // method.
                ds = sqlsp.exec("cmSalida_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }


        /// <summary>
        /// Same shape as cmConsultaCargasMasivas_pUP, sending the user id and an unparsed Fecha,
        /// but it runs smConsultaSalidas_pUP.
        /// </summary>
        public string smConsultaSalidas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string Fecha)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
            string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // Fecha is added as the string it arrives as; no date conversion happens on this
                // side.
                sqlsp.parametros.add(Fecha);
                ds = sqlsp.exec("smConsultaSalidas_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }



        /// <summary>
        /// Passes only the user id to Configuracion_pUP and returns JSON or an ERROR[...] string.
        /// It takes none of the session values the other methods hand to Graba_Sesion_Trace, so a
        /// successful call leaves no trace and a failure is recorded only through GrabaError.
        /// </summary>
        public string Configuracion_pUP(int Id_Usuario)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            // Decrypting before creating the connection changes nothing; both still run outside
            // the try.
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            // servidor and basedatos are lservidor and lbasedatos under other names.
            string cadenaCnx = string.Concat(
                                            "server=", this.servidor,
                                            ";database=", this.basedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // The single unnamed value is Id_Usuario.
                ds = sqlsp.exec("Configuracion_pUP");
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                // The only record of a failure in this method.
                GrabaError(lerror);
                return lerror;
            }
        }
        /// <summary>
        /// Calls ConfigFormaBase_pUP with the user id, pCve_Operacion, pId_Num_Aplicacion and
        /// Forma_Base, and returns JSON or an ERROR[...] string. pId_Num_Aplicacion and Forma_Base
        /// are used twice, as the third and fourth procedure values and again in the session trace.
        /// </summary>
        public string ConfigFormaBase_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                // Here the application id and base form, trace-only in most other methods, are
                // also sent to the procedure.
                sqlsp.parametros.add(pId_Num_Aplicacion);
                sqlsp.parametros.add(Forma_Base);
                ds = sqlsp.exec("ConfigFormaBase_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }




        /// <summary>
        /// Calls cat_Tipo_Clasificacion_pUP with the user id, pCve_Operacion,
        /// pDesc_TipoClasificacion, pAbrev_TipoClasificacion and pId_Num_TipoClasificacion, and
        /// returns JSON or an ERROR[...] string. pCve_Operacion goes through unchanged; what it
        /// selects is decided in the procedure.
        /// </summary>
        public string cat_Tipo_Clasificacion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,string pDesc_TipoClasificacion,string pAbrev_TipoClasificacion,int pId_Num_TipoClasificacion)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                // Description, abbreviation and id follow the operation key; the two strings are
                // not trimmed, length-checked or tested for empty here.
                sqlsp.parametros.add(pDesc_TipoClasificacion);
                sqlsp.parametros.add(pAbrev_TipoClasificacion);
                sqlsp.parametros.add(pId_Num_TipoClasificacion);

                ds = sqlsp.exec("cat_Tipo_Clasificacion_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }

        /// <summary>
        /// Same layout as cat_Tipo_Clasificacion_pUP, sending pDesc_Justificacion,
        /// pAbrev_Justificacion and pId_Num_Justificacion after the user id and operation key to
        /// cat_Tipo_Jutificacion_No_Recibo_pUP.
        /// </summary>
        public string cat_Tipo_Jutificacion_No_Recibo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion,string pDesc_Justificacion,string pAbrev_Justificacion,int pId_Num_Justificacion)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pCve_Operacion);
                sqlsp.parametros.add(pDesc_Justificacion);
                sqlsp.parametros.add(pAbrev_Justificacion);
                sqlsp.parametros.add(pId_Num_Justificacion);

                // The procedure name is passed exactly as written, and the trace records it
                // through sqlsp.sql.
                ds = sqlsp.exec("cat_Tipo_Jutificacion_No_Recibo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }
    
        /// <summary>
        /// Calls FaltantesReciboMcia_pUP with the user id and pId_Num_Cita and returns JSON or an
        /// ERROR[...] string.
        /// </summary>
        public string FaltantesReciboMcia_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int  pId_Num_Cita )
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // pId_Num_Cita is passed unchecked, so any int, zero included, reaches the
                // procedure.
                sqlsp.parametros.add(pId_Num_Cita);
                ds = sqlsp.exec("FaltantesReciboMcia_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }
        /// <summary>
        /// Sends the user id, pId_Num_Cita and poDS as XML to GuardarFaltantesReciboMcia_pUP, and
        /// returns JSON or an ERROR[...] string. The conversion works as in cmCarga_pUP: data
        /// without schema, and a null poDS is caught and returned as an error string.
        /// </summary>
        public string GuardarFaltantesReciboMcia_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int  pId_Num_Cita, System.Data.DataSet poDS)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
            string pXml = string.Empty;
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                // Converted before the connection string is assigned, so an XML failure ends the
                // call before any database work and leaves sqlsp.sql as it was before exec.
                pXml = poDS.GetXml();
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pId_Num_Cita);
                // The XML is the third and last value, after the cita id.
                sqlsp.parametros.add(pXml);
                ds = sqlsp.exec("GuardarFaltantesReciboMcia_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }
    
        /// <summary>
        /// Calls BuscarEmbarqueDevolucion_pUP with the user id and pId_Fol_Emb and returns JSON or
        /// an ERROR[...] string.
        /// </summary>
        public string BuscarEmbarqueDevolucion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int  pId_Fol_Emb)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                // pId_Fol_Emb goes second and unchecked.
                sqlsp.parametros.add(pId_Fol_Emb);
                ds = sqlsp.exec("BuscarEmbarqueDevolucion_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }
    
        /// <summary>
        /// Calls GeneraInformacionEmbarque_Devolucion_pUP with the user id and pId_Fol_Emb, the
        /// same two values as BuscarEmbarqueDevolucion_pUP, and returns JSON or an ERROR[...]
        /// string.
        /// </summary>
        public string GeneraInformacionEmbarque_Devolucion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int  pId_Fol_Emb)
        {
            string lerror = string.Empty;
            DataSet ds = new DataSet();
             
            SqlConnection cnx = new SqlConnection();
            clsStoredProcedure sqlsp = new clsStoredProcedure(cnx);
            Security.Cipher cipher = new Security.Cipher();
             string lcret = cipher.Decrypt(this.lclave_log);
            string cadenaCnx = string.Concat(
                                            "server=", this.lservidor,
                                            ";database=", this.lbasedatos,
                                            ";uid=", this.lusuario_log,
                                            ";pwd=", lcret,
                                            ";Encrypt=True; TrustServerCertificate=False"
                                            );
            try
            {
                cnx.ConnectionString = cadenaCnx;
                sqlsp.reset();
                sqlsp.parametros.add(Id_Usuario);
                sqlsp.parametros.add(pId_Fol_Emb);
                ds = sqlsp.exec("GeneraInformacionEmbarque_Devolucion_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sqlsp.sql);
                GrabaTrace(pUsuario, sqlsp.sql, 1);
                cnx.Close();
                // Any tables the procedure returns, none included, end up in this JSON; an empty
                // DataSet serializes to {}.
                string r_dts = JsonConvert.SerializeObject(ds);
                return r_dts;
            }
            catch (Exception ex)
            {
                lerror = "ERROR[" + ex.Message + "]";
                if (cnx.State == ConnectionState.Open)
                    cnx.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, sqlsp.sql, true, lerror);
                GrabaTrace(pUsuario, sqlsp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }
        }
    }
}
