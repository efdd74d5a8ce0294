// A handheld's round through the library: open a session, look up a catalog, save a warehouse,
// close the session. Settings come from the wmsProPlus.json shipped beside the library.
using System;
using wmsProPlus;

var wms = new dllWMSProPlus();
const int usuario = 7, ambiente = 1, aplicacion = 3, sesion = 11;
const string login = "operador", clave = "", equipo = "HH-01";

Console.WriteLine("CrearSesion_pUP: " + wms.CrearSesion_pUP(usuario, ambiente, login, clave, aplicacion, equipo, sesion, "Menu"));
Console.WriteLine("ConsultaCatalogos_pUP: " + wms.ConsultaCatalogos_pUP(usuario, ambiente, login, clave, aplicacion, equipo, sesion, "Catalogos",
    1, 0, 0, 0, 0, 0, 0m, ""));
Console.WriteLine("Catalogo_Alm: " + wms.Catalogo_Alm(usuario, ambiente, login, clave, aplicacion, equipo, sesion, "Almacenes",
    "A", "Almacén central", "ALC", 0));
Console.WriteLine("FinalizarSesion_pUP: " + wms.FinalizarSesion_pUP(usuario, ambiente, login, clave, aplicacion, equipo, sesion, "Menu"));
