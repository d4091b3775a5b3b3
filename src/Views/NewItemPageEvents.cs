using System;
using ZenreDor.Messages;
using ZenreDor.Models;
using ZenreDor.Services;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Storage;
using Application = Microsoft.Maui.Controls.Application;

namespace ZenreDor.Views;

/// <summary>
/// Vista donde se realiza el control de inventario
/// </summary>
public partial class NewItemPage
{
    /// <summary>
    /// Takes the view model from the service container and routes focus requests from it to the
    /// matching entry.
    /// </summary>
    public NewItemPage()
    {
        InitializeComponent();

        BindingContext = ServiceHelper.GetService<ViewModels.NewItemViewModel>();
        viewModel = BindingContext as ViewModels.NewItemViewModel;

        // Registrar mensajes
        WeakReferenceMessenger.Default.Register<NewItemMessage>(this, (r, m) =>
        {
            // Unknown message values are ignored; "ItemVac" also clears the item text before
            // refocusing.
            switch (m.Value)
            {
                case "Cantidad":
                    CountEntry.Focus();
                    break;
                case "ItemVac":
                    ItemIdEntry.Text = "";
                    ItemIdEntry.Focus();
                    break;
                case "Item":
                    ItemIdEntry.Focus();
                    break;
                case "NroSerie":
                    SerialNumberEntry.Focus();
                    break;
            }
        });

        Loaded += NewItemPage_Loaded;
    }

    /// <summary>
    /// Realiza la carga inicial de la página y aplica el foco sobre TextBox del item
    /// </summary>
    private void NewItemPage_Loaded(object sender, EventArgs e)
    {
        // Focus is set once the page is loaded, so the scanner input lands in the item entry.
        ItemIdEntry.Focus();
    }

    /// <summary>
    /// Cargar con la página
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Obtener nombre de la compañía
        var companyName = Preferences.Get("CompanyName", string.Empty);
        // Missing preferences read as empty, so the label can show only " - ".
        var warehouseName = Preferences.Get("WarehouseName", string.Empty);
        CompanyInfoLabel.Text = companyName + " - " + warehouseName;

        // The load is started without awaiting, so the page appears before data arrives.
        viewModel?.LoadDataCommand.ExecuteAsync("");
    }
}
