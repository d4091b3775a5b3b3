// Sustituto del dispositivo Android (stubs/AndroidHost): arranca ZenreDor y lee comandos, uno por línea,
// escritos o desde un archivo. Argumento: la carpeta de datos del dispositivo (por defecto ./datos-dispositivo).
using System.Collections.Concurrent;
using System.Text;
using AndroidHost;

Console.OutputEncoding = Encoding.UTF8;
var carpeta = args.Length > 0 ? args[0] : "datos-dispositivo";
var escrito = !Console.IsInputRedirected;

using var dispositivo = Dispositivo.Iniciar(carpeta, evento => Console.WriteLine("* " + evento));
Console.WriteLine("Terminal Android 13 (" + ServiciosPlataforma.Modelo + "), datos en " + dispositivo.CarpetaDatos);
Console.WriteLine(Comandos.Ayuda);
Console.WriteLine(dispositivo.Pantalla());

// Las líneas se leen aparte, para que el hilo principal siga atendiendo a la aplicación mientras tanto.
var lineas = new BlockingCollection<string>();
new Thread(() =>
{
    string linea;
    while ((linea = Console.ReadLine()) != null)
        lineas.Add(linea);
    lineas.CompleteAdding();
}) { IsBackground = true }.Start();

while (!dispositivo.Cerrada)
{
    if (escrito)
        Console.Write(dispositivo.PreguntaPendiente != null ? "si/no> " : "> ");
    string linea = null;
    while (!dispositivo.Cerrada && !lineas.TryTake(out linea, 0) && !lineas.IsCompleted)
        dispositivo.Atender(20);
    if (dispositivo.Cerrada || linea == null)
        break;
    if (!escrito)
        Console.WriteLine("> " + linea);
    if (linea.Trim() == "quit")
        return 0;
    var salida = dispositivo.Comando(linea);
    if (salida.Length > 0)
        Console.WriteLine(salida);
}
if (dispositivo.Cerrada)
    Console.WriteLine("La aplicación se cerró.");
return 0;
