/*
 * Wraps inventory, receiving, catalog, parameter and label-reprint operations in the partial
 * dllWMSProPlus class. Each method runs the stored procedure that has its own name and returns the
 * resulting DataSet as JSON text. Every method follows the same path: decrypt the stored login
 * password, build a SQL Server connection string from lservidor, lbasedatos and lusuario_log, pass
 * Id_Usuario and then its own arguments to a clsStoredProcedure bound to a new SqlConnection, and
 * record the executed SQL with Graba_Sesion_Trace and GrabaTrace. Calls share nothing except those
 * class fields, because each call creates and closes its own connection. Failures inside the try
 * are not thrown. They are logged and returned as a string of the form ERROR[message], so callers
 * must check the text before parsing it as JSON.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;
using Newtonsoft.Json;

using Security;

namespace wmsProPlus
{

    public partial class dllWMSProPlus
    {

        /// <summary>
        /// Runs CancelarFolioInventario_pUP for folio pId_Fol_Inv on behalf of Id_Usuario. The
        /// session arguments pAmbiente through Forma_Base are never sent to the procedure; they
        /// only feed Graba_Sesion_Trace, and pUsuario also goes to GrabaTrace. The result is either
        /// the serialized DataSet or an ERROR[...] string.
        /// </summary>
        public string CancelarFolioInventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Inv)
        {
            // msj stays empty on the success path and only carries the formatted error text inside
            // the catch block.
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            // The connection is created with no connection string. SP receives this same object,
            // so assigning ConnectionString later inside the try is what points SP at the
            // database.
            SqlConnection conn = new SqlConnection();
            // SP is created before the try so the catch block can always read SP.sql. If it were
            // declared inside the try, it would be out of scope there.
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            // Decryption and connection-string assembly sit outside the try, so an exception from
            // Decrypt reaches the caller directly instead of becoming a logged ERROR[...] result.
            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            // Encrypt=True together with TrustServerCertificate=False makes SqlClient require an
            // encrypted channel and validate the server certificate, so a server whose certificate
            // does not validate fails at connect time.
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                // This must be set before SP.exec runs, because conn was handed to SP without a
                // connection string.
                conn.ConnectionString = strConn;
                // reset is called before the add calls here and in every other method; keep that
                // order when adding or removing parameters.
                SP.reset();
                // Only values are given, not parameter names, so the order of the add calls is
                // what lines them up with the procedure's parameters. Id_Usuario is first in every
                // method in this file.
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Fol_Inv);
                // The procedure is named by a string literal, so a misspelt name fails only at run
                // time and reaches the caller as an ERROR[...] result.
                dsDatos = SP.exec("CancelarFolioInventario_pUP");


                // Tracing runs after exec returns and before serialization, using SP.sql, the
                // statement text held by SP.
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                // GrabaTrace receives only pUsuario and the statement, not the other session
                // arguments that Graba_Sesion_Trace gets.
                GrabaTrace(pUsuario, SP.sql, 1);
                // The connection can be closed before serialization because turning the returned
                // DataSet into JSON does not use the connection.
                conn.Close();

                string json;
                // Json.NET writes a DataSet as an object with one property per table, each holding
                // an array of row objects keyed by column name. If this line throws, the catch
                // block runs after the success traces above were already written, so one call
                // leaves both a success and an error entry.
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                // For example, an exception whose message is "Execution Timeout Expired" yields
                // ERROR[Execution Timeout Expired]. That string is logged and also returned as the
                // method's ordinary result.
                msj = "ERROR[" + e.Message + "]";
                // The state check covers failures before the connection opened and failures after
                // the explicit Close in the try; in both cases no second Close is attempted.
                if (conn.State == ConnectionState.Open) conn.Close();
                // Unlike the success call, true and msj are passed here so the session trace
                // carries the error text. SP.sql holds whatever statement text SP had when the
                // exception occurred.
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace( pUsuario, SP.sql, 1,true,msj);
                // GrabaError receives only the message; the user and the SQL are recorded by the
                // two trace calls above.
                GrabaError(msj);
                // The failure is returned as a normal string rather than rethrown, so callers see
                // no exception.
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultarLocalidad_Impresion_pUP for pId_Cnsc_Lado. It has the same shape as
        /// CancelarFolioInventario_pUP; only the procedure name and the second argument differ.
        /// </summary>
        public string ConsultarLocalidad_Impresion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_Lado)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // pId_Cnsc_Lado goes second, after Id_Usuario. Both are int, so swapping these two
                // lines would still compile and would silently send the values to the wrong
                // procedure parameters.
                SP.parametros.add(pId_Cnsc_Lado);
                dsDatos = SP.exec("ConsultarLocalidad_Impresion_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                // The error text has the same ERROR[...] form in every method, so one prefix check
                // on the caller side covers all of them.
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultarLocalidad_Picking_Compartidos_pUP with the same two arguments, in the same
        /// order, as ConsultarLocalidad_Impresion_pUP. The two methods differ only in the procedure
        /// they name.
        /// </summary>
        public string ConsultarLocalidad_Picking_Compartidos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_Lado)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Cnsc_Lado);
                // The procedure name here must match the database object exactly; nothing in this
                // method checks that it exists before the call.
                dsDatos = SP.exec("ConsultarLocalidad_Picking_Compartidos_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultaOrdenCompra_pUP with pFecha passed as text rather than as a DateTime. No
        /// date parsing or culture handling happens here; the procedure receives whatever format
        /// the caller supplied.
        /// </summary>
        public string ConsultaOrdenCompra_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pFecha)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // A malformed date is not caught in this method. If the database rejects the
                // value, the error comes back through the catch block as an ERROR[...] string.
                SP.parametros.add(pFecha);
                dsDatos = SP.exec("ConsultaOrdenCompra_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultaParametro_pUP with three values in the order Id_Usuario, pAbrevParam,
        /// pTipo. GrabarParametro_pUP below takes a parameter abbreviation in the same second
        /// position.
        /// </summary>
        public string ConsultaParametro_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pAbrevParam, int pTipo)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // pAbrevParam is added without a null or empty check; what the procedure receives
                // for a null string depends on clsStoredProcedure.
                SP.parametros.add(pAbrevParam);
                SP.parametros.add(pTipo);
                dsDatos = SP.exec("ConsultaParametro_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultaTarimasRecibidas_pUP with Id_Usuario as its only procedure argument. The
        /// result therefore depends on that user and on the database state at the time of the call.
        /// </summary>
        public string ConsultaTarimasRecibidas_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // With a single add call, exec sends exactly one value to the procedure.
                dsDatos = SP.exec("ConsultaTarimasRecibidas_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultarAcuseRecibo_Previo_pUP for pId_Num_Cita.
        /// ReImpresionEtiquetaTarimaRecibo_x_Cita_pUP below takes the same key in the same
        /// position.
        /// </summary>
        public string ConsultarAcuseRecibo_Previo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                // pId_Num_Cita is sent as given. A zero or negative value is not rejected here,
                // and the procedure decides what it returns for it.
                SP.parametros.add(pId_Num_Cita);
                dsDatos = SP.exec("ConsultarAcuseRecibo_Previo_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ValidaCodigosInventarioSurtido_pUP with only Id_Usuario. Nothing here inspects the
        /// returned rows, so any validation outcome reaches the caller only inside the JSON.
        /// </summary>
        public string ValidaCodigosInventarioSurtido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                dsDatos = SP.exec("ValidaCodigosInventarioSurtido_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                // An empty result set still serializes to JSON and is returned as success, not as
                // an ERROR[...] string.
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultaAjustesInv_pUP for folio pId_Fol_Inv. It takes the same two arguments, in
        /// the same order, as CancelarFolioInventario_pUP and CierreInventario_pUP.
        /// </summary>
        public string ConsultaAjustesInv_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Inv)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Fol_Inv);
                dsDatos = SP.exec("ConsultaAjustesInv_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs CierreInventario_pUP for folio pId_Fol_Inv. No transaction is opened in this
        /// method, so whether the closing work is all-or-nothing rests with the procedure.
        /// </summary>
        public string CierreInventario_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Inv)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Fol_Inv);
                // A second call with the same folio runs the procedure again. This method keeps no
                // record of folios it has already closed.
                dsDatos = SP.exec("CierreInventario_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs cat_Motivo_Ajuste_pUP with six values: Id_Usuario, pCve_Operacion,
        /// pId_Num_TipoMotivoAjuste, pDesc_MotivoAjuste, pAbrev_MotivoAjuste and
        /// pId_Num_MotivoAjuste. All six are sent on every call, whatever pCve_Operacion holds.
        /// </summary>
        public string cat_Motivo_Ajuste_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_TipoMotivoAjuste, string pDesc_MotivoAjuste, string pAbrev_MotivoAjuste, int pId_Num_MotivoAjuste)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pCve_Operacion);
                SP.parametros.add(pId_Num_TipoMotivoAjuste);
                // pDesc_MotivoAjuste and pAbrev_MotivoAjuste are adjacent strings. Swapping these
                // two lines compiles and sends the description where the abbreviation is expected.
                SP.parametros.add(pDesc_MotivoAjuste);
                SP.parametros.add(pAbrev_MotivoAjuste);
                SP.parametros.add(pId_Num_MotivoAjuste);
                dsDatos = SP.exec("cat_Motivo_Ajuste_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ConsultaCatalogos_pUP with nine values: Id_Usuario, pTipo, pBit_Todo, the four id
        /// filters, pNum_CodigoBarra and pDescripcion, in that order.
        /// </summary>
        public string ConsultaCatalogos_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pTipo, int pBit_Todo, int pId_Num_Prov, int pId_Num_Destino, int pId_Num_Categoria, int pId_Num_Linea, decimal pNum_CodigoBarra, string pDescripcion)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pTipo);
                // pBit_Todo is an int rather than a bool, so the procedure receives exactly the
                // integer the caller passes, including values other than 0 and 1.
                SP.parametros.add(pBit_Todo);
                SP.parametros.add(pId_Num_Prov);
                SP.parametros.add(pId_Num_Destino);
                SP.parametros.add(pId_Num_Categoria);
                SP.parametros.add(pId_Num_Linea);
                // The barcode is a decimal, so it travels as a number and leading zeros are lost.
                // For example, a code typed as 0075 can only arrive as 75.
                SP.parametros.add(pNum_CodigoBarra);
                SP.parametros.add(pDescripcion);
                
                dsDatos = SP.exec("ConsultaCatalogos_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs GrabarParametro_pUP with pAbrev_Param and pValorNuevo, both strings, after
        /// Id_Usuario. The value is sent as given with no conversion. The procedure's DataSet is
        /// serialized the same way as a query result, so this write also returns JSON.
        /// </summary>
        public string GrabarParametro_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pAbrev_Param, string pValorNuevo)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pAbrev_Param);
                // pValorNuevo is a string whatever type the parameter holds; any type checking is
                // left to the procedure.
                SP.parametros.add(pValorNuevo);

                dsDatos = SP.exec("GrabarParametro_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ReImpresionEtiquetaTarimaRecibo_x_Cita_pUP for pId_Num_Cita. Nothing is printed
        /// here; the method only returns the procedure's rows as JSON for the caller to use.
        /// </summary>
        public string ReImpresionEtiquetaTarimaRecibo_x_Cita_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Cita)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Num_Cita);

                dsDatos = SP.exec("ReImpresionEtiquetaTarimaRecibo_x_Cita_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }

        /// <summary>
        /// Runs ReImpresionEtiquetaTarima_x_FolioSurtido_pUP for pId_Folio_SOS. It follows the same
        /// pattern as the previous method but is keyed by a folio instead of pId_Num_Cita.
        /// </summary>
        public string ReImpresionEtiquetaTarima_x_FolioSurtido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS)
        {
            string msj = string.Empty;
            DataSet dsDatos = new DataSet();
            SqlConnection conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(conn);

            Cipher vDecrypt = new Cipher();
            string pDecriptada = vDecrypt.Decrypt(lclave_log);
            string strConn = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pDecriptada + ";Encrypt=True; TrustServerCertificate=False";
            try
            {

                conn.ConnectionString = strConn;
                SP.reset();
                SP.parametros.add(Id_Usuario);
                SP.parametros.add(pId_Folio_SOS);

                dsDatos = SP.exec("ReImpresionEtiquetaTarima_x_FolioSurtido_pUP");


                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql);
                GrabaTrace(pUsuario, SP.sql, 1);
                conn.Close();

                string json;
                json = JsonConvert.SerializeObject(dsDatos);


                return json;

            }

            catch (Exception e)
            {
                msj = "ERROR[" + e.Message + "]";
                if (conn.State == ConnectionState.Open) conn.Close();
                Graba_Sesion_Trace( Id_Usuario,  pAmbiente,  pUsuario,  pClave,  pId_Num_Aplicacion,  pNom_Equipo,  Id_Num_cnxSesion, Forma_Base, SP.sql, true, msj);
                // As in every method, the failure is written to the session trace, the user trace
                // and GrabaError before the ERROR[...] text is returned.
                GrabaTrace(pUsuario, SP.sql, 1, true, msj);
                GrabaError(msj);
                return msj;
            }
        }
    }
}
