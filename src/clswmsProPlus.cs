/*
 * Records application trace lines and error messages either in text files or, when file logging is
 * switched off, through stored procedures on a SQL Server database. It also provides the Triple
 * DES helper that recovers the logging password and can encrypt trace text. GrabaTrace and
 * GrabaError hand off to GrabaTraceDB and GrabaErrorDB when activarlog_error_archivo is exactly
 * "NO"; otherwise they append to files under ruta_inicial. Failures in the database trace path go
 * to GrabaErrorDB, which passes its own failures nowhere, so the chain ends there. Every switch is
 * a string field of the partial class compared against the literals "SI" or "NO".
 */
using System;
using Microsoft.Data.SqlClient;
using System.Text;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;
using Security;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        /// <summary>
        /// Sends one trace entry to logRegistraTraceAplicacion_pUP with the error slots left empty.
        /// It is skipped only when activartrace is exactly "NO", so any other value, including an
        /// empty one, still writes.
        /// </summary>
        public void GrabaTraceDB(string pUsuario, string pComando, int pBit_Mostrar)
        {
            if (activartrace == "NO")
                return;

            Cipher cipher = new Cipher();

            // Decrypting the stored password and the optional encryption below both run before the
            // try, so a malformed lclave_log or a Cipher failure reaches the caller instead of
            // GrabaErrorDB.
            string cContrasena = cipher.Decrypt(lclave_log);
            string lmensajeaux = string.Empty;
            SqlConnection Conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(Conn);

            // The connection string is rebuilt on every call from the server, database and
            // log-user fields. Encrypt=True with TrustServerCertificate=False makes the client
            // validate the server certificate.
            string ConnectionString = "server=" + servidor + ";database=" + basedatos + ";uid=" + lusuario_log + ";pwd=" + cContrasena + ";Encrypt=True; TrustServerCertificate=False";
            int lBit_Encriptar = 0;

            // The command is encrypted only when Encriptar is exactly "SI", and lBit_Encriptar
            // tells the procedure which form it received.
            if (Encriptar == "SI")
            {
                pComando = cipher.Encrypt(pComando);
                lBit_Encriptar = 1;
            }

            try
            {
                Conn.ConnectionString = ConnectionString;

                // Parameters are positional: user, command, two empty slots, encryption bit,
                // display bit. The two argument-less adds hold the places that the five-argument
                // overload fills with the error flag and message, so this order must stay aligned
                // with that overload.
                SP.reset();
                SP.parametros.add(pUsuario);
                SP.parametros.add(pComando);
                SP.parametros.add();
                SP.parametros.add();
                SP.parametros.add(lBit_Encriptar);
                SP.parametros.add(pBit_Mostrar);
                SP.exec("logRegistraTraceAplicacion_pUP");

                Conn.Close();
                return;
            }
            catch (Exception ex)
            {
                lmensajeaux = "ERROR[" + ex.Message + "]";

                // Closes only if the failure left the connection open.
                if (Conn.State == System.Data.ConnectionState.Open)
                    Conn.Close();

                // The failure is forwarded as ERROR[message]. GrabaErrorDB never calls back into
                // the trace methods, so this cannot loop.
                GrabaErrorDB(lmensajeaux);

                return;
            }
        }

        /// <summary>
        /// Same flow as the three-argument overload, but fills the third and fourth procedure
        /// parameters with pError and pMensajeError. Only pComando is encrypted; the error message
        /// is sent as given.
        /// </summary>
        public void GrabaTraceDB(string pUsuario, string pComando, int pBit_Mostrar, bool pError, string pMensajeError)
        {
            if (activartrace == "NO")
                return;

            Cipher cipher = new Cipher();

            string cContrasena = cipher.Decrypt(lclave_log);
            string lmensajeaux = string.Empty;
            SqlConnection Conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(Conn);

            string ConnectionString = "server=" + servidor + ";database=" + basedatos + ";uid=" + lusuario_log + ";pwd=" + cContrasena + ";Encrypt=True; TrustServerCertificate=False";
            int lBit_Encriptar = 0;

            if (Encriptar == "SI")
            {
                pComando = cipher.Encrypt(pComando);
                lBit_Encriptar = 1;
            }

            try
            {
                Conn.ConnectionString = ConnectionString;

                SP.reset();

                SP.parametros.add(pUsuario);
                SP.parametros.add(pComando);
                SP.parametros.add(pError);
                SP.parametros.add(pMensajeError);
                SP.parametros.add(lBit_Encriptar);
                SP.parametros.add(pBit_Mostrar);

                SP.exec("logRegistraTraceAplicacion_pUP");

                Conn.Close();
                return;
            }
            catch (Exception ex)
            {
                lmensajeaux = "ERROR[" + ex.Message + "]";

                if (Conn.State == System.Data.ConnectionState.Open)
                    Conn.Close();

                GrabaErrorDB(lmensajeaux);

                return;
            }
        }

        /// <summary>
        /// Writes one error text through logRegistraErrorAplicacion_pUP. It has no activartrace
        /// check and no encryption step, so it runs whenever it is called.
        /// </summary>
        public void GrabaErrorDB(string pError)
        { 
            Cipher cipher = new Cipher();

            string cContrasena = cipher.Decrypt(lclave_log);
            string lmensajeaux = string.Empty;
            SqlConnection Conn = new SqlConnection();
            clsStoredProcedure SP = new clsStoredProcedure(Conn);

            string ConnectionString = "server=" + servidor + ";database=" + basedatos + ";uid=" + lusuario_log + ";pwd=" + cContrasena + ";Encrypt=True; TrustServerCertificate=False";
            
            try
            {
                Conn.ConnectionString = ConnectionString;

                SP.reset();
                SP.parametros.add(pError);
                SP.exec("logRegistraErrorAplicacion_pUP");

                Conn.Close();
                return;
            }
            catch (Exception ex)
            {
                // A failure here is not passed to any other logger, so the error chain stops at
                // this point.
                lmensajeaux = "ERROR[" + ex.Message + "]";

                if (Conn.State == System.Data.ConnectionState.Open)
                    Conn.Close();
                return;
            }
        }

        /// <summary>
        /// Routes a trace to the database when activarlog_error_archivo is exactly "NO". Any other
        /// value selects a daily per-user file instead, which is written only when activartrace is
        /// exactly "SI".
        /// </summary>
        public void GrabaTrace(string pUsuario, string pComando, int pBit_Mostrar)
        {
            if (activarlog_error_archivo == "NO")
            {
                GrabaTraceDB(pUsuario, pComando, pBit_Mostrar);
                return;
            }

            try
            {
                string cPath = ruta_inicial;
                // The folder is ruta_inicial plus carpeta_archivos with a trailing separator, so
                // file names can be appended directly. It is created on first use.
                cPath = cPath + Path.DirectorySeparatorChar + carpeta_archivos + Path.DirectorySeparatorChar;

                if (!Directory.Exists(cPath))
                {
                    Directory.CreateDirectory(cPath);
                }

                if (activartrace == "SI")
                {
                    // Removes CRLF, a lone CR and LF so each trace stays on one line; "a\r\nb"
                    // becomes "ab".
                    string lComando = Regex.Replace(pComando, @"\r\n?|\n", "");
                    // Month and day are not zero-padded, so user u1 on month 3, day 7 writes to
                    // u1_<year>_3_7.log, and all traces of that user on that day share the file.
                    string lFile_Trace = cPath + pUsuario + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + ".log";

                    // Errors while opening or writing the trace file are swallowed here and do not
                    // reach the outer fallback.
                    try
                    {
                        StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                        string Grabacion = string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}", DateTime.Now);
                        // The line holds the command, two tabs, "-->", two tabs, then the
                        // timestamp as dd/MM/yyyy HH:mm:ss in 24-hour form.
                        string lGrabar = string.Format("{0}\t\t{1}\t\t{2}", lComando, "-->", Grabacion);
                        Trace.WriteLine(lGrabar);
                        Trace.Close();
                        Trace = null;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when building or creating the folder fails, or when pComando is null.
                // The exception message goes to ruta_archivos plus archivo_error, a path
                // independent of the folder that just failed; any failure there is dropped.
                try
                {
                    string lFile_Trace;
                    lFile_Trace = ruta_archivos + archivo_error;
                    StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                    string Grabacion = string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}", DateTime.Now);
                    string lGrabar = string.Format("{0}\t\t{1}\t\t{2}", ex.Message, "-->", Grabacion);
                    Trace.WriteLine(lGrabar);
                    Trace.Close();
                    Trace = null;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Same routing and file layout as the three-argument overload; the error flag and message
        /// are forwarded only on the database route.
        /// </summary>
        public void GrabaTrace(string pUsuario, string pComando, int pBit_Mostrar, bool pError, string pMensajeError)
        {
            if (activarlog_error_archivo == "NO")
            {
                GrabaTraceDB(pUsuario, pComando, pBit_Mostrar, pError, pMensajeError);
                return;
            }

            try
            {
                string cPath = ruta_inicial;
                cPath = cPath + Path.DirectorySeparatorChar + carpeta_archivos + Path.DirectorySeparatorChar;

                if (!Directory.Exists(cPath))
                {
                    Directory.CreateDirectory(cPath);
                }

                if (activartrace == "SI")
                {
                    string lComando = Regex.Replace(pComando, @"\r\n?|\n", "");
                    string lFile_Trace = cPath + pUsuario + "_" + DateTime.Now.Year.ToString() + "_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + ".log";

                    try
                    {
                        StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                        string Grabacion = string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}", DateTime.Now);
                        string lGrabar = string.Format("{0}\t\t{1}\t\t{2}", lComando, "-->", Grabacion);
                        Trace.WriteLine(lGrabar);
                        Trace.Close();
                        Trace = null;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    string lFile_Trace;
                    lFile_Trace = ruta_archivos + archivo_error;
                    StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                    string Grabacion = string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}", DateTime.Now);
                    string lGrabar = string.Format("{0}\t\t{1}\t\t{2}", ex.Message, "-->", Grabacion);
                    Trace.WriteLine(lGrabar);
                    Trace.Close();
                    Trace = null;
                }
                catch
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Routes an error to GrabaErrorDB when activarlog_error_archivo is exactly "NO". Otherwise
        /// it appends to archivo_error in the log folder, and then only if activarlog_error is
        /// exactly "SI".
        /// </summary>
        public void GrabaError(string pError)
        {
            if (activarlog_error_archivo == "NO")
            {
                GrabaErrorDB(pError);
                return;
            }

            try
            {
                string cPath = ruta_inicial;
                cPath = cPath + Path.DirectorySeparatorChar + carpeta_archivos + Path.DirectorySeparatorChar;

                if (!Directory.Exists(cPath))
                {
                    Directory.CreateDirectory(cPath);
                }

                if (activarlog_error == "SI")
                {
                    string lFile_Trace = cPath + archivo_error;

                    try
                    {
                        StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                        // Error lines put the timestamp first, then a tab and the text, which is
                        // the reverse of the trace line order.
                        Trace.WriteLine(string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}" + "\t" + "{1}", DateTime.Now, pError));
                        Trace.Close();
                        Trace = null;
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    string lFile_Trace;
                    lFile_Trace = ruta_archivos + archivo_error;
                    StreamWriter Trace = new StreamWriter(lFile_Trace, true);
                    string Grabacion = string.Format("{0:dd}/{0:MM}/{0:yyyy} {0:HH}:{0:mm}:{0:ss}", DateTime.Now);
                    string lGrabar = string.Format("{0}\t\t{1}\t\t{2}", ex.Message, "-->", Grabacion);
                    Trace.WriteLine(lGrabar);
                    Trace.Close();
                    Trace = null;
                }
                catch
                {
                    return;
                }
            }
        }
    }
}

namespace Security
{
    /// <summary>
    /// Symmetric Triple DES helper. Encrypt and Decrypt derive the same key from frase_secreta, so
    /// text encrypted by one instance decrypts in any other.
    /// </summary>
    internal class Cipher
    {
        private string frase_secreta;
        public Cipher()
        {
            frase_secreta = "CHANGE_ME_PASSPHRASE";
        }

        public string Encrypt(string strCadena)
        {
            byte[] key;

            byte[] cadena = System.Text.Encoding.UTF8.GetBytes(strCadena);

            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            // MD5 yields a 16-byte digest, which Triple DES accepts as a two-part key. Hashing
            // makes the key length fixed whatever the phrase length.
            key = hashMD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(frase_secreta));
            hashMD5.Clear();

            //decirle el tipo de codificación a utilizar
            TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Key = key;
            // ECB uses no IV, so the output depends only on key and input. PKCS7 always adds
            // padding: 5 bytes become one 8-byte block (12 Base64 characters), and 8 bytes become
            // 16 (24 characters).
            tripleDes.Mode = CipherMode.ECB;
            tripleDes.Padding = PaddingMode.PKCS7;

            //convertir
            ICryptoTransform convertir = tripleDes.CreateEncryptor();
            byte[] bytesResultado = convertir.TransformFinalBlock(cadena, 0, cadena.Length);
            tripleDes.Clear();

            //devolverlo como un string
            return Convert.ToBase64String(bytesResultado, 0, bytesResultado.Length);
        }

        public string Decrypt(string cadena)
        {
            byte[] key;

            // Throws FormatException when the input is not valid Base64. A wrong key or damaged
            // data normally fails the PKCS7 padding check with a CryptographicException.
            byte[] cadena_encriptada = Convert.FromBase64String(cadena);

            MD5CryptoServiceProvider hashMD5 = new MD5CryptoServiceProvider();
            key = hashMD5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(frase_secreta));
            hashMD5.Clear();

            //decirle el tipo de codificación a utilizar
            TripleDESCryptoServiceProvider tripleDes = new TripleDESCryptoServiceProvider();
            tripleDes.Key = key;
            tripleDes.Mode = CipherMode.ECB;
            tripleDes.Padding = PaddingMode.PKCS7;

            //convertir
            ICryptoTransform convertir = tripleDes.CreateDecryptor();
            byte[] bytesResultado = convertir.TransformFinalBlock(cadena_encriptada, 0, cadena_encriptada.Length);
            tripleDes.Clear();

            // Decodes as UTF-8 to mirror the encoding Encrypt uses, so a round trip returns the
            // original text.
            return System.Text.Encoding.UTF8.GetString(bytesResultado);
        }
    }
}
