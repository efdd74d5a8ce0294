/*
 * Runs Genera_Arribo against the server and checks, from the recorded calls, which arrival
 * procedures ran, in what order and with what values. Arribo fixes every argument except the three
 * block flags (tpta, prov, interno) and the purchase-order table.
 */
using System.Data;
using Xunit;
using static wmsProPlus.Tests.StandIn;

namespace wmsProPlus.Tests
{
    // Genera_Arribo: one GenerarArribo_pUP a block whose flag is 1; the provider block links its
    // purchase orders and appointment to the arrival that came back.
    public class GeneraArriboTests
    {
        static string Arribo(dllWMSProPlus dll, short tpta, short prov, short interno, DataTable oc) =>
            dll.Genera_Arribo(7, 1, "operador", "x", 3, "HH-01", 11, "Forma", 2, 40, "TP1", 5, 6, "Juan", "U-9", "ABC-1", "C-3", "obs", tpta, prov, interno, 1500.5, oc);

        [Fact]
        public void OnlyTheBlocksWhoseFlagIsOneRun()
        {
            var dll = Dll();
            var calls = Calls(() => Assert.Equal("", Arribo(dll, 1, 2, 0, null)));
            Assert.Equal(new[] { "GenerarArribo_pUP", "cnxSesion_pUP" }, calls.ConvertAll(c => (string)c[1]));
            // The second value, I, is not an argument of Arribo. The flags then reach the server
            // as 1, 2 and 0, and the double 1500.5 as text.
            Assert.Equal(new object[] { "7", "I", "2", "40", "TP1", "5", "6", "Juan", "U-9", "ABC-1", "C-3", "obs", "1", "2", "0", "1500.5" }, Values(calls[0]));
        }

        [Fact]
        public void TheProviderBlockLinksEachPurchaseOrderThenTheAppointment()
        {
            var dll = Dll();
            var oc = new DataTable();
            oc.Columns.Add("Id_Fol_OC");
            oc.Rows.Add("OC-1");
            oc.Rows.Add("OC-2");
            var calls = Calls(() => Assert.Equal("", Arribo(dll, 0, 1, 0, oc)));
            // Session records are dropped so that the indexes below count only arrival procedures.
            calls.RemoveAll(c => (string)c[1] == "cnxSesion_pUP");
            // The echoed row's Id is the number of the first call, so that number is the arrival
            // each later procedure must receive.
            string arribo = calls[0][0].ToString();
            Assert.Equal(new[] { "GenerarArribo_pUP", "GenerarArriboProveedor_pUP", "GenerarArriboProveedor_pUP", "GenerarArriboProveedor_Cita_pUP" },
                calls.ConvertAll(c => (string)c[1]));
            Assert.Equal(new object[] { "7", arribo, "OC-1" }, Values(calls[1]));
            Assert.Equal(new object[] { "7", arribo, "OC-2" }, Values(calls[2]));
            Assert.Equal(new object[] { "7", arribo }, Values(calls[3]));
        }
    }
}
