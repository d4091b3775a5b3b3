// La aplicación arranca en el sustituto del dispositivo como lo hace stubs/AndroidHost.
using AndroidHost;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Views;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class DispositivoTests
{
    static List<string> Menu(Dispositivo d) => d.Menu().Select(o => o is MenuItem m ? m.Text : ((BaseShellItem)o).Title).ToList();

    [Fact]
    public void ArrancaEnLaConfiguracionYElMenuMuestraControlDeStockSoloParaElCliente913()
    {
        var carpeta = Sistema.CarpetaNueva();
        var pantallas = new List<string> { "Consulta de Stock", "Conteo de Inventario", "Listado de Tareas", "Importar Datos", "Imprimir Etiquetas", "Salir" };
        using (var d = Dispositivo.Iniciar(carpeta))
        {
            Assert.IsType<ConfigWorkspacePage>(d.PaginaActual);
            Assert.Equal(pantallas, Menu(d));

            // AppShellMessage hace que AppShell vuelva a mirar el número de cliente guardado.
            d.Ejecutar(() => Preferences.Set("NroClienteNad", "913"));
            Assert.Equal(pantallas, Menu(d));
            d.Ejecutar(() => WeakReferenceMessenger.Default.Send(new AppShellMessage()));
            Assert.Equal(pantallas.Take(4).Append("Control de Stock").Concat(pantallas.Skip(4)), Menu(d));
            Assert.Contains("5. Control de Stock", d.Comando("menu"));

            d.Ejecutar(() => Preferences.Set("NroClienteNad", "9130"));
            d.Ejecutar(() => WeakReferenceMessenger.Default.Send(new AppShellMessage()));
            Assert.Equal(pantallas, Menu(d));
            d.Ejecutar(() => Preferences.Set("NroClienteNad", "913"));
        }

        // Con 913 ya guardado en la carpeta, el menú lo muestra desde el arranque.
        using var otro = Dispositivo.Iniciar(carpeta);
        Assert.IsType<ConfigWorkspacePage>(otro.PaginaActual);
        Assert.Equal(7, Menu(otro).Count);
        Assert.False(otro.Cerrada);
    }
}
