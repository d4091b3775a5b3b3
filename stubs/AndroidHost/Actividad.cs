// Sustituto del dispositivo Android (stubs/AndroidHost): mira si la aplicación sigue trabajando fuera del hilo
// principal: llamadas HTTP en curso, o hilos del proceso que usan el procesador o esperan el disco (SQLite).
using System.Diagnostics;

namespace AndroidHost;

public class Actividad : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
{
    int llamadas;
    readonly List<IDisposable> suscripciones = new();

    public Actividad()
    {
        suscripciones.Add(DiagnosticListener.AllListeners.Subscribe(this));
    }

    public int LlamadasEnCurso => Volatile.Read(ref llamadas);

    long tiempoAnterior = -1;
    long muestraAnterior;
    bool ocupadosAnterior;

    // Algún hilo, fuera del que pregunta y del compilador en segundo plano de .NET, usó el procesador desde la
    // muestra anterior (al menos 20 ms) o espera el disco (estado D). Linux lo dice en /proc; en otro sistema se
    // responde que no. Las muestras se toman cada 50 ms como mucho.
    public bool HayHilosOcupados()
    {
        if (!Directory.Exists("/proc/self/task"))
            return false;
        var ahora = Environment.TickCount64;
        if (tiempoAnterior >= 0 && ahora - muestraAnterior < 50)
            return ocupadosAnterior;
        var propio = File.ReadAllText("/proc/thread-self/stat").Split(' ')[0];
        long tiempo = 0;
        var disco = false;
        foreach (var carpeta in Directory.EnumerateDirectories("/proc/self/task"))
        {
            string estado;
            try { estado = File.ReadAllText(Path.Combine(carpeta, "stat")); }
            catch (IOException) { continue; }
            var fin = estado.LastIndexOf(')');
            if (Path.GetFileName(carpeta) == propio || estado[(estado.IndexOf('(') + 1)..fin].StartsWith(".NET Tiered"))
                continue;
            // Después del nombre: estado (0), ..., utime (11) y stime (12), en centésimas de segundo.
            var campos = estado[(fin + 2)..].Split(' ');
            disco |= campos[0] == "D";
            tiempo += long.Parse(campos[11]) + long.Parse(campos[12]);
        }
        ocupadosAnterior = disco || tiempoAnterior >= 0 && tiempo - tiempoAnterior >= 2;
        tiempoAnterior = tiempo;
        muestraAnterior = ahora;
        return ocupadosAnterior;
    }

    public void OnNext(DiagnosticListener escucha)
    {
        if (escucha.Name == "HttpHandlerDiagnosticListener")
            lock (suscripciones)
                suscripciones.Add(escucha.Subscribe(this, (nombre, a, b) => true));
    }

    public void OnNext(KeyValuePair<string, object> evento)
    {
        if (evento.Key == "System.Net.Http.HttpRequestOut.Start")
            Interlocked.Increment(ref llamadas);
        else if (evento.Key == "System.Net.Http.HttpRequestOut.Stop")
            Interlocked.Decrement(ref llamadas);
    }

    public void OnError(Exception error) { }

    public void OnCompleted() { }

    public void Dispose()
    {
        lock (suscripciones)
            suscripciones.ForEach(s => s.Dispose());
    }
}
