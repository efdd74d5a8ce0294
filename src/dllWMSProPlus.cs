/*
 * Wraps SQL Server stored procedures behind methods that each return a string. Queries return the
 * procedure's DataSet serialized as JSON, actions return an empty string on success, and any
 * caught exception comes back as ERROR[...]. Every method builds a connection string from
 * lservidor, lbasedatos, lusuario_log and the output of Cipher.Decrypt on lclave_log, resets one
 * clsStoredProcedure bound to that connection, adds values and runs the procedure. It then passes
 * storedProcedure.sql to Graba_Sesion_Trace and GrabaTrace before closing the connection. Catch
 * blocks close the connection if it is open, repeat those trace calls with the error flag and
 * message, and pass the message to GrabaError. Genera_Arribo is the one method that chains calls,
 * feeding the arrival number from one procedure into later ones.
 */
using System;
using Microsoft.Data.SqlClient;
using System.Data;
using Newtonsoft.Json;
using Security;

namespace wmsProPlus
{
    public partial class dllWMSProPlus

    {
        /// <summary>
        /// Runs CrearLocalidad_pUP with only the user id and pId_Cnsc_Lado; the remaining session
        /// arguments are used only for the trace calls. It returns JSON, or ERROR[message] on
        /// failure, so callers must check for that prefix before parsing.
        /// </summary>
        public string CrearLocalidad_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
        string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_Lado)
        {
            // mensaje stays empty on success and is set only in the catch block, where it becomes
            // the return value.
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            // Decrypt and the object constructions run before the try, so an exception here
            // reaches the caller directly instead of being turned into an ERROR[...] string and
            // logged.
            string p_clave = desEncriptar.Decrypt(lclave_log);
            // With Encrypt=True and TrustServerCertificate=False, SqlClient encrypts the channel
            // and validates the server certificate, so a certificate that fails validation stops
            // the connection from opening.
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                // reset runs before any value is added so each call starts from an empty parameter
                // list. Values are added without names, so their order is what pairs them with the
                // procedure's parameters.
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);

