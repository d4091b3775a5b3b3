// Issue 9: importar datos (ImportDataPage, ImportDataViewModel): artículos y barras reemplazan las listas locales.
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
    public void ImportarDosVecesReemplazaArticulosYBarrasYUnaPaginaNulaCortaSinAviso()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        Assert.Contains("Articulos Descargados: 0\nCodigos de Barra Descargados: 0", d.Comando("go Importar Datos"));

        // La segunda importación reemplaza: ni claves repetidas (alerta) ni barras dobles. 1001, 1006 y 1018 tienen
        // dos barras: 33.
        d.Comando("tap Importar Articulos");
        d.Comando("tap Importar Articulos");
        Assert.Contains("Articulos Descargados: 30\nCodigos de Barra Descargados: 33", d.Comando("show"));

        // Sin red la primera página llega nula: la lista ya vaciada queda vacía y no hay alerta.
        ServiciosPlataforma.Fijar(typeof(Connectivity), "SetCurrent", new SinRed());
        d.Comando("tap Importar Articulos");
        ServiciosPlataforma.Fijar(typeof(Connectivity), "SetCurrent", new Conectividad());
        Assert.Contains("Articulos Descargados: 0\nCodigos de Barra Descargados: 0", d.Comando("show"));
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Alerta") || e.StartsWith("Error"));
    }
}
