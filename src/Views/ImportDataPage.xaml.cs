/*
 * Page code that takes its view model from the service container, shows the saved company and
 * warehouse names each time it appears, and starts two count commands.
 */
using ZenreDor.Services;
using ZenreDor.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;


namespace ZenreDor.Views;

public partial class ImportDataPage : ContentPage
{
    private ImportDataViewModel viewModel;

    public ImportDataPage()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<ImportDataViewModel>();
        viewModel = BindingContext as ImportDataViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        string companyName = Preferences.Get("CompanyName", string.Empty);
        string warehouseName = Preferences.Get("WarehouseName", string.Empty);
        // Missing preferences fall back to empty strings, so the label reads " - ".
        CompanyInfoLabel.Text = companyName + " - " + warehouseName;

        // Neither call is awaited, so both counts load after the page is shown.
        viewModel.GetItemCountCommand.ExecuteAsync("");
        viewModel.GetCodeBarCountCommand.ExecuteAsync("");
    }



}
