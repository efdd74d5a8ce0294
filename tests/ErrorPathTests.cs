using System.IO;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // The error paths that every job rests on.
    public class ErrorPathTests
    {
        [Fact]
        public void WrongPasswordGivesLoginFailedAndAnErrorRecord()
        {
            var dll = Dll();
            dll.lclave_log = new Security.Cipher().Encrypt("otra");
            var calls = Calls(() => Assert.Equal("ERROR[Login failed for user 'wms'.]", dll.CrearSesion_pUP(7, 1, "operador", "x", 3, "equipo", 11, "Forma")));
            Assert.Empty(calls);
            Assert.Contains("ERROR[Login failed for user 'wms'.]", File.ReadAllText(Path.Combine(dll.ruta_inicial, dll.carpeta_archivos, dll.archivo_error)));
        }
    }
}
