using System.IO;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // Where the user trace and the error log go, and what the session record holds.
    public class TraceAndLogTests
    {
        /// <summary>
        /// User passed to each call and expected as the first value of every trace entry.
        /// </summary>
        const string U = "operador";

        [Fact]
        public void TraceGoesToTheDatabaseWhenFilesAreOff()
        {
            var dll = Dll();
            dll.activarlog_error_archivo = "NO";
            var calls = Calls(() => dll.CrearSesion_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma"));
            // Note the two spaces before the session number.
            string sql = "EXEC CrearSesion_pUP  7;\n\r";
            Assert.Equal(new[] { "CrearSesion_pUP", "cnxSesion_pUP", "logRegistraTraceAplicacion_pUP", "logRegistraTraceAplicacion_pUP" },
                calls.ConvertAll(c => (string)c[1]));
            // The first trace carries the cnxSesion_pUP statement and ends in "0"; the second
            // carries the plain statement and ends in "1".
            Assert.Equal(new object[] { U, "EXEC cnxSesion_pUP 7, 'M', 0, 3, 11, 'HH-01', 'Forma', '" + sql.Replace("'", "''") + "', '', 0, 0;\n\r", null, null, "0", "0" }, Values(calls[2]));
            Assert.Equal(new object[] { U, sql, null, null, "0", "1" }, Values(calls[3]));
            // With file logging off, not even the trace folder is created.
            Assert.False(Directory.Exists(Path.Combine(dll.ruta_inicial, dll.carpeta_archivos)));
        }

        [Fact]
        public void NoTraceWhenActivartraceIsNo()
        {
            var dll = Dll();
            dll.activartrace = "NO";
            var calls = Calls(() => dll.CrearSesion_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma"));
            // File logging is still on here, yet no trace file appears.
            Assert.False(File.Exists(TraceFile(dll, U)));
            dll.activarlog_error_archivo = "NO";
            // With files off as well, no trace entries reach the database either.
            calls.AddRange(Calls(() => dll.CrearSesion_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma")));
            Assert.Equal(new[] { "CrearSesion_pUP", "cnxSesion_pUP", "CrearSesion_pUP", "cnxSesion_pUP" }, calls.ConvertAll(c => (string)c[1]));
        }

        [Fact]
        public void EncriptarSiSendsTheCommandAsCipherText()
        {
            var dll = Dll();
            dll.Encriptar = "SI";
            dll.activarlog_error_archivo = "NO";
            var calls = Calls(() => dll.CrearSesion_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma"));
            var cipher = new Security.Cipher();
            object[] sesion = Values(calls[1]);
            // Value 7 of the session entry decrypts back to the plain statement.
            Assert.Equal("EXEC CrearSesion_pUP  7;\n\r", cipher.Decrypt((string)sesion[7]));
            Assert.Equal("1", sesion[10]);
            object[] traza = Values(calls[3]);
            Assert.Equal("EXEC CrearSesion_pUP  7;\n\r", cipher.Decrypt((string)traza[1]));
            // The same position held "0" when the text was sent in plain form.
            Assert.Equal("1", traza[4]);
        }
    }
}
