/*
 * Exposes point-of-sale queries, dashboard queries, login administration and session creation as
 * public methods, each of which runs one stored procedure and returns its outcome as a string.
 * Every method follows the same path: it decrypts the shared login password field lclave_log,
 * builds a SQL Server connection string from the shared fields lservidor, lbasedatos and
 * lusuario_log, queues values on a clsStoredProcedure bound to a fresh connection, executes,
 * writes a session trace and a general trace, closes the connection and returns its result. On
 * success that result is a JSON string, except in CrearSesion_pUP, which returns an empty string;
 * on failure it is an ERROR[...] text. The caller's pUsuario, pClave and other session arguments
 * feed only the traces, never the connection.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Runs posActividadCajas_pUP with the user id, operation key and a date range. The result
        /// is either the whole DataSet as JSON or an ERROR[...] string, never an exception from the
        /// execution step. Every sibling below repeats this pattern and differs only in the values
        /// queued and the procedure name. A change to the connection, tracing or error handling
        /// here must be copied into each of them.
        /// </summary>
        public string posActividadCajas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pCve_Operacion, string pFec_Ini, string pFec_Fin)
        {
            string cerror = string.Empty;
            // Starts as an empty DataSet so the variable has a value before exec replaces it; on
            // the error path it is never serialized.
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            // The cipher and the decrypted password are set up before the try. If decryption
            // throws, the exception reaches the caller instead of being turned into an ERROR[...]
            // string.
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            // Uses the shared log-in fields, not pUsuario or pClave. Encrypt=True with
            // TrustServerCertificate=False makes SqlClient encrypt the link and validate the
            // server's certificate.
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // The connection string is assigned inside the try, so a malformed string from the
                // shared fields is caught and reported as ERROR[...].
                cnn.ConnectionString = connectString;
                // Clears any state on the executor before values are queued. A fresh executor is
                // built per call, so no values leak from an earlier call.
                cspexec.reset();
                // add takes only a value, so the order of these calls is the only thing that tells
                // the values apart. Here the order is user id, operation key, start date, end
                // date. Reordering them, or inserting one, changes what the procedure receives.
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pCve_Operacion);
                // Both dates are passed as the strings received, with no parsing or format check
                // here.
                cspexec.parametros.add(pFec_Ini);
                cspexec.parametros.add(pFec_Fin);

                // exec returns the procedure's result set or sets. The connection state check in
                // the catch block covers the case where exec throws after the connection was
                // opened.
                rsdataset = cspexec.exec("posActividadCajas_pUP");
                // Tracing runs only after exec returns, and it reads cspexec.sql, the command text
                // the executor kept for this call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                // The second trace records the same command text under the caller's user name. The
                // literal 1 is passed on both paths alike.
                GrabaTrace(pUsuario, cspexec.sql, 1);
                // The connection is closed before serializing. Serialization works only on the
                // DataSet already in memory and does not need the database.
                cnn.Close();
                // Newtonsoft writes a DataSet as one JSON object with a key per table name, each
                // holding an array of row objects. An empty DataSet therefore serializes to {}.
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                // Wraps the exception message, so "Timeout expired" becomes "ERROR[Timeout
                // expired]". Callers can tell this apart from the JSON result, which starts with a
                // brace.
                cerror = "ERROR[" + ex.Message + "]";
                // Closes only when the state reports Open, since the failure may have happened
                // before the connection was ever opened.
                if (cnn.State == ConnectionState.Open) cnn.Close();
                // Same trace as on success, plus true and the error text. If exec threw,
                // cspexec.sql is whatever the executor holds at that point.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                // The error text is written a third time, to the error log, after both traces.
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs posBusquedaCodigo_pUP, a code search narrowed by category, line and a description
		/// text. Values are queued in the order user id, operation key, category id, line id,
		/// description. The result is JSON of the DataSet or an ERROR[...] string, exactly as in
		/// posActividadCajas_pUP.
		/// </summary>
		public string posBusquedaCodigo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pCve_Operacion, int pId_Num_Categoria, int pId_Num_Linea, string pDescripcion)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pCve_Operacion);
                cspexec.parametros.add(pId_Num_Categoria);
                cspexec.parametros.add(pId_Num_Linea);
                // The description is forwarded as received. Any matching or wildcard handling is
                // left to the procedure.
                cspexec.parametros.add(pDescripcion);

                // The procedure name is a literal that must match the database object exactly. The
                // same name is used nowhere else in this method.
                rsdataset = cspexec.exec("posBusquedaCodigo_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs posConsultaTransaccionTicket_pUP with seven queued values. In order, they are the
		/// user id, operation key, session id, start and end date strings, transaction id and
		/// ticket id.
		/// </summary>
		public string posConsultaTransaccionTicket_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pCve_Operacion, int pId_Sesion, string pFec_Ini, string pFec_Fin, int pId_Transaccion, int pId_Ticket)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pCve_Operacion);
                // The session id sits between the operation key and the dates. A caller-side
                // mix-up between pId_Sesion and Id_Num_cnxSesion would go unnoticed, since only
                // pId_Sesion reaches the procedure.
                cspexec.parametros.add(pId_Sesion);
                cspexec.parametros.add(pFec_Ini);
                cspexec.parametros.add(pFec_Fin);
                // Transaction id and ticket id come last, so the procedure receives them in this
                // order regardless of which one a caller means to filter on.
                cspexec.parametros.add(pId_Transaccion);
                cspexec.parametros.add(pId_Ticket);

                rsdataset = cspexec.exec("posConsultaTransaccionTicket_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                // Closed before serialization, as in every query method here. On failure the catch
                // block closes it instead.
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs posArqueoCaja_pUP for one session, queuing the user id, operation key and session
		/// id in that order. The outcome is JSON of the returned DataSet, or an ERROR[...] string
		/// after both traces and the error log have been written.
		/// </summary>
		public string posArqueoCaja_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pCve_Operacion, int pId_Sesion)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pCve_Operacion);
                cspexec.parametros.add(pId_Sesion);

                // Any result sets the procedure returns are all kept in the DataSet and serialized
                // together under their table names.
                rsdataset = cspexec.exec("posArqueoCaja_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		
		/// <summary>
		/// Runs ConsultarCitasAcuseDia_pUP with only the user id and one date string. Unlike the
		/// pos methods it queues no operation key, so the procedure receives just two values.
		/// </summary>
		public string ConsultarCitasAcuseDia_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pFecha)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                // The date string is forwarded unchanged. Its expected format is whatever the
                // procedure accepts.
                cspexec.parametros.add(pFecha);

                rsdataset = cspexec.exec("ConsultarCitasAcuseDia_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs ConsultaKardexInventarioPOS_pUP with seven queued values. In order, they are the
		/// user id, start and end date strings, the pBit_Todo flag, then category, line and SKU
		/// ids.
		/// </summary>
		public string ConsultaKardexInventarioPOS_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pFecIni, string pFecFin, bool pBit_Todo, int pId_Num_Categoria, int pId_Num_Linea, int pId_Num_SKU)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pFecIni);
                cspexec.parametros.add(pFecFin);
                // The only bool queued anywhere in this set of methods. It sits between the dates
                // and the ids, so the order must be kept if more values are added.
                cspexec.parametros.add(pBit_Todo);
                cspexec.parametros.add(pId_Num_Categoria);
                cspexec.parametros.add(pId_Num_Linea);
                cspexec.parametros.add(pId_Num_SKU);

                // The result is JSON of the DataSet or an ERROR[...] string, as in the other query
                // methods.
                rsdataset = cspexec.exec("ConsultaKardexInventarioPOS_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs posConsultaTicket_pUP for a single ticket, queuing only the user id and the ticket
		/// id. The caller receives the JSON form of every table the procedure returns.
		/// </summary>
		public string posConsultaTicket_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, int pId_Ticket)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pId_Ticket);

                // Success and failure take the same tracing, close and error log path as the other
                // query methods.
                rsdataset = cspexec.exec("posConsultaTicket_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs Dashboard_OcupacionCEDIS_pUP with the user id as its only value. The result is JSON
		/// of the returned DataSet or an ERROR[...] string.
		/// </summary>
		public string Dashboard_OcupacionCEDIS_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                // The user id is the only value sent. Every other argument is used only for the
                // session and general traces.
                cspexec.parametros.add(Id_Usuario);

                rsdataset = cspexec.exec("Dashboard_OcupacionCEDIS_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs Dashboard_Orden_Compra_pUP with the user id as its only value, using the same
		/// connect, execute, trace, close and serialize path as the other dashboard methods.
		/// </summary>
		public string Dashboard_Orden_Compra_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);

                // A failure here is traced with the error flag and text, logged through
                // GrabaError, and returned as ERROR[...].
                rsdataset = cspexec.exec("Dashboard_Orden_Compra_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs Dashboard_Orden_Salida_pUP with the user id as its only value. The result is JSON
		/// of the DataSet or an ERROR[...] string.
		/// </summary>
		public string Dashboard_Orden_Salida_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);

                // As in the other dashboard methods, the command text traced afterwards comes from
                // the executor, not from this literal.
                rsdataset = cspexec.exec("Dashboard_Orden_Salida_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs Dashboard_CodigosMasInventario_pUP with the user id and pRenglones, queued in that
		/// order. The returned DataSet is serialized to JSON.
		/// </summary>
		public string Dashboard_CodigosMasInventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, int pRenglones)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                // pRenglones is forwarded as given. No range check is made here, so zero or a
                // negative value reaches the procedure unchanged.
                cspexec.parametros.add(pRenglones);

                rsdataset = cspexec.exec("Dashboard_CodigosMasInventario_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs Dashboard_DestinosMasTarimas_pUP with the user id and pRenglones. It has the same
		/// value order and result handling as Dashboard_CodigosMasInventario_pUP.
		/// </summary>
		public string Dashboard_DestinosMasTarimas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, int pRenglones)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                // As in the method above, the count is passed unchecked and its meaning rests with
                // the procedure.
                cspexec.parametros.add(pRenglones);

                rsdataset = cspexec.exec("Dashboard_DestinosMasTarimas_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// pClaveLogin is sent to the procedure; the command text that both traces store shows it
		/// masked.
		/// </summary>
		public string AdministracionLogines_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pLogin, string pClaveLogin)
        {
            // Runs AdministracionLogines_pUP with the user id, login name and login password. It
            // is the only method here that masks a queued value before tracing.
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pLogin);
                // The password is queued third, which is the position the later oculta calls
                // target.
                cspexec.parametros.add(pClaveLogin);

                rsdataset = cspexec.exec("AdministracionLogines_pUP");
                // Called after exec and before either trace. The procedure has already received
                // the real value, and the text the traces read comes afterwards.
                cspexec.parametros.oculta(2);
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                // Repeated on the failure path because exec may have thrown before the masking in
                // the try block ran. Without it, the error traces would read the unmasked command
                // text.
                cspexec.parametros.oculta(2);
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs AdministracionLogines_Eliminacion_pUP with the user id and login name. No password
		/// is queued, so nothing is masked before the traces are written.
		/// </summary>
		public string AdministracionLogines_Eliminacion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base, string pLogin)
        {
            string cerror = string.Empty;
            DataSet rsdataset = new DataSet();
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);
                cspexec.parametros.add(pLogin);

                // The result is JSON of the DataSet or an ERROR[...] string, as in the query
                // methods.
                rsdataset = cspexec.exec("AdministracionLogines_Eliminacion_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                string rjson= JsonConvert.SerializeObject(rsdataset);
                return rjson;
            }
            catch (Exception ex)
            {
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
		
		/// <summary>
		/// Runs CrearSesion_pUP with the user id only. It keeps no DataSet and returns cerror,
		/// which is still string.Empty on success and holds ERROR[...] on failure.
		/// </summary>
		public string CrearSesion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, String pNom_Equipo, int Id_Num_cnxSesion, String Forma_Base)
        {
            string cerror = string.Empty;
            SqlConnection cnn = new SqlConnection();
            clsStoredProcedure cspexec = new clsStoredProcedure(cnn);
            Security.Cipher dA = new Security.Cipher();
            string clave = dA.Decrypt(lclave_log);
            string connectString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cnn.ConnectionString = connectString;
                cspexec.reset();
                cspexec.parametros.add(Id_Usuario);

                // Whatever exec returns is not kept. Only the traces and the returned status show
                // what happened.
                cspexec.exec("CrearSesion_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql);
                GrabaTrace(pUsuario, cspexec.sql, 1);
                cnn.Close();
                // On this path cerror has not been assigned since its declaration, so callers see
                // an empty string as success.
                return cerror;
            }
            catch (Exception ex)
            {
                // The failure path matches the query methods: it formats the message, closes the
                // connection if open, writes both traces with the error, logs it and returns it.
                cerror = "ERROR[" + ex.Message + "]";
                if (cnn.State == ConnectionState.Open) cnn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cspexec.sql, true, cerror);
                GrabaTrace(pUsuario, cspexec.sql, 1, true, cerror);
                GrabaError(cerror);
                return cerror;
            }
        }
    }
}
