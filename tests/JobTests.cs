using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // One test a job of JOBS.md: a call through new dllWMSProPlus() and the stand-in.
    public class JobTests
    {
        const string U = "operador";

        static JObject Row(string json) => (JObject)JObject.Parse(json)["Table"][0];

        [Fact]
        public void Job1_StartAndSettings()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.Configuracion_pUP(7));
            Assert.Equal("Configuracion_pUP", (string)Row(json)["Procedimiento"]);
            Assert.Equal(7L, (long)Row(json)["P1"]);
            Assert.Single(calls);
        }

        [Fact]
        public void Job11_PointOfSale()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.cat_pos_Codigo_pUP(7, 1, U, "x", 3, "equipo", 11, "Forma", "A", 42, 10.5m, 20m, 12.6m, 16m, 0m, 0m,
                new byte[] { 1, 2, 3 }, "foto.png", 0, 1));
            Assert.Equal("cat_pos_Codigo_pUP", (string)Row(json)["Procedimiento"]);
            Assert.Equal(new object[] { "7", "A", "42", "10.5", "20", "12.6", "16", "0", "0", "0", "1" }, Values(calls[0]));
            Assert.Equal("cnxSesion_pUP", (string)calls[1][1]);
            Assert.Equal("cat_pos_Codigo_Imagen_pUP", (string)calls[2][1]);
            Assert.Equal(new object[] { "@pId_Num_SKU=42", "@pImg_Codigo=3", "@pNom_Archivo_Imagen=foto.png" }, Values(calls[2]));
        }
    }
}
