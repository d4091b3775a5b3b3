// CambiarString codifica la barra invertida y el acento grave, y deja pasar las comillas simples.
using AndroidHost;
using ZenreDor.Models;
using ZenreDor.Services;

namespace ZenreDor.Tests;

[Collection(Sistema.Nombre)]
public class ApiServiceTests
{
    readonly BackOffice backOffice;

    public ApiServiceTests(BackOffice backOffice)
    {
        this.backOffice = backOffice;
    }

    [Fact]
    public void ElCodigoDeArticuloLlegaSinCambiosAlBackOffice()
    {
        const string codigo = "A\\B`C''D";
        using var d = Dispositivo.Iniciar(backOffice.CarpetaConSesion());
        IEnumerable<ArticuloTorrinix> filas = null;
        d.Ejecutar(async () => filas = await ApiService.GetItemBy_IdCompany_IdWarehouse_IdItem(1, 1, codigo, "-1"));
        // El back-office repite el código que recibió.
        var fila = Assert.Single(filas);
        Assert.Equal((-1, "Articulo " + codigo + " no existe en la empresa 1"), (fila.Id, fila.Desc));
    }
}
