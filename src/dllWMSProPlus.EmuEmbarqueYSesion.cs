/*
 * Each public method wraps one SQL Server stored procedure, and all of them follow the same path.
 * Each decrypts the stored login password, builds a connection string, loads values into a
 * clsStoredProcedure bound to a new SqlConnection, executes it, logs the run, closes the
 * connection and serializes the returned DataSet to JSON. Every wrapper logs through
 * Graba_Sesion_Trace and GrabaTrace, and on failure also through GrabaError, passing the statement
 * text held in sp_eq.sql. Graba_Sesion_Trace leads into Registrar_Session_Comando, which opens its
 * own connection, may encrypt the command text and records it through cnxSesion_pUP. Only the
 * methods declared as string return the JSON or an ERROR[...] text, and all of them read the
 * shared members lservidor, lbasedatos, lusuario_log, lclave_log and Encriptar.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
//Esta clase solo funcionara con SQL Server en adelante
using Newtonsoft.Json;
using Security;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        //# EmulateEmbarque 


        public void emu_Emb_AbrirTienda_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                      string pCve_Movimiento, int pId_Num_Localidad, int pId_Fol_Emb, int pId_Fol_GuiaEmb, int pId_Num_Destino)
        {

            // Holds the text passed to every logger on failure and stays empty on the success
            // path.
            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            // Each call builds its own connection and does not share it with any other wrapper, so
            // no method depends on another's connection state.
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            // The password is decrypted before the try block, so an exception from Decrypt reaches
            // the caller without being traced or logged.
            string clave = ea.Decrypt(lclave_log);
            // The decrypted password sits in clear in this string, which is only handed to the
            // connection and never passed to the loggers.
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                // Values are added without names, so the order of these add calls must match the
                // procedure's input order; every wrapper in this class adds Id_Usuario first.
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Movimiento);
                sp_eq.parametros.add(pId_Num_Localidad);
                sp_eq.parametros.add(pId_Fol_Emb);
                sp_eq.parametros.add(pId_Fol_GuiaEmb);
                sp_eq.parametros.add(pId_Num_Destino);

                // The DataSet returned here is what gets serialized below, and sp_eq.sql is read
                // only after exec on the success path.
                dsRegistro = sp_eq.exec("emu_Emb_AbrirTienda_pUP ");

                // Logged before the connection is closed; Graba_Sesion_Trace reaches
                // Registrar_Session_Comando, which opens a separate connection of its own for the
                // session record.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                // Close runs only after both traces, so if a logger throws, control goes to the
                // catch, which closes the connection if it is still open.
                cnxSql.Close();

                // Newtonsoft writes a DataSet as an object keyed by table name, with each table as
                // an array of row objects; one table named Table with a row Id=5 becomes
                // {"Table":[{"Id":5}]}.
                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                // The message is wrapped in brackets, so an exception message of Timeout expired
                // becomes ERROR[Timeout expired].
                lError = "ERROR[" + ex.Message + "]";

                // The failure may come before or after the connection opened, so Close is called
                // only when the state is Open.
                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                // The error overload stores lError as the session error with error bit 1, and
                // sp_eq.sql carries whatever statement text the wrapper held when it failed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                // The exception is not rethrown, so this void method gives its caller no sign of
                // failure beyond these three logs.
                GrabaError(lError);

            }

        }


        /// <summary>
        /// Follows the emu_Emb_AbrirTienda_pUP_ sequence with five values, the last being the
        /// string pCve_Marchamo.
        /// </summary>
        public void emu_Emb_CerraEmbarque_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                      string pCve_Movimiento, int pId_Num_Localidad, int pId_Fol_Emb, string pCve_Marchamo)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Movimiento);
                sp_eq.parametros.add(pId_Num_Localidad);
                sp_eq.parametros.add(pId_Fol_Emb);
                // pCve_Marchamo is the only string besides pCve_Movimiento and goes in as the
                // final value.
                sp_eq.parametros.add(pCve_Marchamo);

                dsRegistro = sp_eq.exec("emu_Emb_CerraEmbarque_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                // Same ordering as the other wrappers: both traces come first and the close comes
                // after them.
                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);


            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                // Logged in the same order as every other wrapper: session trace, then GrabaTrace,
                // then GrabaError.
                GrabaError(lError);



            }

        }


      



        /// <summary>
        /// Sends six values: the origin tarima, SKU and package quantity, followed by the
        /// destination tarima.
        /// </summary>
        public void emu_RemonteParcial_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                     string pCve_Movimiento, int pId_Fol_Tarima_Origen, int pId_Num_SKU_Origen, int pCant_Empaque_Origen, int pId_Fol_Tarima_Destino)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Movimiento);
                sp_eq.parametros.add(pId_Fol_Tarima_Origen);
                sp_eq.parametros.add(pId_Num_SKU_Origen);
                // pCant_Empaque_Origen is passed as given; this method does not check its sign or
                // its range.
                sp_eq.parametros.add(pCant_Empaque_Origen);
                sp_eq.parametros.add(pId_Fol_Tarima_Destino);

                dsRegistro = sp_eq.exec("emu_RemonteParcial_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);


            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }


        /// <summary>
        /// Sends only the origin and destination tarima folios, four values in all against the six
        /// of emu_RemonteParcial_pUP_.
        /// </summary>
        public void emu_RemonteTotal_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                    string pCve_Movimiento, int pId_Fol_Tarima_Origen, int pId_Fol_Tarima_Destino)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Movimiento);
                sp_eq.parametros.add(pId_Fol_Tarima_Origen);
                // The destination folio goes last here, as in emu_RemonteParcial_pUP_, so the
                // origin always precedes the destination.
                sp_eq.parametros.add(pId_Fol_Tarima_Destino);

                dsRegistro = sp_eq.exec("emu_RemonteTotal_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }


        /// <summary>
        /// Sends seven values, with the operator key in second place where the other emu_ wrappers
        /// put a movement key.
        /// </summary>
        public void emu_InvGenerarTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                        string pCve_Operador, int pId_Fol_Tarima, decimal pNum_CodBarra, int pId_Num_Localidad, int pId_Num_SKU, int pCant_Empaque)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;
                
                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operador);
                sp_eq.parametros.add(pId_Fol_Tarima);
                // pNum_CodBarra is added as a decimal, unlike the int folios around it.
                sp_eq.parametros.add(pNum_CodBarra);
                sp_eq.parametros.add(pId_Num_Localidad);
                sp_eq.parametros.add(pId_Num_SKU);
                sp_eq.parametros.add(pCant_Empaque);



                dsRegistro = sp_eq.exec("emu_InvGenerarTarima_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }

        /// <summary>
        /// Sends nine values, the most of any void wrapper in this class, ending with the SKU and
        /// the package count.
        /// </summary>
        public void emu_ProcesoTomaInventario_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                    string pCve_Operacion, int pId_Fol_Inv, int pStipo_Inv, int pId_Num_Localidad, int pId_Fol_Tarima, int pEs_Picking, 
                        int pId_Num_SKU, int pCant_Empaques)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;
                
                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operacion);
                sp_eq.parametros.add(pId_Fol_Inv);
                sp_eq.parametros.add(pStipo_Inv);
                sp_eq.parametros.add(pId_Num_Localidad);
                sp_eq.parametros.add(pId_Fol_Tarima);
                // pEs_Picking is an int passed through unchanged, so the procedure receives
                // whatever number the caller gives.
                sp_eq.parametros.add(pEs_Picking);
                sp_eq.parametros.add(pId_Num_SKU);
                sp_eq.parametros.add(pCant_Empaques);



                dsRegistro = sp_eq.exec("emu_ProcesoTomaInventario_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }

        /// <summary>
        /// Sends Id_Usuario followed by three text values, with no operation key.
        /// </summary>
        public void BuscarCodigo_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, 
            int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pDescripcion, 
            string pDescripcion_C1, string pDescripcion_C2)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;
                
                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                // The three description strings are passed as given, so a null or empty value
                // reaches the procedure unchanged.
                sp_eq.parametros.add(pDescripcion);
                sp_eq.parametros.add(pDescripcion_C1);
                sp_eq.parametros.add(pDescripcion_C2);
                

                dsRegistro = sp_eq.exec("BuscarCodigo_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }


        /// <summary>
        /// Takes a DataSet alongside the scalar inputs and sends it to the procedure as XML text in
        /// the last position.
        /// </summary>
        public void cat_Orden_Compra_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                  string pCve_Operacion, int pId_Fol_OC, int pId_Num_Cliente, string pFec_IniOC, string pFec_FinOC, int pId_Num_Destino, DataSet poDS)
        {

            String lError = string.Empty;
            String lXMLpOl = string.Empty;

            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                // GetXml runs inside the try, so a null poDS throws here and takes the error path
                // before any parameter has been added.
                lXMLpOl = poDS.GetXml();

                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operacion);
                sp_eq.parametros.add(pId_Fol_OC);
                sp_eq.parametros.add(pId_Num_Cliente);
                // Both dates are passed as strings without conversion, so their format is whatever
                // the caller supplies.
                sp_eq.parametros.add(pFec_IniOC);
                sp_eq.parametros.add(pFec_FinOC);
                sp_eq.parametros.add(pId_Num_Destino);
                // The XML text goes in last, after pId_Num_Destino, which the procedure's input
                // order must match.
                sp_eq.parametros.add(lXMLpOl);


                dsRegistro = sp_eq.exec("cat_Orden_Compra_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);



            }

        }







        /// <summary>
        /// Returns the JSON on success and the ERROR[...] text on failure, so callers get a string
        /// from both paths.
        /// </summary>
        public string apActualizacionSistema_pUP(
     int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
     string pCveOperacion, string pVersion_Actual, int Id_Num_Aplicacion, string Id_Num_Host_Destino, string Login_User, string Login_Pwd, int pId_Cnsc_Version)
        {
            string lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();

                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCveOperacion);
                sp_eq.parametros.add(pVersion_Actual);
                // This is the separate Id_Num_Aplicacion argument, not pId_Num_Aplicacion, which
                // goes only to the session trace.
                sp_eq.parametros.add(Id_Num_Aplicacion);
                sp_eq.parametros.add(Id_Num_Host_Destino);
                sp_eq.parametros.add(Login_User);
                // Login_Pwd sits in the seventh add position, counting from one.
                sp_eq.parametros.add(Login_Pwd);
                sp_eq.parametros.add(pId_Cnsc_Version);

                dsRegistro = sp_eq.exec("apActualizacionSistema_pUP");
                // oculta(6) is applied right after exec and before either trace call, so the
                // statement text in sp_eq.sql is read only after it has run.
                sp_eq.parametros.oculta(6);

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

                // The JSON is returned only after the connection has been closed.
                return jsonString;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();
                // The error path also calls oculta(6) before logging, so both paths apply it
                // before sp_eq.sql reaches the traces.
                sp_eq.parametros.oculta(6);

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);

                // Both outcomes are strings, so callers tell a failure apart by the ERROR[ prefix.
                return lError;
            }
        }


       

        /// <summary>
        /// Same XML pattern as cat_Orden_Compra_pUP_, but it returns the JSON or the error text to
        /// the caller.
        /// </summary>
        public string catTarifaTpta_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
                                                        string pCve_Operacion, string pId_Cve_Tpta, string pId_FEV_Tarifa, string pFSV_Tarifa, DataSet poDS)
        {


            String lError = string.Empty;
            String lXMLpOl = string.Empty;

            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                // A null poDS throws here inside the try and is returned as ERROR[...] rather than
                // propagated.
                lXMLpOl = poDS.GetXml();

                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operacion);
                sp_eq.parametros.add(pId_Cve_Tpta);
                // The two tarifa values are strings passed unconverted, so any date or number
                // format is left to the caller.
                sp_eq.parametros.add(pId_FEV_Tarifa);
                sp_eq.parametros.add(pFSV_Tarifa);
                sp_eq.parametros.add(lXMLpOl);


                // The DataSet XML goes last, after pFSV_Tarifa, as the sixth value.
                dsRegistro = sp_eq.exec("catTarifaTpta_pUP ");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

                return jsonString;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }
        }

        /// <summary>
        /// Returns the JSON or the error text; sends the SKU, the localidad and a minimum and
        /// maximum package count.
        /// </summary>
        public string cat_Picking_Compartido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
                                string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_SKU, int pId_Num_Localidad, int pCant_MinEmpaque, int pCant_MaxEmpaque)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();

                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operacion);
                sp_eq.parametros.add(pId_Num_SKU);
                sp_eq.parametros.add(pId_Num_Localidad);
                // pCant_MinEmpaque and pCant_MaxEmpaque are passed as given, and this method does
                // not compare them.
                sp_eq.parametros.add(pCant_MinEmpaque);
                sp_eq.parametros.add(pCant_MaxEmpaque);


                dsRegistro = sp_eq.exec("cat_Picking_Compartido_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

                // Returned after both traces and the close, so a failure in either trace reaches
                // the catch and returns ERROR[...] instead.
                return jsonString;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);

                return lError;
            }




        }


        /// <summary>
        /// Returns the JSON or the error text; sends the SKU and the pasillo number after the
        /// operation key.
        /// </summary>
        public string cat_Picking_Pasillo_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion,
                                string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Operacion, int pId_Num_SKU, int pId_Num_Pasillo)
        {

            String lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            try
            {
                cnxSql.ConnectionString = connectionString;

                sp_eq.reset();
                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCve_Operacion);
                sp_eq.parametros.add(pId_Num_SKU);
                sp_eq.parametros.add(pId_Num_Pasillo);

                // The procedure name here has no trailing space, unlike the void wrappers above.
                dsRegistro = sp_eq.exec("cat_Picking_Pasillo_pUP");

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql);
                GrabaTrace(pUsuario, sp_eq.sql, 1);

                cnxSql.Close();

                string jsonString = JsonConvert.SerializeObject(dsRegistro);

                return jsonString;
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp_eq.sql, true, lError);
                GrabaTrace(pUsuario, sp_eq.sql, 1, true, lError);
                GrabaError(lError);

                // Same string contract as the other string methods: JSON on success,
                // ERROR[message] on failure.
                return lError;
            }




        }



        /// <summary>
        /// Writes one session-command record through cnxSesion_pUP on its own connection, which
        /// every wrapper reaches through Graba_Sesion_Trace.
        /// </summary>
        public void Registrar_Session_Comando(
          int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base,
            string pCveOperacion, int pId_Usuario, string pDesc_Comando, string pDesc_Error, int pBit_Error)
        {
            string lError = string.Empty;
            DataSet dsRegistro = new DataSet();
            SqlConnection cnxSql = new SqlConnection();
            clsStoredProcedure sp_eq = new clsStoredProcedure(cnxSql);

            Cipher ea = new Cipher();
            string clave = ea.Decrypt(lclave_log);
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave;

            // The match is exact and case-sensitive, so only the value "SI" triggers encryption;
            // "si" or "Si" leaves the text in clear.
            string cEncriptar = Encriptar;
            int lEncriptar = 0;
            if (cEncriptar == "SI")
            {
                // Encryption happens before the try, so an exception from Encrypt is not caught by
                // this method.
                pDesc_Comando = ea.Encrypt(pDesc_Comando);
                // The flag tells the procedure whether the text is encrypted: it is 1 after
                // encryption and otherwise stays 0.
                lEncriptar = 1;
            }
            try
            {
                cnxSql.ConnectionString = connectionString;
                sp_eq.reset();

                sp_eq.parametros.add(Id_Usuario);
                sp_eq.parametros.add(pCveOperacion);
                // Through Graba_Sesion_Trace this value is always 0, while the caller's Id_Usuario
                // has already gone first.
                sp_eq.parametros.add(pId_Usuario);
                sp_eq.parametros.add(pId_Num_Aplicacion);
                // The session id, machine name and Forma_Base come from the calling wrapper's
                // context and are stored with the command.
                sp_eq.parametros.add(Id_Num_cnxSesion);
                sp_eq.parametros.add(pNom_Equipo);
                sp_eq.parametros.add(Forma_Base);
                // Possibly encrypted; when it is, only the encrypted text is sent and the flag
                // below says so.
                sp_eq.parametros.add(pDesc_Comando);
                sp_eq.parametros.add(pDesc_Error);
                sp_eq.parametros.add(pBit_Error);
                sp_eq.parametros.add(lEncriptar);
                
                // The returned DataSet is not kept, because this call only records the command.
                sp_eq.exec("cnxSesion_pUP");
                // It logs through GrabaTrace alone, not Graba_Sesion_Trace, so recording a session
                // command never calls itself again.
                GrabaTrace(pUsuario, sp_eq.sql, 0);

                cnxSql.Close();
            }
            catch (Exception ex)
            {
                lError = "ERROR[" + ex.Message + "]";

                if (cnxSql.State == ConnectionState.Open)
                    cnxSql.Close();

                // The failure is logged and swallowed, so a failed session record does not
                // interrupt the wrapper that asked for it.
                GrabaTrace(pUsuario, sp_eq.sql, 0, true, lError);
                GrabaError(lError);


            }
        }

        /// <summary>
        /// Success overload: it records pDesc_Comando with operation code "M", user 0, an empty
        /// error text and error bit 0.
        /// </summary>
        public void Graba_Sesion_Trace(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pDesc_Comando)
        {
            Registrar_Session_Comando(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, "M", 0,
                pDesc_Comando, "", 0);

        }
        /// <summary>
        /// Error overload: it records pMensajeError as the error text with error bit 1, keeping the
        /// other values the same as the success overload.
        /// </summary>
        public void Graba_Sesion_Trace(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pDesc_Comando,
                                                   bool pError, string pMensajeError)
        {

            Registrar_Session_Comando(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, "M", 0,
                pDesc_Comando, pMensajeError, 1);

        }
    }
}
