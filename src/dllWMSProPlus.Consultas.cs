/*
 * Each public method here runs one SQL Server stored procedure and returns its result sets as a
 * JSON string. The method decrypts the login password held in lclave_log, builds a connection
 * string from lservidor, lbasedatos and lusuario_log, adds its call-specific arguments to a
 * clsStoredProcedure bound to a fresh connection, and calls exec with the procedure name. The
 * seven session arguments shared by every signature (pAmbiente, pUsuario, pClave,
 * pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base) are never sent to the database;
 * they only feed Graba_Sesion_Trace and GrabaTrace, which record cmdSQL.sql once on success or,
 * with an error flag and message, on failure. Exceptions raised inside the try block never leave a
 * method; they come back as a string of the form ERROR[message], after GrabaError has also
 * recorded it. Every call creates its own connection, command and cipher objects, so calls share
 * only the class fields they read.
 */
using System;

namespace wmsProPlus;
public partial class dllWMSProPlus
{

    #region Funciones y Procedimientos Públicos

    #region ASIGNACION DE TAREAS

    /// <summary>
    /// Sends only Id_Usuario to the procedure ConsultaTareas_pUP. The return value is either JSON
    /// or a string starting with ERROR[, so a caller must test for that prefix before parsing.
    /// </summary>
    public String ConsultaTareas_pUP(int Id_Usuario,
                                    int pAmbiente,
                                    String pUsuario,
                                    String pClave,
                                    int pId_Num_Aplicacion,
                                    String pNom_Equipo,
                                    int Id_Num_cnxSesion,
                                    String Forma_Base)
    {
        // Only the catch block fills this; the success path returns the JSON directly, so sRet
        // stays empty there.
        String sRet = String.Empty;
        // Starts as an empty DataSet and is replaced by whatever exec returns; if exec throws,
        // nothing is serialized.
        System.Data.DataSet dts = new System.Data.DataSet();
        // Created with no connection string and handed to clsStoredProcedure before the string is
        // set inside the try block; the command keeps this same object, so the later assignment
        // still reaches it.
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // The password is kept encrypted in lclave_log and decrypted on every call. This runs
        // before the try block, so an exception from Decrypt reaches the caller as an exception,
        // not as an ERROR[...] string, and no trace or error record is written.
        String sDescifre = objS.Decrypt(this.lclave_log);
        // Encrypt=True together with TrustServerCertificate=False makes SqlClient require an
        // encrypted link and validate the server certificate. For example, lservidor "srv1" and
        // lbasedatos "wms" give a string beginning "server=srv1;database=wms;uid=".
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            // Assigned inside the try block because SqlConnection rejects a malformed string with
            // an exception at this point; here that exception becomes an ERROR[...] result.
            cnEnlace.ConnectionString = sConStr;
            // reset comes before the first add in every method here; new add calls belong after
            // it.
            cmdSQL.reset();
            // Values are added without names, so the order of the add calls is what lines each
            // value up with a procedure parameter.
            cmdSQL.parametros.add(Id_Usuario);
            // exec receives the procedure name as a literal, and the DataSet it returns is the
            // only data that reaches the caller.
            dts = cmdSQL.exec("ConsultaTareas_pUP ");
            // Success trace, written only after exec has returned; the catch block calls the same
            // method with true and the message appended.
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            // GrabaTrace gets the user name and the command text; the 1 is passed unchanged by
            // every method in this file.
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            // Closed before serializing, since a DataSet holds its rows in memory and does not
            // need the connection to be read.
            cnEnlace.Close();
            // Newtonsoft writes a DataSet as a JSON object with one property per table, each an
            // array of row objects keyed by column name. A table T with columns Id and Nombre and
            // one row becomes {"T":[{"Id":1,"Nombre":"x"}]}.
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // The exception message is wrapped as is; a message "Timeout expired" becomes
            // "ERROR[Timeout expired]". Only the message is kept, not the exception type or stack
            // trace.
            sRet = "ERROR[" + ex.Message + "]";
            // The failure can happen before the connection was opened or after it was closed, for
            // example during serialization, so Close runs only while the state is Open.
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            // cmdSQL.sql holds whatever text it had at the moment of failure. If the exception
            // came from one of the success-path trace calls, this error trace is written as well.
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            // GrabaError receives only the formatted message, without the user, session or command
            // text recorded by the two trace calls above.
            GrabaError(sRet);
            // Returned instead of rethrown, so the caller sees a failure only through the ERROR[
            // prefix.
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaTareas_pUP
    #endregion


    /// <summary>
    /// Same flow as ConsultaTareas_pUP with Id_Usuario as the only value sent; the procedure's
    /// result sets are returned unfiltered and unreshaped by the C# side.
    /// </summary>
    public String ConsultarCitasSalidaCEDIS_pUP(int Id_Usuario,
                                                int pAmbiente,
                                                String pUsuario,
                                                String pClave,
                                                int pId_Num_Aplicacion,
                                                String pNom_Equipo,
                                                int Id_Num_cnxSesion,
                                                String Forma_Base)
    {
        // Empty unless the catch block runs; the JSON path never reads it.
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Decrypted on every call rather than cached, so a changed lclave_log takes effect on the
        // next call without further steps.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            // A bad connection string is caught here and reported through the same ERROR[...] path
            // as a failing procedure.
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            // Id_Usuario is the first value in every method of this file; procedures see the
            // calling user in that position.
            cmdSQL.parametros.add(Id_Usuario);
            // Any result set the procedure returns, including an empty one, is carried through; an
            // empty table serializes as an empty array.
            dts = cmdSQL.exec("ConsultarCitasSalidaCEDIS_pUP ");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            // Close is reached only when exec and both trace calls succeeded; otherwise the
            // guarded Close in the catch block handles it.
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Gives the caller the same ERROR[...] shape as every other method here, so one check
            // on the prefix covers them all.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            // Error variant of the session trace; the two extra arguments carry the flag and the
            // same text returned to the caller.
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultarCitasSalidaCEDIS_pUP


    /// <summary>
    /// Sends Id_Usuario and then pId_Num_Cita. The result is serialized exactly like the query
    /// methods, so whatever rows the procedure returns reach the caller as JSON.
    /// </summary>
    public String GenerarSalidaCEDIS_pUP(int Id_Usuario,
                                            int pAmbiente,
                                            String pUsuario,
                                            String pClave,
                                            int pId_Num_Aplicacion,
                                            String pNom_Equipo,
                                            int Id_Num_cnxSesion,
                                            String Forma_Base,
                                            int pId_Num_Cita)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Runs outside the try block, so a failing Decrypt leaves this method by exception with
        // nothing traced.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            // User id first, appointment id second; swapping these two calls would send each value
            // into the other's position.
            cmdSQL.parametros.add(Id_Usuario);
            // No range check is made here; zero or a negative id is passed through for the
            // procedure to judge.
            cmdSQL.parametros.add(pId_Num_Cita);
            dts = cmdSQL.exec("GenerarSalidaCEDIS_pUP ");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            // Written even when the procedure returns no rows, since only an exception diverts to
            // the catch block.
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // The message text is embedded unescaped, so a message that itself contains a closing
            // bracket still ends with the final one.
            sRet = "ERROR[" + ex.Message + "]";
            // A connection left open by a failure inside exec or the trace calls is closed here; a
            // closed one is left as is.
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin GenerarSalidaCEDIS_pUP


    /// <summary>
    /// Sends five values in this order: Id_Usuario, pBit_Todo, pId_Num_Categoria, pId_Num_Linea,
    /// pId_Num_SKU. Nothing here reconciles pBit_Todo against the three ids; any combination goes
    /// to the procedure unchanged.
    /// </summary>
    public String ConsultaInventario_pUP(int Id_Usuario,
                                            int pAmbiente,
                                            String pUsuario,
                                            String pClave,
                                            int pId_Num_Aplicacion,
                                            String pNom_Equipo,
                                            int Id_Num_cnxSesion,
                                            String Forma_Base,
                                            Boolean pBit_Todo,
                                            int pId_Num_Categoria,
                                            int pId_Num_Linea,
                                            int pId_Num_SKU
                                            )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Same per-call decryption as the other methods; an exception here escapes without a trace
        // or error record.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            // Filters follow the user id directly here, while ConsultaKardex_pUP puts two date
            // strings in between.
            cmdSQL.parametros.add(Id_Usuario);
            // Passed as a Boolean, unlike the int flags used by cat_Codigo_Caracteristicas_pUP;
            // conversion to the procedure's type is left to clsStoredProcedure.
            cmdSQL.parametros.add(pBit_Todo);
            cmdSQL.parametros.add(pId_Num_Categoria);
            cmdSQL.parametros.add(pId_Num_Linea);
            cmdSQL.parametros.add(pId_Num_SKU);
            // The DataSet returned here is the sole source of the JSON; no rows are added or
            // removed in C#.
            dts = cmdSQL.exec("ConsultaInventario_pUP ");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Callers of the inventory queries see failures in the same ERROR[...] form, never as
            // an empty JSON object.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaInventario_pUP




    /// <summary>
    /// Sends seven values: Id_Usuario, pFecIni, pFecFin, pBit_Todo, pId_Num_Categoria,
    /// pId_Num_Linea, pId_Num_SKU. The two dates arrive as strings and are neither parsed nor
    /// compared in C#.
    /// </summary>
    public String ConsultaKardex_pUP(int Id_Usuario,
                                        int pAmbiente,
                                        String pUsuario,
                                        String pClave,
                                        int pId_Num_Aplicacion,
                                        String pNom_Equipo,
                                        int Id_Num_cnxSesion,
                                        String Forma_Base,
                                        String pFecIni,
                                        String pFecFin,
                                        Boolean pBit_Todo,
                                        int pId_Num_Categoria,
                                        int pId_Num_Linea,
                                        int pId_Num_SKU
                                    )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Decrypted before the try block, so this step is not covered by the ERROR[...]
        // conversion.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Sent as given, so its format must be one the procedure accepts; an empty string is
            // passed through as well.
            cmdSQL.parametros.add(pFecIni);
            // No check that pFecFin is not earlier than pFecIni; an inverted range reaches the
            // procedure as is.
            cmdSQL.parametros.add(pFecFin);
            // The filter values come after the dates, so they sit two positions later than in
            // ConsultaInventario_pUP.
            cmdSQL.parametros.add(pBit_Todo);
            cmdSQL.parametros.add(pId_Num_Categoria);
            cmdSQL.parametros.add(pId_Num_Linea);
            cmdSQL.parametros.add(pId_Num_SKU);
            // The name here carries no trailing space, while some other calls in this file include
            // one; exec receives the text exactly as written.
            dts = cmdSQL.exec("ConsultaKardex_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // A date the procedure cannot convert surfaces here as a database exception message
            // wrapped in ERROR[...].
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaKardex_pUP


    /// <summary>
    /// Same arguments and binding order as ConsultaInventario_pUP; only the procedure name differs,
    /// so a change to one parameter list usually has to be mirrored in the other.
    /// </summary>
    public String ConsultaInventario_ZT_pUP(int Id_Usuario,
                                            int pAmbiente,
                                            String pUsuario,
                                            String pClave,
                                            int pId_Num_Aplicacion,
                                            String pNom_Equipo,
                                            int Id_Num_cnxSesion,
                                            String Forma_Base,
                                            Boolean pBit_Todo,
                                            int pId_Num_Categoria,
                                            int pId_Num_Linea,
                                            int pId_Num_SKU
                                            )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Each call decrypts again; the decrypted text lives only in local variables of this call.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Second position, as in ConsultaInventario_pUP; the three ids follow in the same
            // sequence.
            cmdSQL.parametros.add(pBit_Todo);
            cmdSQL.parametros.add(pId_Num_Categoria);
            cmdSQL.parametros.add(pId_Num_Linea);
            cmdSQL.parametros.add(pId_Num_SKU);
            // Result sets are serialized without selecting a table, so every table the procedure
            // returns appears in the JSON.
            dts = cmdSQL.exec("ConsultaInventario_ZT_pUP ");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            // Reached only on full success; on failure the state-checked Close in the catch block
            // takes over.
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // The same error string goes to the caller, to both trace calls and to GrabaError.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaInventario_ZT_pUP




    /// <summary>
    /// Sends Id_Usuario, pCve_Operacion, pId_Num_Pasillo and pNum_Secuencia. The operation string
    /// is passed through untouched; the C# side neither reads nor restricts it, so its meaning lies
    /// with the procedure.
    /// </summary>
    public String cat_Pasillo_Secuencia_pUP(int Id_Usuario,
                                            int pAmbiente,
                                            String pUsuario,
                                            String pClave,
                                            int pId_Num_Aplicacion,
                                            String pNom_Equipo,
                                            int Id_Num_cnxSesion,
                                            String Forma_Base,
                                            String pCve_Operacion,
                                            int pId_Num_Pasillo,
                                            int pNum_Secuencia
                                            )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Outside the try block like every other method, so its failure is the one case that
        // reaches the caller as an exception.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Second value, after the user id; the pasillo and secuencia values follow in that
            // order.
            cmdSQL.parametros.add(pCve_Operacion);
            cmdSQL.parametros.add(pId_Num_Pasillo);
            // No range check on the sequence number here; zero and negative values are sent as
            // given.
            cmdSQL.parametros.add(pNum_Secuencia);
            // Whatever the procedure returns for the chosen operation, even a single status row,
            // is returned as JSON.
            dts = cmdSQL.exec("cat_Pasillo_Secuencia_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // The same ERROR[...] form is used whether the failure came from the connection, the
            // procedure or serialization.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin cat_Pasillo_Secuencia_pUP



    /// <summary>
    /// Sends six values: Id_Usuario, pCve_Operacion, pId_Num_Pasillo, pId_Num_SKU,
    /// pId_Num_Localidad, pId_Num_SecSurtido. The first two follow the same order as in
    /// cat_Pasillo_Secuencia_pUP.
    /// </summary>
    public String cat_Picking_Secuencia_pUP(int Id_Usuario,
                                            int pAmbiente,
                                            String pUsuario,
                                            String pClave,
                                            int pId_Num_Aplicacion,
                                            String pNom_Equipo,
                                            int Id_Num_cnxSesion,
                                            String Forma_Base,
                                            String pCve_Operacion,
                                            int pId_Num_Pasillo,
                                            int pId_Num_SKU,
                                            int pId_Num_Localidad,
                                            int pId_Num_SecSurtido
                                            )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Per-call decryption, as in every method here; nothing is cached between calls.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            cmdSQL.parametros.add(pCve_Operacion);
            // The pasillo id keeps third place, as in cat_Pasillo_Secuencia_pUP; the SKU,
            // localidad and surtido sequence follow.
            cmdSQL.parametros.add(pId_Num_Pasillo);
            cmdSQL.parametros.add(pId_Num_SKU);
            cmdSQL.parametros.add(pId_Num_Localidad);
            // Last value; adding a parameter before this call would shift it one position in what
            // the procedure receives.
            cmdSQL.parametros.add(pId_Num_SecSurtido);
            // Run once per call; the C# side does not loop or retry on failure.
            dts = cmdSQL.exec("cat_Picking_Secuencia_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // A retry, if wanted, is left to the caller, who sees only this string.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin cat_Picking_Secuencia_pUP


    /// <summary>
    /// Sends nineteen values, from Id_Usuario through pBit_SePesa, in declaration order. Since
    /// binding is positional, inserting a new add between pPeso and pBit_PickingCompartido shifts
    /// every later value one position. Flags are ints here, not Booleans, and pass through
    /// unchecked.
    /// </summary>
    public String cat_Codigo_Caracteristicas_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base,
                                                    String pCve_Operacion,
                                                    int pId_Num_Linea,
                                                    int pId_Num_SKU,
                                                    Double pVolumetria,
                                                    int pNum_PosTarima,
                                                    Double pPeso,
                                                    int pBit_PickingCompartido,
                                                    int pBit_PickingEnPasillo,
                                                    int pId_Num_TipoClasificacion,
                                                    int pNum_Largo,
                                                    int pNum_Ancho,
                                                    int pNum_Alto,
                                                    int pEmp_x_Tarima,
                                                    int pCamas_x_Tarima,
                                                    int pCajas_x_Tarima,
                                                    Decimal pCap_Empaque,
                                                    int pLead_Time,
                                                    int pBit_SePesa
                                                )
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Decrypted before the try block, like every other method, and not retained after the
        // call.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Operation key in second place, the same position it has in the two cat_..._Secuencia
            // methods.
            cmdSQL.parametros.add(pCve_Operacion);
            cmdSQL.parametros.add(pId_Num_Linea);
            cmdSQL.parametros.add(pId_Num_SKU);
            // Double, as is pPeso below, while pCap_Empaque is Decimal; each value goes to
            // clsStoredProcedure with its declared type.
            cmdSQL.parametros.add(pVolumetria);
            cmdSQL.parametros.add(pNum_PosTarima);
            cmdSQL.parametros.add(pPeso);
            cmdSQL.parametros.add(pBit_PickingCompartido);
            cmdSQL.parametros.add(pBit_PickingEnPasillo);
            cmdSQL.parametros.add(pId_Num_TipoClasificacion);
            // Largo, Ancho and Alto are added in that sequence; swapping two of these calls would
            // silently exchange dimensions, since both are int.
            cmdSQL.parametros.add(pNum_Largo);
            cmdSQL.parametros.add(pNum_Ancho);
            cmdSQL.parametros.add(pNum_Alto);
            cmdSQL.parametros.add(pEmp_x_Tarima);
            cmdSQL.parametros.add(pCamas_x_Tarima);
            cmdSQL.parametros.add(pCajas_x_Tarima);
            // The only Decimal argument in this file.
            cmdSQL.parametros.add(pCap_Empaque);
            cmdSQL.parametros.add(pLead_Time);
            cmdSQL.parametros.add(pBit_SePesa);
            // A single call carries all nineteen values; no part is saved separately, so a failure
            // leaves nothing recorded by the C# side apart from the traces.
            dts = cmdSQL.exec("cat_Codigo_Caracteristicas_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Failures from any of the nineteen values, such as a conversion error in the
            // procedure, surface only through this message.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin cat_Codigo_Caracteristicas_pUP


    /// <summary>
    /// Sends only Id_Usuario; all other arguments serve the trace calls, as in ConsultaTareas_pUP.
    /// </summary>
    public String ReciboKilosCita_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Same decryption step; its failure is not converted into an ERROR[...] string.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            // The only value sent; the procedure works from the user id alone.
            cmdSQL.parametros.add(Id_Usuario);

            // Returned tables are serialized in full; the C# side applies no paging or limits.
            dts = cmdSQL.exec("ReciboKilosCita_pUP ");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Reported in the same ERROR[...] form as every other method.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ReciboKilosCita_pUP


    /// <summary>
    /// Sends Id_Usuario, pFecIni, pFecFin, Stipo and pInv. The dates are strings and the two ints
    /// are forwarded without any check on their values.
    /// </summary>
    public String ConsultaOrdenSalida_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base,
                                                    String pFecIni,
                                                    String pFecFin,
                                                    int Stipo,
                                                    int pInv)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Per-call decryption outside the try block, like every method here.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Date strings are passed through exactly as received; the procedure alone interprets
            // them.
            cmdSQL.parametros.add(pFecIni);
            cmdSQL.parametros.add(pFecFin);
            // Stipo and pInv are forwarded unchanged; the C# side places no limits on either.
            cmdSQL.parametros.add(Stipo);
            cmdSQL.parametros.add(pInv);

            // The MciaAZT and MciaZT variants below bind the same five values in the same order
            // and differ only in this name.
            dts = cmdSQL.exec("ConsultaOrdenSalida_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // A date the procedure rejects is reported here inside ERROR[...].
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaOrdenSalida_pUP

    /// <summary>
    /// Sends Id_Usuario, pId_Num_Cliente, pFecIni, pFecFin, Stipo, pInv. The client id sits second,
    /// so every later value is one position further along than in ConsultaOrdenSalida_pUP.
    /// </summary>
    public String ConsultaOrdenSalida_Cliente_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base,
                                                    int pId_Num_Cliente,
                                                    String pFecIni,
                                                    String pFecFin,
                                                    int Stipo,
                                                    int pInv)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Decryption failure escapes this method as an exception, as in the others.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Inserted before the dates; a caller moving from ConsultaOrdenSalida_pUP to this
            // method gains this extra argument in that position.
            cmdSQL.parametros.add(pId_Num_Cliente);
            cmdSQL.parametros.add(pFecIni);
            cmdSQL.parametros.add(pFecFin);
            cmdSQL.parametros.add(Stipo);
            cmdSQL.parametros.add(pInv);

            // Result sets go to the caller unchanged as JSON.
            dts = cmdSQL.exec("ConsultaOrdenSalida_Cliente_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Same ERROR[...] reporting as the other order queries.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaOrdenSalida_Cliente_pUP


    /// <summary>
    /// Same arguments and binding order as ConsultaOrdenSalida_pUP; only the procedure name
    /// differs.
    /// </summary>
    public String ConsultaOrdenSalida_MciaAZT_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base,
                                                    String pFecIni,
                                                    String pFecFin,
                                                    int Stipo,
                                                    int pInv)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Decrypted again for this call; each method works on its own copy.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Dates take second and third place here, as in ConsultaOrdenSalida_pUP.
            cmdSQL.parametros.add(pFecIni);
            cmdSQL.parametros.add(pFecFin);
            cmdSQL.parametros.add(Stipo);
            cmdSQL.parametros.add(pInv);

            // Name passed exactly as written; exec receives nothing else besides the five values.
            dts = cmdSQL.exec("ConsultaOrdenSalida_MciaAZT_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // Errors take the same ERROR[...] form, so callers can handle all three order queries
            // alike.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaOrdenSalida_MciaAZT_pUP

    /// <summary>
    /// Identical in arguments, binding order and error handling to ConsultaOrdenSalida_MciaAZT_pUP;
    /// only the procedure name differs.
    /// </summary>
    public String ConsultaOrdenSalida_MciaZT_pUP(int Id_Usuario,
                                                    int pAmbiente,
                                                    String pUsuario,
                                                    String pClave,
                                                    int pId_Num_Aplicacion,
                                                    String pNom_Equipo,
                                                    int Id_Num_cnxSesion,
                                                    String Forma_Base,
                                                    String pFecIni,
                                                    String pFecFin,
                                                    int Stipo,
                                                    int pInv)
    {
        String sRet = String.Empty;
        System.Data.DataSet dts = new System.Data.DataSet();
        Microsoft.Data.SqlClient.SqlConnection cnEnlace = new Microsoft.Data.SqlClient.SqlConnection();
        clsStoredProcedure cmdSQL = new clsStoredProcedure(cnEnlace);
        Security.Cipher objS = new Security.Cipher();
        // Per-call decryption outside the try block, as in every method of this file.
        String sDescifre = objS.Decrypt(this.lclave_log);
        String sConStr = "server=" + this.lservidor + ";database=" + this.lbasedatos + ";uid=" + this.lusuario_log + ";pwd=" + sDescifre + ";Encrypt=True; TrustServerCertificate=False";
        try
        {
            cnEnlace.ConnectionString = sConStr;
            cmdSQL.reset();
            cmdSQL.parametros.add(Id_Usuario);
            // Dates in second and third place, matching the other two order variants without a
            // client id.
            cmdSQL.parametros.add(pFecIni);
            cmdSQL.parametros.add(pFecFin);
            cmdSQL.parametros.add(Stipo);
            cmdSQL.parametros.add(pInv);

            // The last procedure call in this file; its tables are returned as JSON like all the
            // others.
            dts = cmdSQL.exec("ConsultaOrdenSalida_MciaZT_pUP");
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql);
            GrabaTrace(pUsuario, cmdSQL.sql, 1);
            cnEnlace.Close();
            String json = Newtonsoft.Json.JsonConvert.SerializeObject(dts);
            return json;
        }
        catch (Exception ex)
        {
            // On failure the caller receives this string, and the same text goes to both trace
            // calls and GrabaError.
            sRet = "ERROR[" + ex.Message + "]";
            if (cnEnlace.State == System.Data.ConnectionState.Open) cnEnlace.Close();
            Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, cmdSQL.sql, true, sRet);
            GrabaTrace(pUsuario, cmdSQL.sql, 1, true, sRet);
            GrabaError(sRet);
            return sRet;
        }//Fin del Catch
    }//Fin ConsultaOrdenSalida_MciaZT_pUP

    #endregion
}//FIN Clase
