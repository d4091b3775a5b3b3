// Sustituto del dispositivo Android (stubs/AndroidHost): el hilo principal (de la interfaz), con su cola de
// trabajos, su SynchronizationContext y el despachador de MAUI.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace AndroidHost;

public class HiloPrincipal : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> cola = new();

    // El hilo que atiende la cola: el que llamó por última vez a Dispositivo.Ejecutar o Esperar.
    public int IdHilo { get; set; } = Environment.CurrentManagedThreadId;
    public DateTime UltimaActividad { get; private set; } = DateTime.UtcNow;
    public Action<Exception> AlFallar { get; set; } = e => Console.WriteLine("Error: " + e);

    public void MarcarActividad() => UltimaActividad = DateTime.UtcNow;

    public override void Post(SendOrPostCallback d, object state)
    {
        cola.Add(() => d(state));
        MarcarActividad();
    }

    public override void Send(SendOrPostCallback d, object state)
    {
        if (!IsDispatchRequired)
        {
            d(state);
            return;
        }
        using var hecho = new ManualResetEventSlim();
        Post(_ =>
        {
            try { d(state); }
            finally { hecho.Set(); }
        }, null);
        hecho.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;

    // Ejecuta un trabajo de la cola si llega uno dentro de la espera dada. Un error no detiene el hilo:
    // se informa, como lo vería quien usa el terminal.
    public bool ProcesarUno(int esperaMs)
    {
        if (!cola.TryTake(out var trabajo, esperaMs))
            return false;
        var anterior = Current;
        SetSynchronizationContext(this);
        try { trabajo(); }
        catch (Exception e) { AlFallar(e); }
        finally
        {
            SetSynchronizationContext(anterior);
            MarcarActividad();
        }
        return true;
    }

    public bool IsDispatchRequired => Environment.CurrentManagedThreadId != IdHilo;

    public bool Dispatch(Action action)
    {
        Post(_ => action(), null);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Timer timer = null;
        timer = new Timer(_ =>
        {
            timer.Dispose();
            Dispatch(action);
        }, null, delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Temporizador(this);

    public IDispatcher GetForCurrentThread() => this;

    class Temporizador : IDispatcherTimer
    {
        readonly HiloPrincipal hilo;
        Timer timer;

        public Temporizador(HiloPrincipal hilo) { this.hilo = hilo; }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => hilo.Dispatch(Disparar), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }

        void Disparar()
        {
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
