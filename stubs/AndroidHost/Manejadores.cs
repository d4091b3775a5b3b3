// Sustituto del dispositivo Android (stubs/AndroidHost): manejadores (handlers) que no dibujan nada, y los
// servicios de la aplicación con lo que agrega el dispositivo: esos manejadores y la respuesta a las alertas.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace AndroidHost;

// La aplicación y la ventana: los comandos que reciben (Application.Quit() manda "Terminate") van al dispositivo.
public class ManejadorElemento : ElementHandler<IElement, object>
{
    readonly Action<string, object> alComando;

    public ManejadorElemento(Action<string, object> alComando) : base(new PropertyMapper<IElement, ManejadorElemento>())
    {
        this.alComando = alComando;
    }

    protected override object CreatePlatformElement() => new object();

    public override void Invoke(string command, object args) => alComando(command, args);
}

// Shell y las vistas.
public class ManejadorVista : ViewHandler<IView, object>
{
    public ManejadorVista() : base(new PropertyMapper<IView, ManejadorVista>()) { }

    protected override object CreatePlatformView() => new object();
}

public class FabricaManejadores : IMauiHandlersFactory
{
    readonly IMauiHandlersFactory original;
    readonly Action<string, object> alComando;

    public FabricaManejadores(IMauiHandlersFactory original, Action<string, object> alComando)
    {
        this.original = original;
        this.alComando = alComando;
    }

    public IElementHandler GetHandler(Type type) =>
        typeof(IView).IsAssignableFrom(type) ? new ManejadorVista() : new ManejadorElemento(alComando);

    public IElementHandler GetHandler<T>() where T : IElement => GetHandler(typeof(T));

    public Type GetHandlerType(Type iview) =>
        typeof(IView).IsAssignableFrom(iview) ? typeof(ManejadorVista) : typeof(ManejadorElemento);

    public IMauiHandlersCollection GetCollection() => original.GetCollection();

    public object GetService(Type serviceType) => null;
}

// Page.DisplayAlert se contesta con el delegado que MAUI busca con la clave "Microsoft.Maui.Controls.DisplayAlert".
public class ProveedorServicios : IServiceProvider, IKeyedServiceProvider
{
    public const string ClaveAlerta = "Microsoft.Maui.Controls.DisplayAlert";

    readonly IServiceProvider app;
    readonly FabricaManejadores fabrica;
    readonly Func<Page, AlertArguments, Task<bool>> alerta;

    public ProveedorServicios(IServiceProvider app, Func<Page, AlertArguments, Task<bool>> alerta, Action<string, object> alComando)
    {
        this.app = app;
        this.alerta = alerta;
        fabrica = new FabricaManejadores(app.GetRequiredService<IMauiHandlersFactory>(), alComando);
    }

    public object GetService(Type serviceType) =>
        serviceType == typeof(IMauiHandlersFactory) ? fabrica : app.GetService(serviceType);

    public object GetKeyedService(Type serviceType, object serviceKey) =>
        Equals(serviceKey, ClaveAlerta) && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>)
            ? alerta
            : (app as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No hay servicio " + serviceType + " con clave " + serviceKey);
}
