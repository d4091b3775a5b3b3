// Conteos de inventario (InventoryCountPage, InventoryCountViewModel, InventoryCountItemTemplate).
using System.Text.RegularExpressions;
using AndroidHost;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.ViewModels;
using ZenreDor.Views;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ConteosInventarioTests
{
    readonly BackOffice backOffice;

    public ConteosInventarioTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public async Task ImportaSoloLosNuevosEntraConTareaCTTSincronizaLecturasYSeriesConLoteCTLYBorraAlDeslizar()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        var db = Sistema.Base(d);
        foreach (var linea in new[] { "go Importar Datos", "tap Importar Articulos", "go Conteo de Inventario", "tap Importar Conteos", "row 3", "rowtap 3 Entrar" })
            d.Comando(linea);

        // El conteo 303 (con serie) no tenía tarea: toma un número CTT, crea la tarea de tipo 1 y abre el conteo.
        int tarea = Sistema.TareaElegida(d);
        var creada = await db.GetTaskByTaskId(tarea);
        Assert.IsType<NewItemPage>(d.PaginaActual);
        Assert.Equal(("Tarea " + tarea, 1, 303), (d.PaginaActual.Title, creada.IdTipo, creada.IdConteoVs));
        Assert.Equal(303, (await db.GetInventoryCountByTaskId(tarea)).IdConteoVs);

        foreach (var linea in new[] { "type Articulo 1001", "enter Articulo", "type Articulo 1020", "enter Articulo", "type Nro Serie SN-303", "enter Nro Serie", "back" })
            d.Comando(linea);

        // Al entrar se quitó la selección: los botones de la fila no hacen nada hasta elegirla otra vez.
        d.Comando("rowtap 3 Buscar");
        d.Comando("rowtap 3 Entrar");
        Assert.IsType<InventoryCountPage>(d.PaginaActual);

        // Importar otra vez solo agrega los nuevos: el 303 guarda su tarea (y sus lecturas) y el prefijo no se repite.
        d.Comando("tap Importar Conteos");
        var pantalla = d.Comando("show");
        Assert.Equal(3, d.Pantalla().Filas.Count);
        Assert.Contains("| [Dep:1] Leer el numero de serie de cada unidad | Lecturas: 2 [Sincronizar] [Buscar]", pantalla);
        Assert.DoesNotContain("[Dep:1] [Dep:1]", pantalla);

        d.Comando("row 3");

        // Sincronizar manda la tarea, su lectura y su serie con un mismo lote CTL y borra todo lo local.
        d.Comando("rowtap 3 Sincronizar");
        Assert.Contains("Toast: Sincronizacion Exitosa", d.Eventos);
        Assert.Equal(2, d.Pantalla().Filas.Count);
        Assert.Null(await db.GetTaskByTaskId(tarea));
        Assert.Equal(0, await db.GetTotalInventoryCountByTaskId(tarea));
        var recibido = backOffice.Recibido();
        Assert.Matches($"\"GrabarTarea\",\"Datos\":{{\"IdTarea\":{tarea},[^}}]*\"IdConteoVs\":303", recibido);
        var lectura = Regex.Match(recibido, $"\"GrabarTareaLec\",\"Datos\":\\[{{\"IdTarea\":{tarea},\"IdArticulo\":\"1001\",\"Lectura\":1,\"Lote\":(\\d+)");
        var serie = Regex.Match(recibido, $"\"GrabarTareaSerie\",\"Datos\":\\[{{\"IdTarea\":{tarea},\"IdArticulo\":\"1020\",\"Serie\":\"SN-303\",\"Lote\":(\\d+)");
        Assert.True(lectura.Success && serie.Success);
        Assert.Equal(lectura.Groups[1].Value, serie.Groups[1].Value);
        Assert.NotEqual("0", serie.Groups[1].Value);

        // Deslizar pregunta: con no queda, con sí se borra.
        d.Comando("swipe 1");
        d.Comando("no");
        Assert.Equal(2, d.Pantalla().Filas.Count);
        d.Comando("swipe 1");
        d.Comando("si");
        Assert.Single(d.Pantalla().Filas);
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Alerta") || e.StartsWith("Error"));

        // Un conteo con lecturas cuya tarea no está, con el back-office sin contestar: la sincronización falla al
        // pedir el conteo; se avisa y la pantalla no queda ocupada.
        await db.Insert(new ConteoCab { IdConteoVs = 309, IdTarea = 9901, Descripcion = "Sin tarea" });
        await db.Insert(new TareaLectura { IdTarea = 9901, IdArticulo = "1001", Lectura = 1 });
        Sistema.Url(d, Sistema.UrlLibre());
        d.Comando("go Importar Datos");
        d.Comando("go Conteo de Inventario");
        d.Comando("row 2");
        d.Comando("rowtap 2 Sincronizar");
        Assert.StartsWith("Alerta: Error al Sincronizar la informacion - ", d.Eventos.Last());
        Assert.False(((InventoryCountViewModel)d.PaginaActual.BindingContext).IsBusy);
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Error"));
    }
}
