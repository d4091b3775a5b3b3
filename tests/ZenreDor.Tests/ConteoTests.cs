// La pantalla de conteo (NewItemViewModel en NewItemPage) y el listado de lecturas (ListarDatos).
using AndroidHost;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Models;
using ZenreDor.Services;

namespace ZenreDor.Tests;

/// <summary>
/// The shared collection puts this class with the other test classes that use the same back-office
/// fixture, so xUnit never runs them in parallel against its shared stock and received data.
/// </summary>
[Collection(Sistema.Nombre)]
public class ConteoTests
{
    readonly BackOffice backOffice;

    public ConteoTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    // Importa los artículos y los conteos y entra al conteo de la fila dada; devuelve la tarea abierta y anota los
    // NewItemMessage que se envían.
    static int EntrarAlConteo(Dispositivo d, int fila, List<string> mensajes)
    {
        // The list itself is the recipient, and it stays referenced by the test's local variable.
        // Registering before navigating is what captures the initial "Item" message sent on
        // entering the count.
        d.Ejecutar(() => WeakReferenceMessenger.Default.Register<NewItemMessage>(mensajes, (r, m) => mensajes.Add(m.Value)));
        // Articles are imported before the counts so codes and barcodes resolve during the count.
        // "row" selects the row and "rowtap ... Entrar" opens it.
        foreach (var linea in new[] { "go Importar Datos", "tap Importar Articulos", "go Conteo de Inventario", "tap Importar Conteos", "row " + fila, $"rowtap {fila} Entrar" })
            d.Comando(linea);
        return Sistema.TareaElegida(d);
    }

    // El listado carga tras una pausa de 500 ms (Task.Delay), que la espera del dispositivo no siempre ve.
    static string Listado(Dispositivo d)
    {
        d.Comando("go ListarDatos");
        // Sleeping 600 ms outlasts the 500 ms delay. The empty Ejecutar then waits for pending
        // device work before the screen is read.
        Thread.Sleep(600);
        d.Ejecutar(() => { });
        return d.Comando("show");
    }

    [Fact]
    public async Task CuentaPorBarraYPorCodigoConCantidadYRestaGuardandoLasLecturasDeLaTarea()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        var mensajes = new List<string>();
        int tarea = EntrarAlConteo(d, 1, mensajes);
        // The page title is the description of the task stored locally for the chosen count.
        Assert.Equal((await Sistema.Base(d).GetTaskByTaskId(tarea)).Descripcion, d.PaginaActual.Title);
        Assert.Equal(new[] { "Item" }, mensajes);

        // La barra de 1001 cuenta una unidad al instante; un código desconocido se avisa.
        d.Comando("type Articulo 7791000100106");
        d.Comando("enter Articulo");
        d.Comando("type Articulo 9999");
        d.Comando("enter Articulo");

        // Con la cantidad habilitada, el código pasa a la cantidad: 0 se rechaza, 3 se suma.
        d.Comando("tap Opciones");
        d.Comando("toggle SwitchControl");
        d.Comando("type Articulo 1002");
        d.Comando("enter Articulo");
        d.Comando("type Cantidad 0");
        d.Comando("enter Cantidad");
        d.Comando("type Cantidad 3");
        d.Comando("enter Cantidad");
        // 1001 counted 1 and 1002 counted 3, so the same article shows 3 and the total is 1 + 3 =
        // 4.
        Assert.Contains("Mismo Articulo: 3\nTotal Inventario: 4", d.Comando("show"));

        // Sin cantidad y con el botón en resta, 1002 descuenta una unidad.
        d.Comando("toggle SwitchControl");
        // Tapping the button flips it to subtraction, and its label then reads "[Menos]".
        d.Comando("tap Mas");
        d.Comando("type Articulo 1002");
        d.Comando("enter Articulo");
        var pantalla = d.Comando("show");
        Assert.Contains("[Menos]", pantalla);
        Assert.Contains("1002\nRemera Basica Negra\nCantidad: -1", pantalla);
        // 3 - 1 leaves 1002 at 2, and the total drops from 4 to 3.
        Assert.Contains("Mismo Articulo: 2\nTotal Inventario: 3", pantalla);

