/*
 * Shows a task list page whose binding context comes from the service container, and on every
 * appearance displays the saved company and warehouse names and starts the view model's initial
 * data load.
 */
using CommunityToolkit.Maui.Alerts;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

public partial class TaskListPage : ContentPage
{
    private readonly TaskListViewModel viewModel;

    public TaskListPage()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<TaskListViewModel>();
        // Stays null if the resolved context is not a TaskListViewModel, which the null check on
        // the load call relies on.
        viewModel = BindingContext as TaskListViewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Missing preferences give empty strings, so the label then reads " - ".
        var CompanyName = Preferences.Get("CompanyName", string.Empty);
        var WarehouseName = Preferences.Get("WarehouseName", string.Empty);

        CompanyInfoLabel.Text = $"{CompanyName} - {WarehouseName}";


        // The load is not awaited, so the page returns before data arrives.
        viewModel?.LoadInitialDataCommand.ExecuteAsync("");
    }
}
