// La consulta de stock (ArticleQueryPage con ArticleQueryViewModel) contra el back-office.
using AndroidHost;
using ZenreDor.ViewModels;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ConsultaStockTests
{
    readonly BackOffice backOffice;

    public ConsultaStockTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    // Cada depósito con las claves que enumera su grupo (el stock lo cambian otras pruebas: no se mira).
    static List<string> Grupos(ArticleQueryViewModel vm) => vm.FilteredItems.Select(g => g.Name + ": " + string.Join(", ", g.Select(i => i.Key))).ToList();

    [Fact]
    public void ConsultaUnArticuloConPartesAgrupadoPorDepositoYFiltraPorParte()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        d.Comando("go Consulta de Stock");
        var vm = (ArticleQueryViewModel)d.PaginaActual.BindingContext;
        Assert.Contains("\nTiendas del Sur S.A. - Deposito Central", d.Comando("show"));

        // Sin código: solo el aviso (se mira al final).
        d.Comando("enter Codigo de articulo");

        // 1005 entero: una fila por depósito (el del equipo primero), imagen y una parte por imagen.
        d.Comando("type Codigo de articulo 1005");
        d.Comando("enter Codigo de articulo");
        Assert.True(vm.ShowItemArea);
        Assert.Equal(new[] { "Deposito Central: Stock", "Tienda Centro: Stock", "Tienda Norte: Stock" }, Grupos(vm));
        Assert.Equal(("1005", "Conjunto Deportivo", "5490.00"), (vm.ArticuloOriginal, vm.Description, vm.Price));
        Assert.NotNull(vm.CurrentIma);
        Assert.Equal(new[] { "1005-1 - Conjunto Deportivo - Campera", "1005-2 - Conjunto Deportivo - Pantalon" }, vm.FilterList.Select(f => f.FilterName));
        Assert.True(vm.ListaPartes && vm.UsaParte);

        // Por parte, con pendiente y reservado; elegir la parte 2 deja solo sus filas y su imagen.
        d.Comando("tap Opciones");
        foreach (var interruptor in new[] { "Parcial", "Pendiente", "Reservado" })
            d.Comando("toggle " + interruptor);
        d.Comando("enter Codigo de articulo");
        Assert.Equal("Deposito Central: 1005-1 Stock, 1005-1 Pendiente, 1005-1 Reservado, 1005-2 Stock, 1005-2 Pendiente, 1005-2 Reservado", Grupos(vm)[0]);
        d.Comando("row 2");
        Assert.Same(vm.FilterList[1].Image, vm.CurrentIma);
        Assert.Equal(new[] { "Deposito Central: 1005-2 Stock, 1005-2 Pendiente, 1005-2 Reservado", "Tienda Centro: 1005-2 Stock, 1005-2 Pendiente, 1005-2 Reservado",
            "Tienda Norte: 1005-2 Stock, 1005-2 Pendiente, 1005-2 Reservado" }, Grupos(vm));
        Assert.Contains("  3. Deposito Central | 1005-2 Stock ", d.Comando("show"));

        // Un código desconocido: aviso y el área del artículo oculta.
        d.Comando("type Codigo de articulo 9999");
        d.Comando("enter Codigo de articulo");
        Assert.False(vm.ShowItemArea || vm.IsBusy);
        Assert.Equal(new[] { "Alerta: Ingrese el codigo del articulo", "Alerta: No se encontro el articulo 9999" },
            d.Eventos.Where(e => e.StartsWith("Alerta") || e.StartsWith("Error")));
    }
}
