// Listado de tareas y tarea nueva (TaskListPage, NewTaskPage y sus modelos de vista), y el botón de listar
// de cada pantalla con la otra abierta.
using AndroidHost;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Views;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class TareasTests
{
    readonly BackOffice backOffice;

    public TareasTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public async Task UnaTareaPideTipoTomaNumeroCTTSeCuentaSeSincronizaYSeBorra()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        foreach (var linea in new[] { "go Importar Datos", "tap Importar Articulos", "go Listado de Tareas", "tap Mas", "type Descripcion Recepcion", "tap Añadir" })
            d.Comando(linea);

        // Sin tipo se avisa y no se crea nada.
        Assert.Contains("Alerta: Falta Seleccionar el Tipo de Tarea", d.Eventos);
        Assert.IsType<NewTaskPage>(d.PaginaActual);
        foreach (var linea in new[] { "pick Tipo de Tarea 1", "tap Añadir", "tap Mas", "type Descripcion Despacho", "pick Tipo de Tarea 2", "tap Añadir" })
            d.Comando(linea);
        var pantalla = d.Comando("show");
        Assert.Contains("1. Recepcion [Entrar] | Recepcion de Mercaderia | Lecturas: 0", pantalla);
        Assert.Contains("2. Despacho [Entrar] | Control de Despacho | Lecturas: 0", pantalla);

        // Cada tarea tomó el número CTT siguiente: el próximo es el de la última más uno.
        var tareas = (await Sistema.Base(d).GetTaskList()).Select(t => t.IdTarea).ToList();
        Assert.Equal(new[] { tareas[0], tareas[0] + 1, tareas[0] + 2 }, tareas.Append((await ApiService.GetNumerator(1, "CTT")).First().Id));

        d.Comando("swipe 2");
        d.Comando("no");
        Assert.Equal(2, d.Pantalla().Filas.Count);
        d.Comando("swipe 2");
        d.Comando("si");
        Assert.Single(d.Pantalla().Filas);
        Assert.Null(await Sistema.Base(d).GetTaskByTaskId(tareas[1]));

        d.Comando("row 1");
        Assert.Contains("== Recepcion ==", d.Comando("rowtap 1 Entrar"));
        d.Comando("type Articulo 1001");
        d.Comando("enter Articulo");
        Assert.Contains("Lecturas: 1 [Sincronizar] [Buscar]", d.Comando("back"));
        // Al entrar se quitó la selección: los botones de la fila no hacen nada hasta elegirla otra vez.
        d.Comando("rowtap 1 Buscar");
        d.Comando("rowtap 1 Entrar");
        Assert.IsType<TaskListPage>(d.PaginaActual);
        d.Comando("row 1");
        d.Comando("rowtap 1 Sincronizar");
        Assert.Contains("Toast: Sincronizacion Exitosa", d.Eventos);
        Assert.Empty(d.Pantalla().Filas);
        Assert.Null(await Sistema.Base(d).GetTaskByTaskId(tareas[0]));
        Assert.Matches($"\"GrabarTarea\",\"Datos\":{{\"IdTarea\":{tareas[0]},\"Descripcion\":\"Recepcion\",\"IdTipo\":2,", backOffice.Recibido());
        Assert.Matches($"\"GrabarTareaLec\",\"Datos\":\\[{{\"IdTarea\":{tareas[0]},\"IdArticulo\":\"1001\",\"Lectura\":1,\"Lote\":[1-9]", backOffice.Recibido());
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Error"));
    }

    [Fact]
    public async Task ElBotonDeListarDeCadaPantallaAbreElListadoDeSuTareaConLaOtraAbierta()
    {
        // Los dos modelos de vista contestan NavigationMessage "ListarDatos": solo el de la página a la vista debe
        // actuar (el otro, sin selección, fallaba; con selección apilaba otro listado con su propia tarea).
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        foreach (var linea in new[] { "go Conteo de Inventario", "tap Importar Conteos", "row 1", "rowtap 1 Entrar" })
            d.Comando(linea);
        int conteo = Sistema.TareaElegida(d);
        await Sistema.Base(d).Insert(new TareaLectura { IdTarea = conteo, IdArticulo = "1001", Lectura = 1 });
        await Sistema.Base(d).Insert(new Tarea { IdTarea = 1, Descripcion = "Cruce", IdTipo = 2 });
        await Sistema.Base(d).Insert(new TareaLectura { IdTarea = 1, IdArticulo = "1005", Lectura = 1 });
        d.Comando("back");

        foreach (var (pantalla, tarea, pagina) in new[] { ("Listado de Tareas", 1, typeof(TaskListPage)), ("Conteo de Inventario", conteo, typeof(InventoryCountPage)), ("Listado de Tareas", 1, typeof(TaskListPage)) })
        {
            d.Comando("go " + pantalla);
            d.Comando("row 1");
            d.Comando("rowtap 1 Buscar");
            Assert.Equal((typeof(ListarDatos), tarea), (d.PaginaActual.GetType(), Sistema.TareaElegida(d)));
            d.Comando("back");
            Assert.IsType(pagina, d.PaginaActual);
        }
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Error"));
    }
}
