using System;
using System.Data;
using Microsoft.Data.SqlClient;

using Newtonsoft.Json;
namespace wmsProPlus
{
    /// <summary>
    /// Clase genérica del sistema
    /// </summary>
    public partial class dllWMSProPlus
    {
        #region Busqueda Detallada Tarimas
        /// <summary>
        /// Buscar detalle de tarima en almacen
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Fol_Tarima">Folio anden de la tarima</param>
        public string BuscaTarimaAlmacen_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
        {
            // Every method in this class follows the same shape. It builds its own connection and
            // stored-procedure wrapper, and it always returns a string. On success the string is
            // the JSON of the returned DataSet. On any exception it is the text "ERROR[message]".
            // Callers tell the two apart only by that prefix, so it must not change.
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            // A new connection is created per call and nothing is shared between calls. This
            // method is the only place that closes it.
            SqlConnection cn = new SqlConnection();
            // The wrapper is bound to the connection object before the connection string is set.
            // The string is assigned later inside the try, so the wrapper must read it at
            // execution time, not at construction.
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            // The password comes from the class-level lclave_log, not from pClave. pUsuario and
            // pClave never reach the connection; they are only passed on to the trace calls.
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            // The connection string is built from class-level fields, so every call connects with
            // the same server, database and login, whatever the caller passes in.
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            // The decryption and the string building sit outside the try. An exception from
            // Decrypt therefore reaches the caller instead of coming back as an "ERROR[...]"
            // string.
            try
            {
                cn.ConnectionString = lcadena_conexion;
                // reset comes before any parameter is added so that the wrapper starts with an
                // empty parameter list.
                sp.reset();
                // Parameters are positional. Their order must match the order of the stored
                // procedure's parameters, and Id_Usuario is always first.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Fol_Tarima);
                // The procedure name passed here is the same as the method name. Renaming one
                // without the other breaks the call.
                ds = sp.exec("BuscaTarimaAlmacen_pUP");
                // The session trace is written only after exec returns, so a call that throws is
                // traced only through the catch branch. sp.sql is the statement text the wrapper
                // built for this call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                // The final 1 is passed the same way in every method of this class.
                GrabaTrace(pUsuario, sp.sql, 1);
                // The connection is closed before serialization. The DataSet already holds the
                // results, so the JSON does not need the connection.
                cn.Close();

                // Newtonsoft serializes a DataSet as an object keyed by table name, with each
                // table as an array of row objects. An empty result gives an object with no rows,
                // not an error string.
                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the exception type and stack trace are lost.
                // The "ERROR[" prefix and the closing "]" are what callers test for.
                lmensajeError = "ERROR[" + ex.Message + "]";
                // The state check avoids closing a connection that was never opened, for example
                // when exec failed before opening it.
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                // The same trace calls as on success, with true and the message added, so failed
                // calls are logged with the statement that failed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                // GrabaError records only the formatted message, without the user or the
                // statement.
                GrabaError(lmensajeError);
                
                // The error is returned as a normal value, never rethrown, so callers must inspect
                // the string.
                return lmensajeError;
            }
        }
        #endregion

