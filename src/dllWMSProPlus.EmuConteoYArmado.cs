/*
 * Wraps a set of SQL Server stored procedures so a caller can run each one by name and get its
 * result back as text. Every method follows the same path: it decrypts the stored password, builds
 * an encrypted connection string from shared class fields, clears the command helper, adds the
 * caller's values in a fixed order, executes, writes a session trace and a general trace, closes
 * the connection and serializes the returned DataSet to JSON. A failure inside the try becomes a
 * string of the form ERROR[message] after the same two traces plus an error log entry. Three
 * confirmation methods first turn a caller's DataSet into XML and send it as one value. Each call
 * creates its own connection and helper.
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
        /// Runs emu_ProcTomaInvCiclico_pUP with Id_Usuario and the eight values from pCve_Operacion
        /// to pCant_Empaques. pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
        /// Id_Num_cnxSesion and Forma_Base never reach the procedure. They only go to the trace
        /// calls, and pUsuario is also passed to GrabaTrace. The other methods in this file split
        /// their inputs in the same way.
        /// </summary>
        public string emu_ProcTomaInvCiclico_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, decimal pNum_CodBarra, int pId_Num_Localidad, int pId_Num_Folio, int pId_Num_SKU, int pBit_Picking, int pId_Fol_Tarima, int pCant_Empaques)
        {
            // Only the catch block fills lError, so it is still empty when the method returns
            // JSON.
            string lError = string.Empty;
            // Starts as an empty DataSet and is replaced by whatever exec returns.
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            // The helper receives cnn before cnn has a connection string. The string is assigned
            // to that same object inside the try.
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            // Decrypt runs outside the try. If it throws, the exception reaches the caller
            // directly, with no ERROR[...] string and no trace records.
            string pass = cifrado.Decrypt(lclave_log);
            // Encrypt=True combined with TrustServerCertificate=False makes SqlClient require TLS
            // with a server certificate that the client validates.
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // Assigning the string inside the try means a malformed string, which makes the
                // setter throw ArgumentException, is returned as an ERROR[...] string.
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                // Values are added without names, so their sequence is the only thing that tells
                // them apart. Every method here adds Id_Usuario first.
                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pCve_Operacion);
                // The barcode is a decimal rather than an int. A 13-digit code such as
                // 7501234567890 is above int.MaxValue (2147483647) and still fits.
                CmdSql.parametros.add(pNum_CodBarra);
                CmdSql.parametros.add(pId_Num_Localidad);
                CmdSql.parametros.add(pId_Num_Folio);
                CmdSql.parametros.add(pId_Num_SKU);
                CmdSql.parametros.add(pBit_Picking);
                CmdSql.parametros.add(pId_Fol_Tarima);
                // pCant_Empaques is the ninth and last value. Inserting a new value anywhere but
                // the end shifts every later position.
                CmdSql.parametros.add(pCant_Empaques);

                dsReturn = CmdSql.exec("emu_ProcTomaInvCiclico_pUP ");
                // The session trace gets the caller's identity and session values together with
                // CmdSql.sql as it stands after exec.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                // If either trace call throws at this point, the procedure has already run, but
                // control moves to the catch and the caller receives an ERROR[...] string.
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                // The DataSet lives in memory once filled, so serializing it after the close still
                // works.
                cnn.Close();

                // Newtonsoft writes a DataSet as an object with one property per table, each
                // holding an array of row objects. For example, one table "Table" with a row A=1
                // gives {"Table":[{"A":1}]}.
                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // For example, a timeout whose message is "Execution Timeout Expired" is returned
                // as "ERROR[Execution Timeout Expired]".
                lError = "ERROR[" + ex.Message + "]";
                // The failure can happen before the connection ever opens, for example on a bad
                // connection string, so Close is called only when the state is Open.
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                // The same trace call as on success, with the extra arguments true and lError, so
                // the failed command text is stored with its message.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                // If any of these three logging calls throws, the exception leaves the method and
                // the ERROR string is not returned.
                GrabaError(lError);

                // Callers can tell failure from success by the "ERROR[" prefix, because a
                // serialized DataSet always begins with "{".
                return lError;
            }
        }

        /// <summary>
        /// Sends Id_Usuario alone to emu_dr_TrabajoEnProceso_pUP, so the rows returned depend only
        /// on which user is asking.
        /// </summary>
        public string emu_dr_TrabajoEnProceso_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            // Rebuilt on every call from lservidor, lbasedatos, lusuario_log and the decrypted
            // lclave_log, so changes to those fields apply on the next call.
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                // The only value sent. The session and trace arguments are used for logging alone.
                CmdSql.parametros.add(Id_Usuario);

                dsReturn = CmdSql.exec("emu_dr_TrabajoEnProceso_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // Same error format as every other method here, so one client-side check of the
                // prefix covers all of them.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends Id_Usuario and a pallet folio to emu_dr_ValidarTarima_Datos_pUP. It takes the same
        /// inputs in the same order as emu_dr_ValidarTarima_pUP and differs only in the procedure
        /// called.
        /// </summary>
        public string emu_dr_ValidarTarima_Datos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                // The folio is the second value. The procedure receives nothing else besides the
                // user.
                CmdSql.parametros.add(pId_Fol_Tarima);

                dsReturn = CmdSql.exec("emu_dr_ValidarTarima_Datos_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                // The JSON holds whatever tables the procedure returned. If it returned none, the
                // object has no table properties.
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Counterpart of emu_dr_ValidarTarima_Datos_pUP with identical values. Swapping the called
        /// method changes only which procedure runs.
        /// </summary>
        public string emu_dr_ValidarTarima_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                // Must stay after Id_Usuario to keep the two positions the procedure expects.
                CmdSql.parametros.add(pId_Fol_Tarima);

                dsReturn = CmdSql.exec("emu_dr_ValidarTarima_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // ex.Message is copied into the result unchanged, so any server error text reaches
                // the caller inside the brackets.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Calls emu_dr_DesAsignar_pUP with the user id as its only value. The procedure alone
        /// decides what is released for that user.
        /// </summary>
        public string emu_dr_DesAsignar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);

                // Whatever the procedure returns comes back as JSON, even when it returns no
                // tables.
                dsReturn = CmdSql.exec("emu_dr_DesAsignar_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // A failure here is returned as text rather than thrown, so callers must inspect
                // the result to know whether the call succeeded.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends the user and a count to emu_dr_ValidarBultos_pUP. The count is an int, so it is
        /// checked only by the procedure, not here.
        /// </summary>
        public string emu_dr_ValidarBultos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pCantidad)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                // Zero and negative counts are passed through as given.
                CmdSql.parametros.add(pCantidad);

                dsReturn = CmdSql.exec("emu_dr_ValidarBultos_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // The same ERROR[...] format lets the client handle this method like the others.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends the user, the caller's DataSet as XML and a flag to emu_dr_ConfirmarIgual_pUP.
        /// </summary>
        public string emu_dr_ConfirmarIgual_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, DataSet poDS, int pBit_Ultima_Actividad)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            string lXML = string.Empty;
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;

                // GetXml runs inside the try, so a null poDS raises NullReferenceException and
                // comes back as an ERROR string. GetXml writes the data without an inline schema,
                // so column types are not sent, only element names and values.
                lXML = poDS.GetXml();

                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                // The whole DataSet travels as one string value in the second position.
                CmdSql.parametros.add(lXML);
                // pBit_Ultima_Actividad is added third, after the XML.
                CmdSql.parametros.add(pBit_Ultima_Actividad);

                dsReturn = CmdSql.exec("emu_dr_ConfirmarIgual_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Same inputs and order as emu_dr_ConfirmarIgual_pUP: user, DataSet XML and flag. Only the
        /// procedure differs.
        /// </summary>
        public string emu_dr_ConfirmarFaltante_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, DataSet poDS, int pBit_Ultima_Actividad)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            string lXML = string.Empty;
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;

                // The XML is built before reset and before any value is added, so a failing
                // conversion stops the call before exec.
                lXML = poDS.GetXml();

                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(lXML);
                // The flag goes third, matching the ConfirmarIgual call.
                CmdSql.parametros.add(pBit_Ultima_Actividad);

                dsReturn = CmdSql.exec("emu_dr_ConfirmarFaltante_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Like the other two confirmation methods, but with pCantidad placed between the XML and
        /// the flag. The procedure receives four values: user, XML, quantity, flag.
        /// </summary>
        public string emu_dr_ConfirmarSobrante_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, DataSet poDS, int pCantidad, int pBit_Ultima_Actividad)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            string lXML = string.Empty;
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;

                // A null poDS fails here and is returned as ERROR[...] without exec ever running.
                lXML = poDS.GetXml();

                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(lXML);
                // The quantity must stay in third position. Moving it after the flag would swap
                // the values the procedure reads.
                CmdSql.parametros.add(pCantidad);
                CmdSql.parametros.add(pBit_Ultima_Actividad);

                dsReturn = CmdSql.exec("emu_dr_ConfirmarSobrante_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

            // ========== ARMADO (armado_*) ==========

        public string emu_armado_Destino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Localidad)
        {
            // Sends the user and a location id to emu_armado_Destino_pUP. The location is the
            // second value.
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pId_Num_Localidad);

                dsReturn = CmdSql.exec("emu_armado_Destino_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // Failures in this section use the same ERROR[...] text and the same three log
                // calls as the rest of the file.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends only Id_Usuario to emu_armado_PosicionesAbiertas_pUP, so the open positions
        /// returned depend only on the user.
        /// </summary>
        public string emu_armado_PosicionesAbiertas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);

                // The result tables are returned to the caller exactly as the procedure produced
                // them, serialized to JSON.
                dsReturn = CmdSql.exec("emu_armado_PosicionesAbiertas_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends the master pallet folio, a destination and a position number, after the user, to
        /// emu_armado_AbrirTM_pUP.
        /// </summary>
        public string emu_armado_AbrirTM_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra, int pId_Num_Destino, int pNum_Posicion)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pId_Fol_TarimaMaestra);
                CmdSql.parametros.add(pId_Num_Destino);
                // Order is user, master folio, destination, position. The two int ids after the
                // folio are easy to swap by mistake, because both are ints and the compiler will
                // not flag them.
                CmdSql.parametros.add(pNum_Posicion);

                dsReturn = CmdSql.exec("emu_armado_AbrirTM_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends the master folio and then a single pallet folio to emu_armado_ArmadoTM_pUP. It has
        /// the same inputs as emu_armado_BajarTDTM_pUP.
        /// </summary>
        public string emu_armado_ArmadoTM_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra, int pId_Fol_Tarima)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pId_Fol_TarimaMaestra);
                // The master folio comes before the pallet folio. Both are ints, so swapping them
                // compiles and sends the wrong ids.
                CmdSql.parametros.add(pId_Fol_Tarima);

                dsReturn = CmdSql.exec("emu_armado_ArmadoTM_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Takes the same master and pallet folios in the same order as emu_armado_ArmadoTM_pUP,
        /// but calls emu_armado_BajarTDTM_pUP.
        /// </summary>
        public string emu_armado_BajarTDTM_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra, int pId_Fol_Tarima)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pId_Fol_TarimaMaestra);
                // Same position rule as in ArmadoTM: the master folio is second and the pallet
                // folio third.
                CmdSql.parametros.add(pId_Fol_Tarima);

                dsReturn = CmdSql.exec("emu_armado_BajarTDTM_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Sends the user and one master pallet folio to emu_armado_CancelarTM_pUP. No other pallet
        /// id is passed.
        /// </summary>
        public string emu_armado_CancelarTM_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_TarimaMaestra)
        {
            string lError = string.Empty;
            DataSet dsReturn = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure CmdSql = new clsStoredProcedure(cnn);
            Cipher cifrado = new Cipher();
            string pass = cifrado.Decrypt(lclave_log);
            string cadena1 = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = cadena1;
                CmdSql.reset();

                CmdSql.parametros.add(Id_Usuario);
                CmdSql.parametros.add(pId_Fol_TarimaMaestra);

                dsReturn = CmdSql.exec("emu_armado_CancelarTM_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql);
                GrabaTrace(pUsuario, CmdSql.sql, 1);

                cnn.Close();

                string json = JsonConvert.SerializeObject(dsReturn);
                return json;
            }
            catch (Exception ex)
            {
                // As everywhere else here, the error is returned as text and logged three times:
                // session trace, general trace and error log.
                lError = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, CmdSql.sql, true, lError);
                GrabaTrace(pUsuario, CmdSql.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }
    }
}
