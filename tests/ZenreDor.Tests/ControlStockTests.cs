// El control de stock valida la ubicación, busca el artículo en ella y graba el stock real.
using AndroidHost;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.ViewModels;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ControlStockTests
{
    readonly BackOffice backOffice;

    public ControlStockTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public void ValidaLaUbicacionBuscaElArticuloEnEllaYGrabaElStockReal()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        var avisos = new List<string>();
        d.Ejecutar(() => WeakReferenceMessenger.Default.Register<StockControlMessage>(avisos, (r, m) => avisos.Add(m.Value)));
        d.Comando("go Control de Stock");
        var vm = (StockControlViewModel)d.PaginaActual.BindingContext;
        string Paso(string comandos)
        {
            avisos.Clear();
            var eventos = d.Eventos.Count;
            foreach (var c in comandos.Split('\n'))
                d.Comando(c);
            return string.Join(" | ", avisos.Concat(d.Eventos.Skip(eventos)));
        }

        // Ubicación vacía: no consulta ni avisa; una que no existe avisa y se borra.
        Assert.Equal("Ubicacion no valida", Paso("enter Ubicacion"));
        Assert.Equal("Ubicacion no valida | Alerta: Ubicacion no valida", Paso("type Ubicacion Z-99\nenter Ubicacion"));
        Assert.Equal("", vm.Location);
        Assert.Equal("Ubicacion valida", Paso("type Ubicacion B-01-01\nenter Ubicacion"));

        // Un artículo desconocido muestra el motivo del back-office y se borra.
        Assert.Equal("Ubicacion valida | Articulo no valido | Alerta: Articulo 9999 no existe en la empresa 1",
            Paso("type Articulo 9999\nenter Articulo"));
        Assert.Equal("", vm.ItemId);

        // El artículo se busca en la ubicación elegida (sin ella sería A-01-01, la primera con stock).
        Assert.Equal("Ubicacion valida | Articulo valido", Paso("type Articulo 1004\nenter Articulo"));
        Assert.Contains("Ubicacion: B-01-01", d.Comando("show"));
        var antes = vm.CurrentItem.StkAct;

        // Stock 0 o de más de cinco cifras: avisa, se borra y el artículo sigue a la vista.
        Assert.Equal("Stock no valido | Alerta: Stock debe ser mayor que 0", Paso("type Stock Real 0\nenter Stock Real"));
        Assert.Equal("Stock no valido | Alerta: Stock supera 5 Digitos", Paso("type Stock Real 123456\nenter Stock Real"));
        Assert.True(vm.ShowItem);
        Assert.Equal("", vm.Stock);

        // El stock real se graba y la consulta de nuevo lo muestra; después se deja el que había.
        Assert.EndsWith("Articulo valido | Stock valido", Paso("type Stock Real " + (antes + 3) + "\nenter Stock Real"));
        var pantalla = d.Comando("show");
        Assert.Contains("Stock actual: " + (antes + 3), pantalla);
        Assert.Contains("Entrada ItemIdEntry (Articulo): \n", pantalla);
        Paso("type Articulo 1004\nenter Articulo\ntype Stock Real " + antes + "\nenter Stock Real");
        Assert.Equal(antes, vm.CurrentItem.StkAct);
    }
}
