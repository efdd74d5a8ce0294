/*
 * Provides wrappers on the partial class dllWMSProPlus, each a public method that runs one stored
 * procedure named after itself and returns the outcome as a string. Every method runs the same
 * sequence. It decrypts lclave_log and builds a SQL Server connection string from lservidor,
 * lbasedatos and lusuario_log. It then loads the caller's values into loSP in a fixed order, with
 * Id_Usuario always first, and calls exec. The session arguments (pAmbiente, pUsuario, pClave,
 * application number, machine name, session number and Forma_Base) never reach the procedure; they
 * go only to Graba_Sesion_Trace. On success each method writes two trace records with loSP.sql and
 * returns serialized JSON (one returns an empty string instead); an exception inside the try
 * becomes an "ERROR[message]" string after the same traces are written with an error flag and
 * GrabaError is called.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using Security;


namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Sends Id_Usuario and then pId_Folio_SOS to
        /// ReImpresionEtiquetaTarima_x_FolioSurtido_SxC_pUP. Callers tell the two outcomes apart by
        /// content: success is JSON text built from the DataSet, and failure is a string starting
        /// with "ERROR[". For example, a thrown message "Timeout expired" comes back as
        /// "ERROR[Timeout expired]".
        /// </summary>
        public string ReImpresionEtiquetaTarima_x_FolioSurtido_SxC_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            // Cipher construction and Decrypt run before the try, so an exception from either
            // escapes this method uncaught, with no ERROR[...] string and no trace call.
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			// Encrypt=True with TrustServerCertificate=False makes the client require an encrypted
			// channel and validate the server's certificate, so the host name in lservidor has to
			// match that certificate for the connection to succeed.
			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				// loConn is the same object handed to loSP's constructor; its connection string is
				// filled in only here, after that construction and before exec. This method never
				// calls Open itself.
				loConn.ConnectionString = sConn;

                // The add calls carry no names, so the order below (Id_Usuario first, the folio
                // second) is the order the values reach exec; swapping two lines swaps the values.
                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pId_Folio_SOS);
                loDs = loSP.exec("ReImpresionEtiquetaTarima_x_FolioSurtido_SxC_pUP");

                // Traces are written only after exec returns, with loSP.sql as the logged
                // statement. If one of these trace calls throws, control falls into the catch and
                // the traces are written again, this time with the error flag.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                // Close comes after tracing. If tracing throws first, the catch closes the
                // connection instead, but only when its state is Open.
                loConn.Close();
                // Newtonsoft writes a DataSet as one JSON object whose properties are the table
                // names, each holding an array of row objects keyed by column name; a DataSet with
                // no tables gives "{}".
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                // Only the exception message is kept, wrapped as ERROR[...]; the exception type
                // and stack trace are not returned to the caller.
                sMessage_return = "ERROR[" + rError.Message + "]";
                // A failure in the ConnectionString assignment leaves the state Closed, so Close
                // is skipped in that case.
                if (loConn.State == ConnectionState.Open) loConn.Close();
                // The same two trace methods used on success receive the statement again, flagged
                // with true and carrying the message, and GrabaError then gets that identical
                // ERROR[...] text.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Passes six values to cat_Categoria_pUP in this order: Id_Usuario, pCve_Operacion,
        /// pId_Cve_Categoria, pDesc_Categoria, pAbrev_Categoria, pId_Num_Categoria. pCve_Operacion
        /// is forwarded as given, and no operation code is checked in this method.
        /// </summary>
        public string cat_Categoria_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pId_Cve_Categoria, string pDesc_Categoria, string pAbrev_Categoria, int pId_Num_Categoria) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Cve_Categoria);
				loSP.parametros.add(pDesc_Categoria);
				loSP.parametros.add(pAbrev_Categoria);
				loSP.parametros.add(pId_Num_Categoria);
                // The DataSet returned by exec replaces the empty one created at the top. If exec
                // throws, that empty instance is left behind and is never serialized.
                loDs = loSP.exec("cat_Categoria_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Follows the cat_Categoria_pUP pattern but also carries pId_Num_Categoria. It sits third,
        /// right after pCve_Operacion, ahead of the line code, description and abbreviation, with
        /// pId_Num_Linea last.
        /// </summary>
        public string cat_Linea_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Categoria, string pId_Cve_Linea, string pDesc_Linea, string pAbrev_Linea, int pId_Num_Linea) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Num_Categoria);
				loSP.parametros.add(pId_Cve_Linea);
				loSP.parametros.add(pDesc_Linea);
				loSP.parametros.add(pAbrev_Linea);
				loSP.parametros.add(pId_Num_Linea);
                loDs = loSP.exec("cat_Linea_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                // Closing before serialization does not affect the result, since a DataSet holds
                // its rows in memory and JsonConvert reads them from there.
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends eight values to cat_Codigo_pUP: Id_Usuario, pCve_Operacion, pId_Num_Linea,
        /// pCve_Parte, pDesc_Codigo, the two numeric codes, then pId_Num_SKU.
        /// </summary>
        public string cat_Codigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_Linea, string pCve_Parte, string pDesc_Codigo, decimal pNum_CodigoBarra, decimal pNum_CodigoInterno, int pId_Num_SKU) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Num_Linea);
				loSP.parametros.add(pCve_Parte);
				loSP.parametros.add(pDesc_Codigo);
				// Both codes are decimals rather than strings, so they travel as numbers; a code
				// entered as 0075 and one entered as 75 reach the procedure as the same value.
				loSP.parametros.add(pNum_CodigoBarra);
				loSP.parametros.add(pNum_CodigoInterno);
				loSP.parametros.add(pId_Num_SKU);
                loDs = loSP.exec("cat_Codigo_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Order is Id_Usuario, pCve_Operacion, pCve_Cliente, pNom_Cliente, pDir_Cliente,
        /// pTel_Cliente, pEMail_Cliente, pId_Num_Cliente. Phone and e-mail are passed as raw
        /// strings with no format check in this method, and a null argument goes to add unchanged.
        /// </summary>
        public string cat_Cliente_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pCve_Cliente, string pNom_Cliente, string pDir_Cliente, string pTel_Cliente, string pEMail_Cliente, int pId_Num_Cliente) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pCve_Cliente);
				loSP.parametros.add(pNom_Cliente);
				loSP.parametros.add(pDir_Cliente);
				loSP.parametros.add(pTel_Cliente);
				loSP.parametros.add(pEMail_Cliente);
				loSP.parametros.add(pId_Num_Cliente);
                loDs = loSP.exec("cat_Cliente_pUP");

                // pClave reaches only this trace call and its error counterpart, never the
                // procedure.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends the two surnames and pNombre as separate strings, followed by pNumero_Empleado and
        /// pId_Chofer as integers, all after Id_Usuario and pCve_Operacion.
        /// </summary>
        public string cat_Chofer_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pApellido_Paterno, string pApellido_Materno, string pNombre, int pNumero_Empleado, int pId_Chofer) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pApellido_Paterno);
				loSP.parametros.add(pApellido_Materno);
				loSP.parametros.add(pNombre);
				loSP.parametros.add(pNumero_Empleado);
				loSP.parametros.add(pId_Chofer);
                loDs = loSP.exec("cat_Chofer_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends three values: Id_Usuario, pCve_Operacion, and pId_Cnsc_Arribo last.
        /// ArriboEmbarqueDestino_pUP below takes the same three in the same order, so the two
        /// differ only in the procedure name given to exec.
        /// </summary>
        public string AdministracionArribos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Cnsc_Arribo) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Cnsc_Arribo);
                loDs = loSP.exec("AdministracionArribos_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends Id_Usuario and pId_Fol_Emb. GeneraEmbarqueComplementoPaqueteria_pUP below passes
        /// the same folio argument, also in second position.
        /// </summary>
        public string EmbarqueComplementoPaqueteria_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Emb) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pId_Fol_Emb);
                loDs = loSP.exec("EmbarqueComplementoPaqueteria_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Takes a DataSet built by the caller, turns it into XML text and sends it as the third
        /// procedure value, after Id_Usuario and pId_Fol_Emb. A caller tells the outcomes apart by
        /// an empty string versus a string starting with ERROR[.
        /// </summary>
        public string GeneraEmbarqueComplementoPaqueteria_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Emb, DataSet poDS) {
            string sMessage_return = string.Empty;
            string lsXmlData = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
                // GetXml writes poDS as XML without its schema, using the DataSet, table and
                // column names as element names, so renaming any of them in poDS changes the text
                // the procedure receives. A null poDS throws here, inside the try, so the result
                // is an ERROR[...] string and exec is never called.
                lsXmlData = poDS.GetXml();

				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pId_Fol_Emb);
				loSP.parametros.add(lsXmlData);
                loDs = loSP.exec("GeneraEmbarqueComplementoPaqueteria_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                // sMessage_return has not been assigned on this path, so the method returns
                // string.Empty on success rather than JSON.
                return sMessage_return;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends Id_Usuario and pFecha. pFecha is handed to add as a string with no parsing or
        /// validation here; if a malformed value makes exec throw, the caller gets ERROR[...].
        /// </summary>
        public string ConsultaOrdenSalidaGlobal_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pFecha) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pFecha);
                loDs = loSP.exec("ConsultaOrdenSalidaGlobal_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// pBit_Todo is an int, not a bool, and goes through unchanged as the fifth value after
        /// pCve_Operacion, pId_Num_SKU and pId_Num_Localidad; nothing here limits it to 0 or 1.
        /// </summary>
        public string AnalisisReAbastos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_SKU, int pId_Num_Localidad, int pBit_Todo) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Num_SKU);
				loSP.parametros.add(pId_Num_Localidad);
				loSP.parametros.add(pBit_Todo);
                loDs = loSP.exec("AnalisisReAbastos_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Sends only Id_Usuario and pId_Tarea. The JSON returned is whatever tables exec yields,
        /// so a DataSet with no tables comes back as "{}".
        /// </summary>
        public string CancelarTrabajo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pId_Tarea);
                loDs = loSP.exec("CancelarTrabajo_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// Takes no arguments beyond the session details, so Id_Usuario is the single value given
        /// to the procedure.
        /// </summary>
        public string ConsultaCodigosCon_OC_OS_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
                loDs = loSP.exec("ConsultaCodigosCon_OC_OS_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
        /// <summary>
        /// pId_Cnsc_Arribo goes last, after Id_Usuario and pCve_Operacion. Any change to this order
        /// should be checked against AdministracionArribos_pUP, which sends the same values the
        /// same way.
        /// </summary>
        public string ArriboEmbarqueDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Cnsc_Arribo) {
            string sMessage_return = string.Empty;
            DataSet loDs = new DataSet();
            SqlConnection loConn = new SqlConnection();
            clsStoredProcedure loSP = new clsStoredProcedure(loConn);
            Cipher ccc = new Cipher();
            string lsclave_log = ccc.Decrypt(lclave_log);
            
            string sConn;

			sConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lsclave_log + ";Encrypt=True; TrustServerCertificate=False";

            try {
				loConn.ConnectionString = sConn;

                loSP.reset();
				loSP.parametros.add(Id_Usuario);
				loSP.parametros.add(pCve_Operacion);
				loSP.parametros.add(pId_Cnsc_Arribo);
                loDs = loSP.exec("ArriboEmbarqueDestino_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql);
                GrabaTrace(pUsuario, loSP.sql, 1);
                loConn.Close();
                string json_data = JsonConvert.SerializeObject(loDs);
                return json_data;
            } catch (Exception rError) {
                sMessage_return = "ERROR[" + rError.Message + "]";
                if (loConn.State == ConnectionState.Open) loConn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSP.sql, true, sMessage_return);
                GrabaTrace(pUsuario, loSP.sql, 1, true, sMessage_return);
                GrabaError(sMessage_return);
                return sMessage_return;
            }
        }
    }
}
