/*
 * Runs a set of database stored procedures on behalf of a client, one public method per procedure,
 * each passing the caller's Id_Usuario first and then any extra values. Every method follows the
 * same path: decrypt the stored login secret, build a SqlConnection string from instance fields,
 * reset a fresh clsStoredProcedure bound to that connection, add parameters, call exec with the
 * procedure name, then record the executed SQL through Graba_Sesion_Trace and GrabaTrace. On any
 * exception inside the try block the message is wrapped as ERROR[...], the connection is closed if
 * still open, and the same two trace calls run with pError set, followed by GrabaError. The
 * methods return nothing and share no state between calls beyond the instance fields they read.
 */
using Security;
using Microsoft.Data.SqlClient;
using Newtonsoft.Json;
using System; using System.Data;
namespace wmsProPlus
{
	public partial class dllWMSProPlus
	{
		/// <summary>
		/// Runs FinalizarSesion_pUP with Id_Usuario as the only procedure value and, unlike the
		/// other methods here, discards whatever exec returns. The remaining arguments (pAmbiente,
		/// pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base) never
		/// reach the procedure; they are forwarded only to the trace calls so the log can tie the
		/// SQL to a session and device.
		/// </summary>
		public void FinalizarSesion_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
		{
			// Holds the formatted error message; stays empty on success and is filled only in the
			// catch block before being passed to the three logging calls.
			string text = string.Empty;
			// Created without a connection string so that clsStoredProcedure can be bound to it
			// now; the string is assigned inside the try block, before exec runs.
			SqlConnection sqlConnection = new SqlConnection();
			// Built around the same SqlConnection instance, so closing sqlConnection later also
			// affects whatever connection this object uses for exec.
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			// The database password comes from the encrypted instance field lclave_log, not from
			// pClave; this call and the connection string are outside the try, so a failure in
			// Decrypt reaches the caller without any trace or error log.
			string clave = cipher.Decrypt(lclave_log);
			// For example, with lservidor "srv1" and lbasedatos "wms" this yields
			// "server=srv1;database=wms;uid=<lusuario_log>;pwd=<decrypted>;Encrypt=True;
			// TrustServerCertificate=False"; with these two flags the client requires an encrypted
			// channel and validates the server's certificate, so a server with an untrusted
			// certificate fails here at open time and lands in the catch.
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				// Clears the object before any values are added; every method calls reset right
				// after building it so parametros starts from its reset state.
				clsStoredProcedure.reset();
				// Id_Usuario is always the first value added in every method of this class;
				// procedure-specific values follow in the order of the method's own parameters.
				clsStoredProcedure.parametros.add(Id_Usuario);
				clsStoredProcedure.exec("FinalizarSesion_pUP ");
				// Runs only after exec returns without throwing, and reads clsStoredProcedure.sql,
				// which is expected to describe the call just made; if this or the next trace call
				// throws, control jumps to the catch and a second, error-flagged trace is written
				// for the same SQL.
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				// The literal 1 is passed unchanged in every trace call here, both on success and
				// on error.
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				// Closing an already closed SqlConnection does not throw, so this is harmless
				// whether or not exec left the connection open.
				sqlConnection.Close();
			}
			catch (Exception ex)
			{
				// Wraps the exception text, e.g. a message "Timeout expired" becomes
				// "ERROR[Timeout expired]"; only Message is kept, not the stack trace or inner
				// exceptions.
				text = "ERROR[" + ex.Message + "]";
				// The failure may have happened after the connection was opened, so it is closed
				// here to avoid leaving it open once the method returns; when it never opened,
				// nothing is done.
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				// Same trace as on success but flagged with pError and carrying the wrapped
				// message; clsStoredProcedure.sql holds whatever the object recorded before the
				// failure, which may be incomplete if exec failed early.
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				// Last step of error handling; if any of these logging calls throws, that
				// exception leaves the method since nothing catches it.
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_TrabajoAsignado for Id_Usuario alone and keeps its result in dt; the other
		/// arguments serve only the trace calls, and failures are logged rather than reported back
		/// to the caller.
		/// </summary>
		public void emu_TrabajoAsignado_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
		{
			string text = string.Empty;
			// Replaced by the DataSet that exec returns; the initial empty instance is what
			// remains if exec throws.
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Procedure result sets arrive as a DataSet, so one call can bring back several
				// tables.
				dt = clsStoredProcedure.exec("emu_TrabajoAsignado ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// Same ERROR[message] format as every other method in this class, so log readers
				// can match on the prefix.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_BuscarMenu_pUP with only Id_Usuario; compare with emu_BuscarMenu_pUP_v2_, which
		/// also sends the application number.
		/// </summary>
		public void emu_BuscarMenu_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				// The application number is not sent here, so the procedure receives nothing but
				// the user id.
				clsStoredProcedure.parametros.add(Id_Usuario);
				dt = clsStoredProcedure.exec("emu_BuscarMenu_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// Exceptions from exec, from either trace call or from Close all end up here,
				// since they share the same try block.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_BuscarMenu_pUP_v2 with Id_Usuario and pId_Num_Aplicacion; this is the only
		/// method in the class where an argument used for tracing also reaches the procedure.
		/// </summary>
		public void emu_BuscarMenu_pUP_v2_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Sent as the second value, right after Id_Usuario; the same pId_Num_Aplicacion is
				// also passed to Graba_Sesion_Trace below.
				clsStoredProcedure.parametros.add(pId_Num_Aplicacion);
				dt = clsStoredProcedure.exec("emu_BuscarMenu_pUP_v2 ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// The error path is identical to the non-v2 method, so a failure here is logged
				// with the v2 SQL text taken from clsStoredProcedure.sql.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_InicioRecibo_pUP with Id_Usuario, pCve_Movimiento, pId_Num_Cita and
		/// pId_Num_Localidad in that order; emu_FinalizarRecibo_pUP_ takes exactly the same
		/// arguments and sends them in the same order.
		/// </summary>
		public void emu_InicioRecibo_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Num_Cita, int pId_Num_Localidad)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// pCve_Movimiento is passed as given; a null or empty string is not checked here
				// and goes straight to parametros.
				clsStoredProcedure.parametros.add(pCve_Movimiento);
				clsStoredProcedure.parametros.add(pId_Num_Cita);
				// The last of the four values; keep this sequence aligned with
				// emu_FinalizarRecibo_pUP_ if either procedure's signature changes.
				clsStoredProcedure.parametros.add(pId_Num_Localidad);
				dt = clsStoredProcedure.exec("emu_InicioRecibo_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// Any database error raised by the procedure, such as a failed validation raised
				// with an error, is reduced to its message and logged here instead of reaching the
				// caller.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_CargarInfoCitaRecibo_pUP with only Id_Usuario, so the procedure itself must
		/// work out which appointment data to load from the user alone.
		/// </summary>
		public void emu_CargarInfoCitaRecibo_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				// No appointment number is passed, even though emu_InicioRecibo_pUP_ takes one.
				clsStoredProcedure.parametros.add(Id_Usuario);
				dt = clsStoredProcedure.exec("emu_CargarInfoCitaRecibo_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_ValidaTarima_pUP with Id_Usuario and pId_Fol_Tarima; emu_trs_ValidarTarima_pUP_
		/// sends the same two values to a different procedure.
		/// </summary>
		public void emu_ValidaTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// The folio is added as an int with no range check, so zero or negative values are
				// passed through unchanged.
				clsStoredProcedure.parametros.add(pId_Fol_Tarima);
				dt = clsStoredProcedure.exec("emu_ValidaTarima_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_RecibirTarima_pUP with six values: user, folio, SKU number, pack capacity,
		/// received quantity and unit code, in that order.
		/// </summary>
		public void emu_RecibirTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima, int pId_Num_SKU, decimal pCap_Empaque, decimal pCant_Recibida, string pCve_UnidadMedida)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				clsStoredProcedure.parametros.add(pId_Fol_Tarima);
				clsStoredProcedure.parametros.add(pId_Num_SKU);
				// Both decimals are forwarded as is; no multiplication, rounding or zero check
				// happens in this method, so any conversion between pack capacity and received
				// quantity is left to the procedure.
				clsStoredProcedure.parametros.add(pCap_Empaque);
				clsStoredProcedure.parametros.add(pCant_Recibida);
				// The unit code string closes the list; a null here is not checked before being
				// added.
				clsStoredProcedure.parametros.add(pCve_UnidadMedida);
				dt = clsStoredProcedure.exec("emu_RecibirTarima_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// On failure nothing tells the caller whether the reception was applied, so the
				// error log and trace are the only record.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Same six values as emu_RecibirTarima_pUP_, in the same order, plus pFecCad as a seventh,
		/// sent to emu_RecibirTarima_Calidad_pUP.
		/// </summary>
		public void emu_RecibirTarima_Calidad_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima, int pId_Num_SKU, decimal pCap_Empaque, decimal pCant_Recibida, string pCve_UnidadMedida, string pFecCad)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				clsStoredProcedure.parametros.add(pId_Fol_Tarima);
				clsStoredProcedure.parametros.add(pId_Num_SKU);
				clsStoredProcedure.parametros.add(pCap_Empaque);
				clsStoredProcedure.parametros.add(pCant_Recibida);
				clsStoredProcedure.parametros.add(pCve_UnidadMedida);
				// The date arrives as a string and is added without parsing, so its format is
				// whatever the caller supplies; any parsing or rejection happens further on.
				clsStoredProcedure.parametros.add(pFecCad);
				dt = clsStoredProcedure.exec("emu_RecibirTarima_Calidad_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// A date string the database cannot convert fails inside exec and is logged here
				// like any other error.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_FinalizarRecibo_pUP with the same four values, in the same order, that
		/// emu_InicioRecibo_pUP_ sends at the start.
		/// </summary>
		public void emu_FinalizarRecibo_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, string pCve_Movimiento, int pId_Num_Cita, int pId_Num_Localidad)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Order matches emu_InicioRecibo_pUP_: Id_Usuario, then pCve_Movimiento,
				// pId_Num_Cita and pId_Num_Localidad.
				clsStoredProcedure.parametros.add(pCve_Movimiento);
				clsStoredProcedure.parametros.add(pId_Num_Cita);
				clsStoredProcedure.parametros.add(pId_Num_Localidad);
				dt = clsStoredProcedure.exec("emu_FinalizarRecibo_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// Both success and failure end with the connection closed before the method
				// returns, because Close runs in the try and again here when the state is still
				// Open.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_trs_DesAsignar_pUP with Id_Usuario and pId_Tarea; emu_treu_DesAsignar_pUP_ has
		/// the same shape but calls a different procedure.
		/// </summary>
		public void emu_trs_DesAsignar_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// The task id is the only value after the user id; no check is made that it refers
				// to an existing task.
				clsStoredProcedure.parametros.add(pId_Tarea);
				dt = clsStoredProcedure.exec("emu_trs_DesAsignar_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_trs_ValidarTarima_pUP with Id_Usuario and pId_Fol_Tarima, the same pair sent by
		/// emu_ValidaTarima_pUP_.
		/// </summary>
		public void emu_trs_ValidarTarima_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Fol_Tarima)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Passed unchanged as the second value, matching the order used by
				// emu_ValidaTarima_pUP_.
				clsStoredProcedure.parametros.add(pId_Fol_Tarima);
				dt = clsStoredProcedure.exec("emu_trs_ValidarTarima_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_trs_PonerEnProceso_pUP with Id_Usuario and pId_Tarea, in the same pattern as
		/// the other trs methods.
		/// </summary>
		public void emu_trs_PonerEnProceso_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Same two values, in the same order, as emu_trs_DesAsignar_pUP_ and
				// emu_trs_Terminarla_pUP_.
				clsStoredProcedure.parametros.add(pId_Tarea);
				dt = clsStoredProcedure.exec("emu_trs_PonerEnProceso_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_trs_Terminarla_pUP with Id_Usuario and pId_Tarea; any error from the procedure
		/// is logged and not rethrown.
		/// </summary>
		public void emu_trs_Terminarla_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Order matches the other trs task methods: user id first, task id second.
				clsStoredProcedure.parametros.add(pId_Tarea);
				dt = clsStoredProcedure.exec("emu_trs_Terminarla_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}

		/// <summary>
		/// Runs emu_treu_DesAsignar_pUP with Id_Usuario and pId_Tarea, following the same build,
		/// exec, trace and close path as every method in the class.
		/// </summary>
		public void emu_treu_DesAsignar_pUP_(int Id_Usuario, int pAmbiente, string pUsuario, string pClave, int pId_Num_Aplicacion, string pNom_Equipo, int Id_Num_cnxSesion, string Forma_Base, int pId_Tarea)
		{
			string text = string.Empty;
			DataSet dt = new DataSet();
			SqlConnection sqlConnection = new SqlConnection();
			clsStoredProcedure clsStoredProcedure = new clsStoredProcedure(sqlConnection);
			Cipher cipher = new Cipher();
			string clave = cipher.Decrypt(lclave_log);
			string connectionString = "server=" + lservidor + ";database=" + lbasedatos + ";uid=" + lusuario_log + ";pwd=" + clave + ";Encrypt=True; TrustServerCertificate=False";
			try
			{
				sqlConnection.ConnectionString = connectionString;
				clsStoredProcedure.reset();
				clsStoredProcedure.parametros.add(Id_Usuario);
				// Two values only, in the same order as emu_trs_DesAsignar_pUP_; the procedure
				// name is the only difference between the two methods.
				clsStoredProcedure.parametros.add(pId_Tarea);
				dt = clsStoredProcedure.exec("emu_treu_DesAsignar_pUP ");
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1);
				sqlConnection.Close();
				string value2 = JsonConvert.SerializeObject(dt);
			}
			catch (Exception ex)
			{
				// Error handling is the same as everywhere else here: wrap the message, close if
				// open, trace with pError, then GrabaError.
				text = "ERROR[" + ex.Message + "]";
				if (sqlConnection.State == ConnectionState.Open)
				{
					sqlConnection.Close();
				}
				Graba_Sesion_Trace(Id_Usuario, pAmbiente, pUsuario, pClave, pId_Num_Aplicacion, pNom_Equipo, Id_Num_cnxSesion, Forma_Base, clsStoredProcedure.sql, pError: true, text);
				GrabaTrace(pUsuario, clsStoredProcedure.sql, 1, pError: true, text);
				GrabaError(text);
			}
		}
	}
}
