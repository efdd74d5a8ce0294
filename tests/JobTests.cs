/*
 * Drives one library call per job against the server and checks the recorded calls: which
 * procedure ran, with which values, and, where JSON comes back, what the echoed row holds. Ran and
 * Oculta hold the checks most tests share. These cover the session record and user trace written
 * after a call, and a password that must reach the procedure but neither of those. Renglones
 * builds the small data set given to calls that take rows, which reaches the server as its XML.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // One test a job of JOBS.md: a call through new dllWMSProPlus() and the stand-in.
    public class JobTests
    {
        const string U = "operador", E = "HH-01", F = "Forma";

        /// <summary>
        /// For an echoed call, this first row of Table holds Id, Procedimiento and P1..Pn.
        /// </summary>
        static JObject Row(string json) => (JObject)JObject.Parse(json)["Table"][0];

        // The call ran procedimiento with these values, then wrote its session record
        // (cnxSesion_pUP) and its user trace, both holding the EXEC text.
        static void Ran(dllWMSProPlus dll, List<JArray> calls, string procedimiento, params object[] valores)
        {
            Assert.Equal(procedimiento, (string)calls[0][1]);
            Assert.Equal(valores, Values(calls[0]));
            Assert.Equal("cnxSesion_pUP", (string)calls[1][1]);
            // Only the first seven values are checked: user, M, 0, application, session, device
            // and form.
            Assert.Equal(new object[] { "7", "M", "0", "3", "11", E, F }, Values(calls[1])[..7]);
            // Index 9 of the entry is the record's eighth value, the EXEC text that was run.
            Assert.StartsWith("EXEC " + procedimiento + " ", (string)calls[1][9]);
            Assert.Contains("EXEC " + procedimiento + " ", File.ReadAllText(TraceFile(dll, U)));
        }

        // The password reached the procedure, and neither the session record nor the trace holds it.
        static void Oculta(dllWMSProPlus dll, List<JArray> calls, string clave)
        {
            Assert.Contains(clave, Values(calls[0]));
            // The password must be masked in both the EXEC text of the session record and the
            // trace file, while the procedure itself gets it in clear.
            Assert.DoesNotContain(clave, (string)calls[1][9]);
            Assert.DoesNotContain(clave, File.ReadAllText(TraceFile(dll, U)));
        }

        /// <summary>
        /// One table, Renglon, holding one row whose Id is 5. Tests compare against a fresh
        /// Renglones().GetXml(), so the XML a call sends must equal that of a new copy.
        /// </summary>
        static DataSet Renglones()
        {
            var ds = new DataSet("Datos");
            ds.Tables.Add("Renglon").Columns.Add("Id");
            ds.Tables[0].Rows.Add("5");
            return ds;
        }

        [Fact]
        public void Job1_StartAndSettings()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.Configuracion_pUP(7));
            Assert.Equal("Configuracion_pUP", (string)Row(json)["Procedimiento"]);
            // The 7 reached the server as a bare integer literal, so the echo returns it as a
            // bigint.
            Assert.Equal(7L, (long)Row(json)["P1"]);
            // A single call means Configuracion_pUP writes no session record.
            Assert.Single(calls);
            calls = Calls(() => dll.apActualizacionSistema_pUP(7, 1, U, "x", 3, E, 11, F, "A", "1.0", 3, "HOST", "admin", "S3creta", 2));
            Oculta(dll, calls, "S3creta");
        }

        [Fact]
        public void Job2_SessionsAndLogins()
        {
            var dll = Dll();
            var calls = Calls(() => Assert.Equal("", dll.CrearSesion_pUP(7, 1, U, "x", 3, E, 11, F)));
            // Of the eight arguments, only the user reaches the procedure. Application, session,
            // device and form appear in the session record instead.
            Ran(dll, calls, "CrearSesion_pUP", "7");
            calls = Calls(() => dll.AdministracionLogines_pUP(7, 1, U, "x", 3, E, 11, F, "jperez", "S3creta"));
            Oculta(dll, calls, "S3creta");
        }

        [Fact]
        public void Job3_ReadingTheLog()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.admLogAplicacion_pUP(7, 1, U, "x", 3, E, 11, F, "C", 2, "20261201", "20261213"));
            // The Id in the returned JSON equals the number of the call, since the echoed row's Id
            // is that number.
            Assert.Equal((long)calls[0][0], (long)Row(json)["Id"]);
            Ran(dll, calls, "admLogAplicacion_pUP", "7", "C", "2", "20261201", "20261213");
        }

        [Fact]
        public void Job5_WarehouseCatalogs()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.Catalogo_Alm(7, 1, U, "x", 3, E, 11, F, "A", "Almacén central", "ALC", 0));
            Assert.Equal("Almacén central", (string)Row(json)["P3"]);
            // Catalogo_Alm runs cat_Alm_pUP, and the accented name comes through unchanged.
            Ran(dll, calls, "cat_Alm_pUP", "7", "A", "Almacén central", "ALC", "0");
            calls = Calls(() => dll.cat_Usuario_pUP(7, 1, U, "x", 3, E, 11, F, "A", 2, 3, "jperez", "cifrada", "S3creta", "Pérez", "López", "Juan", 100, 5, 0));
            Oculta(dll, calls, "S3creta");
        }

        [Fact]
        public void Job6_ReceivingAtTheWarehouse()
        {
            var dll = Dll();
            var calls = Calls(() => Assert.Equal("", dll.AsignacionAndenCita_pUP(7, 1, U, "x", 3, E, 11, F, 120, 45)));
            Ran(dll, calls, "AsignacionAndenCita_pUP", "7", "120", "45");
            calls = Calls(() => dll.Genera_Documento(7, 1, U, "x", 3, E, 11, F, 120, "FAC-1", "20261213", true, 1234567.89m, 0m, 197530.86m, 1432098.75m, Renglones()));
            // Values 5 to 8 are the four decimals as text: 1234567.89m stays as written, and 0m
            // becomes 0.
            Assert.Equal(new object[] { "1234567.89", "0", "197530.86", "1432098.75" }, Values(calls[0])[5..9]);
        }

        [Fact]
        public void Job7_ReceivingAtDestination()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.AvanceReciboMciaDestino_pUP(7, 1, U, "x", 3, E, 11, F));
            Assert.Equal("AvanceReciboMciaDestino_pUP", (string)Row(json)["Procedimiento"]);
            Ran(dll, calls, "AvanceReciboMciaDestino_pUP", "7");
        }

        [Fact]
        public void Job8_Outbound()
        {
            var dll = Dll();
            var calls = Calls(() => dll.CrearEmbarque_pUP(7, 1, U, "x", 3, E, 11, F, 4, 9, "TP1", "PQ2", 45, 0, Renglones()));
            Ran(dll, calls, "CrearEmbarque_pUP", "7", "4", "9", "TP1", "PQ2", "45", "0", Renglones().GetXml());
        }

        [Fact]
        public void Job9_InventoryAndLocations()
        {
            var dll = Dll();
            var calls = Calls(() => dll.ConsultaInventario_pUP(7, 1, U, "x", 3, E, 11, F, true, 2, 3, 500));
            // The bool true reaches the server as True.
            Ran(dll, calls, "ConsultaInventario_pUP", "7", "True", "2", "3", "500");
        }

        [Fact]
        public void Job10_AssemblyAndProduction()
        {
            var dll = Dll();
            var calls = Calls(() => dll.cat_ebCodEnsamble_pUP(7, 1, U, "x", 3, E, 11, F, "A", "Kit", Renglones(), 88));
            Ran(dll, calls, "cat_ebCodEnsamble_pUP", "7", "A", "Kit", Renglones().GetXml(), "88");
        }

        [Fact]
        public void Job11_PointOfSale()
        {
            var dll = Dll();
            string json = null;
            var calls = Calls(() => json = dll.cat_pos_Codigo_pUP(7, 1, U, "x", 3, E, 11, F, "A", 42, 10.5m, 20m, 12.6m, 16m, 0m, 0m,
                new byte[] { 1, 2, 3 }, "foto.png", 0, 1));
            Assert.Equal("12.6", (string)Row(json)["P6"]);
            // The byte array and file name are left out of this call, so 0m, 0m, 0 and 1 follow 16
            // directly.
            Ran(dll, calls, "cat_pos_Codigo_pUP", "7", "A", "42", "10.5", "20", "12.6", "16", "0", "0", "0", "1");
            Assert.Equal("cat_pos_Codigo_Imagen_pUP", (string)calls[2][1]);
            // The image goes in a separate RPC, third in the list after the session record. Its
            // parameters are recorded as name=value, and the three-byte array as its length, 3.
            Assert.Equal(new object[] { "@pId_Num_SKU=42", "@pImg_Codigo=3", "@pNom_Archivo_Imagen=foto.png" }, Values(calls[2]));
        }

        [Fact]
        public void Job12_MassLoadsAndExports()
        {
            var dll = Dll();
            var calls = Calls(() => dll.cmCombos_pUP(7, 1, U, "x", 3, E, 11, F, "T", 2, 1, 30));
            Ran(dll, calls, "cmCombos_pUP", "7", "T", "2", "1", "30");
        }

        [Fact]
        public void Job13_Dashboards()
        {
            var dll = Dll();
            var calls = Calls(() => dll.Dashboard_CodigosMasInventario_pUP(7, 1, U, "x", 3, E, 11, F, 10));
            Ran(dll, calls, "Dashboard_CodigosMasInventario_pUP", "7", "10");
        }

        [Fact]
        public void Job14_HandheldMenuAndWorkLookup()
        {
            var dll = Dll();
            var calls = Calls(() => dll.emu_BuscarMenu_pUP_v2(7, 1, U, "x", 3, E, 11, F));
            // This version of the menu lookup sends the application, 3, along with the user.
            Ran(dll, calls, "emu_BuscarMenu_pUP_v2", "7", "3");
        }

        [Fact]
        public void Job15_HandheldReceiving()
        {
            var dll = Dll();
            // The method whose name ends in an underscore runs the procedure named without it.
            var calls = Calls(() => dll.emu_InicioRecibo_pUP_(7, 1, U, "x", 3, E, 11, F, "R", 120, 45));
            Ran(dll, calls, "emu_InicioRecibo_pUP", "7", "R", "120", "45");
        }

        [Fact]
        public void Job16_HandheldTaskSteps()
        {
            var dll = Dll();
            var calls = Calls(() => dll.emu_zes_PonerEnProceso_pUP(7, 1, U, "x", 3, E, 11, F, 300));
            Ran(dll, calls, "emu_zes_PonerEnProceso_pUP", "7", "300");
        }

        [Fact]
        public void Job17_HandheldLoadingAndRestacking()
        {
            var dll = Dll();
            var calls = Calls(() => dll.emu_Emb_SubirTarima_pUP(7, 1, U, "x", 3, E, 11, F, "S", 901, 45, 60, 61));
            Ran(dll, calls, "emu_Emb_SubirTarima_pUP", "7", "S", "901", "45", "60", "61");
        }

        [Fact]
        public void Job18_HandheldMasterPallets()
        {
            var dll = Dll();
            var calls = Calls(() => dll.emu_armado_CerrarTM_pUP(7, 1, U, "x", 3, E, 11, F, 2, 777));
            Ran(dll, calls, "emu_armado_CerrarTM_pUP", "7", "2", "777");
        }

        [Fact]
        public void Job19_HandheldInventoryCounts()
        {
            var dll = Dll();
            var calls = Calls(() => dll.emu_ProcesoTomaInventario_pUP_(7, 1, U, "x", 3, E, 11, F, "C", 50, 1, 45, 901, 0, 500, 12));
            Ran(dll, calls, "emu_ProcesoTomaInventario_pUP", "7", "C", "50", "1", "45", "901", "0", "500", "12");
        }
    }
}
