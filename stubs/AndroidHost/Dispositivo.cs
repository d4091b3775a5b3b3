// Sustituto del dispositivo Android (stubs/AndroidHost): arranca ZenreDor como lo haría Android, sin pantalla,
// y deja usarlo. Program.cs y las pruebas (tests/ZenreDor.Tests) lo arrancan por aquí.
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using ZenreDor;
using ZenreDor.Services;

namespace AndroidHost;

public class Dispositivo : IPlatformApplication, IDisposable
{
    public HiloPrincipal Hilo { get; } = new();
    public string CarpetaDatos { get; private set; }
    public IServiceProvider Services { get; private set; }
    public IApplication Application => App;
    public Application App { get; private set; }
    public Window Ventana { get; private set; }
    public Shell Shell { get; private set; }
    public Comandos Comandos { get; }

    // Alertas, preguntas, avisos (toasts) y errores, como texto y en el orden en que llegan.
    public List<string> Eventos { get; } = new();
    public Action<string> AlEvento { get; set; }

    // La pregunta si/no que espera Responder.
    public string PreguntaPendiente { get; private set; }

    // Application.Quit() cerró la aplicación.
    public bool Cerrada { get; private set; }

    TaskCompletionSource<bool> pregunta;
    readonly Actividad actividad = new();
    long temporizadores = Timer.ActiveCount;

    Dispositivo()
    {
        Comandos = new Comandos(this);
    }

    // Arranca la aplicación con sus datos en carpetaDatos (preferencias, base SQLite, licencia) y espera a que
    // muestre su primera página.
    public static Dispositivo Iniciar(string carpetaDatos, Action<string> alEvento = null)
    {
        var d = new Dispositivo { CarpetaDatos = Path.GetFullPath(carpetaDatos), AlEvento = alEvento };
        // Quien espera (una prueba) puede estar ocupando un hilo del pool: que sobren hilos para la aplicación.
        ThreadPool.GetMinThreads(out var trabajadores, out var entradaSalida);
        ThreadPool.SetMinThreads(Math.Max(trabajadores, 16), entradaSalida);
        ServiciosPlataforma.Instalar(d.CarpetaDatos);
        DispatcherProvider.SetCurrent(d.Hilo);
        d.Hilo.AlFallar = e => d.Registrar("Error: " + e);
        // Un arranque anterior en el mismo proceso no debe dejar modelos de vista contestando mensajes.
        WeakReferenceMessenger.Default.Reset();
        CommunityToolkit.Maui.Alerts.Toast.Mostrado += d.Toast;
        d.Ejecutar(d.Arrancar);
        if (d.Shell == null)
            throw new InvalidOperationException("La aplicación no arrancó: " + string.Join(Environment.NewLine, d.Eventos));
        return d;
    }

    void Arrancar()
    {
        var mauiApp = MauiProgram.CreateMauiApp();
        Services = new ProveedorServicios(mauiApp.Services, Alerta, Comando);
        IPlatformApplication.Current = this;
        var contexto = new MauiContext(Services);
        App = (Application)Services.GetService(typeof(IApplication));
        App.ToHandler(contexto);
        Ventana = (Window)((IApplication)App).CreateWindow(new ActivationState(contexto));
        Ventana.ToHandler(contexto);
        Shell = (Shell)Ventana.Page;
        Shell.ToHandler(contexto);
        Shell.Navigated += (s, e) => Hilo.Post(_ => Mostrar(), null);
        // En Android cada arranque es un proceso nuevo; aquí el cliente HTTP estático de ApiService puede venir de
        // un arranque anterior en el mismo proceso (las pruebas), así que se arma de nuevo con la "url" guardada.
        if (!string.IsNullOrEmpty(Preferences.Get("url", string.Empty)))
            ApiService.UpdateURL();
        ((IWindow)Ventana).Created();
        ((IWindow)Ventana).Activated();
        Mostrar();
    }

    // La página que se ve ahora: la última apilada en la sección actual, o la de su contenido.
    public Page PaginaActual
    {
        get
        {
            var seccion = Shell?.CurrentItem?.CurrentItem;
            if (seccion == null)
                return null;
            var pila = seccion.Navigation.NavigationStack;
            return pila.Count > 1 ? pila[^1] : ((IShellContentController)seccion.CurrentItem).GetOrCreateContent();
        }
    }

