/*
 * Exposes stored procedures as public methods that each return a JSON string. Every method takes
 * the same path: it builds a SQL Server connection string from the class fields lservidor,
 * lbasedatos and lusuario_log plus the result of Cipher.Decrypt on lclave_log. It hands a new
 * SqlConnection to a clsStoredProcedure, adds Id_Usuario and then its own values, and runs the
 * procedure whose name matches the method. On success it traces the text in loSQL.sql through
 * Graba_Sesion_Trace and GrabaTrace, closes the connection and serializes the returned DataSet
 * with Json.NET. Any exception inside the try comes back as an "ERROR[...]" string, so callers
 * must inspect the text rather than catch.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using wmsProPlus;
using Newtonsoft.Json;
using Security;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {

        #region Estructura origen: WMS_EnsamblesAGS_2025

        // EnsambleProduccion
        public string EnsambleProduccion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int pId_Num_ZonaEnsamble,
            int pId_Num_LineaProd,
            int pId_Num_SKUEnsamble,
            int pCantidad,
            DataSet poDS )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Receives the DataSet that exec returns. This DataSet is the only thing serialized
            // into the JSON reply; poDS is sent to the procedure but never returned.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            // Filled inside the try, so a null poDS raises NullReferenceException there and is
            // returned as an ERROR string instead of escaping the method.
            string lXML = string.Empty;
            // The connection string is built before the try, so an exception thrown by Decrypt is
            // not caught here and reaches the caller as an exception, not as an ERROR string.
            // Encrypt=True with TrustServerCertificate=False makes SqlClient require TLS and
            // validate the server certificate.
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            // The connection starts with no connection string and gets one inside the try. This
            // method never calls Open itself, which is why the catch checks State before closing.
            SqlConnection lconexion = new SqlConnection();
            // loSQL is created outside the try because the catch reads loSQL.sql for its trace
            // calls.
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                // DataSet.GetXml writes the tables and rows of poDS as XML text without an inline
                // schema. The whole document travels as one string, added last after the scalar
                // values.
                lXML = poDS.GetXml( );
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // The add calls pass values without names, so their order here is the only link
                // the code gives to the parameters of EnsambleProduccion_pUP. Id_Usuario comes
                // first in every method of this file.
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                loSQL.parametros.add(pId_Num_ZonaEnsamble);
                loSQL.parametros.add(pId_Num_LineaProd);
                loSQL.parametros.add(pId_Num_SKUEnsamble);
                loSQL.parametros.add(pCantidad);
                loSQL.parametros.add(lXML);
                // The procedure name is the method name as a literal. Renaming either one leaves
                // the other unchanged.
                lds = loSQL.exec("EnsambleProduccion_pUP");
                // Tracing runs only after exec returns. If a trace call throws, control jumps to
                // the catch, and the method returns an ERROR string even though the procedure has
                // already run.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                // Json.NET writes a DataSet as an object with one property per table, each holding
                // an array of row objects keyed by column name. For example, one table named Table
                // with a row Id=5 becomes {"Table":[{"Id":5}]}.
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // The message is wrapped in a fixed prefix. For example, a message "Timeout
                // expired" gives ERROR[Timeout expired]. A successful reply is a JSON object that
                // starts with a brace, so the prefix is how a caller tells the two apart.
                lresult = "ERROR[" + ex.Message + "]";
                // Only an open connection is closed. If the failure came before any open, State is
                // not Open and nothing is closed.
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                // The failure traces repeat the success-path calls with true and the error text
                // added, so the same statement text is logged next to the error.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                // GrabaError receives only the wrapped message, not loSQL.sql or the user.
                GrabaError(lresult);
                // The caller gets the same string that was logged, never the exception object.
                return lresult;
            }
        }

        // InventarioEnsamble
        public string InventarioEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pBit_Todo,
            int pId_Num_ZonaEnsamble )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Stays an empty DataSet unless exec returns. The catch returns before lds is read, so
            // an empty DataSet is never serialized on failure.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            // Each call builds its own connection and clsStoredProcedure, so concurrent calls
            // share nothing but the class fields used in the connection string.
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // Three values in this order: Id_Usuario, pBit_Todo, pId_Num_ZonaEnsamble.
                // pBit_Todo is an int, so any integer the caller gives is sent unchanged; nothing
                // here limits it to 0 or 1.
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pBit_Todo);
                loSQL.parametros.add(pId_Num_ZonaEnsamble);
                // No DataSet is sent, unlike EnsambleProduccion_pUP. The session arguments such as
                // pAmbiente, pClave and pNom_Equipo reach only the trace calls, never the
                // procedure.
                lds = loSQL.exec("InventarioEnsamble_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                // Json.NET writes even a DataSet with no tables as an object, {}, so success never
                // returns an empty string.
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // ex.Message is copied as is, so the returned text can hold server-side error
                // wording from the procedure.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // AvanceEnsamble
        public string AvanceEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int pId_Folio,
            int pId_Num_EstacionTrabajo )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // A procedure that returns no rows still gives a DataSet here; the caller sees its
            // tables with empty arrays rather than an error.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // pCve_Operacion takes the second slot here, as in every method of this file that
                // has an operation key. A null string is added as is; how it reaches the procedure
                // depends on clsStoredProcedure.
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                loSQL.parametros.add(pId_Folio);
                loSQL.parametros.add(pId_Num_EstacionTrabajo);
                // The folio and station identifiers are not checked before the call. Zero or
                // negative values go straight to AvanceEnsamble_pUP.
                lds = loSQL.exec("AvanceEnsamble_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // The catch handles every exception type the same way, whether from parameter
                // building, exec, tracing or serialization.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // GenerarTarimaEnsamble
        public string GenerarTarimaEnsamble_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pId_Folio,
            int pId_Num_SKUEnsamble,
            int pCantidad )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // The same per-call pattern as above, with no DataSet input and three scalar values
            // after the user.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // There is no operation key here: the folio, SKU and quantity follow Id_Usuario
                // directly. pCantidad is an int, so fractional quantities cannot be sent, and zero
                // or negative values pass through unchanged.
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pId_Folio);
                loSQL.parametros.add(pId_Num_SKUEnsamble);
                loSQL.parametros.add(pCantidad);
                // exec receives only the procedure name; the values it uses are those added since
                // reset.
                lds = loSQL.exec("GenerarTarimaEnsamble_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // The trace calls below still run when the failure came from them on the success
                // path. An exception thrown inside this catch is not caught again and would escape
                // the method.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // cat_Codigo_Costo
        public string cat_Codigo_Costo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int pId_Num_SKU,
            decimal pCto_Unitario_Anterior,
            decimal pCto_Unitario_Nuevo )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // The result follows the same JSON shape as the other methods. A caller can read the
            // tables by name from the returned object.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                loSQL.parametros.add(pId_Num_SKU);
                // Both costs are decimal and are sent as given, the previous cost before the new
                // one. Swapping these two add calls would swap the values the procedure sees
                // without any error here.
                loSQL.parametros.add(pCto_Unitario_Anterior);
                loSQL.parametros.add(pCto_Unitario_Nuevo);
                // The procedure name keeps its lower-case cat_ prefix exactly; the literal must
                // match the database object.
                lds = loSQL.exec("cat_Codigo_Costo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // The failure path is identical to the other methods, so callers can handle errors
                // from all of them with one prefix check.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // cat_Localidad_Reverse_s4
        public string cat_Localidad_Reverse_s4_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int pId_Num_Destino,
            string pDesc_Localidad,
            string pAbrev_Localidad,
            int Num_Secuencia,
            int pId_Num_Localidad )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Same result handling as the other methods; only the parameter list below is specific
            // to this procedure.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                loSQL.parametros.add(pId_Num_Destino);
                // The description and abbreviation strings are added as values, not joined into
                // the statement text here. Empty or null strings are passed on as is.
                loSQL.parametros.add(pDesc_Localidad);
                loSQL.parametros.add(pAbrev_Localidad);
                // Num_Secuencia sits between pAbrev_Localidad and pId_Num_Localidad. It is the
                // only value that cat_Localidad_PreEmbarque_s5_pUP does not send, so the two lists
                // differ only at this slot.
                loSQL.parametros.add(Num_Secuencia);
                loSQL.parametros.add(pId_Num_Localidad);
                // For example, a call with operation key "A", destination 3 and localidad 0 sends
                // seven values, with Id_Usuario first and pId_Num_Localidad last.
                lds = loSQL.exec("cat_Localidad_Reverse_s4_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // cat_Localidad_PreEmbarque_s5
        public string cat_Localidad_PreEmbarque_s5_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int pId_Num_Destino,
            string pDesc_Localidad,
            string pAbrev_Localidad,
            int pId_Num_Localidad )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Mirrors cat_Localidad_Reverse_s4_pUP without the sequence number, so it sends six
            // values instead of seven.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // The order here is Id_Usuario, operation key, destination, description,
                // abbreviation, then localidad id.
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                loSQL.parametros.add(pId_Num_Destino);
                loSQL.parametros.add(pDesc_Localidad);
                loSQL.parametros.add(pAbrev_Localidad);
                loSQL.parametros.add(pId_Num_Localidad);
                // Because the name is a literal, calling the s4 procedure through this method
                // would send one value fewer than that procedure's list.
                lds = loSQL.exec("cat_Localidad_PreEmbarque_s5_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // GenerarTarimasMaestras
        public string GenerarTarimasMaestras_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            string pCve_Operacion,
            int Cant_Tarimas )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Returns whatever DataSet GenerarTarimasMaestras_pUP produces, serialized like every
            // other reply.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pCve_Operacion);
                // Cant_Tarimas is sent unchecked. A count of zero or less reaches the procedure as
                // is, and any limit must come from the procedure.
                loSQL.parametros.add(Cant_Tarimas);
                lds = loSQL.exec("GenerarTarimasMaestras_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // A failure here returns after the procedure may already have run, if the
                // exception came from tracing.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // InventarioReverse
        public string InventarioReverse_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pBit_Todo,
            int pId_Num_Destino )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // The same structure as InventarioEnsamble_pUP, with a destination id in place of the
            // zone id.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pBit_Todo);
                loSQL.parametros.add(pId_Num_Destino);
                // It sends the same three values as InventarioPreEmbarque_pUP; only the procedure
                // name differs, so the two cannot be told apart by their arguments.
                lds = loSQL.exec("InventarioReverse_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // InventarioPreEmbarque
        public string InventarioPreEmbarque_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pBit_Todo,
            int pId_Num_Destino )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Identical to InventarioReverse_pUP except for the procedure name passed to exec.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pBit_Todo);
                loSQL.parametros.add(pId_Num_Destino);
                // The JSON shape depends entirely on the result sets of InventarioPreEmbarque_pUP;
                // this method adds no fields of its own.
                lds = loSQL.exec("InventarioPreEmbarque_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // PosicionesAbiertas
        public string PosicionesAbiertas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // The method takes only the session arguments; none of them except Id_Usuario reach
            // the procedure.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // Only Id_Usuario is sent, so two calls for the same user differ only by what the
                // procedure reads from the database.
                loSQL.parametros.add(Id_Usuario);
                lds = loSQL.exec("PosicionesAbiertas_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // Ayuda_ArchivoAyuda
        public string Ayuda_ArchivoAyuda_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pId_Num_Opcion,
            string pForma_Base )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Two arguments share a stem: Forma_Base is a session argument, and pForma_Base is a
            // procedure value.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                loSQL.parametros.add(pId_Num_Opcion);
                // pForma_Base is what the procedure receives, while Forma_Base goes only to
                // Graba_Sesion_Trace. Passing the wrong one would send the logged form name to the
                // procedure instead.
                loSQL.parametros.add(pForma_Base);
                lds = loSQL.exec("Ayuda_ArchivoAyuda_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // ConsultarReciboMciaDestino_PorArribar
        public string ConsultarReciboMciaDestino_PorArribar_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // The same user-only call as PosicionesAbiertas_pUP, aimed at a different procedure.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                // Id_Usuario is the sole value, so the procedure's own parameter list must accept
                // exactly this one leading value.
                loSQL.parametros.add(Id_Usuario);
                lds = loSQL.exec("ConsultarReciboMciaDestino_PorArribar_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }

        // GenerarArriboReciboMciaDestino
        public string GenerarArriboReciboMciaDestino_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion,
            string Forma_Base,
            //parámetros del SP
            int pId_Fol_Recibo )
        {
            //Declaracion de Variables
            string lresult = string.Empty;
            // Sends a receipt folio after the user, then returns the procedure's DataSet as JSON.
            DataSet lds = new DataSet();
            Cipher objCifra = new Cipher();
            string lcon = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + objCifra.Decrypt(lclave_log)
                + ";Encrypt=True; TrustServerCertificate=False";
            SqlConnection lconexion = new SqlConnection();
            clsStoredProcedure loSQL = new clsStoredProcedure(lconexion);
            try
            {
                //Especificacion a la conexion
                lconexion.ConnectionString = lcon;
                //Especificar parametros para SP y mandarlo llamar
                loSQL.reset();
                loSQL.parametros.add(Id_Usuario);
                // pId_Fol_Recibo is an int sent unchecked; a folio of 0 is passed on like any
                // other value.
                loSQL.parametros.add(pId_Fol_Recibo);
                lds = loSQL.exec("GenerarArriboReciboMciaDestino_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql);
                GrabaTrace(pUsuario, loSQL.sql, 1);
                //Cerrar SqlConnection
                lconexion.Close();
                // The serialized reply is built only after the connection is closed, so a
                // serialization failure still reaches the catch with the connection already
                // closed.
                string result = JsonConvert.SerializeObject(lds);
                //Retornar el Result en String
                return result;
            }
            catch (Exception ex)
            {
                // As in every method here, the returned text and the logged text are the same
                // ERROR string.
                lresult = "ERROR[" + ex.Message + "]";
                if (lconexion.State == ConnectionState.Open) lconexion.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, loSQL.sql, true, lresult);
                GrabaTrace(pUsuario, loSQL.sql, 1, true, lresult);
                GrabaError(lresult);
                return lresult;
            }
        }
        #endregion
    }
}
