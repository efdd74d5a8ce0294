/*
 * Wraps a group of stored procedures as public methods that each return a string, and every method
 * follows the same pattern. It builds a connection string from the class fields lservidor,
 * lbasedatos and lusuario_log, plus the password decrypted from lclave_log. It then binds a fresh
 * SqlConnection to a clsStoredProcedure helper, loads the procedure's arguments by position, runs
 * exec and serializes the returned DataSet to JSON. Each call, whether it succeeds or fails, is
 * recorded with whatever sp.sql holds through Graba_Sesion_Trace and GrabaTrace. On a caught
 * exception the caller gets an "ERROR[...]" string instead of JSON. The surtido methods also
 * flatten a caller-supplied DataSet to XML and pass that text as one argument.
 */
using System;
using System.Data;
using Newtonsoft.Json;

using Microsoft.Data.SqlClient;


namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {

        /// <summary>
        /// Only Id_Usuario reaches the procedure. The other seven leading parameters are used only
        /// in the session trace, and every method below takes those same eight in the same order.
        /// The result is either the JSON of the DataSet from exec or a string that starts with
        /// "ERROR[", so callers must check that prefix before parsing.
        /// </summary>
        public string ConsultarEstadoAndenes_pUP(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
        {

            // Assigned only in the catch block, so it has no value on the success path.
            string lerror;
            // The empty DataSet is replaced by the one exec returns. It only stays empty if exec
            // itself returns one.
            DataSet miConjunto = new DataSet();
            // Created without a connection string so the string can be set inside the try block.
            // The helper receives this same object reference, so setting ConnectionString later
            // changes the connection the helper uses.
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            // The decryption and string building happen before the try block. An exception thrown
            // by Decrypt therefore leaves this method uncaught instead of becoming an "ERROR[...]"
            // return, and no trace or GrabaError call is made for it.
            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            // Encrypt=True with TrustServerCertificate=False makes SqlClient require a TLS
            // connection whose server certificate validates. A server with an untrusted
            // certificate fails at connection time, and that failure goes through the catch block.
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                sqlConection.ConnectionString = cadenaconexion;


                // reset is called on a helper that was just constructed, and before any parameter
                // is added. The adds that follow therefore start from the helper's reset state.
                sp.reset();
                // Parameters are added without names, so only their sequence tells them apart.
                // Reordering these calls changes which value lands in each slot of the procedure.
                sp.parametros.add(Id_Usuario);
                // Everything the procedure returns arrives as one DataSet. Any error raised on the
                // server side surfaces here as an exception and jumps to the catch block.
                miConjunto = sp.exec("ConsultarEstadoAndenes_pUP");

                // Both trace calls sit inside the try block. If either throws, the catch block
                // reports an error and logs a failure trace even though the procedure has already
                // run.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);

                // The connection is closed before serialization. A DataSet is disconnected, so
                // JsonConvert works only on data already in memory.
                sqlConection.Close();

                // Json.NET writes a DataSet as an object with one property per table name, each
                // holding an array of row objects. For example, a single table with two rows
                // becomes {"name":[{...},{...}]}.
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;

            }
            catch (Exception ex)
            {
                // The message is wrapped, not translated. For example, an exception message of
                // "Timeout expired" becomes the return value "ERROR[Timeout expired]".
                lerror = "ERROR[" + ex.Message + "]";
                // The state check means only a connection still open at the moment of failure is
                // closed.
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                // sp.sql holds whatever was recorded on the helper at the moment of failure. If
                // the failure came before exec, it reflects the reset state instead of a call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                // The failure is written in a fixed order: the session trace and the trace, both
                // with the error flag and text, then GrabaError. The error string is returned
                // last.
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }




        }


        /// <summary>
        /// Sends the user id followed by nine localidad values to GrabarLocalidad_pUP. Numbers of
        /// mixed types go through the same add call, so pPeso_Max is passed as a double and the
        /// rest as int or string. No range or null check is made here; any rejection has to come
        /// from the procedure and shows up as an "ERROR[...]" return.
        /// </summary>
        public string GrabarLocalidad_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int pId_Num_Localidad
        , string pCve_Columna
        , int pCant_Tarimas
        , double pPeso_Max
        , int pCant_Pza
        , int pCant_Emp
        , int pStipo_Manejo
        , int pId_Num_TipoClasificacion
        , int pBit_CodigoMultiple
            )
        {

            // As in the other methods, this is assigned only on the failure path.
            string lerror;
            DataSet miConjunto = new DataSet();
            // This is a per-call connection that is never shared with other methods, so concurrent
            // calls on one instance do not share a connection object.
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // Setting the string inside the try block means a malformed string made from the
                // class fields is reported as an "ERROR[...]" return, not thrown.
                sqlConection.ConnectionString = cadenaconexion;


                sp.reset();
                // Ten positional values follow, starting with Id_Usuario and ending with
                // pBit_CodigoMultiple. A parameter added to the procedure must be inserted here at
                // its matching position.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Num_Localidad);
                sp.parametros.add(pCve_Columna);
                sp.parametros.add(pCant_Tarimas);
                // This is the only double in this call. It is passed as is, with no rounding.
                sp.parametros.add(pPeso_Max);
                sp.parametros.add(pCant_Pza);
                sp.parametros.add(pCant_Emp);
                sp.parametros.add(pStipo_Manejo);
                sp.parametros.add(pId_Num_TipoClasificacion);
                sp.parametros.add(pBit_CodigoMultiple);
                // The returned DataSet may hold whatever rows the procedure selects after saving.
                // It is serialized unchanged.
                miConjunto = sp.exec("GrabarLocalidad_pUP");




                // The success trace records sp.sql as it stands after exec.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                // The connection is closed only after both traces are written, so a trace that
                // throws leaves closing to the catch block.
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);

                return jsonResult;

            }
            catch (Exception ex)
            {
                // On failure the caller gets the message text in place of JSON. For example, a
                // procedure error "X" returns "ERROR[X]".
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                // The error traces receive the same sp.sql and lerror values, so the trace and the
                // error log show the same text.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }

        /// <summary>
        /// Passes the user id, an operation key as a string, a destination id, hours, minutes and a
        /// distance as a double. The hours and minutes go through as two separate ints; nothing
        /// here combines them or checks their range, so, for example, 1 hour and 90 minutes are
        /// sent exactly as given.
        /// </summary>
        public string cat_Distancia_Destino_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , string pCve_Operacion
        , int pId_Num_Destino
        , int pCant_Hrs
        , int pCant_Minutos
        , double pCant_Distancia
            )
        {

            // This is the same error-return setup as in the methods above.
            string lerror;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // The connection string is applied to the shared connection object before reset
                // and the adds.
                sqlConection.ConnectionString = cadenaconexion;


                sp.reset();
                // The order here is user, operation key, destination, hours, minutes, distance,
                // and it must stay aligned with the procedure's parameter order.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pCve_Operacion);
                sp.parametros.add(pId_Num_Destino);
                sp.parametros.add(pCant_Hrs);
                sp.parametros.add(pCant_Minutos);
                // The distance is added as a double, like pPeso_Max in GrabarLocalidad_pUP.
                sp.parametros.add(pCant_Distancia);
                miConjunto = sp.exec("cat_Distancia_Destino_pUP ");

 
                // The trace is written on the success path before the connection is closed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                
                return jsonResult;

            }
            catch (Exception ex)
            {
                // The message is wrapped the same way as in every method of this class.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                // Failure is logged with the error flag set to true and the wrapped message.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }


        /// <summary>
        /// Passes the user id, an operation key, a description, an abbreviation and a route id. All
        /// three text values are strings passed without trimming or length checks.
        /// </summary>
        public string cat_Ruta_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , string pCve_Operacion
        , string pDesc_Ruta
        , string pAbrev_Ruta
        , int pId_Num_Ruta
            )
        {

            // This is the same local setup as in the other methods; nothing here persists beyond
            // the call.
            string lerror;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // This is the only place in the method where the connection gets its settings.
                sqlConection.ConnectionString = cadenaconexion;


                sp.reset();
                // The order is user, operation key, description, abbreviation, route id. Note that
                // the id comes last here, while in cat_Ruta_Destino_pUP it comes second.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pCve_Operacion);
                sp.parametros.add(pDesc_Ruta);
                sp.parametros.add(pAbrev_Ruta);
                sp.parametros.add(pId_Num_Ruta);
                // Whatever the procedure returns for this operation key is returned as JSON.
                miConjunto = sp.exec("cat_Ruta_pUP ");


                // The same two traces as elsewhere, with sp.sql taken after exec.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);

                return jsonResult;

            }
            catch (Exception ex)
            {
                // This follows the shared failure path: close if open, trace twice with the error
                // flag, GrabaError, return.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }

        /// <summary>
        /// Links a route id to a destination id under an operation key. Only four values reach the
        /// procedure, in the order user, route, operation key, destination.
        /// </summary>
        public string cat_Ruta_Destino_pUP(
            int Id_Usuario
          , int pAmbiente
          , string pUsuario
          , string pClave
          , int pId_Num_Aplicacion
          , string pNom_Equipo
          , int Id_Num_cnxSesion
          , string Forma_Base
          , int pId_Num_Ruta
          , string pCve_Operacion
          , int pId_Num_Destino
              )
        {

            // This is the same per-call setup as in the other methods.
            string lerror;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // The connection string is set inside the try block, so a bad value comes back as
                // an error string.
                sqlConection.ConnectionString = cadenaconexion;


                sp.reset();
                sp.parametros.add(Id_Usuario);
                // The route id goes before the operation key here, unlike cat_Ruta_pUP where the
                // operation key comes first.
                sp.parametros.add(pId_Num_Ruta);
                sp.parametros.add(pCve_Operacion);
                sp.parametros.add(pId_Num_Destino);
                // The DataSet returned by exec is the only result data of this method.
                miConjunto = sp.exec("cat_Ruta_Destino_pUP ");


                // The success trace runs before the connection is closed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);

                return jsonResult;

            }
            catch (Exception ex)
            {
                // The wrapped error text is the return value and also the text given to
                // GrabaError.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }



        /// <summary>
        /// Passes an adjustment request made of type, reason, tarima folio, SKU, quantity after,
        /// quality state after, days of life and an expiry date. The date is a plain string
        /// forwarded untouched, so its format is checked only by the procedure.
        /// </summary>
        public string CrearAjuste_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int pId_Num_TipoAjuste
        , int pId_Num_MotivoAjuste
        , int pId_Fol_Tarima
        , int pId_Num_SKU
        , int pCant_Tarima_Despues
        , int pEdo_Calidad_Despues
        , int pCant_DiasVida
        , string pFecCaducidad
            )
        {

            // This is assigned only on the failure path.
            string lerror;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // This precedes reset and the nine adds.
                sqlConection.ConnectionString = cadenaconexion;


                sp.reset();
                // There are nine positional values, with pFecCaducidad last. Because it is a
                // string, a date in an unexpected format is still added and only fails, if at all,
                // inside exec.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Num_TipoAjuste);
                sp.parametros.add(pId_Num_MotivoAjuste);
                sp.parametros.add(pId_Fol_Tarima);
                sp.parametros.add(pId_Num_SKU);
                sp.parametros.add(pCant_Tarima_Despues);
                sp.parametros.add(pEdo_Calidad_Despues);
                sp.parametros.add(pCant_DiasVida);
                sp.parametros.add(pFecCaducidad);
                // Any validation failure raised by the procedure becomes an exception here and
                // returns "ERROR[...]".
                miConjunto = sp.exec("CrearAjuste_pUP");


                // The trace records sp.sql as it stands after the adjustment call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);

                return jsonResult;

            }
            catch (Exception ex)
            {
                // This follows the shared failure path used by every method in the class.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }
                
        /// <summary>
        /// Sends a selection DataSet as XML, together with a type code, a start and end date given
        /// as strings, and an integer pInv. The next three methods have exactly this signature and
        /// body and differ only in the procedure they run. A change to this argument order has to
        /// be made in all four.
        /// </summary>
        public string GuardarSurtidoOrdenSalida_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int Stipo
        , string pFecIni
        , string pFecFin
        , int pInv
        , System.Data.DataSet dsSel

            )
        {
            // This starts as an empty string and is replaced by the XML before any parameter is
            // added.
            string mStrEvento = string.Empty;
            // Unlike the non-surtido methods, this starts as an empty string, but it is read only
            // after the catch block assigns it.
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // DataSet.GetXml returns the data without its schema, with the root element named
                // after the DataSet. A DataSet with no rows still produces a root element, so the
                // procedure receives a non-empty string. A null dsSel throws here and is returned
                // as "ERROR[...]".
                mStrEvento = dsSel.GetXml();
                // The connection string is set after the XML is produced, so a failed conversion
                // never touches the connection.
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // The order is user, type code, start date, end date, pInv, then the XML text
                // last.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Stipo);
                // Both dates travel as the caller's strings; this method neither parses them nor
                // compares start with end.
                sp.parametros.add(pFecIni);
                sp.parametros.add(pFecFin);
                sp.parametros.add(pInv);
                sp.parametros.add(mStrEvento);

                // The procedure receives the whole selection as one XML argument, so reading the
                // rows out of it happens on the server side.
                miConjunto = sp.exec("GuardarSurtidoOrdenSalida_pUP");

                // Because sp.sql is recorded after exec, the trace reflects the executed call,
                // including the XML argument in whatever form the helper stores it.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // The wrapped message is returned in place of JSON.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }

        /// <summary>
        /// This has the same signature, argument order and XML conversion as
        /// GuardarSurtidoOrdenSalida_pUP; only the procedure name passed to exec differs.
        /// </summary>
        public string GuardarSurtido_x_Codigo_OrdenSalida_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int Stipo
        , string pFecIni
        , string pFecFin
        , int pInv
        , System.Data.DataSet dsSel

            )
        {
            // Like the XML holder in the other surtido methods, this is overwritten before use.
            string mStrEvento = string.Empty;
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // The DataSet is flattened to XML before the connection string is set. A failure
                // here leaves sp.sql in its reset state in the trace.
                mStrEvento = dsSel.GetXml();
                // The connection string is set only after GetXml succeeds.
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // There are six positional values, with the XML text last, exactly as in
                // GuardarSurtidoOrdenSalida_pUP.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Stipo);
                sp.parametros.add(pFecIni);
                sp.parametros.add(pFecFin);
                sp.parametros.add(pInv);
                sp.parametros.add(mStrEvento);

                // This is the only line that distinguishes this method from its three siblings.
                miConjunto = sp.exec("GuardarSurtido_x_Codigo_OrdenSalida_pUP");

                // The success traces are inside the try block, so a trace failure is reported as
                // an error.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // The message is wrapped the same way as in the sibling surtido methods.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }


        /// <summary>
        /// This is the same pattern again, with the same six arguments in the same order, aimed at
        /// GuardarSurtido_a_ZT_OrdenSalida_pUP.
        /// </summary>
        public string GuardarSurtido_a_ZT_OrdenSalida_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int Stipo
        , string pFecIni
        , string pFecFin
        , int pInv
        , System.Data.DataSet dsSel

            )
        {
            // This is replaced by the XML of dsSel inside the try block.
            string mStrEvento = string.Empty;
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // A null dsSel fails here with a NullReferenceException, which the catch block
                // turns into "ERROR[...]".
                mStrEvento = dsSel.GetXml();
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // The argument order is kept identical to the other surtido variants so callers
                // can switch between them without reordering.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Stipo);
                sp.parametros.add(pFecIni);
                sp.parametros.add(pFecFin);
                sp.parametros.add(pInv);
                sp.parametros.add(mStrEvento);

                // This is the name that sets this variant apart.
                miConjunto = sp.exec("GuardarSurtido_a_ZT_OrdenSalida_pUP");

                // Trace calls and connection closing follow the same order as in the sibling
                // methods.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // This failure path is identical to the one in the sibling surtido methods.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }

        /// <summary>
        /// This is a fourth copy of the surtido pattern, running
        /// GuardarSurtido_Inv_ZT_OrdenSalida_pUP with the same six arguments.
        /// </summary>
        public string GuardarSurtido_Inv_ZT_OrdenSalida_pUP(
         int Id_Usuario
       , int pAmbiente
       , string pUsuario
       , string pClave
       , int pId_Num_Aplicacion
       , string pNom_Equipo
       , int Id_Num_cnxSesion
       , string Forma_Base
       , int Stipo
       , string pFecIni
       , string pFecFin
       , int pInv
       , System.Data.DataSet dsSel

           )
        {
            // This holds the XML text of dsSel once the try block starts.
            string mStrEvento = string.Empty;
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // The conversion happens first, so a null DataSet is caught before anything is
                // sent to the server.
                mStrEvento = dsSel.GetXml();
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // The order is user, type code, start date, end date, pInv, XML.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(Stipo);
                sp.parametros.add(pFecIni);
                sp.parametros.add(pFecFin);
                sp.parametros.add(pInv);
                sp.parametros.add(mStrEvento);

                // This is the only difference from the three other surtido methods with this
                // signature.
                miConjunto = sp.exec("GuardarSurtido_Inv_ZT_OrdenSalida_pUP");

                // The success trace records sp.sql after exec.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // This follows the shared failure path: wrap, close if open, trace twice,
                // GrabaError, return.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }

        /// <summary>
        /// This variant adds a client id, which is sent second, right after Id_Usuario. Every later
        /// value moves one slot to the right compared with GuardarSurtidoOrdenSalida_pUP, so the
        /// two argument lists cannot be swapped for each other.
        /// </summary>
        public string GuardarSurtidoOrdenSalida_Cliente_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int pId_Num_Cliente
        , int Stipo
        , string pFecIni
        , string pFecFin
        , int pInv
        , System.Data.DataSet dsSel

            )
        {
            // This starts empty until GetXml runs.
            string mStrEvento = string.Empty;
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // As in the other surtido methods, the DataSet is serialized to XML before the
                // connection is configured.
                mStrEvento = dsSel.GetXml();
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // There are seven positional values: user, client, type code, start date, end
                // date, pInv, XML.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Num_Cliente);
                sp.parametros.add(Stipo);
                sp.parametros.add(pFecIni);
                sp.parametros.add(pFecFin);
                sp.parametros.add(pInv);
                sp.parametros.add(mStrEvento);

                // The returned DataSet is passed through to JSON unchanged.
                miConjunto = sp.exec("GuardarSurtidoOrdenSalida_Cliente_pUP");

                // The traces are written after exec and before closing, as elsewhere.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // The wrapped message is the method's return value on failure.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }

        /// <summary>
        /// Sends only the user id, a folio and the XML of dsSel, with no type code, dates or pInv.
        /// The selection is tied to an existing folio instead of a date range.
        /// </summary>
        public string GuardarSurtidoPendienteOrdenSalida_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base
        , int pId_Folio_SOS
        , System.Data.DataSet dsSel

            )
        {
            // This is overwritten by the XML of dsSel.
            string mStrEvento = string.Empty;
            string lerror = string.Empty;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // A null dsSel throws here and the method returns "ERROR[...]" without calling
                // exec.
                mStrEvento = dsSel.GetXml();
                sqlConection.ConnectionString = cadenaconexion;

                sp.reset();
                // There are three positional values: user, folio, XML.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pId_Folio_SOS);
                sp.parametros.add(mStrEvento);

                // Whatever the procedure returns for the folio becomes the JSON result.
                miConjunto = sp.exec("GuardarSurtidoPendienteOrdenSalida_pUP");

                // The success traces record sp.sql after the call.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);
                return jsonResult;
            }
            catch (Exception ex)
            {
                // This failure handling matches every other method in this class.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }


        }



        /// <summary>
        /// Sends an operation key, SKU, localidad and a minimum and maximum packing quantity. No
        /// check is made here that the minimum is at most the maximum; for example, 10 and 5 are
        /// sent as given and only the procedure can reject them.
        /// </summary>
        public string GenerarLocalidadPicking_pUP(
          int Id_Usuario
        , int pAmbiente
        , string pUsuario
        , string pClave
        , int pId_Num_Aplicacion
        , string pNom_Equipo
        , int Id_Num_cnxSesion
        , string Forma_Base

        , string pCveOperacion
        , int pId_Num_SKU
        , int pId_Num_Localidad
        , int pCant_MinEmpaque
        , int pCant_MaxEmpaque

            )
        {

            // This is assigned only when an exception is caught.
            string lerror;
            DataSet miConjunto = new DataSet();
            SqlConnection sqlConection = new SqlConnection();
            clsStoredProcedure sp = new clsStoredProcedure(sqlConection);

            Security.Cipher ObjUtilerias = new Security.Cipher();
            string lpass = ObjUtilerias.Decrypt(lclave_log);
            string cadenaconexion = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lpass + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // Here reset follows the connection string directly, with the same effect as in
                // the other methods.
                sqlConection.ConnectionString = cadenaconexion;
                sp.reset();

                // There are six positional values: user, operation key, SKU, localidad, minimum,
                // maximum.
                sp.parametros.add(Id_Usuario);
                sp.parametros.add(pCveOperacion);
                sp.parametros.add(pId_Num_SKU);
                sp.parametros.add(pId_Num_Localidad);
                // The minimum and maximum are adjacent ints, so swapping these two lines would
                // silently swap their meaning in the procedure.
                sp.parametros.add(pCant_MinEmpaque);
                sp.parametros.add(pCant_MaxEmpaque);
                

                // Errors from the procedure surface here and are returned as "ERROR[...]".
                miConjunto = sp.exec("GenerarLocalidadPicking_pUP");




                // The success traces are written before the connection is closed.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);
                sqlConection.Close();
                var jsonResult = JsonConvert.SerializeObject(miConjunto);

                return jsonResult;

            }
            catch (Exception ex)
            {
                // This is the last copy of the shared failure path: wrap, close if open, trace
                // with the error flag, GrabaError, return the text.
                lerror = "ERROR[" + ex.Message + "]";
                if (sqlConection.State == ConnectionState.Open)
                    sqlConection.Close();
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, sp.sql, true, lerror);
                GrabaTrace(pUsuario, sp.sql, 1, true, lerror);
                GrabaError(lerror);
                return lerror;
            }

        }

    }


}