    // En Android el renderizador de la sección crea la página de su contenido cuando la muestra; Shell espera
    // esa página para terminar de navegar y hacerla aparecer. Devuelve si hubo que crearla.
    bool CrearPagina()
    {
        var contenido = Shell?.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController;
        if (contenido == null || contenido.Page != null)
            return false;
        Hilo.Post(_ => contenido.GetOrCreateContent(), null);
        return true;
    }

    // La página aparece (OnAppearing, donde las páginas cargan sus datos) una vez cada vez que se muestra.
    void Mostrar()
    {
        PaginaActual?.SendAppearing();
    }

    public Pantalla Pantalla() => new(PaginaActual);

    public string Comando(string linea) => Comandos.Ejecutar(linea);

    // Las opciones visibles del menú lateral, tal como Shell las arma para dibujarlo.
    public List<Element> Menu() => ((IShellController)Shell).GenerateFlyoutGrouping().SelectMany(g => g).ToList();

    Task<bool> Alerta(Page pagina, AlertArguments a)
    {
        var texto = string.IsNullOrEmpty(a.Title) ? a.Message : a.Title + ": " + a.Message;
        if (a.Accept == null || a.Cancel == null)
        {
            Registrar("Alerta: " + texto);
            return Task.FromResult(false);
        }
        Registrar("Pregunta: " + texto + " (si/no)");
        PreguntaPendiente = texto;
        pregunta = new TaskCompletionSource<bool>();
        return pregunta.Task;
    }

    // Contesta la pregunta pendiente: si es el botón de aceptar.
    public void Responder(bool si)
    {
        var pendiente = pregunta ?? throw new InvalidOperationException("No hay ninguna pregunta pendiente.");
        pregunta = null;
        PreguntaPendiente = null;
        Ejecutar(() => pendiente.SetResult(si));
    }

    void Toast(string texto) => Registrar("Toast: " + texto);

    void Comando(string comando, object args)
    {
        if (comando == "Terminate")
            Cerrada = true;
    }

    public void Registrar(string evento)
    {
        lock (Eventos)
            Eventos.Add(evento);
        AlEvento?.Invoke(evento);
    }

    // Ejecuta la acción en el hilo principal y espera a que la aplicación quede quieta.
    public void Ejecutar(Action accion)
    {
        Hilo.IdHilo = Environment.CurrentManagedThreadId;
        Hilo.Post(_ => accion(), null);
        Esperar();
    }

    // Atiende el hilo principal durante la espera dada (mientras se espera lo que escribe una persona).
    public void Atender(int esperaMs)
    {
        Hilo.IdHilo = Environment.CurrentManagedThreadId;
        Hilo.ProcesarUno(esperaMs);
    }

    // Atiende el hilo principal hasta que la aplicación queda quieta un rato: nada en la cola ni en la del pool de
    // hilos, ninguna llamada HTTP en curso, ningún hilo trabajando y ningún temporizador nuevo (Task.Delay); o hasta
    // que una pregunta espera respuesta o la aplicación se cierra.
    public void Esperar(int maximoMs = 60000)
    {
        Hilo.IdHilo = Environment.CurrentManagedThreadId;
        var reloj = Stopwatch.StartNew();
        while (reloj.ElapsedMilliseconds < maximoMs && !Cerrada)
        {
            if (Hilo.ProcesarUno(10) || CrearPagina())
                continue;
            if (actividad.LlamadasEnCurso > 0 || ThreadPool.PendingWorkItemCount > 0 || actividad.HayHilosOcupados())
            {
                Hilo.MarcarActividad();
                continue;
            }
            if (PreguntaPendiente != null)
                return;
            var quieto = (DateTime.UtcNow - Hilo.UltimaActividad).TotalMilliseconds;
            if (quieto >= 200 && Timer.ActiveCount <= temporizadores || quieto >= 1500)
                break;
        }
        temporizadores = Timer.ActiveCount;
        if (reloj.ElapsedMilliseconds >= maximoMs)
            Registrar("Aviso: la aplicación siguió trabajando más de " + maximoMs / 1000 + " s");
    }

    public void Dispose()
    {
        CommunityToolkit.Maui.Alerts.Toast.Mostrado -= Toast;
        actividad.Dispose();
    }
}