        Assert.Equal(new[] { "Alerta: Articulo no encontrado", "Alerta: La cantidad debe ser un numero entero mayor que 0" },
            d.Eventos.Where(e => e.StartsWith("Alerta") || e.StartsWith("Error")));
        // After the entry "Item", six messages follow, one for each of the six enters in order.
        // The rejected quantity 0 still sends "Cantidad".
        Assert.Equal(new[] { "Item", "ItemVac", "ItemVac", "Cantidad", "Cantidad", "ItemVac", "ItemVac" }, mensajes);
        var lecturas = (await Sistema.Base(d).GetReadTaskListByTaskId(tarea)).OrderBy(l => l.IdArticulo).Select(l => $"{l.IdArticulo}={l.Lectura}/{l.Lote}");
        // Readings are kept as one net value per article with lot 0, so 1002 ends at 3 - 1 = 2.
        Assert.Equal(new[] { "1001=1/0", "1002=2/0" }, lecturas);
    }

    [Fact]
    public async Task EnUnConteoConSerieRechazaLaSerieRepetidaYLaDeOtroLargo()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        var mensajes = new List<string>();
        int tarea = EntrarAlConteo(d, 3, mensajes); // 303, con número de serie
        d.Comando("tap Opciones");
        Assert.Contains("Interruptor SwitchControl (Habilitar Cantidad): no (inactivo)", d.Comando("show"));

        d.Comando("type Articulo 1020");
        d.Comando("enter Articulo");
        // The second SN1 is the duplicate that raises the first alert.
        foreach (var serie in new[] { "SN1", "SN1" })
        {
            d.Comando("type Nro Serie " + serie);
            d.Comando("enter Nro Serie");
        }
        // Setting the expected serial length to 5 makes SN2 (3 characters) fail and SN002 pass.
        d.Comando("type SerialNumberLargeEntry 5");
        d.Comando("enter SerialNumberLargeEntry");
        foreach (var serie in new[] { "SN2", "SN002" })
        {
            d.Comando("type Nro Serie " + serie);
            d.Comando("enter Nro Serie");
        }
        // Only SN1 and SN002 were accepted, so 1020 shows 2.
        Assert.Contains("Mismo Articulo: 2\nTotal Inventario: 2", d.Comando("show"));

        // Un artículo sin serie se cuenta como siempre, de a uno.
        d.Comando("type Articulo 1001");
        d.Comando("enter Articulo");
        Assert.Contains("Mismo Articulo: 1\nTotal Inventario: 3", d.Comando("show"));

        Assert.Equal(new[] { "Alerta: El numero de serie SN1 ya fue leido para el articulo 1020", "Alerta: El numero de serie debe tener 5 caracteres" },
            d.Eventos.Where(e => e.StartsWith("Alerta") || e.StartsWith("Error")));
        // Entering 1020 and each of the five serial enters send "NroSerie", six in all. Only the
        // plain article 1001 sends "ItemVac".
        Assert.Equal(new[] { "Item", "NroSerie", "NroSerie", "NroSerie", "NroSerie", "NroSerie", "NroSerie", "ItemVac" }, mensajes);
        Assert.Equal(new[] { "1020 SN1 0", "1020 SN002 0" }, (await Sistema.Base(d).GetSerialTaskListByTaskId(tarea)).Select(s => $"{s.IdArticulo} {s.Serie} {s.Lote}"));
    }

    [Fact]
    public async Task ElListadoMuestraLasLecturasArribaDeLasSeries()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        var db = Sistema.Base(d);
        // Rows go straight into the local database. Task 77 gets both readings and serials, while
        // task 78 gets only a serial.
        await db.Insert(new List<TareaSerie> { new() { IdTarea = 77, IdArticulo = "1020", Serie = "A1" }, new() { IdTarea = 77, IdArticulo = "1021", Serie = "B2" } });
        await db.Insert(new List<TareaLectura> { new() { IdTarea = 77, IdArticulo = "1001", Lectura = 4 }, new() { IdTarea = 77, IdArticulo = "1002", Lectura = 1 } });
        await db.Insert(new TareaSerie { IdTarea = 78, IdArticulo = "1022", Serie = "C3" });

        d.Ejecutar(() => Preferences.Set("TaskId", 77));
        // The readings block, with its own header row, comes before the serial block.
        Assert.Contains("== Listado ==\nArticulos y Series Leidos\n  1. Articulo Lectura\n  2. 1001 4\n  3. 1002 1\n  4. Articulo Nro. Serie\n  5. 1020 A1\n  6. 1021 B2",
            Listado(d));

        // Solo series: su bloque y su título.
        d.Comando("back");
        d.Ejecutar(() => Preferences.Set("TaskId", 78));
        Assert.Contains("== Listado ==\nSeries Leidas\n  1. Articulo Nro. Serie\n  2. 1022 C3", Listado(d));
    }
}
