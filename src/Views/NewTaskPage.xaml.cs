/*
 * Binds the new-task form to a view model from the service container and, each time it appears,
 * shows the saved company and warehouse names and clears the description.
 */
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

public partial class NewTaskPage : ContentPage
{
    public NewTaskPage()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<NewTaskViewModel>();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        string company = Preferences.Get("CompanyName", string.Empty);
        string warehouse = Preferences.Get("WarehouseName", string.Empty);
        // Unset preferences fall back to empty strings, so the label may show only the separator.
        CompanyInfoLabel.Text = company + " - " + warehouse;
        DescriptionEntry.Text = "";
    }
}
