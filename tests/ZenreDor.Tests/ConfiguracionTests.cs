// La pantalla de configuración sincroniza las listas del back-office e ingresa guardando la sesión.
using AndroidHost;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ConfiguracionTests
{
    readonly BackOffice backOffice;

    public ConfiguracionTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public void SincronizarGuardaLasListasYSinConexionAvisaYConservaLasAnteriores()
    {
        var carpeta = Sistema.CarpetaNueva();
        const string empresas = "1) Tiendas del Sur S.A.  2) Moda Norte S.R.L.";
        const string equipos = "1) Colector CT-01  2) Colector CT-02  3) Colector CT-03";
        using (var d = Dispositivo.Iniciar(carpeta))
        {
            d.Comando("type UrlApiRest " + backOffice.Url);
            d.Comando("tap Sincronizar");
            Assert.Equal("Toast: Sincronizacion Finalizada", d.Eventos.Last());
            var pantalla = d.Comando("show");
            Assert.Contains(empresas, pantalla);
            Assert.Contains(equipos, pantalla);

            // Un puerto de loopback cerrado: se avisa y la configuración local queda.
            var cerrada = Sistema.UrlLibre();
            d.Ejecutar(() => ((ConfigWorkspaceViewModel)d.PaginaActual.BindingContext).Url = cerrada);
            d.Comando("tap Sincronizar");
            Assert.StartsWith("Alerta: Error al Sincronizar", d.Eventos.Last());
        }

        // Al abrir de nuevo, los selectores salen de la base local; el selector de IP tiene solo la que sincronizó,
        // y elegirla la vuelve a usar.
        using var otro = Dispositivo.Iniciar(carpeta);
        var inicio = otro.Pantalla().ToString();
        Assert.Contains(empresas, inicio);
        Assert.Contains(equipos, inicio);
        Assert.Contains("(Seleccione IP): 1) " + backOffice.Url + " ->", inicio);
        otro.Comando("pick Seleccione IP 1");
        otro.Comando("tap Sincronizar");
        Assert.Equal("Toast: Sincronizacion Finalizada", otro.Eventos.Last());
    }

    [Fact]
    public void IngresarPideEmpresaYEquipoGuardaLaSesionYLaLicenciaRechazadaCierra()
    {
        using var d = Dispositivo.Iniciar(Sistema.CarpetaNueva());
        d.Comando("type UrlApiRest " + backOffice.Url);
        d.Comando("tap Sincronizar");
        d.Comando("pick Seleccione un Equipo 1");
        d.Comando("tap Ingresar");
        Assert.Equal("Alerta: Debe Seleccionar Empresa y Equipo", d.Eventos.Last());
        d.Comando("pick Seleccione una Empresa 1");

        // El equipo es de otro depósito que el guardado (ninguno) y hay una tarea con lecturas: avisa y se queda.
        var db = Sistema.Base(d);
        var lectura = new TareaLectura { IdTarea = 7, IdArticulo = "1001", Lectura = 1 };
        d.Ejecutar(async () => { await db.Insert(new Tarea { IdTarea = 7, IdTipo = 2, IdEmpresa = 1, IdDeposito = 2 }); await db.Insert(lectura); });
        d.Comando("tap Ingresar");
        Assert.StartsWith("Alerta: Existen Tareas con Lecturas de otro Deposito", d.Eventos.Last());
        Assert.False(d.Cerrada);
        Assert.Equal(-1, Preferences.Get("IdCompany", -1));

        // Sin lecturas entra: la sesión queda guardada y la licencia rechazada cierra la aplicación.
        d.Ejecutar(async () => await db.Delete(lectura));
        d.Comando("tap Ingresar");
        Assert.True(d.Cerrada);
        Assert.StartsWith("Alerta: Licencia no valida", d.Eventos.Last());
        Assert.Equal((1, "Tiendas del Sur S.A.", 1, 1, "Deposito Central", 10, 2, "913"),
            (Preferences.Get("IdCompany", 0), Preferences.Get("CompanyName", ""), Preferences.Get("IdEquipment", 0),
             Preferences.Get("IdWarehouse", 0), Preferences.Get("WarehouseName", ""), Preferences.Get("IdStore", 0),
             Preferences.Get("UbicWms", 0), Preferences.Get("NroClienteNad", "")));
    }
}
