using System;
using System.IO;
using Newtonsoft.Json;

namespace wmsProPlus
{
    public partial class dllWMSProPlus
    {
        // Settings read by every call; the constructor fills them from wmsProPlus.json.
        public string lservidor;
        public string lbasedatos;
        public string lusuario_log;
        // The login password as Cipher text: each call runs Cipher.Decrypt on it.
        public string lclave_log;
        public string activartrace;
        public string Encriptar;
        public string activarlog_error_archivo;
        public string activarlog_error;
        public string ruta_inicial;
        public string carpeta_archivos;
        public string ruta_archivos;
        public string archivo_error;

        // The same server and database under the names that the trace and Configuracion_pUP read.
        public string servidor { get => lservidor; set => lservidor = value; }
        public string basedatos { get => lbasedatos; set => lbasedatos = value; }

        public dllWMSProPlus()
        {
            JsonConvert.PopulateObject(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "wmsProPlus.json")), this);
        }
    }
}
