// Issue 9: la impresión de etiquetas carga los diseños, valida artículo y cantidad, y el texto llega a la impresora.
using System.Net;
using System.Net.Sockets;
using System.Text;
using AndroidHost;
using InTheHand.Net.Sockets;
using ZenreDor.Services;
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
    public async Task CargaElUltimoDisenioValidaArticuloYCantidadYElTextoLlegaALaImpresora()
    {
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        d.Comando("go Importar Datos");
        d.Comando("tap Importar Articulos");

        // Sin diseño guardado se elige el primero; al imprimir se guarda el elegido y la próxima vez se elige ese.
        Assert.Contains("-> 1 - Etiqueta ZPL 50x30 con precio", d.Comando("go Imprimir Etiquetas"));
        d.Comando("pick ComboDis 2");
        d.Comando("tap Imprimir");
        d.Comando("go Importar Datos");
        Assert.Contains("-> 2 - Etiqueta CPCL 2 pulgadas", d.Comando("go Imprimir Etiquetas"));

        // El artículo se busca en la lista local, también por su código de barras; uno que no está se rechaza.
        var vm = (ImpresionEtiquetaViewModel)d.PaginaActual.BindingContext;
        d.Comando("type Articulo 7791000100205");
        d.Comando("enter Articulo");
        Assert.Equal(("1002", "Remera Basica Negra"), (vm.IdArticulo, vm.DescArtic));
        d.Comando("type Articulo 5555");
        d.Comando("enter Articulo");
        Assert.Equal("Alerta: No se encontro el Articulo 5555", d.Eventos.Last());
        Assert.Equal(("", ""), (vm.IdArticulo, vm.DescArtic));

        // Una cantidad fuera de 0..9999 se rechaza y vuelve a 1.
        d.Comando("type Articulo 1002");
        d.Comando("enter Articulo");
        d.Comando("type Cantidad 10000");
        d.Comando("enter Cantidad");
        Assert.Equal("Alerta: Cantidad No Valida", d.Eventos.Last());
        Assert.Equal("1", vm.Cantidad);

        // La impresora emparejada es un puerto de loopback que guarda lo que recibe.
        var escucha = new TcpListener(IPAddress.Loopback, 0);
        escucha.Start();
        var recibido = Task.Run(async () =>
        {
            using var cliente = await escucha.AcceptTcpClientAsync();
            return await new StreamReader(cliente.GetStream(), Encoding.ASCII).ReadToEndAsync();
        });
        Environment.SetEnvironmentVariable("IMPRESORAS_BT", "Zebra ZQ220|00:11:22:33:44:55|" + ((IPEndPoint)escucha.LocalEndpoint).Port);
        try
        {
            string texto = null;
            var impreso = false;
            d.Ejecutar(async () =>
            {
                texto = await ApiService.CargarEtiqueta(2, "1002", 3, 6);
                var impresora = new BluetoothClient().PairedDevices.Single();
                impreso = await ImpresionBluetooth.RealizaImpresion(new BluetoothClient(), impresora.DeviceAddress, texto);
            });
            Assert.StartsWith("! 0 200 200 210 3\nTEXT 4 0 30 20 Remera Basica Negra\nBARCODE 128 1 1 50 30 70 1002\n", texto);
            Assert.True(impreso);
            Assert.Equal(texto, await recibido.WaitAsync(TimeSpan.FromSeconds(10)));
        }
        finally
        {
            Environment.SetEnvironmentVariable("IMPRESORAS_BT", null);
            escucha.Stop();
        }
    }
}
