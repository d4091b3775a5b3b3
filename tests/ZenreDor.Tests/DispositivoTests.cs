// Issue 4: la aplicación arranca en el sustituto del dispositivo como lo hace stubs/AndroidHost.
using AndroidHost;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Views;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class DispositivoTests
{
    readonly BackOffice backOffice;

    public DispositivoTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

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

    [Fact]
    public void LaSesionDeEjemploDelReadmeCuentaDosArticulosYSincroniza()
    {
        var carpeta = Sistema.CarpetaNueva();
        string Correr(string archivo, out Dispositivo d)
        {
            using var dispositivo = d = Dispositivo.Iniciar(carpeta);
            var salida = new List<string>();
            foreach (var linea in File.ReadAllLines(Path.Combine(Sistema.Dato("Sesiones"), archivo)))
                if (!dispositivo.Cerrada)
                    salida.Add(dispositivo.Comando(linea.Replace("http://127.0.0.1:5180/", backOffice.Url)));
            return string.Join("\n", salida);
        }

        Correr("configurar.txt", out var primero);
        Assert.Contains("Toast: Sincronizacion Finalizada", primero.Eventos);
        Assert.True(primero.Cerrada); // la licencia se rechaza: la aplicación se cierra

        var pantalla = Correr("contar.txt", out var segundo);
        Assert.DoesNotContain(segundo.Eventos, e => e.StartsWith("Error"));
        Assert.Contains("Articulos Descargados: 30", pantalla);
        Assert.Contains("Total Inventario: 2", pantalla);
        Assert.Contains("Toast: Sincronizacion Exitosa", segundo.Eventos);
        Assert.Matches("GrabarTareaLec.*\"IdArticulo\":\"1001\",\"Lectura\":1.*\"IdArticulo\":\"1002\",\"Lectura\":1", backOffice.Recibido());
    }
}