        #region Localizar Letra desde Id_Cnsc_Lado
        /// <summary>
        /// Consultar Localidad a partir de id_Cnsc_Lado de WMSWH2_Tratamiento
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Cnsc_Lado">Id Cnsc Lado</param>
        public string ConsultarLocalidad_Reubicacion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_Lado)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            // Uses the class-level credentials, the same as every other method here.
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then pId_Cnsc_Lado.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Cnsc_Lado);
                // Returns the location for the given pId_Cnsc_Lado as a DataSet that is serialized
                // below.
                ds = sp.exec("ConsultarLocalidad_Reubicacion_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                // Logged with the failure flag, the same as in the pallet search.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion

        #region Generar Trabajo Reubicacion
        /// <summary>
        /// Generar Trabajo de Reubicación a partir del Folio de Tarima, Localidad Origen y Localidad Destino
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="Id_Fol_Tarima">Folio de Tarima</param>
        /// <param name="Id_Num_Localidad_Origen">Localidad Origen</param>
        /// <param name="Id_Num_Localidad_Destino">Localidad Destino</param>
        public string GenerarTrabajoReubicacion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int Id_Fol_Tarima, int Id_Num_Localidad_Origen, int Id_Num_Localidad_Destino)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            // The connection string is built before the try, so a Decrypt failure is thrown to the
            // caller, not returned as text.
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, pallet folio, origin location, destination location.
                // Swapping origin and destination still compiles, because all three are int.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Id_Fol_Tarima);
                sp.parametros.add(Id_Num_Localidad_Origen);
                sp.parametros.add(Id_Num_Localidad_Destino);
                // This procedure creates work. A failed call returns "ERROR[...]", but the shown
                // code does not say whether the procedure left partial changes.
                ds = sp.exec("GenerarTrabajoReubicacion_pUP");
                // The trace is written only after the work has been generated successfully.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion
        #region Salida Embarque CEDIS
        /// <summary>
        /// Consulta Embarques Disponibles para Salida desde Modificar Salida CEDIS
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        public string ConsultarEmbarquesSalidaCEDIS_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // The user is the only parameter, so the list of shipments depends only on what
                // the procedure does with that user.
                sp.parametros.add(Id_Usuario);
                // The result can be an empty table when no shipments are available. It still
                // serializes to JSON, not to an error.
                ds = sp.exec("ConsultarEmbarquesSalidaCEDIS_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        /// <summary>
        /// Generar Salida a partir de Embarque - CEDIS
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Fol_Emb">Folio de embarque</param>
        public string GenerarSalidaEmbarqueCEDIS_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Emb)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then shipment folio.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Fol_Emb);
                // Generates the exit for the shipment. A repeated call with the same folio reaches
                // the procedure again; nothing here prevents it.
                ds = sp.exec("GenerarSalidaEmbarqueCEDIS_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                // Same error format as the other methods.
                lmensajeError = "ERROR[" + ex.Message + "]";

                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);
                
                return lmensajeError;
            }
        }
        #endregion

        #region Crear Embarque
        /// <summary>
        /// Consulta Zonas de Producción desde Crear Embarque
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pBit_Todo">Bandera All</param>
        /// <param name="pId_Num_Destino">Destino</param>
        /// <param name="pId_Num_Cliente">Cliente</param>
        public string ConsultaZonaProduccion_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pBit_Todo, int pId_Num_Destino, int pId_Num_Cliente)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, pBit_Todo, destination, client. pBit_Todo is an int, not
                // a bool, and it is passed through as given.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pBit_Todo);
                sp.parametros.add(pId_Num_Destino);
                sp.parametros.add(pId_Num_Cliente);
                // Returns the production zones for the given filters.
                ds = sp.exec("ConsultaZonaProduccion_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        /// <summary>
        /// Crear Embarque
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Num_Ruta">Ruta</param>
        /// <param name="pId_Cnsc_Arribo">Arribo</param>
        /// <param name="pId_Cve_Tpta">Transportista</param>
        /// <param name="pId_Cve_ProvPaq">Nombre Operador</param>
        /// <param name="pId_Num_Localidad">Zona Vigilancia</param>
        /// <param name="pBit_Reverse">Reverse</param>
        /// <param name="pEmb">DS Embarque</param>
        public string CrearEmbarque_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Num_Ruta, int pId_Cnsc_Arribo, string pId_Cve_Tpta, string pId_Cve_ProvPaq, int pId_Num_Localidad, int pBit_Reverse, DataSet pEmb)
        {
            string lmensajeError = string.Empty;
            // Holds the XML form of pEmb that is sent to the procedure as a single string
            // parameter.
            string lxml = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // GetXml is called inside the try. If pEmb is null, the NullReferenceException is
                // caught and returned as "ERROR[...]" before any parameter is added. GetXml writes
                // the data without the schema, so the procedure must expect the table and column
                // names that pEmb uses.
                lxml = pEmb.GetXml();
                // The connection string is set after the XML is built, so a failure in GetXml
                // never touches the connection.
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, route, arrival, carrier key, operator key, location,
                // reverse flag, XML. The two key parameters are strings and the rest are ints,
                // except the last, which is the XML text.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Num_Ruta);
                sp.parametros.add(pId_Cnsc_Arribo);
                sp.parametros.add(pId_Cve_Tpta);
                sp.parametros.add(pId_Cve_ProvPaq);
                sp.parametros.add(pId_Num_Localidad);
                sp.parametros.add(pBit_Reverse);
                // The whole shipment detail goes in as one parameter, so its size is limited only
                // by what the wrapper and the procedure accept.
                sp.parametros.add(lxml);
                // Creates the shipment from the header values and the XML rows.
                ds = sp.exec("CrearEmbarque_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }

        /// <summary>
        /// Crear Embarque - Cliente
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Cnsc_Arribo">Arribo</param>
        /// <param name="pId_Num_Localidad">Zona Vigilancia</param>
        /// <param name="pEmb">DS Embarque</param>
        public string CrearEmbarque_Cliente_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Cnsc_Arribo, int pId_Num_Localidad, DataSet pEmb)
        {
            string lmensajeError = string.Empty;
            // Holds the XML of pEmb, the same as in CrearEmbarque_pUP.
            string lxml = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                // A null pEmb makes this call throw, and the exception is returned as an error
                // string.
                lxml = pEmb.GetXml();
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, arrival, location, XML. This client variant has no route,
                // carrier, operator or reverse flag.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Cnsc_Arribo);
                sp.parametros.add(pId_Num_Localidad);
                sp.parametros.add(lxml);
                // Creates the client shipment from the arrival, the location and the XML rows.
                ds = sp.exec("CrearEmbarque_Cliente_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion

        #region Guardar SOS
        /// <summary>
        /// Surtido
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Folio_SOS">Folio de SOS</param>
        /// <param name="pId_Cnsc_Surtido">Id_Cnsc_Surtido</param>
        public string sos_Surtido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS, int pId_Cnsc_Surtido)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, SOS folio, picking sequence.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Folio_SOS);
                sp.parametros.add(pId_Cnsc_Surtido);
                // Runs the picking step for the SOS folio and the sequence.
                ds = sp.exec("sos_Surtido_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";

                // Same error handling as every other method.
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);
                
                return lmensajeError;
            }
        }
        #endregion

        #region Generar Transferencias
        /// <summary>
        /// Generar Transferencias
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="Id_Fol_Emb">Folio de Embarque</param>
        public string GenerarTransferencias_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int Id_Fol_Emb)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then shipment folio.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Id_Fol_Emb);
                // Generates the transfers for the shipment. ConsultarTransferencias_pUP reads back
                // the transfer folios for the same folio.
                ds = sp.exec("GenerarTransferencias_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        /// <summary>
        /// Consultar Folios de Transferencias de Embarque
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="Id_Fol_Emb">Folio de Embarque</param>
        public string ConsultarTransferencias_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int Id_Fol_Emb)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then shipment folio. It mirrors
                // GenerarTransferencias_pUP, but it only queries.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Id_Fol_Emb);
                // Returns the transfer folios for the shipment. An empty table gives JSON with no
                // rows.
                ds = sp.exec("ConsultarTransferencias_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion

        #region Surtido por Embarque
        /// <summary>
        /// Consultar Folio Surtido Orden Salida
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Folio_SOS">Id_Folio_SOS</param>
        /// <param name="pStipo">Pstipo</param>
        /// <param name="pInv">pInv</param>
        public string ConsultaFolioSurtidoOrdenSalida_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS, int pStipo, int pInv)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, SOS folio, pStipo, pInv. pStipo and pInv are passed
                // through unchanged as ints.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Folio_SOS);
                sp.parametros.add(pStipo);
                sp.parametros.add(pInv);
                // Returns the picking details for the exit-order folio.
                ds = sp.exec("ConsultaFolioSurtidoOrdenSalida_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        /// <summary>
        /// Consultar Folio Surtido Orden Salida - SxC
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Folio_SOS">Id_Folio_SOS</param>
        /// <param name="pStipo">Pstipo</param>
        /// <param name="pInv">pInv</param>
        public string ConsultaFolioSurtidoOrdenSalida_SxC_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS, int pStipo, int pInv)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, SOS folio, pStipo. Only three parameters are added here,
                // unlike ConsultaFolioSurtidoOrdenSalida_pUP, which adds four.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Folio_SOS);
                sp.parametros.add(pStipo);
                // Calls the SxC procedure, with the same folio and type inputs as the non-SxC
                // query.
                ds = sp.exec("ConsultaFolioSurtidoOrdenSalida_SxC_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        /// <summary>
        /// Terminar Folio de Surtido
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="pId_Folio_SOS">Id_Folio_SOS</param>
        public string TerminarFolioSurtido_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Folio_SOS)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then SOS folio.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Folio_SOS);
                // Finishes the picking folio. The outcome is reported only through the returned
                // DataSet or the error string.
                ds = sp.exec("TerminarFolioSurtido_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion

        #region Cancelar Embarque
        /// <summary>
        /// Cancelar Embarque de Salida CEDIS
        /// </summary>
        /// <param name="Id_Usuario">Id Usuario de sesion</param>
        /// <param name="pAmbiente">Ambiente(0:Nube, 1:Local)</param>
        /// <param name="pUsuario">Usuario logeo servidor de BD</param>
        /// <param name="pClave">Clave login servidor de BD</param>
        /// <param name="pId_Num_Aplicacion">Id num de la aplicacion</param>
        /// <param name="pNom_Equipo">Nombre de equipo desde donde se ejecuta evento</param>
        /// <param name="Id_Num_cnxSesion">Id num de sesion</param>
        /// <param name="Forma_Base">Nombre de la forma sobre la que se ejecuta evento</param>
        /// <param name="Id_Fol_Emb">Folio de Embarque</param>
        public string CancelarEmbarque_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int Id_Fol_Emb)
        {
            string lmensajeError = string.Empty;
            DataSet ds = new DataSet();
            SqlConnection cn = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(cn);
            Security.Cipher cipher = new Security.Cipher();
            string pClave_desencriptada = cipher.Decrypt(lclave_log);
            string lcadena_conexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + pClave_desencriptada
                     + ";Encrypt=True; TrustServerCertificate=False";
            try
            {
                cn.ConnectionString = lcadena_conexion;
                sp.reset();
                // Parameter order: user, then shipment folio.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Id_Fol_Emb);
                // Cancels the shipment. Any rule about whether a shipment can be cancelled comes
                // back either in the result or as an exception message wrapped in "ERROR[...]".
                ds = sp.exec("CancelarEmbarque_pUP");
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                cn.Close();

                string lm_resultado = Newtonsoft.Json.JsonConvert.SerializeObject(ds);
                return lm_resultado;
            }
            catch (Exception ex)
            {
                lmensajeError = "ERROR[" + ex.Message + "]";
                // The state check is needed here as well, because the connection may never have
                // been opened.
                if (cn.State == ConnectionState.Open)
                    cn.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lmensajeError);
                GrabaTrace(pUsuario, sp.sql, 1, true, lmensajeError);
                GrabaError(lmensajeError);

                return lmensajeError;
            }
        }
        #endregion
    }
}
