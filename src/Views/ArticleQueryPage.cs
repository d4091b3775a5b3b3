namespace ZenreDor.Views;

// PLACEHOLDER: being written (issue 7).
public partial class ArticleQueryPage
{
    private Entry ItemCodeEntry;
    private Label CompanyInfoLabel;

    public ArticleQueryPage()
    {
        InitializeComponent();
    }
}
