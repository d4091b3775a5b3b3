/*
 * Page that takes its view model from the service container and, on every appearance, shows the
 * saved company and warehouse names and starts the initial load without awaiting it.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using ZenreDor.Utils;
using ZenreDor.ViewModels;
using ZenreDor.Models;
using ZenreDor.Services;

namespace ZenreDor.Views
{
    public partial class InventoryCountPage : ContentPage
    {
        InventoryCountViewModel viewModel;

        public InventoryCountPage()
        {
            InitializeComponent();

            BindingContext = ServiceHelper.GetService<InventoryCountViewModel>();
            // A null result here makes OnAppearing skip loading.
            viewModel = BindingContext as InventoryCountViewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Show company and warehouse
            string companyname = Preferences.Get("CompanyName", string.Empty);
            string warehousename = Preferences.Get("WarehouseName", string.Empty);
            // Unset preferences leave the label as " - ".
            CompanyInfoLabel.Text = companyname + " - " + warehousename;

            // Load initial data
            viewModel?.LoadInitialDataCommand.ExecuteAsync("");
        }
    }
}
