using ZenreDor.Converters;
using ZenreDor.PickersPopupPage;
using ZenreDor.StatusPopupPage;

namespace ZenreDor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Created after InitializeComponent so shell pages can resolve app-level styles and
            // converters.
            MainPage = new AppShell();
        }
    }
}
