/*
 * Checks what the library does when a call can't complete: a password the server rejects, and a
 * null data set. Each test runs one call and checks the value it returns together with the error
 * file at ruta_inicial/carpeta_archivos/archivo_error.
 */
using System.Data;
using System.IO;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // The error paths that every job rests on.
    public class ErrorPathTests
    {
        /// <summary>
        /// The user in Login, wms, is not U, the application user passed to each call.
        /// </summary>
        const string U = "operador", Login = "ERROR[Login failed for user 'wms'.]";

        static dllWMSProPlus WrongPassword()
        {
            var dll = Dll();
            // Encrypting another password with the same Cipher leaves a wrong but decryptable
            // password in the setting that each call decrypts.
            dll.lclave_log = new Security.Cipher().Encrypt("otra");
            return dll;
        }

        static string ErrorLog(dllWMSProPlus dll) => File.ReadAllText(Path.Combine(dll.ruta_inicial, dll.carpeta_archivos, dll.archivo_error));

        [Fact]
        public void WrongPasswordGivesLoginFailedAndAnErrorRecord()
        {
            var dll = WrongPassword();
            var calls = Calls(() => Assert.Equal(Login, dll.CrearSesion_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma")));
            Assert.Empty(calls);
            Assert.Contains(Login, ErrorLog(dll));
        }

        [Fact]
        public void NullDataSetGivesAnErrorAndNeverCallsTheProcedure()
        {
            var dll = Dll();
            string respuesta = null;
            var calls = Calls(() => respuesta = dll.cmCarga_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma", "A", 2, "carga.csv", 9, null));
            Assert.StartsWith("ERROR[", respuesta);
            Assert.DoesNotContain(calls, c => (string)c[1] == "cmCarga_pUP");
            // The call seen first carries the error text as its ninth value, so the failure still
            // reaches the server through another procedure.
            Assert.Equal(respuesta, Values(calls[0])[8]);
            Assert.Contains(respuesta, ErrorLog(dll));
        }

        [Fact]
        public void ListarAnswersItsErrorTableOnFailure()
        {
            DataSet ds = WrongPassword().Listar_cat_pos_Codigo_pUP(7, 1, U, "x", 3, "HH-01", 11, "Forma");
            Assert.Equal(Login, ds.Tables["Error"].Rows[0]["Mensaje"]);
        }

        [Fact]
        public void VoidFormsSwallowTheFailureAndStillWriteTheErrorRecord()
        {
            var dll = WrongPassword();
            // This form returns nothing, so only the error file shows the failure.
            dll.FinalizarSesion_pUP_(7, 1, U, "x", 3, "HH-01", 11, "Forma");
            Assert.Contains(Login, ErrorLog(dll));
        }
    }
}
