/*
 * Sets the page's view model from the service container and, each time the page appears, shows the
 * saved company and warehouse names and puts focus on the item code entry.
 */
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

public partial class ArticleQueryPage
{
    private Entry ItemCodeEntry;
    private Label CompanyInfoLabel;

    public ArticleQueryPage()
    {
        InitializeComponent();
        BindingContext = ServiceHelper.GetService<ArticleQueryViewModel>();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        string companyName = Preferences.Get(nameof(Settings.CompanyName), string.Empty);
        string warehouseName = Preferences.Get(nameof(Settings.WarehouseName), string.Empty);

        // Names that were never saved read as empty strings, so the label then shows only " - ".
        CompanyInfoLabel.Text = companyName + " - " + warehouseName;
        ItemCodeEntry.Focus();
    }
}
