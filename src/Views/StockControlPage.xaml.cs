/*
 * Shows a stock count page that gets its view model from the service container, moves keyboard
 * focus between the location, item and real-stock entries based on result messages, and shows the
 * saved company and warehouse names each time it appears.
 */
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

public partial class StockControlPage : ContentPage
{
    public StockControlPage()
    {
        InitializeComponent();

        BindingContext = ServiceHelper.GetService<StockControlViewModel>();
        // Text values not matched below leave focus where it is.
        WeakReferenceMessenger.Default.Register<StockControlMessage>(this, (r, m) =>
        {
            if (m.Value == "Ubicacion valida" || m.Value == "Articulo no valido" 
                || m.Value == "Stock valido" || m.Value == "Stock no definido")
                ItemIdEntry.Focus();
            else if (m.Value == "Ubicacion no valida")
                LocationEntry.Focus();
            else if (m.Value == "Articulo valido" || m.Value == "Stock no valido")
                RealStockEntry.Focus();
        });
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        string companyName = Preferences.Get(nameof(Settings.CompanyName), string.Empty);
        string warehouseName = Preferences.Get(nameof(Settings.WarehouseName), string.Empty);

        // With neither preference saved, the label reads just " - ".
        CompanyInfoLabel.Text = companyName + " - " + warehouseName;
    }
}
