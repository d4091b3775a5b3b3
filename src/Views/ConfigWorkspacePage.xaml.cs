/*
 * Resolves its view model from the service container, binds the page to it, and starts a data load
 * whenever the page appears.
 */
using ZenreDor.ViewModels;
using ZenreDor.Services; 

namespace ZenreDor.Views;

public partial class ConfigWorkspacePage : ContentPage
{
    ConfigWorkspaceViewModel viewModel;
    public ConfigWorkspacePage()
    {
        InitializeComponent();               
       
        // injected dependency, service container
        BindingContext = ServiceHelper.GetService<ConfigWorkspaceViewModel>();
        viewModel = BindingContext as ConfigWorkspaceViewModel;
    }


    protected override void OnAppearing()
    {
        base.OnAppearing();      
        // Runs on every appearance, so returning to the page reloads its data.
        viewModel?.LoadDataCommand.ExecuteAsync("");
    }
}
