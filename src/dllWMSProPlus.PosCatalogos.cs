/*
 * Exposes point-of-sale and catalog operations as thin wrappers, each of which runs one SQL Server
 * stored procedure of the same name and reports the outcome to the caller. Every method decrypts
 * the stored login password, builds an encrypted connection string from the class's server,
 * database and login fields, loads its arguments into a clsStoredProcedure in a fixed order and
 * executes it. A successful call writes two trace entries and returns the result, either as JSON
 * text or, for the Listar methods, as the DataSet itself. A failure is caught, traced with an
 * error flag, logged through GrabaError and handed back as "ERROR[message]" text or as a one-row
 * Error table, so callers have to inspect the returned value rather than catch exceptions.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Runs emu_rd_Fin_Rec_Finalizar_Recibo with the user id and the receipt folio and returns
        /// its result sets as JSON. The first eight parameters are session context that only feeds
        /// the trace calls, and Id_Usuario is the only one of them sent to the procedure. For
        /// example, a successful call returns a JSON object keyed by table name, while a failure
        /// whose message is "Timeout" returns the plain string "ERROR[Timeout]".
        /// </summary>
        public string emu_rd_Fin_Rec_Finalizar_Recibo(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            int pId_Fol_Recibo)
        {
            
            // sRetorna is filled only on the error path; the success path returns the JSON
            // directly.
            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            // The connection is created without a connection string and handed to cSQLSTP, so the
            // string assigned inside the try is the one in place when exec runs.
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            // Decryption and the string assembly sit before the try, so an exception thrown by
            // Decrypt is not turned into an ERROR[...] string and instead propagates to the
            // caller.
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            // Encrypt=True asks SqlClient to use an encrypted channel to the server.
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {
                
                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                // The values are added without names, so this sequence is what lines them up with
                // the procedure's parameters; keep it in step with the procedure's signature.
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pId_Fol_Recibo);
                
                // exec receives only the procedure name, and the connection and parameters come
                // from the state set up above. The DataSet that exec returns replaces the empty
                // one created at the top.
                DT = cSQLSTP.exec("emu_rd_Fin_Rec_Finalizar_Recibo");
                // Both trace calls take cSQLSTP.sql and run only after exec returns. A failing
                // procedure is therefore traced from the catch block instead, with the error flag
                // set.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                // The connection is closed before serialization. The DataSet stays readable
                // afterwards because it holds its rows independently of the connection.
                SQLConnect.Close();
                // Newtonsoft writes the DataSet as an object whose properties are the table names,
                // each holding an array of row objects keyed by column name.
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                // Callers can tell the two outcomes apart only by this text. A serialized DataSet
                // starts with "{", while an error starts with "ERROR[".
                sRetorna = "ERROR[" + ex.Message + "]";
                // The close runs only if the failure left the connection open, for example during
                // exec.
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                // The error-flagged calls receive the same sql text plus the wrapped message, so
                // the trace shows both what was run and why it failed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql,true,sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                // The message is recorded three times: in the session trace, in the per-user trace
                // and through GrabaError. If any of these throws, that exception escapes the catch
                // and reaches the caller.
                GrabaError(sRetorna);

                return sRetorna;
                
            }
            
        }

        /// <summary>
        /// Runs cat_pos_Caja_pUP with an operation key, a name, a machine name, three integer flags
        /// and the till id, and returns JSON or ERROR[...] text. pNom_Equipo is session context
        /// used only for tracing, while pNom_Equipo_Caja is the machine name sent to the procedure.
        /// </summary>
        public string cat_pos_Caja_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            string pCve_Operacion, string pNom_Caja, string pNom_Equipo_Caja, int pBit_Efectivo, int pBit_Tarjeta, int pBit_Bonos, int pId_Caja)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                // As in every cat_ wrapper in this file, the user id and then the operation key
                // lead the list. Here the till id comes last.
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pNom_Caja);
                cSQLSTP.parametros.add(pNom_Equipo_Caja);
                cSQLSTP.parametros.add(pBit_Efectivo);
                cSQLSTP.parametros.add(pBit_Tarjeta);
                cSQLSTP.parametros.add(pBit_Bonos);
                cSQLSTP.parametros.add(pId_Caja);

                DT = cSQLSTP.exec("cat_pos_Caja_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Saves a SKU's pricing values through cat_pos_Codigo_pUP and then, only when an image
        /// file name is supplied, sends the picture through a second procedure,
        /// cat_pos_Codigo_Imagen_pUP. The two calls are separate executions. If the image step
        /// fails, the first procedure has already been executed, yet the method still returns
        /// ERROR[...] text.
        /// </summary>
        public string cat_pos_Codigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            string pCve_Operacion, int pId_Num_SKU, decimal pImp_Costo, decimal pPorc_Margen,
            decimal pImp_PrecioPublico, decimal pPorc_IVA, decimal pPorc_OtrosImpto, decimal pPorc_Descuento,
            byte[] pImg_Codigo, string pNom_Archivo_Imagen, int pBit_InvEnDecimal, int pBit_Activo)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                // Eleven values are bound in this order. pImg_Codigo and pNom_Archivo_Imagen are
                // not among them and are used only by the image step below.
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pId_Num_SKU);
                cSQLSTP.parametros.add(pImp_Costo);
                cSQLSTP.parametros.add(pPorc_Margen);
                cSQLSTP.parametros.add(pImp_PrecioPublico);
                cSQLSTP.parametros.add(pPorc_IVA);
                cSQLSTP.parametros.add(pPorc_OtrosImpto);
                cSQLSTP.parametros.add(pPorc_Descuento);
                cSQLSTP.parametros.add(pBit_InvEnDecimal);
                cSQLSTP.parametros.add(pBit_Activo);

                // The trace entries are written here, before the image step, so they record only
                // the first procedure.
                DT = cSQLSTP.exec("cat_pos_Codigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                // An empty file name skips the image step. A null file name throws when Length is
                // read; the catch then returns ERROR[...] even though the pricing procedure has
                // already run.
                if (pNom_Archivo_Imagen.Length > 0)
                {
                    // The image step uses a plain SqlCommand on the same connection, so it opens
                    // the connection itself if it is closed at this point.
                    if (SQLConnect.State == System.Data.ConnectionState.Closed)
                        SQLConnect.Open();
                    // Unlike the cSQLSTP calls, this command binds its parameters by name, so
                    // their order does not matter but the names must match the procedure's. Its
                    // outcome is neither traced nor included in the returned JSON.
                    SqlCommand cmd = new SqlCommand("cat_pos_Codigo_Imagen_pUP", SQLConnect);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@pId_Num_SKU", pId_Num_SKU);
                    cmd.Parameters.AddWithValue("@pImg_Codigo", pImg_Codigo);
                    cmd.Parameters.AddWithValue("@pNom_Archivo_Imagen", pNom_Archivo_Imagen);
                    cmd.ExecuteNonQuery();
                }

                SQLConnect.Close();
                // The returned JSON holds only the result sets of the first procedure.
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Runs cat_pos_Config_Pago_Credito_pUP with the flag and commission values and appends the
        /// whole poDS DataSet as one XML string. This lets any number of rows travel in a single
        /// argument. The method returns JSON or ERROR[...] text like the other wrappers.
        /// </summary>
        public string cat_pos_Config_Pago_Credito_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            string pCve_Operacion, string pId_FEV_Registro, string pFSV_Registro, int pBit_PinPad_Externo, int pBit_PinPad_Local, int pBit_API_OnLine, int pBit_ComisionPagaCliente, decimal pPorc_Comision,
            DataSet poDS)
        {

            string sRetorna = string.Empty;
            string sXML = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {
                SQLConnect.ConnectionString = connectionString;
                // GetXml runs inside the try, so a null poDS lands in the catch and returns
                // ERROR[...] text before any procedure is called. GetXml returns the data without
                // a schema, so the procedure sees only the element names taken from poDS's tables
                // and columns.
                sXML = poDS.GetXml();    
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pId_FEV_Registro);
                cSQLSTP.parametros.add(pFSV_Registro);
                cSQLSTP.parametros.add(pBit_PinPad_Externo);
                cSQLSTP.parametros.add(pBit_PinPad_Local);
                cSQLSTP.parametros.add(pBit_API_OnLine);
                cSQLSTP.parametros.add(pBit_ComisionPagaCliente);
                cSQLSTP.parametros.add(pPorc_Comision);
                // The XML string is bound last, after pPorc_Comision, for ten values in all.
                cSQLSTP.parametros.add(sXML);

                DT = cSQLSTP.exec("cat_pos_Config_Pago_Credito_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Runs cat_pos_Config_pUP with an image path, two permission flags, four amounts and a
        /// display flag, and returns JSON or ERROR[...] text.
        /// </summary>
        public string cat_pos_Config_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pId_FEV_Registro, string pFSV_Registro, string pRuta_Imagenes, int pBit_PermCobroTarjeta, int pBit_PermCobroBonos, decimal pImp_Minimo_Caja, decimal pImp_Limite_Caja, decimal pImp_Retiro, decimal pImp_Tolerancia_Caja, int pBit_Mostrar_Imagenes)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                // Twelve values are bound in this order. The four decimal amounts sit next to each
                // other and share a type, so swapping two of them would still compile but would
                // send each amount to the wrong parameter.
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pId_FEV_Registro);
                cSQLSTP.parametros.add(pFSV_Registro);
                cSQLSTP.parametros.add(pRuta_Imagenes);
                cSQLSTP.parametros.add(pBit_PermCobroTarjeta);
                cSQLSTP.parametros.add(pBit_PermCobroBonos);
                cSQLSTP.parametros.add(pImp_Minimo_Caja);
                cSQLSTP.parametros.add(pImp_Limite_Caja);
                cSQLSTP.parametros.add(pImp_Retiro);
                cSQLSTP.parametros.add(pImp_Tolerancia_Caja);
                cSQLSTP.parametros.add(pBit_Mostrar_Imagenes);

                DT = cSQLSTP.exec("cat_pos_Config_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Runs cat_pos_Inventario_pUP for one SKU with a movement type, a reference text and the
        /// previous and new balances, and returns JSON or ERROR[...] text.
        /// Listar_cat_pos_Inventario_pUP takes the same arguments and binds them the same way,
        /// differing only in what it returns.
        /// </summary>
        public string cat_pos_Inventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, 
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_SKU, 
            int pId_Tipo_Movto, string pDesc_Referencia, decimal pCant_Saldo_Anterior, decimal pCant_Saldo_Nuevo)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pId_Num_SKU);
                cSQLSTP.parametros.add(pId_Tipo_Movto);
                cSQLSTP.parametros.add(pDesc_Referencia);
                // Both balances are passed exactly as given; no difference between them is
                // computed here.
                cSQLSTP.parametros.add(pCant_Saldo_Anterior);
                cSQLSTP.parametros.add(pCant_Saldo_Nuevo);

                DT = cSQLSTP.exec("cat_pos_Inventario_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Lists SKUs by calling cat_pos_Codigo_pUP with only the user id and the literal operation
        /// key "L", and returns the DataSet itself rather than JSON. On failure it returns a
        /// DataSet with a single table named Error that holds one Mensaje row, so callers must
        /// check for that table.
        /// </summary>
        public DataSet Listar_cat_pos_Codigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                // Only two values are bound here, against eleven in the save call of
                // cat_pos_Codigo_pUP. The remaining procedure parameters are not supplied by this
                // method.
                cSQLSTP.parametros.add("L");

                DT = cSQLSTP.exec("cat_pos_Codigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                // The DataSet is returned after Close because its rows do not depend on the open
                // connection.
                return DT;
            }
            catch (Exception ex)
            {
                // The error DataSet is built before the logging calls, and the message row is
                // added after them. If a logging call throws, this return is skipped and the
                // exception propagates.
                DataSet DataSet1 = new DataSet();
                DataSet1.Tables.Add("Error");
                DataSet1.Tables["Error"].Columns.Add("Mensaje");

                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                // Tables[0] and Tables["Error"] are the same table here because it is the only
                // one. For example, a failure with message "X" yields one row whose Mensaje is
                // "ERROR[X]".
                DataRow NewRow1 = DataSet1.Tables["Error"].NewRow();
                NewRow1["Mensaje"] = sRetorna;
                DataSet1.Tables[0].Rows.Add(NewRow1);

                return DataSet1;

            }

        }

        /// <summary>
        /// Uses the same procedure and argument order as cat_pos_Inventario_pUP. It returns the
        /// DataSet itself and, on failure, the same one-row Error table as
        /// Listar_cat_pos_Codigo_pUP.
        /// </summary>
        public DataSet Listar_cat_pos_Inventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_SKU,
            int pId_Tipo_Movto, string pDesc_Referencia, decimal pCant_Saldo_Anterior, decimal pCant_Saldo_Nuevo)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pId_Num_SKU);
                cSQLSTP.parametros.add(pId_Tipo_Movto);
                cSQLSTP.parametros.add(pDesc_Referencia);
                cSQLSTP.parametros.add(pCant_Saldo_Anterior);
                cSQLSTP.parametros.add(pCant_Saldo_Nuevo);

                DT = cSQLSTP.exec("cat_pos_Inventario_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                return DT;
            }
            catch (Exception ex)
            {
                DataSet DataSet1 = new DataSet();
                DataSet1.Tables.Add("Error");
                DataSet1.Tables["Error"].Columns.Add("Mensaje");

                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                DataRow NewRow1 = DataSet1.Tables["Error"].NewRow();
                NewRow1["Mensaje"] = sRetorna;
                DataSet1.Tables[0].Rows.Add(NewRow1);

                return DataSet1;

            }

        }

        /// <summary>
        /// Runs cat_Proveedor_pUP with an operation key, a trade name, a short name and the
        /// provider id, and returns JSON or ERROR[...] text.
        /// </summary>
        public string cat_Proveedor_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            string pCve_Operacion, string pNom_Comercial, string pAbrev_Prov, int pId_Num_Prov)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pCve_Operacion);
                cSQLSTP.parametros.add(pNom_Comercial);
                cSQLSTP.parametros.add(pAbrev_Prov);
                cSQLSTP.parametros.add(pId_Num_Prov);

                DT = cSQLSTP.exec("cat_Proveedor_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Runs posCerrarCaja_pUP for a POS session with the final cash amount and returns JSON or
        /// ERROR[...] text. Unlike the cat_ wrappers, the pos wrappers pass no operation key, so
        /// the session id follows the user id directly.
        /// </summary>
        public string posCerrarCaja_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            int pId_SesionPOS, decimal pImp_Final_CajaPOS_Real)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                // Three values are bound: the user id, the session id and then the closing amount,
                // which is passed as the caller's decimal unchanged.
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pId_SesionPOS);
                cSQLSTP.parametros.add(pImp_Final_CajaPOS_Real);
                DT = cSQLSTP.exec("posCerrarCaja_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Looks up a code within a POS session and transaction through posConsultaCodigo_pUP, and
        /// returns JSON or ERROR[...] text.
        /// </summary>
        public string posConsultaCodigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            int pId_SesionPOS, int pId_Transaccion, decimal pCodigo)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pId_SesionPOS);
                cSQLSTP.parametros.add(pId_Transaccion);
                // pCodigo is a decimal, not a string, so a code cannot keep leading zeros. For
                // example, 00123 reaches the procedure as 123.
                cSQLSTP.parametros.add(pCodigo);
                DT = cSQLSTP.exec("posConsultaCodigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

        /// <summary>
        /// Records a cash payment for a session and transaction through posGenerarPagoEfectivo_pUP,
        /// and returns JSON or ERROR[...] text.
        /// </summary>
        public string posGenerarPagoEfectivo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, 
            int pId_SesionPOS, int pId_Transaccion, decimal pImp_Pago, decimal pImp_Total)
        {

            string sRetorna = string.Empty;
            DataSet DT = new DataSet();
            SqlConnection SQLConnect = new SqlConnection();
            clsStoredProcedure cSQLSTP = new clsStoredProcedure(SQLConnect);
            Security.Cipher cDLL_Desen = new Security.Cipher();
            string cClave_log_desempaquetada = cDLL_Desen.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + cClave_log_desempaquetada + ";Encrypt=True";
            try
            {

                SQLConnect.ConnectionString = connectionString;
                cSQLSTP.reset();
                cSQLSTP.parametros.add(Id_Usuario);
                cSQLSTP.parametros.add(pId_SesionPOS);
                cSQLSTP.parametros.add(pId_Transaccion);
                // The amount paid and the total are both sent as given. Any change owed, such as
                // 80 from 500 paid against a total of 420, is not computed here.
                cSQLSTP.parametros.add(pImp_Pago);
                cSQLSTP.parametros.add(pImp_Total);
                DT = cSQLSTP.exec("posGenerarPagoEfectivo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1);

                SQLConnect.Close();
                string jsonString = JsonConvert.SerializeObject(DT);
                return jsonString;
            }
            catch (Exception ex)
            {
                sRetorna = "ERROR[" + ex.Message + "]";
                if (SQLConnect.State == System.Data.ConnectionState.Open)
                    SQLConnect.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cSQLSTP.sql, true, sRetorna);
                GrabaTrace(pUsuario, cSQLSTP.sql, 1, true, sRetorna);
                GrabaError(sRetorna);

                return sRetorna;

            }

        }

    }

}
