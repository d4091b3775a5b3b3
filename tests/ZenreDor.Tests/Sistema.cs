// Lo que comparten las pruebas: el sustituto del back-office levantado una vez en 127.0.0.1, y una carpeta de
// datos nueva del dispositivo para cada prueba. Todas van en una colección y corren de a una: las preferencias,
// el cliente HTTP de ApiService y la aplicación actual son globales del proceso.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ZenreDor.Services;

namespace ZenreDor.Tests;

[CollectionDefinition(Nombre)]
public class Sistema : ICollectionFixture<BackOffice>
{
    public const string Nombre = "Sistema";

    public static string Dato(string clave) =>
        typeof(Sistema).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == clave).Value;

    // Todas bajo una carpeta de esta corrida, que se borra al final.
    public static readonly string Raiz = Path.Combine(Path.GetTempPath(), "zenredor-pruebas-" + Environment.ProcessId);

    public static IDataBaseService Base(AndroidHost.Dispositivo d) => (IDataBaseService)d.Services.GetService(typeof(IDataBaseService));

    // La tarea que la pantalla deja en "TaskId" para NewItemPage y ListarDatos.
    public static int TareaElegida(AndroidHost.Dispositivo d)
    {
        int tarea = -1;
        d.Ejecutar(() => tarea = Preferences.Get("TaskId", -1));
        return tarea;
    }

    // Una url de loopback en un puerto libre, donde nadie escucha.
    public static string UrlLibre()
    {
        var escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        var puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
        escucha.Stop();
        return "http://127.0.0.1:" + puerto + "/";
    }

    // La aplicación pasa a llamar a esa url: el cliente HTTP de ApiService se arma de nuevo.
    public static void Url(AndroidHost.Dispositivo d, string url) => d.Ejecutar(() =>
    {
        Preferences.Set("url", url);
        ApiService.UpdateURL();
    });

    public static string CarpetaNueva()
    {
        var carpeta = Path.Combine(Raiz, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(carpeta);
        return carpeta;
    }
}

// El sustituto del back-office, con una copia de sus datos en una carpeta temporal.
public class BackOffice : IDisposable
{
    readonly Process proceso;

    public string Url { get; }
    public string Carpeta { get; } = Sistema.CarpetaNueva();

    public BackOffice()
    {
        var dll = Path.GetFullPath(Sistema.Dato("BackOfficeDll"));
        File.Copy(Path.Combine(Path.GetDirectoryName(dll), "datos.json"), Path.Combine(Carpeta, "datos.json"));
        Url = Sistema.UrlLibre();
        var inicio = new ProcessStartInfo("dotnet") { WorkingDirectory = Carpeta, RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argumento in new[] { dll, "--urls", Url.TrimEnd('/'), "--Datos=datos.json", "--Recibidos=recibidos.jsonl" })
            inicio.ArgumentList.Add(argumento);
        proceso = Process.Start(inicio);
        proceso.OutputDataReceived += (s, e) => { };
        proceso.ErrorDataReceived += (s, e) => { };
        proceso.BeginOutputReadLine();
        proceso.BeginErrorReadLine();
        EsperarQueConteste();
    }

    string conSesion;

    // Una carpeta de dispositivo detrás del ingreso: la configuración se sincroniza y se ingresa con la empresa 1 y el
    // equipo 1 (la licencia se rechaza y la aplicación se cierra con la sesión guardada) una sola vez, y cada prueba
    // arranca sobre una copia.
    public string CarpetaConSesion()
    {
        if (conSesion == null)
        {
            conSesion = Sistema.CarpetaNueva();
            using var d = AndroidHost.Dispositivo.Iniciar(conSesion);
            foreach (var linea in File.ReadAllLines(Path.Combine(Sistema.Dato("Sesiones"), "configurar.txt")))
                if (!d.Cerrada)
                    d.Comando(linea.Replace("http://127.0.0.1:5180/", Url));
            Assert.True(d.Cerrada);
        }
        var copia = Sistema.CarpetaNueva();
        foreach (var archivo in Directory.GetFiles(conSesion))
            File.Copy(archivo, Path.Combine(copia, Path.GetFileName(archivo)));
        return copia;
    }

    // Lo que el back-office recibió de las tareas (una línea JSON por envío).
    public string Recibido() => File.Exists(Path.Combine(Carpeta, "recibidos.jsonl")) ? File.ReadAllText(Path.Combine(Carpeta, "recibidos.jsonl")) : "";

    void EsperarQueConteste()
    {
        using var cliente = new HttpClient();
        var reloj = Stopwatch.StartNew();
        while (reloj.Elapsed < TimeSpan.FromSeconds(60))
        {
            if (proceso.HasExited)
                throw new InvalidOperationException("El back-office terminó al arrancar (código " + proceso.ExitCode + ").");
            try
            {
                if (cliente.GetAsync(Url + "Api/Empresa/ConsEmpresa").Result.IsSuccessStatusCode)
                    return;
            }
            catch (AggregateException) { }
            Thread.Sleep(200);
        }
        throw new TimeoutException("El back-office no contestó en " + Url);
    }

    public void Dispose()
    {
        if (!proceso.HasExited)
            proceso.Kill(entireProcessTree: true);
        proceso.WaitForExit();
        proceso.Dispose();
        try { Directory.Delete(Sistema.Raiz, true); }
        catch (IOException) { }
    }
}
