using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace wmsProPlus.Tests
{
    // The SQL Server stand-in of stubs/, started once for the tests with the login of the shipped
    // settings, and the library pointed at it.
    public static class StandIn
    {
        public static readonly string Journal = Path.Combine(AppContext.BaseDirectory, "stand-in.journal");
        static readonly Lazy<SqlServerStandIn> server = new Lazy<SqlServerStandIn>(() =>
        {
            var settings = new dllWMSProPlus();
            File.WriteAllText(Journal, "");
            return new SqlServerStandIn(0, settings.lusuario_log, new Security.Cipher().Decrypt(settings.lclave_log), Journal);
        });

        // new dllWMSProPlus() from its shipped settings, its server the stand-in and its trace and
        // error files in a new folder.
        public static dllWMSProPlus Dll()
        {
            var dll = new dllWMSProPlus();
            dll.lservidor = "localhost," + server.Value.Port;
            dll.ruta_inicial = Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "trazas", Guid.NewGuid().ToString("N"))).FullName;
            return dll;
        }

        // Runs call and gives back the journal entries that it added: [number, name, values...].
        public static List<JArray> Calls(Action call)
        {
            int before = File.ReadAllLines(Journal).Length;
            call();
            return File.ReadAllLines(Journal).Skip(before).Select(JArray.Parse).ToList();
        }

        // The values of an entry, as text (null for NULL).
        public static object[] Values(JArray entry) => entry.Skip(2).Select(v => v.Type == JTokenType.Null ? null : (object)v.ToString()).ToArray();

        public static string TraceFile(dllWMSProPlus dll, string usuario) => Path.Combine(dll.ruta_inicial, dll.carpeta_archivos,
            usuario + "_" + DateTime.Now.Year + "_" + DateTime.Now.Month + "_" + DateTime.Now.Day + ".log");
    }
}
