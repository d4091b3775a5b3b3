/*
 * Starts the app by loading its markup, then making a new shell the main page.
 */
using ZenreDor.Converters;

namespace ZenreDor
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            MainPage = new AppShell();
        }
    }
}
