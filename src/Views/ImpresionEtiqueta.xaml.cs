/*
 * Runs the label-printing page: it gets its view model from the service container, moves keyboard
 * focus between the item, quantity and print controls when messages arrive, and on each appearance
 * shows the stored company and warehouse names and starts the data load.
 */
using InTheHand.Net.Sockets;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Services;
using ZenreDor.ViewModels;

using Microsoft.Maui.Storage;

namespace ZenreDor.Views;

public partial class ImpresionEtiqueta : ContentPage
{
    /// <summary>
    /// Same instance as BindingContext, or null if the resolved service is another type.
    /// </summary>
    ImpresionEtiquetaViewModel viewModel;

    public ImpresionEtiqueta()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<ImpresionEtiquetaViewModel>();
        // Asignar el BindingContext del ViewModel a la página
        viewModel = BindingContext as ImpresionEtiquetaViewModel;

        // "Art" focuses the item entry, "Cant" the quantity, "Imp" the print button; other values
        // do nothing.
        WeakReferenceMessenger.Default.Register<ImpresionEtiquetaMessage>(this, (r, m) =>
        {
            switch (m.Value)
            {
                case "Art":
                    IngArticulo.Focus();
                    break;
                case "Cant":
                    IngCantidad.Focus();
                    break;
                case "Imp":
                    btnImprimirCPCL.Focus();
                    break;
                default:
                    break;
            }
        });
        Loaded += ImpresionEtiquetaPage_Loaded;
    }

    private void ImpresionEtiquetaPage_Loaded(object? sender, EventArgs e)
    {
        IngArticulo.Focus();
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Obtener el nombre de la empresa y el almacén desde las preferencias
        var companyName = Preferences.Get("CompanyName", string.Empty);
        // Missing keys yield empty strings, so the label then reads " - ".
        var warehouseName = Preferences.Get("WarehouseName", string.Empty);

        // Mostrar la empresa y el almacén seleccionados
        CompanyInfoLabel.Text = $"{companyName} - {warehouseName}";

        // The task isn't awaited, so the page shows before loading ends.
        viewModel?.LoadDataCommand.ExecuteAsync("");
    }
}
