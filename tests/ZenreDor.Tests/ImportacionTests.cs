// Importar datos (ImportDataPage, ImportDataViewModel): artículos y barras reemplazan las listas locales.
using AndroidHost;
using Microsoft.Maui.Networking;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ImportacionTests
{
    readonly BackOffice backOffice;

    public ImportacionTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    // Un terminal sin WiFi ni Ethernet: ApiService no pide nada y devuelve null.
    class SinRed : IConnectivity
    {
        public IEnumerable<ConnectionProfile> ConnectionProfiles => Array.Empty<ConnectionProfile>();
        public NetworkAccess NetworkAccess => NetworkAccess.None;
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }

    [Fact]
    public void ImportarDosVecesReemplazaArticulosYBarrasYSinRedAvisaYConservaLaLista()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        Assert.Contains("Articulos Descargados: 0\nCodigos de Barra Descargados: 0", d.Comando("go Importar Datos"));

        // La segunda importación reemplaza: ni claves repetidas (alerta) ni barras dobles. 1001, 1006 y 1018 tienen
        // dos barras y 1031+1 ninguna: 33.
        d.Comando("tap Importar Articulos");
        d.Comando("tap Importar Articulos");
        Assert.Contains("Articulos Descargados: 31\nCodigos de Barra Descargados: 33", d.Comando("show"));
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Alerta") || e.StartsWith("Error"));

        // Sin red la primera página llega nula: se avisa y la lista importada antes queda.
        ServiciosPlataforma.Fijar(typeof(Connectivity), "SetCurrent", new SinRed());
        d.Comando("tap Importar Articulos");
        ServiciosPlataforma.Fijar(typeof(Connectivity), "SetCurrent", new Conectividad());
        Assert.Equal("Alerta: Sin Conexion de Red, no se pudo Importar", d.Eventos.Last());
        int articulos = 0;
        d.Ejecutar(async () => articulos = await Sistema.Base(d).GetItemListCount());
        Assert.Equal(31, articulos);
    }
}
