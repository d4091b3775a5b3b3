// Las reglas en que se apoyan los trabajos: la base local (DataBaseService) y los cortes de SyncWorkflow.
using AndroidHost;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ReglasTests
{
    readonly BackOffice backOffice;

    public ReglasTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    void ConBackOffice(Dispositivo d, string url = null) => Sistema.Url(d, url ?? backOffice.Url);

    [Fact]
    public void LaBaseLocalSincronizaConteosSumaLecturasLeeParametrosBuscaPorBarraYRespalda()
    {
        using var d = Dispositivo.Iniciar(Sistema.CarpetaNueva());
        var db = Sistema.Base(d);
        ConBackOffice(d);
        d.Ejecutar(async () =>
        {
            Preferences.Set("IdWarehouse", 3);
            await db.Insert(new List<ConteoCab>
            {
                new() { IdConteoVs = 9301, IdTarea = 9101, Descripcion = "Con lecturas" },
                new() { IdConteoVs = 9302, IdTarea = 0 },
                new() { IdConteoVs = 9303, IdTarea = 9103 },
                new() { IdConteoVs = 9304, Comentario = "Guardado" },
            });
            await db.Insert(new Tarea { IdTarea = 9101, IdTipo = 2, IdEmpresa = 1, IdDeposito = 3 });
            await db.Insert(new List<TareaLectura> { new() { IdTarea = 9101, IdArticulo = "1001", Lectura = 3 }, new() { IdTarea = 9101, IdArticulo = "1002", Lectura = 2 } });
            await db.Insert(new TareaSerie { IdTarea = 9101, IdArticulo = "1020", Serie = "S-1" });
            await db.Insert(new List<Parametro> { new() { IdParametro = 50, Valor = "1,5,0" }, new() { IdParametro = 51, Valor = "9,x,4" }, new() { IdParametro = 52, Valor = "1,5" } });
            await db.Insert(new List<Articulo> { new() { IdArticulo = "1001" }, new() { IdArticulo = "7790001" }, new() { IdArticulo = "555" } });
            await db.Insert(new List<ArtBarra> { new() { Articulo = "1001", Barra = "7790001" }, new() { Articulo = "4040", Barra = "555" } });
        });

        // InsertOnlyNews: quedan las que el servidor trae y la que ya tiene lecturas; solo las nuevas llevan el depósito.
        IEnumerable<ConteoCab> conteos = null;
        var total = -1;
        d.Ejecutar(async () =>
        {
            await db.InsertOnlyNews(new List<ConteoCab> { new() { IdConteoVs = 9304, Comentario = "Otro" }, new() { IdConteoVs = 9305, Comentario = "Nuevo" } });
            conteos = await db.GetInventoryCountList();
            total = await db.GetTotalInventoryCountByTaskId(9101);
        });
        Assert.Equal(new[] { "9301:6:", "9304:0:Guardado", "9305:0:[Dep:3] Nuevo" },
            conteos.OrderBy(c => c.IdConteoVs).Select(c => c.IdConteoVs + ":" + c.Lecturas + ":" + c.Comentario));
        Assert.Equal(6, total);

        // GetParameterById toma la segunda y tercera parte del valor; la que falta o no es número queda en 0.
        var parametros = new List<Parametro>();
        d.Ejecutar(async () => { foreach (var id in new[] { 50, 51, 52, 53 }) parametros.Add(await db.GetParameterById(id)); });
        Assert.Equal(new[] { "5,0", "0,4", "0,0", null }, parametros.Select(p => p == null ? null : p.InitialPos + "," + p.Count));

        // GetItemById busca primero la barra; una barra de un artículo que no está no sigue por el código.
        var articulos = new List<Articulo>();
        d.Ejecutar(async () =>
        {
            foreach (var (id, barra) in new[] { ("7790001", true), ("7790001", false), ("1001", true), ("555", true), ("555", false) })
                articulos.Add(await db.GetItemById(id, barra));
        });
        Assert.Equal(new[] { "1001", "7790001", "1001", null, "555" }, articulos.Select(a => a?.IdArticulo));

        // GrabarRespaldo manda una línea por tarea, lectura, serie y conteo.
        d.Ejecutar(async () => await db.GrabarRespaldo());
        var recibido = backOffice.Recibido();
        foreach (var linea in new[] { "T;9101;;0;2;1;3", "L;9101;1001;3", "L;9101;1002;2", "S;9101;1020;S-1", "C;9301;9101;Con lecturas", "C;9305;0;" })
            Assert.Contains("{\"Dato\":\"" + linea + "\"}", recibido);
    }

    [Fact]
    public void SincronizarSeCortaSinTareaSinDetalleSinNumeradorYSiFallaElEnvioConservaLoLocal()
    {
        using var d = Dispositivo.Iniciar(Sistema.CarpetaNueva());
        var db = Sistema.Base(d);
        ConBackOffice(d);
        bool? Sincronizar(int tarea, int conteo = 0)
        {
            bool? resultado = null;
            d.Ejecutar(async () => resultado = await SyncWorkflow.SyncInventoryCountAndTask(db, tarea, true, conteo));
            return resultado;
        }
        // La tarea guardada y sus lecturas con su lote.
        string Locales(int tarea)
        {
            string locales = null;
            d.Ejecutar(async () => locales = (await db.GetTaskByTaskId(tarea))?.IdTarea + " " + string.Join(",", (await db.GetReadTaskListByTaskId(tarea)).Select(l => l.IdArticulo + ":" + l.Lote)));
            return locales;
        }

        // Sin tarea local ni conteo del servidor.
        Assert.False(Sincronizar(9201));
        Assert.Equal("Alerta: Error al obtener Tarea 9201", d.Eventos.Last());

        // Una tarea sin lecturas ni series.
        d.Ejecutar(async () => await db.Insert(new Tarea { IdTarea = 9202, IdTipo = 2, IdEmpresa = 1, IdDeposito = 1 }));
        Assert.False(Sincronizar(9202));
        Assert.Equal("Alerta: Error al obtener Detalle de la Tarea 9202", d.Eventos.Last());

        // Una empresa sin numerador CTL: el numerador vuelve con Id -1; la lectura queda sin lote.
        d.Ejecutar(async () =>
        {
            Preferences.Set("IdCompany", 99);
            await db.Insert(new Tarea { IdTarea = 9203, IdTipo = 2, IdEmpresa = 1, IdDeposito = 1 });
            await db.Insert(new TareaLectura { IdTarea = 9203, IdArticulo = "1001", Lectura = 1 });
        });
        Assert.False(Sincronizar(9203));
        Assert.Equal("Alerta: Error al obtener numerador: No existe el numerador CTL para la empresa 99 ", d.Eventos.Last());
        Assert.Equal("9203 1001:0", Locales(9203));

        // El back-office no contesta: avisa y la tarea y su lectura quedan.
        d.Ejecutar(() => Preferences.Set("IdCompany", 1));
        ConBackOffice(d, Sistema.UrlLibre());
        try
        {
            Assert.False(Sincronizar(9203));
            Assert.StartsWith("Alerta: Error en Servicio - ", d.Eventos.Last());
            Assert.Equal("9203 1001:0", Locales(9203));
        }
        finally
        {
            ConBackOffice(d);
        }
    }
}
