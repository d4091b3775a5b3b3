using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

/// <summary>
/// Lists the readings and serial numbers of the task stored in Preferences "TaskId".
/// </summary>
public partial class ListarDatos : ContentPage
{
    private readonly ListarDatosModelo viewModel;

    public ListarDatos()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<ListarDatosModelo>();
        // Null if the container returns another type.
        viewModel = BindingContext as ListarDatosModelo;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Not awaited: the page shows while the list loads.
        viewModel?.CargoAlInicioCommand.ExecuteAsync("");
    }
}
