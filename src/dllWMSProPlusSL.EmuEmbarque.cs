/*
 * Each public method runs one named stored procedure and returns its result as a JSON string, or
 * as "ERROR[message]" when anything inside its try block throws. All follow one sequence: decrypt
 * lclave_log with Cipher, build a SQL Server connection string from the fields lservidor,
 * lbasedatos and lusuario_log, bind a clsStoredProcedure to a new SqlConnection, reset it, add
 * values in order, exec, then log the executed text through Graba_Sesion_Trace and GrabaTrace.
 * Only Id_Usuario and the arguments after Forma_Base reach the procedure; the session arguments go
 * only to the logging calls. The methods keep no state of their own between calls, since each
 * builds and drops its own connection and wrapper.
 */
using System;
using System.Data;
using Microsoft.Data.SqlClient;
using System.Data.SqlTypes;
using Security;
using System.Security.Cryptography;

using Newtonsoft.Json;


namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {

        /// <summary>
        /// Runs its procedure with just the user id and pId_Tarea. Json.NET writes the returned
        /// DataSet as an object with one key per table, each holding an array of row objects.
        /// </summary>
        public string emu_sos_tv_PonerEnProceso_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            int pId_Tarea)
        {
            // Stays empty until one of the two paths ends, and then holds either the JSON text or
            // the ERROR[...] text, never both.
            string lresultado = string.Empty;

            // Replaced by whatever exec returns. If exec throws, this empty instance is never
            // serialized, because the catch path returns the error text instead.
            DataSet ds = new DataSet();

            // Created with no connection string. The string is assigned inside the try, so a
            // malformed value throws there and comes back as an ERROR result.
            SqlConnection cnn = new SqlConnection();

            // The wrapper is bound to cnn before cnn has a connection string. Its sql property
            // later supplies the statement text to both trace calls.
            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            // Decrypt and the constructors above run before the try. An exception from any of them
            // reaches the caller as an exception, not as an ERROR string.
            lclave = cipher.Decrypt(lclave_log);

            // Encrypt=True with TrustServerCertificate=False makes the client require TLS and
            // validate the server certificate. A server with an untrusted certificate therefore
            // fails when the connection opens, and that failure lands in the catch.
            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;
                // Comes before every add. A parameter added above this line would be followed by
                // the reset.
                sp.reset();

                // Values are added without names, so their order alone decides which position each
                // one takes in the call. Id_Usuario is the first value in every method here.
                sp.parametros.add(Id_Usuario);


                // Second and last value, the same two-value shape that emu_sos_tv_Terminarla_pUP
                // uses.
                sp.parametros.add(pId_Tarea);


                // If exec throws, the trace calls, the close and the serialization below are all
                // skipped, and control goes straight to the catch.
                ds = sp.exec("emu_sos_tv_PonerEnProceso_pUP ");


                // Session tracing comes before the plain trace, and both use sp.sql, the text
                // of the call just executed. If either logging call throws, control moves to the
                // catch block, and that same call is logged a second time, now flagged as an
                // error.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                Forma_Base, sp.sql);

                // Logs the same sp.sql text under pUsuario, after the session trace.
                GrabaTrace(pUsuario, sp.sql, 1);


                // Closed before serialization, which reads only the returned DataSet and not cnn.
                cnn.Close();

                // SerializeObject writes a DataSet as a JSON object, so a successful result always
                // starts with "{" and never with "ERROR[".
                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                // Example: an exception whose message is "Timeout expired" produces "ERROR[Timeout
                // expired]". Any brackets inside the message are kept as they are.
                lresultado = "ERROR[" + ex.Message + "]";

                // This method never opens cnn itself, so its state depends on how far exec got.
                // The check skips Close when the connection never reached Open, for instance after
                // a malformed connection string.
                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                // The extra true and lresultado arguments mark this as a failed call. sp.sql
                // may be empty or partial if the failure happened before exec built the statement.
                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                // GrabaError receives only the ERROR text, without the user or sp.sql.
                GrabaError(lresultado);

                // Exceptions normally end here as a returned string. If one of the three logging
                // calls above throws, that exception leaves the method instead.
                return lresultado;
            }
        }


        /// <summary>
        /// Sends four values in this order: user, pId_Tarea, pId_Tarea_Detalle, pCant_Empaque. It
        /// is the only emu_sos_tv method here that passes more than the task id.
        /// </summary>
        public string emu_sos_tv_ConfirmarCodigoViaje_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,
            int pId_Tarea, int pId_Tarea_Detalle, int pCant_Empaque
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();


            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            // Decrypted again on every call, because nothing here caches the password between
            // methods.
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                // A malformed string throws at this assignment, inside the try, and comes back as
                // an ERROR result.
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                // The task id stays second, just as in the other two emu_sos_tv methods, so
                // callers pass it in the same place.
                sp.parametros.add(pId_Tarea);

                sp.parametros.add(pId_Tarea_Detalle);

                // pCant_Empaque is an int and is passed as given. This code does not check for
                // zero or negative amounts before exec.
                sp.parametros.add(pCant_Empaque);

                // Once exec has run, sp.sql holds the statement text that both logging paths
                // record.
                ds = sp.exec("emu_sos_tv_ConfirmarCodigoViaje_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);
                GrabaTrace(pUsuario, sp.sql, 1);



                // Closed after logging, so the trace calls run while the connection may still be
                // open.
                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                // The same ERROR[...] format as every other method here, so callers can check one
                // prefix for all of them.
                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql,true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                // Like the success path, this returns a string and never rethrows, unless a
                // logging call above throws.
                return lresultado;
            }
        }
        /// <summary>
        /// Same two-value shape as emu_sos_tv_PonerEnProceso_pUP, the user id and pId_Tarea, sent
        /// to a different procedure.
        /// </summary>
        public string emu_sos_tv_Terminarla_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            int pId_Tarea)
        {
            string lresultado = string.Empty;

            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

 // Covers everything from assigning the connection string to serializing the result. The objects
 // built above sit outside it.
 try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);


                // Nothing else is passed, so the task id alone decides what the procedure acts on
                // for this user.
                sp.parametros.add(pId_Tarea);


                // Its result comes back to the caller in full as JSON, whatever tables the
                // procedure returns.
                ds = sp.exec("emu_sos_tv_Terminarla_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);

                GrabaTrace(pUsuario, sp.sql, 1);

                // Closed explicitly on this path. The catch path closes cnn only when it is Open.
                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends six values: user, pCve_Movimiento, pId_Fol_Tarima, pId_Num_Localidad, pId_Fol_Emb,
        /// pId_Fol_GuiaEmb. emu_Emb_BajarTarima_pUP uses the same order.
        /// </summary>
        public string emu_Emb_SubirTarima_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Fol_Tarima, int pId_Num_Localidad,
            int pId_Fol_Emb, int pId_Fol_GuiaEmb
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                // The only string value in this call. It is passed as given, and a null is not
                // replaced here.
                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Fol_Tarima);

                // The third integer slot holds the locality. In emu_Emb_BajarTarima_pUP the same
                // slot carries pId_Num_LocalidadDest.
                sp.parametros.add(pId_Num_Localidad);

                sp.parametros.add(pId_Fol_Emb);

                sp.parametros.add(pId_Fol_GuiaEmb);

                // Any error the procedure raises becomes an exception here and ends up in the
                // ERROR text.
                ds = sp.exec("emu_Emb_SubirTarima_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);

                // No transaction is opened in this method, so whatever the procedure commits is
                // not rolled back here if a later step throws.
                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Same six positions as emu_Emb_SubirTarima_pUP, with pId_Num_LocalidadDest in the
        /// locality position.
        /// </summary>
        public string emu_Emb_BajarTarima_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Fol_Tarima, int pId_Num_LocalidadDest,
            int pId_Fol_Emb, int pId_Fol_GuiaEmb
            )
        {
            string lresultado = string.Empty;

            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Fol_Tarima);

                // Fourth value. Swapping it with the two folio values that follow would shift all
                // three positions.
                sp.parametros.add(pId_Num_LocalidadDest);

                sp.parametros.add(pId_Fol_Emb);

                sp.parametros.add(pId_Fol_GuiaEmb);

                // The result goes back to the caller unchanged, as serialized JSON.
                ds = sp.exec("emu_Emb_BajarTarima_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);

                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends seven values. pId_Num_Destino comes third, right after pId_Num_Localidad, and
        /// pNum_Secuencia comes last. emu_Emb_AbrirTienda_pUP orders its shared values differently.
        /// </summary>
        public string emu_Emb_CerrarTienda_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Num_Localidad,
            int pId_Num_Destino,
            int pId_Fol_Emb, int pId_Fol_GuiaEmb, int pNum_Secuencia
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();


            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Num_Localidad);


                // Here the destination comes before the two folios, unlike
                // emu_Emb_AbrirTienda_pUP, where it comes after them.
                sp.parametros.add(pId_Num_Destino);

                sp.parametros.add(pId_Fol_Emb);

                sp.parametros.add(pId_Fol_GuiaEmb);

                // The extra seventh value, which emu_Emb_AbrirTienda_pUP does not send.
                sp.parametros.add(pNum_Secuencia);

                // A failure in this procedure, once converted to an exception, skips both success
                // traces and is logged only in the catch.
                ds = sp.exec("emu_Emb_CerrarTienda_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);

                GrabaTrace(pUsuario, sp.sql, 1);



                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends six values. pId_Num_Destino is last, after pId_Fol_Emb and pId_Fol_GuiaEmb, so the
        /// value lists of this method and emu_Emb_CerrarTienda_pUP cannot be swapped.
        /// </summary>
        public string emu_Emb_AbrirTienda_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Num_Localidad,
            int pId_Fol_Emb, int pId_Fol_GuiaEmb, int pId_Num_Destino
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();


            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Num_Localidad);

                sp.parametros.add(pId_Fol_Emb);

                sp.parametros.add(pId_Fol_GuiaEmb);

                // Added last, which sets its position in the call.
                sp.parametros.add(pId_Num_Destino);

                // The result goes back to the caller as JSON.
                ds = sp.exec("emu_Emb_AbrirTienda_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);

                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends five values: user, pCve_Movimiento, pId_Num_Localidad, pId_Fol_Emb, pCve_Marchamo.
        /// Unlike the other emu_Emb methods, it sends no pId_Fol_GuiaEmb.
        /// </summary>
        public string emu_Emb_CerraEmbarque_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Num_Localidad,
            int pId_Fol_Emb, string pCve_Marchamo
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Num_Localidad);

                sp.parametros.add(pId_Fol_Emb);

                // The second string value, passed last. An empty string is sent as is, with no
                // check here.
                sp.parametros.add(pCve_Marchamo);


                // A failure raised by the procedure ends up in the ERROR text returned below.
                ds = sp.exec("emu_Emb_CerraEmbarque_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);


                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// The shortest call here: user, pCve_Movimiento and pId_Fol_Emb.
        /// </summary>
        public string emu_EmbarqueManiobrista_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Fol_Emb
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                // The folio is the only numeric input besides the user id.
                sp.parametros.add(pId_Fol_Emb);


                // The JSON result reflects whatever tables the procedure returns for this folio.
                ds = sp.exec("emu_EmbarqueManiobrista_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);

                GrabaTrace(pUsuario, sp.sql, 1);

                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends six values: user, pCve_Movimiento, the origin pair pId_Fol_Tarima_Origen and
        /// pId_Num_SKU_Origen, then pCant_Empaque_Origen, then pId_Fol_Tarima_Destino.
        /// </summary>
        public string emu_RemonteParcial_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento,
            int pId_Fol_Tarima_Origen,
            int pId_Num_SKU_Origen,
            int pCant_Empaque_Origen,
            int pId_Fol_Tarima_Destino
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Fol_Tarima_Origen);

                sp.parametros.add(pId_Num_SKU_Origen);

                // The amount sits between the SKU and the destination. This code does not compare
                // it with anything before exec.
                sp.parametros.add(pCant_Empaque_Origen);


                // The destination is added last, after all the origin values.
                sp.parametros.add(pId_Fol_Tarima_Destino);

                // Any result or error comes only from the procedure. This method adds no checks of
                // its own.
                ds = sp.exec("emu_RemonteParcial_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);


                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends four values: user, pCve_Movimiento, origin folio, destination folio. It has no SKU
        /// or amount, unlike emu_RemonteParcial_pUP.
        /// </summary>
        public string emu_RemonteTotal_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Movimiento, int pId_Fol_Tarima_Origen, int pId_Fol_Tarima_Destino
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Movimiento);

                sp.parametros.add(pId_Fol_Tarima_Origen);

                // If origin and destination are the same number, the call is still sent as is.
                sp.parametros.add(pId_Fol_Tarima_Destino);

                // The result goes back as JSON, or the failure as ERROR text.
                ds = sp.exec("emu_RemonteTotal_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);


                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }
        /// <summary>
        /// Sends seven values. pCve_Operador takes the second position that pCve_Movimiento holds
        /// elsewhere.
        /// </summary>
        public string emu_InvGenerarTarima_pUP(
            int Id_Usuario,
            int pAmbiente,
            string pUsuario,
            string pClave,
            int pId_Num_Aplicacion,
            string pNom_Equipo,
            int Id_Num_cnxSesion, string Forma_Base,

            string pCve_Operador, int pId_Fol_Tarima, decimal pNum_CodBarra, int pId_Num_Localidad, int pId_Num_SKU, int pCant_Empaque
            )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Operador);

                sp.parametros.add(pId_Fol_Tarima);

                // pNum_CodBarra is a decimal, so it can carry values beyond the int range. For
                // example, 7501234567890 is larger than Int32.MaxValue, 2147483647, and still
                // fits.
                sp.parametros.add(pNum_CodBarra);

                sp.parametros.add(pId_Num_Localidad);

                sp.parametros.add(pId_Num_SKU);

                // The amount is last, after the locality and SKU.
                sp.parametros.add(pCant_Empaque);


                // A rejected value comes back from the procedure as an exception and leaves
                // through the catch.
                ds = sp.exec("emu_InvGenerarTarima_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);

                GrabaTrace(pUsuario, sp.sql, 1);

                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                return lresultado;
            }
        }

        /// <summary>
        /// The longest call here, with nine values: user, pCve_Operacion, pId_Fol_Inv, pStipo_Inv,
        /// pId_Num_Localidad, pId_Fol_Tarima, pEs_Picking, pId_Num_SKU, pCant_Empaques.
        /// </summary>
        public string emu_ProcesoTomaInventario_pUP(
                int Id_Usuario,
                int pAmbiente,
                string pUsuario,
                string pClave,
                int pId_Num_Aplicacion,
                string pNom_Equipo,
                int Id_Num_cnxSesion, string Forma_Base,

                string pCve_Operacion, int pId_Fol_Inv, int pStipo_Inv, int pId_Num_Localidad,
                int pId_Fol_Tarima, int pEs_Picking, int pId_Num_SKU, int pCant_Empaques
                )
        {
            string lresultado = string.Empty;
            DataSet ds = new DataSet();

            SqlConnection cnn = new SqlConnection();

            clsStoredProcedure sp = new clsStoredProcedure(cnn);
            Cipher cipher = new Cipher();
            string lclave = string.Empty;
            lclave = cipher.Decrypt(lclave_log);

            string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + lclave + ";Encrypt=True; TrustServerCertificate=False";

            try
            {
                cnn.ConnectionString = connectionString;

                sp.reset();

                sp.parametros.add(Id_Usuario);

                sp.parametros.add(pCve_Operacion);

                sp.parametros.add(pId_Fol_Inv);

                // An int passed in the third numeric position. Its meaning is decided inside the
                // procedure.
                sp.parametros.add(pStipo_Inv);

                sp.parametros.add(pId_Num_Localidad);

                sp.parametros.add(pId_Fol_Tarima);

                // Declared as an int rather than a bool, so any integer is passed through
                // unchanged.
                sp.parametros.add(pEs_Picking);


                sp.parametros.add(pId_Num_SKU);

                sp.parametros.add(pCant_Empaques);


                // One call covers every value of pCve_Operacion. How each one is handled is
                // decided inside the procedure, not here.
                ds = sp.exec("emu_ProcesoTomaInventario_pUP ");


                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql);


                GrabaTrace(pUsuario, sp.sql, 1);


                cnn.Close();


                lresultado = JsonConvert.SerializeObject(ds);
                return lresultado;
            }

            catch (Exception ex)
            {

                // The same ERROR[...] format as the other twelve methods.
                lresultado = "ERROR[" + ex.Message + "]";

                if (cnn.State == ConnectionState.Open)
                    cnn.Close();

                Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave,
                                                pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion,
                                                Forma_Base, sp.sql, true, lresultado);
                GrabaTrace(pUsuario, sp.sql, 1, true, lresultado);
                GrabaError(lresultado);

                // As in every method here, the caller gets a string back whether the call
                // succeeded or failed, unless a logging call throws.
                return lresultado;
            }
        }

       
    }
}
