/*
 * Carries a message text together with a flag marking whether it reports an error.
 */
namespace wmsProPlus
{
    public class Respuesta
    {
        private string _mensaje;
        private bool _indicador_error;

        public string Mensaje { get => _mensaje; set => _mensaje = value; }
        public bool Indicador_Error { get => _indicador_error; set => _indicador_error = value; }

    }
}
