// La impresión de etiquetas desde su pantalla: diseños, impresoras emparejadas, validación de artículo
// y cantidad, y el texto del back-office llega a la impresora.
using System.Net;
using System.Net.Sockets;
using System.Text;
using AndroidHost;
using ZenreDor.ViewModels;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class EtiquetasTests
{
    readonly BackOffice backOffice;

    public EtiquetasTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public async Task ImprimeLaEtiquetaDelDisenioArticuloYCantidadEnLaImpresoraElegidaYRecuerdaElDisenio()
    {
        // La impresora emparejada es un puerto de loopback que guarda lo que recibe.
        var escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        var recibido = Task.Run(async () =>
        {
            using var cliente = await escucha.AcceptTcpClientAsync();
            return await new StreamReader(cliente.GetStream(), Encoding.Latin1).ReadToEndAsync();
        });
        Environment.SetEnvironmentVariable("IMPRESORAS_BT", "Otra|AA:BB:CC:DD:EE:FF|1;Zebra ZQ220|00:11:22:33:44:55|" + ((IPEndPoint)escucha.LocalEndpoint).Port);
        try
        {
            using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
            d.Comando("go Importar Datos");
            d.Comando("tap Importar Articulos");

            // Sin diseño guardado se elige el primero, y la primera impresora emparejada.
            var pantalla = d.Comando("go Imprimir Etiquetas");
            Assert.Contains("-> 1 - Etiqueta ZPL 50x30 con precio", pantalla);
            Assert.Contains("1) 1 - Otra  2) 2 - Zebra ZQ220 -> 1 - Otra", pantalla);

            // Una cantidad que no es número no imprime. El código con '+' llega entero y la 'ñ' llega a la impresora.
            foreach (var comando in new[] { "pick ComboDis 2", "pick comboBT 2", "type Articulo 1031+1", "enter Articulo", "type Cantidad x", "tap Imprimir" })
                d.Comando(comando);
            Assert.Equal("Alerta: Debe Ingresar Articulo y Cantidad", d.Eventos.Last());
            d.Comando("type Cantidad 3");
            d.Comando("enter Cantidad");
            d.Comando("tap Imprimir");
            Assert.StartsWith("! 0 200 200 210 3\nTEXT 4 0 30 20 Traje de Baño Niña\nBARCODE 128 1 1 50 30 70 1031+1\n",
                await recibido.WaitAsync(TimeSpan.FromSeconds(10)));

            // El diseño usado se elige la próxima vez.
            d.Comando("go Importar Datos");
            Assert.Contains("-> 2 - Etiqueta CPCL 2 pulgadas", d.Comando("go Imprimir Etiquetas"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("IMPRESORAS_BT", null);
            escucha.Stop();
        }
    }

    [Fact]
    public void SinImpresorasAvisaYRechazaUnArticuloDesconocidoYUnaCantidadFueraDeRango()
    {
        Environment.SetEnvironmentVariable("IMPRESORAS_BT", null);
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        d.Comando("go Importar Datos");
        d.Comando("tap Importar Articulos");
        Assert.Contains("Selector comboBT:  -> (nada)", d.Comando("go Imprimir Etiquetas"));
        Assert.Equal("Alerta: No hay dispositivos Bluetooth emparejados", d.Eventos.Last());

        // El artículo se busca en la lista local, también por su código de barras; uno que no está se rechaza.
        var vm = (ImpresionEtiquetaViewModel)d.PaginaActual.BindingContext;
        d.Comando("type Articulo 7791000100205");
        d.Comando("enter Articulo");
        Assert.Equal(("1002", "Remera Basica Negra"), (vm.IdArticulo, vm.DescArtic));
        d.Comando("type Articulo 5555");
        d.Comando("enter Articulo");
        Assert.Equal("Alerta: No se encontro el Articulo 5555", d.Eventos.Last());
        Assert.Equal(("", ""), (vm.IdArticulo, vm.DescArtic));

        // Una cantidad fuera de 0..9999, o que no es número, se rechaza y vuelve a 1.
        d.Comando("type Articulo 1002");
        d.Comando("enter Articulo");
        foreach (var cantidad in new[] { "10000", "x" })
        {
            d.Comando("type Cantidad " + cantidad);
            d.Comando("enter Cantidad");
            Assert.Equal("Alerta: Cantidad No Valida", d.Eventos.Last());
            Assert.Equal("1", vm.Cantidad);
        }
        Assert.DoesNotContain(d.Eventos, e => e.StartsWith("Error"));
    }
}
