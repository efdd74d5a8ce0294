using System.Data;
using Microsoft.Data.SqlClient;
using System.Globalization;
using System.Threading;
using Xunit;

namespace wmsProPlus.Tests
{
    public class StatementTests
    {
        // Job 4: positional values quoted and typed, the EXEC text, a DataSet as compact XML.
        [Fact]
        public void Job4_StatementAndXmlHelpers()
        {
            // Under German culture the decimal separator is a comma, so the expected 12.5 shows
            // that decimals are written culture-independently.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            var sp = new clsStoredProcedure(null);
            sp.parametros.add("O'Brien");
            sp.parametros.add((string)null);
            sp.parametros.add(-7);
            sp.parametros.add(12.5m);
            sp.parametros.add(true);
            // With no argument this adds the second NULL in the expected text.
            sp.parametros.add();
            sp.parametros.add(new System.DateTime(2026, 12, 13));
            sp.nombre = "Prueba_pUP";
            // Here a quote in text is doubled, both null and the empty add become NULL, the bool
            // is quoted as 'True', the date becomes 'yyyyMMdd', and the text ends in ";\n\r".
            Assert.Equal("EXEC Prueba_pUP 'O''Brien', NULL, -7, 12.5, 'True', NULL, '20261213';\n\r", sp.sql);
            sp.reset();
            // After reset, no values are left and the name shows as *<>*.
            Assert.Equal("EXEC *<>*;\n\r", sp.sql);

            var ds = new DataSet("Res");
            var dt = ds.Tables.Add("T");
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add("Nom");
            dt.Rows.Add(1, "a&\"<b>");
            dt.Rows.Add(2, null);
            // Here t is the table count and r the row count; rows are r1, r2 with columns as
            // escaped attributes, and a null cell is an empty attribute.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?><Res t=\"1\"><T r=\"2\"><r1 Id=\"1\" Nom=\"a&amp;&quot;&lt;b&gt;\"/><r2 Id=\"2\" Nom=\"\"/></T></Res>",
                clsStoredProcedure.DataSetToXml(ds));
            // Only the first row is kept, so r drops to 1.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?><Res t=\"1\"><T r=\"1\"><r1 Id=\"1\" Nom=\"a&amp;&quot;&lt;b&gt;\"/></T></Res>",
                clsStoredProcedure.dsaxmlTOP1(ds));
            dt.Rows.Clear();
            // With no rows, r is 0 and the table element is empty.
            Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" ?><Res t=\"1\"><T r=\"0\"></T></Res>", clsStoredProcedure.dsaxmlTOP1(ds));
        }

        // exec and exec2 both send the EXEC text and fill a DataSet named after the procedure.
        [Fact]
        public void ExecAndExec2RunTheStatement()
        {
            var dll = StandIn.Dll();
            var conn = new SqlConnection("server=" + dll.lservidor + ";database=" + dll.lbasedatos + ";uid=" + dll.lusuario_log + ";pwd=" + new Security.Cipher().Decrypt(dll.lclave_log) + ";Encrypt=False");
            var sp = new clsStoredProcedure(conn);
            sp.parametros.add(5);
            sp.parametros.add("a,b;");
            foreach (DataSet ds in new[] { sp.exec("Uno_pUP"), sp.exec2("Dos_pUP") })
            {
                // Past the first column, the row holds the DataSet name, then 5 as a long and the
                // text with its comma and semicolon unchanged.
                Assert.Equal(new object[] { ds.DataSetName, 5L, "a,b;" }, ds.Tables[0].Rows[0].ItemArray[1..]);
            }
        }
    }
}
