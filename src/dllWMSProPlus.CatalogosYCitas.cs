/*
 * Runs warehouse catalogue, dock and appointment-receipt stored procedures on SQL Server and hands
 * their results back as strings. Every public method follows the same path: it decrypts the stored
 * login password, builds a connection string from the class's server, database and login fields,
 * and adds values to a fresh clsStoredProcedure in a fixed order. It then executes the named
 * procedure, writes the executed text to the session trace and the user trace, closes the
 * connection, and returns either the result DataSet as JSON or an empty string. No method shares a
 * connection or helper with another; each call builds its own, so the methods can be called in any
 * order. Any exception inside the try becomes an "ERROR[...]" string that is logged three ways and
 * returned instead of being thrown.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Data;
using Microsoft.Data.SqlClient;

using System.Runtime;
using System.Security.Cryptography;
using System.Security;



namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        #region Catalogos
        /// <summary>
        /// Sends one warehouse-catalogue operation to cat_Alm_pUP and returns whatever tables the
        /// procedure produces as JSON. Of the eight leading parameters, only Id_Usuario reaches the
        /// procedure. The other seven only feed Graba_Sesion_Trace, and pUsuario also feeds
        /// GrabaTrace. pCve_Operacion is forwarded as given; this method never inspects it, so its
        /// meaning is decided by the procedure.
        /// </summary>
        public String Catalogo_Alm(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pDesc_Alm, string pAbrev_Alm, Int32 pId_Cnsc_Alm)
        {
            // Stays empty on success. It is only filled in the catch, where it becomes both the
            // logged text and the return value.
            string lError = string.Empty;
            // The empty DataSet is replaced by what exec returns. If exec throws, it is never
            // serialized, because the catch returns before reaching the JSON step.
            DataSet pDs = new DataSet();
            // Created with no connection string here. The string is assigned inside the try, so a
            // malformed string raises its exception where the catch can turn it into an ERROR
            // result.
            SqlConnection pConn = new SqlConnection();
            // The helper is built around this same connection object, so the State check and the
            // Close calls below act on the connection the procedure ran on.
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            // Decryption and the string building on the next line run before the try. An exception
            // from either one reaches the caller as an exception rather than as an ERROR[...]
            // string.
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            // Encrypt=True with TrustServerCertificate=False asks SqlClient for an encrypted
            // session and makes it validate the server certificate, so a server whose certificate
            // does not validate fails the connection attempt.
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // Assigning ConnectionString makes SqlClient parse the keyword pairs. An unknown
                // or badly formed keyword throws at this point and is handled by the catch.
                pConn.ConnectionString = l_sStringConnection;
                // reset comes before any add, so the value list is built only from this call's
                // arguments in the sequence below.
                pProc.reset();
                // Values are added without names, so their sequence is what the procedure call
                // receives. Id_Usuario comes first in every method of this file, and any change to
                // the order must match the procedure's parameter order.
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                pProc.parametros.add(pDesc_Alm);
                pProc.parametros.add(pAbrev_Alm);
                pProc.parametros.add(pId_Cnsc_Alm);
                 
                // Executes the procedure and keeps the returned DataSet. The connection state is
                // checked in the catch below, so the helper may or may not have opened the
                // connection when an exception occurs.
                pDs = pProc.exec("cat_Alm_pUP ");
            
                // Both trace calls run only after exec returns and use pProc.sql, the call text
                // the helper recorded. If either trace call throws, control moves to the catch,
                // and the caller gets an ERROR string even though the procedure already ran.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                // Close runs only on the success path reaching this line. Every earlier exception
                // is closed out by the guarded Close in the catch instead.
                pConn.Close();

                // Newtonsoft serializes a DataSet as an object keyed by table name. For example,
                // one unnamed result table with rows Id 1 and Id 2 gives
                // {"Table":[{"Id":1},{"Id":2}]}, and a procedure that returns no result sets gives
                // {}.
                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Wraps the exception message so callers can tell a failure from JSON by its
                // prefix. A message of "Timeout expired" becomes "ERROR[Timeout expired]".
                lError = "ERROR[" + ex.Message + "]";
                // The failure may happen before the connection was ever opened, for example while
                // parsing the connection string, so Close is only attempted when the state is
                // Open.
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                // The failure path logs to three places: the session trace, the user trace, and
                // the error log. All three receive the same lError text.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                // Same trace call as on success, but with the extra true flag and the error text,
                // so the failed call text and its message are stored together.
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                // Writes only the wrapped message; the call text is already in the two trace
                // records above.
                GrabaError(lError);
                // Returned instead of rethrowing, so the caller only learns of the failure by
                // checking for the ERROR[ prefix.
                return lError;
            }
        }


        /// <summary>
        /// Sends one aisle operation to cat_Pasillo_pUP and returns its tables as JSON. The aisle
        /// belongs to the warehouse given by pId_Cnsc_Alm, which is sent before the aisle code and
        /// number.
        /// </summary>
        public String Catalogo_Pasillo(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, Int32 pId_Cnsc_Alm, string pCve_Pas, Int32 pId_Num_Pasillo)
        {
            // Same error-string convention as the other methods: empty on success, "ERROR[...]"
            // after an exception.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            // Decrypted before the try, so a failure here propagates to the caller unchanged.
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The warehouse id precedes the aisle fields, matching the sequence in the
                // signature. Keep this order in step with cat_Pasillo_pUP's parameter list.
                pProc.parametros.add(pId_Cnsc_Alm);
                pProc.parametros.add(pCve_Pas);
                pProc.parametros.add(pId_Num_Pasillo);

                // The result DataSet is whatever cat_Pasillo_pUP returns for the given operation
                // code; this method neither checks nor reshapes it.
                pDs = pProc.exec("cat_Pasillo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                // Closed before serialization, so the JSON step works only on the DataSet already
                // held in memory.
                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Example: a conversion failure with message "Invalid cast" is returned as
                // "ERROR[Invalid cast]".
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }


        /// <summary>
        /// Sends one aisle-side operation to cat_Lado_pUP with fourteen values after the operation
        /// code and returns its tables as JSON. Weight and pallet count travel as decimals; all
        /// other quantities and levels travel as Int32.
        /// </summary>
        public String Catalogo_Lado(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, Int32 pId_Num_Pasillo, string pCve_Lado, Int32 pCant_Fondos, decimal pPeso_Max, decimal pCant_Tarimas, Int32 pCant_Pza, Int32 pCant_Emp, Int32 pStipo_Manejo, Int32 pNiv_MaxPicking, Int32 pNiv_MaxReserva, Int32 pId_Cnsc_Lado, Int32 pId_Num_TipoClasificacion, Int32 pBit_CodigoMultiple)
        {
            // Empty unless the catch assigns the wrapped exception message.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            // As in the other methods, decryption happens outside the try.
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The aisle id comes right after the operation code, so the side is tied to an
                // aisle rather than directly to a warehouse.
                pProc.parametros.add(pId_Num_Pasillo);
                pProc.parametros.add(pCve_Lado);
                pProc.parametros.add(pCant_Fondos);
                // pPeso_Max and pCant_Tarimas are decimal. The procedure receives them with their
                // fractional part; a value such as 12.5 is not rounded here.
                pProc.parametros.add(pPeso_Max);
                pProc.parametros.add(pCant_Tarimas);
                pProc.parametros.add(pCant_Pza);
                pProc.parametros.add(pCant_Emp);
                pProc.parametros.add(pStipo_Manejo);
                pProc.parametros.add(pNiv_MaxPicking);
                pProc.parametros.add(pNiv_MaxReserva);
                // The add sequence differs from the signature here: pId_Num_TipoClasificacion and
                // pBit_CodigoMultiple are added before pId_Cnsc_Lado, although the signature lists
                // pId_Cnsc_Lado first.
                pProc.parametros.add(pId_Num_TipoClasificacion);
                pProc.parametros.add(pBit_CodigoMultiple);
                // pId_Cnsc_Lado is the last value sent. Moving this line would shift every later
                // value into the wrong procedure parameter.
                pProc.parametros.add(pId_Cnsc_Lado);
                

                // The returned tables are kept as they come for JSON serialization.
                pDs = pProc.exec("cat_Lado_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Failure path identical to the other catalogue methods: close if open, trace
                // twice, log, return the ERROR string.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Sends one printer operation (operation code, printer path, printer number) to the
        /// procedure of the same name and returns its tables as JSON. pPath_Impresora is passed as
        /// a plain string with no checks on its form.
        /// </summary>
        public String cat_Impresora_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, string pPath_Impresora, Int32 pId_Num_Impresora )
        {
            // Empty on success; replaced by the wrapped exception text on failure.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The path precedes the numeric id, matching the signature's order.
                pProc.parametros.add(pPath_Impresora);
                pProc.parametros.add(pId_Num_Impresora);
                

                // Whatever the procedure returns for this operation code becomes the JSON result.
                pDs = pProc.exec("cat_Impresora_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // An exception from the trace calls also lands here, so the ERROR result can
                // follow a procedure run that already completed.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Sends one carrier operation to cat_Transportista_pUP and returns its tables as JSON.
        /// pId_Cve_Tpta is a string despite its Id prefix, and it is sent after the numeric
        /// pId_Num_Prov.
        /// </summary>
        public String cat_Transportista_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, Int32 pId_Num_Prov, string pId_Cve_Tpta)
        {
            // Same convention: empty on success, "ERROR[...]" on exception.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The numeric id and then the string key are sent in this sequence; swapping them
                // would pass a string where the procedure expects the number.
                pProc.parametros.add(pId_Num_Prov);
                pProc.parametros.add(pId_Cve_Tpta);

                // The result DataSet is taken as returned and serialized below.
                pDs = pProc.exec("cat_Transportista_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Example: a database error whose message is "Login failed" is returned as
                // "ERROR[Login failed]".
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Same shape as cat_Transportista_pUP: sends operation code, numeric pId_Num_Prov and
        /// string pId_Cve_ProvPaq to cat_Proveedor_Paqueteria_pUP, and returns its tables as JSON.
        /// </summary>
        public String cat_Proveedor_Paqueteria_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, Int32 pId_Num_Prov, string pId_Cve_ProvPaq)
        {
            // Holds the error text only after an exception is caught.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The numeric id goes before the string key, matching the signature.
                pProc.parametros.add(pId_Num_Prov);
                pProc.parametros.add(pId_Cve_ProvPaq);

                // The helper runs the procedure and returns the DataSet serialized below.
                pDs = pProc.exec("cat_Proveedor_Paqueteria_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // The wrapped message is both logged and returned, so the caller sees the same
                // text as the error log.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Sends one transport-unit operation to cat_Unidad_Transporte_pUP and returns its tables
        /// as JSON. The vehicle-type id, unit number, plates and box number are sent before the
        /// unit's own id, which comes last.
        /// </summary>
        public String cat_Unidad_Transporte_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, String pCve_Operacion, Int32 pId_Cnsc_TipoTpte, string pNum_Unidad, string pPlacas, string pNum_Caja, Int32 pId_Unidad_Tpte)
        {
            // Same error-string convention as the other methods in this file.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                pProc.parametros.add(pCve_Operacion);
                // The type id comes first among the unit fields, and the three string fields
                // follow in signature order: unit number, plates, box number.
                pProc.parametros.add(pId_Cnsc_TipoTpte);
                pProc.parametros.add(pNum_Unidad);
                pProc.parametros.add(pPlacas);
                pProc.parametros.add(pNum_Caja);
                // The unit id is sent last, matching its position in the signature.
                pProc.parametros.add(pId_Unidad_Tpte);

                // Result tables become the JSON return value.
                pDs = pProc.exec("cat_Unidad_Transporte_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Any exception from parameter handling, execution or tracing ends up wrapped
                // here.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }
        #endregion Catalogos

        #region Muelles
        /// <summary>
        /// Runs ConsultarCitasFinalizadas_pUP with only the user id and returns its tables as JSON.
        /// Which appointments come back is decided entirely by the procedure, since no filter is
        /// sent from here.
        /// </summary>
        public String ConsultarCitasFinalizadas_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base)
        {
            // Empty on success, wrapped message after an exception.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                // The user id is the only value sent; the other parameters are used only for
                // tracing.
                pProc.parametros.add(Id_Usuario);


                // The returned DataSet is serialized unchanged after the connection is closed.
                pDs = pProc.exec("ConsultarCitasFinalizadas_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Failure handling matches the catalogue methods.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }
        #endregion Muelles


        #region CitasRecepcion
        /// <summary>
        /// Runs AsignacionAndenCita_pUP with the appointment number and the location number. It
        /// returns no data, only an empty string or an ERROR string, so callers that need the
        /// result of the assignment must read it through another call.
        /// </summary>
        public String AsignacionAndenCita_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, Int32 pId_Num_Cita, Int32 pId_Num_Localidad)
        {
            // Returned unchanged on success; no DataSet is declared because this method does not
            // keep the procedure's output.
            string lError = string.Empty;
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                // The appointment number comes before the location number; keep this order in step
                // with the procedure.
                pProc.parametros.add(pId_Num_Cita);
                pProc.parametros.add(pId_Num_Localidad);

                // The DataSet returned by exec is discarded, so any rows the procedure returns
                // never reach the caller.
                pProc.exec("AsignacionAndenCita_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                // lError is still empty at this point, so an empty string means the dock
                // assignment ran without an exception.
                return lError;

            }
            catch (Exception ex)
            {
                // Example: if the procedure raises "Anden ocupado", the caller receives
                // "ERROR[Anden ocupado]".
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }
        #endregion CitasRecepcion

        #region CitaRecibo
        /// <summary>
        /// Runs AvanceReciboCita_pUP with only the user id and returns its tables as JSON. As with
        /// the finished-appointment query, no appointment number is sent, so which receipts appear
        /// is decided by the procedure.
        /// </summary>
        public String AvanceReciboCita_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base)
        {
            // Stays empty on success.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);


                // The DataSet is kept for serialization after Close.
                pDs = pProc.exec("AvanceReciboCita_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Same wrapping, trace and logging steps as every other catch in this file.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Runs CancelarTarimaRecibo_pUP for one pallet receipt folio and returns an empty string
        /// on success or an ERROR string. Nothing the procedure returns is passed back.
        /// </summary>
        public String CancelarTarimaRecibo_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, Int32 pId_Fol_TarimaRecibo)
        {
            // Only becomes non-empty in the catch.
            string lError = string.Empty;
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                // The folio is the only value after the user id.
                pProc.parametros.add(pId_Fol_TarimaRecibo);

                // The exec result is not kept, so any confirmation rows from the procedure are
                // dropped.
                pProc.exec("CancelarTarimaRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                // An empty string is the success signal for callers of this method.
                return lError;

            }
            catch (Exception ex)
            {
                // The procedure's own error message, if it raises one, is carried through inside
                // the brackets.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Runs ConsultarCitasFinalizadasRecibo_pUP with only the user id and returns its tables as
        /// JSON. It has the same shape as ConsultarCitasFinalizadas_pUP but targets a different
        /// procedure.
        /// </summary>
        public String ConsultarCitasFinalizadasRecibo_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base)
        {
            // Empty on success, wrapped message on failure.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);


                // The result tables are serialized after Close.
                pDs = pProc.exec("ConsultarCitasFinalizadasRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // An exception raised here still passes through the guarded Close, both traces and
                // the error log before returning.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Runs ReAbrirCitaRecibo_pUP for one appointment number and returns an empty string on
        /// success or an ERROR string. No rows are passed back, so callers wanting the
        /// appointment's state afterwards must query it separately.
        /// </summary>
        public String ReAbrirCitaRecibo_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, Int32 pId_Num_Cita)
        {
            // Returned as is when the procedure completes without an exception.
            string lError = string.Empty;
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                // The appointment number is the only value after the user id.
                pProc.parametros.add(pId_Num_Cita);

                // The exec result is discarded.
                pProc.exec("ReAbrirCitaRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                return lError;

            }
            catch (Exception ex)
            {
                // Failure path identical to the other non-query methods.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Runs ga_GeneraAcuse_pUP for one appointment number and reports only success (empty
        /// string) or failure (ERROR string). ConsultarAcuseRecibo_pUP takes the same appointment
        /// number and is the method in this file that returns acknowledgement rows.
        /// </summary>
        public String ga_GeneraAcuse_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, Int32 pId_Num_Cita)
        {
            // Stays empty when the procedure finishes without an exception.
            string lError = string.Empty;
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                // Same two-value sequence as ReAbrirCitaRecibo_pUP: user id, then appointment
                // number.
                pProc.parametros.add(pId_Num_Cita);

                // The DataSet from exec is discarded; any generated content stays on the database
                // side.
                pProc.exec("ga_GeneraAcuse_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                return lError;

            }
            catch (Exception ex)
            {
                // Wrapped message is logged three ways and returned.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }

        /// <summary>
        /// Runs ConsultarAcuseRecibo_pUP for one appointment number and returns its tables as JSON.
        /// It is the read side paired with ga_GeneraAcuse_pUP, which returns no rows itself.
        /// </summary>
        public String ConsultarAcuseRecibo_pUP(Int32 Id_Usuario, Int32 pAmbiente, string pUsuario, string pClave, Int32 pId_Num_Aplicacion, string pNom_Equipo, Int32 Id_Num_cnxSesion, string Forma_Base, Int32 pId_Num_Cita)
        {
            // Empty on success, "ERROR[...]" after an exception.
            string lError = string.Empty;
            DataSet pDs = new DataSet();
            SqlConnection pConn = new SqlConnection();
            clsStoredProcedure pProc = new clsStoredProcedure(pConn);
            Security.Cipher cipher = new Security.Cipher();
            string l_sCLAVE_BD = cipher.Decrypt(lclave_log);
            string l_sStringConnection = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + l_sCLAVE_BD + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                pConn.ConnectionString = l_sStringConnection;
                pProc.reset();
                pProc.parametros.add(Id_Usuario);
                // The appointment number follows the user id, the same order ga_GeneraAcuse_pUP
                // uses.
                pProc.parametros.add(pId_Num_Cita);


                // The returned tables are serialized after the connection closes.
                pDs = pProc.exec("ConsultarAcuseRecibo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql);
                GrabaTrace(pUsuario, pProc.sql, 1);

                pConn.Close();

                string jsonString = JsonConvert.SerializeObject(pDs);

                return jsonString;

            }
            catch (Exception ex)
            {
                // Example: an unreachable server produces "ERROR[" plus the SqlClient message plus
                // "]", and nothing is serialized.
                lError = "ERROR[" + ex.Message + "]";
                if (pConn.State == System.Data.ConnectionState.Open)
                    pConn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, pProc.sql, true, lError);
                GrabaTrace(pUsuario, pProc.sql, 1, true, lError);
                GrabaError(lError);
                return lError;
            }
        }
        #endregion CitaRecibo
    }
}