                storedProcedure.parametros.add(pId_Cnsc_Lado);
                ds = storedProcedure.exec("CrearLocalidad_pUP ");
                // The success traces are written only after exec returns. A failing call is traced
                // from the catch block instead, with the error flag set.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                // Newtonsoft writes a DataSet as an object keyed by table name, each holding an
                // array of row objects. A result with no rows still yields JSON, never an empty
                // string.
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                // The exception text is wrapped as ERROR[...] and returned as an ordinary string;
                // nothing is rethrown to the caller.
                mensaje = "ERROR[" + ex.Message + "]";
                // The state check skips Close when the connection never reached the Open state,
                // for example when the failure came before the procedure ran.
                if (conn.State == ConnectionState.Open) conn.Close();
                // storedProcedure.sql holds whatever text the helper had when the exception was
                // raised, and that text is recorded in the error trace.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Runs BuscaLocalidadPicking_pUP for the user and the SKU number and returns the result
        /// sets as JSON. Failures return the same ERROR[...] form as the other query methods.
        /// </summary>
        public string BuscaLocalidadPicking_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
        string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_SKU)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_SKU);
                ds = storedProcedure.exec("BuscaLocalidadPicking_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Calls GenerarArribo_pUP once for each transport flag equal to 1, checked in the order
        /// internal, carrier, provider. Several flags may be set, giving several calls, and if none
        /// is 1 nothing runs and an empty string is returned. Only the provider branch goes
        /// further, linking each row of pDTOC to the new arrival and then running the appointment
        /// procedure. The result is empty when every branch that ran got rows back; otherwise it is
        /// the message of the last branch that got none.
        /// </summary>
        public string Genera_Arribo(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
        int pId_Cnsc_TipoTpte, int pId_Num_Prov, string pId_Cve_Tpta, int pId_Unidad_Tpte, int pId_Chofer
        , string pNom_Operador, string pNum_Unidad, string pPlacas, string pNum_Caja, string pObservacion, short pBit_Tpta
        , short pBit_Prov, short pBit_Interno, double pImp_Flete, DataTable pDTOC)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;

                #region TRANSPORTE INTERNO
                // Each flag is compared with exactly 1, so any other value, such as 2 or -1, skips
                // the branch.
                if (pBit_Interno == 1)
                {
                    storedProcedure.reset();
                    storedProcedure.parametros.add(Id_Usuario);
                    // All three branches send the same literal "I" and the same sixteen values.
                    // The flag decides only which failure message applies and, for the provider,
                    // whether the follow-up calls run.
                    storedProcedure.parametros.add("I");
                    storedProcedure.parametros.add(pId_Cnsc_TipoTpte);
                    storedProcedure.parametros.add(pId_Num_Prov);
                    storedProcedure.parametros.add(pId_Cve_Tpta);
                    storedProcedure.parametros.add(pId_Unidad_Tpte);
                    storedProcedure.parametros.add(pId_Chofer);
                    storedProcedure.parametros.add(pNom_Operador);
                    storedProcedure.parametros.add(pNum_Unidad);
                    storedProcedure.parametros.add(pPlacas);
                    storedProcedure.parametros.add(pNum_Caja);
                    storedProcedure.parametros.add(pObservacion);
                    storedProcedure.parametros.add(pBit_Tpta);
                    storedProcedure.parametros.add(pBit_Prov);
                    storedProcedure.parametros.add(pBit_Interno);
                    storedProcedure.parametros.add(pImp_Flete);

                    ds = storedProcedure.exec("GenerarArribo_pUP ");
                    // Tables[0] requires at least one result set; if the procedure returns none,
                    // the indexer throws and the catch returns ERROR[...]. Zero rows only sets
                    // mensaje, and execution continues to the next branch.
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        // Worked case: pBit_Interno = 1 and pBit_Prov = 1. The internal call
                        // returns no rows, so mensaje is set to this text. The provider branch
                        // then succeeds and does not touch mensaje, so the caller still receives
                        // this message.
                        mensaje = "No se genero el arribo al transporte interno";
                    }

                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                        Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                    GrabaTrace(pUsuario, storedProcedure.sql, 1);
                    // The connection is closed at the end of each branch, and the same connection
                    // object serves the next branch.
                    conn.Close();
                }
                #endregion
                #region TRANSPORTE TRANSPORTISTA
                if (pBit_Tpta == 1)
                {
                    storedProcedure.reset();
                    storedProcedure.parametros.add(Id_Usuario);
                    storedProcedure.parametros.add("I");
                    storedProcedure.parametros.add(pId_Cnsc_TipoTpte);
                    storedProcedure.parametros.add(pId_Num_Prov);
                    storedProcedure.parametros.add(pId_Cve_Tpta);
                    storedProcedure.parametros.add(pId_Unidad_Tpte);
                    storedProcedure.parametros.add(pId_Chofer);
                    storedProcedure.parametros.add(pNom_Operador);
                    storedProcedure.parametros.add(pNum_Unidad);
                    storedProcedure.parametros.add(pPlacas);
                    storedProcedure.parametros.add(pNum_Caja);
                    storedProcedure.parametros.add(pObservacion);
                    storedProcedure.parametros.add(pBit_Tpta);
                    storedProcedure.parametros.add(pBit_Prov);
                    storedProcedure.parametros.add(pBit_Interno);
                    storedProcedure.parametros.add(pImp_Flete);

                    // Same call and values as the internal branch; only the text stored on an
                    // empty result differs.
                    ds = storedProcedure.exec("GenerarArribo_pUP ");
                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        mensaje = "No se genero el arribo del transportista";
                    }
                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                        Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                    GrabaTrace(pUsuario, storedProcedure.sql, 1);
                    conn.Close();

                }
                #endregion
                #region TRANSPORTE PROVEEDOR
                // The provider branch is the only one that reads the returned row, and it traces
                // the call before checking the row count.
                if (pBit_Prov == 1)
                {
                    storedProcedure.reset();
                    storedProcedure.parametros.add(Id_Usuario);
                    storedProcedure.parametros.add("I");
                    storedProcedure.parametros.add(pId_Cnsc_TipoTpte);
                    storedProcedure.parametros.add(pId_Num_Prov);
                    storedProcedure.parametros.add(pId_Cve_Tpta);
                    storedProcedure.parametros.add(pId_Unidad_Tpte);
                    storedProcedure.parametros.add(pId_Chofer);
                    storedProcedure.parametros.add(pNom_Operador);
                    storedProcedure.parametros.add(pNum_Unidad);
                    storedProcedure.parametros.add(pPlacas);
                    storedProcedure.parametros.add(pNum_Caja);
                    storedProcedure.parametros.add(pObservacion);
                    storedProcedure.parametros.add(pBit_Tpta);
                    storedProcedure.parametros.add(pBit_Prov);
                    storedProcedure.parametros.add(pBit_Interno);
                    storedProcedure.parametros.add(pImp_Flete);

                    ds = storedProcedure.exec("GenerarArribo_pUP ");
                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                        Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                    GrabaTrace(pUsuario, storedProcedure.sql, 1);

                    if (ds.Tables[0].Rows.Count == 0)
                    {
                        mensaje = "No se genero el arribo del proveedor";
                    }
                    else
                    {
                        // The arrival number comes from the first column of the first row.
                        // Convert.ToInt32 throws on DBNull or non-numeric text, which sends
                        // control to the catch.
                        int pId_Num_Arribo = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                        // Sends one GenerarArriboProveedor_pUP call per row of pDTOC, each with
                        // that row's Id_Fol_OC as text. A missing column throws ArgumentException,
                        // and a null pDTOC throws before any row is sent. An empty table skips the
                        // loop, but the appointment call below still runs. Rows already sent are
                        // not revisited if a later row fails.
                        foreach (DataRow dr in pDTOC.Rows)
                        {
                            // The reset is repeated on every pass, so each per-row call carries
                            // only the user, the arrival number and that row's value.
                            storedProcedure.reset();
                            storedProcedure.parametros.add(Id_Usuario);
                            storedProcedure.parametros.add(pId_Num_Arribo);
                            storedProcedure.parametros.add(dr["Id_Fol_OC"].ToString());
                            // The DataSet from each per-row call is discarded; only an exception
                            // stops the loop.
                            storedProcedure.exec("GenerarArriboProveedor_pUP ");
                            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                                Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                            GrabaTrace(pUsuario, storedProcedure.sql, 1);
                        }

                        // Runs once per arrival, after every row of pDTOC has been sent, with just
                        // the user and the arrival number.
                        storedProcedure.reset();
                        storedProcedure.parametros.add(Id_Usuario);
                        storedProcedure.parametros.add(pId_Num_Arribo);
                        storedProcedure.exec("GenerarArriboProveedor_Cita_pUP ");
                        Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                                Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                        GrabaTrace(pUsuario, storedProcedure.sql, 1);
                    }
                    // Traces again with the helper's current text. That text is the appointment
                    // call when the else path ran, and the GenerarArribo_pUP call when no rows
                    // came back.
                    Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                        Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                    GrabaTrace(pUsuario, storedProcedure.sql, 1);
                    conn.Close();

                }
                #endregion

                // Reached only without an exception; mensaje is empty unless some branch got zero
                // rows.
                return mensaje;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Runs ConsultaOrdenCompra_Prov_pUP filtered by provider number and pId_Num_OCStat, and
        /// returns the result sets as JSON.
        /// </summary>
        public string ConsultaOrdenCompraProveedor(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Prov, int pId_Num_OCStat)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_Prov);
                storedProcedure.parametros.add(pId_Num_OCStat);
                ds = storedProcedure.exec("ConsultaOrdenCompra_Prov_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// ConsultarCitasArribadas_pUP receives only Id_Usuario, so no other filter is applied in
        /// this code; the result sets come back as JSON.
        /// </summary>
        public string ConsultaCitasArribadas(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                ds = storedProcedure.exec("ConsultarCitasArribadas_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// The DataSet returned by FinalizarDocumentacionCita_pUP is not kept. Success returns an
        /// empty string, and the caller learns of failure only through the ERROR[...] text.
        /// </summary>
        public string Finalizar_Cita(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_Cita);
                storedProcedure.exec("FinalizarDocumentacionCita_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                return mensaje;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Same shape as Finalizar_Cita but runs CancelarCita_pUP for one appointment number. An
        /// empty result string means the call completed without an exception.
        /// </summary>
        public string Cancelar_Cita(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_Cita);
                storedProcedure.exec("CancelarCita_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                return mensaje;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// pCveOperacion is passed through unchanged, so ConsultaDocumento_pUP decides what is
        /// queried. pId_Num_Cita and pId_Num_Docto are always both sent, and the result sets return
        /// as JSON.
        /// </summary>
        public string ConsultaDocumento(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCveOperacion, int pId_Num_Cita, int pId_Num_Docto)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pCveOperacion);
                storedProcedure.parametros.add(pId_Num_Cita);
                storedProcedure.parametros.add(pId_Num_Docto);
                ds = storedProcedure.exec("ConsultaDocumento_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();

                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Sends the document header values, plus all of poDS as a single XML string, to
        /// GeneraDocumento_pUP and returns an empty string on success. pFecha_Cita travels as text,
        /// so its format is whatever the caller supplied.
        /// </summary>
        public string Genera_Documento(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
           string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita, string pCve_Documento, string pFecha_Cita,
           bool pBit_CumpleFiscales, decimal pSubTot, decimal pIEPS, decimal pIVA, decimal pTotal, DataSet poDS)
        {
            string mensaje = string.Empty;
            string sXML = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                // GetXml writes every table of poDS into one XML string without the schema. It
                // runs inside the try, so a null poDS yields ERROR[...] instead of an exception
                // reaching the caller.
                sXML = poDS.GetXml();
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_Cita);
                storedProcedure.parametros.add(pCve_Documento);
                storedProcedure.parametros.add(pFecha_Cita);
                storedProcedure.parametros.add(pBit_CumpleFiscales);
                // Amounts are decimal, so they reach the procedure with all their digits.
                storedProcedure.parametros.add(pSubTot);
                storedProcedure.parametros.add(pIEPS);
                storedProcedure.parametros.add(pIVA);
                storedProcedure.parametros.add(pTotal);
                // The XML goes last, after the four amounts, so it is the tenth value sent.
                storedProcedure.parametros.add(sXML);
                storedProcedure.exec("GeneraDocumento_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                return mensaje;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Runs EliminarDocumento_pUP with the user, pId_Num_Cita and pId_Cnsc_Cita only. Its
        /// DataSet is discarded, and success returns an empty string.
        /// </summary>
        public string Cancelar_Documento(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita, int pId_Cnsc_Cita)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pId_Num_Cita);
                storedProcedure.parametros.add(pId_Cnsc_Cita);
                storedProcedure.exec("EliminarDocumento_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                return mensaje;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// pCve_Operacion goes first after the user, so this one method serves every operation code
        /// cat_Andenes_pUP accepts. The dock key, the two bools and the locality number are passed
        /// on unchanged, and the result returns as JSON.
        /// </summary>
        public string Catalogo_Andenes(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pCve_Anden,
            bool pBit_AndenRecibo, bool pBit_AndenEmbarque, int pId_Num_Localidad)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pCve_Operacion);
                storedProcedure.parametros.add(pCve_Anden);
                storedProcedure.parametros.add(pBit_AndenRecibo);
                storedProcedure.parametros.add(pBit_AndenEmbarque);
                storedProcedure.parametros.add(pId_Num_Localidad);
                // Whatever cat_Andenes_pUP returns is serialized, so the output's shape depends on
                // the operation code sent.
                ds = storedProcedure.exec("cat_Andenes_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

        /// <summary>
        /// Same pattern as Catalogo_Andenes, for cat_Zonas_pUP. It sends eleven values in order:
        /// user, operation code, description, abbreviation, six bools and the locality number.
        /// </summary>
        public string Catalogo_Zonas(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
            string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, string pDesc_ZonaProd, string pAbrev_ZonaProd,
            bool pBit_ZonaRecibo, bool pBit_ZonaSurtido, bool pBit_ZonaCalidad, bool pBit_ZonaProduccion,
            bool pBit_ZonaTraslado, bool pBit_ZonaReverseVirtual, int pId_Num_Localidad)
        {
            string mensaje = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure storedProcedure = new clsStoredProcedure(conn);
            Cipher desEncriptar = new Cipher();
            string p_clave = desEncriptar.Decrypt(lclave_log);
            String strConexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + p_clave + ";Encrypt=True; TrustServerCertificate=False";


            try
            {
                conn.ConnectionString = strConexion;
                storedProcedure.reset();
                storedProcedure.parametros.add(Id_Usuario);
                storedProcedure.parametros.add(pCve_Operacion);
                storedProcedure.parametros.add(pDesc_ZonaProd);
                storedProcedure.parametros.add(pAbrev_ZonaProd);
                // The six bools follow the order of the method signature, from pBit_ZonaRecibo to
                // pBit_ZonaReverseVirtual; swapping two here would silently swap their meaning.
                storedProcedure.parametros.add(pBit_ZonaRecibo);
                storedProcedure.parametros.add(pBit_ZonaSurtido);
                storedProcedure.parametros.add(pBit_ZonaCalidad);
                storedProcedure.parametros.add(pBit_ZonaProduccion);
                storedProcedure.parametros.add(pBit_ZonaTraslado);
                storedProcedure.parametros.add(pBit_ZonaReverseVirtual);
                storedProcedure.parametros.add(pId_Num_Localidad);
                ds = storedProcedure.exec("cat_Zonas_pUP ");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo,
                    Id_Num_cnxSesion, Forma_Base, storedProcedure.sql);
                GrabaTrace(pUsuario, storedProcedure.sql, 1);
                conn.Close();
                // A table with zero rows still serializes, as an empty array under its table name.
                string JSONString = JsonConvert.SerializeObject(ds);
                return JSONString;
            }
            catch (Exception ex)
            {
                // As in every method here, the caught error becomes the return value, so callers
                // see a normal string whether or not the procedure ran.
                mensaje = "ERROR[" + ex.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, storedProcedure.sql, true, mensaje);
                GrabaTrace(pUsuario, storedProcedure.sql, 1, true, mensaje);
                GrabaError(mensaje);
                return mensaje;
            }
        }

    }
}
