/*
 * Sets up the app's Shell. It maps route names to page types, offers an exit command bound through
 * a BindingContext set to the shell itself, and shows or hides the StockControl menu item based on
 * a stored preference. The menu is re-checked when the shell appears and whenever an
 * AppShellMessage is sent.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using ZenreDor.Views;

namespace ZenreDor
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Each read builds a new Command, and the lambda has no await, so Quit runs synchronously.
        /// </summary>
        public ICommand ExitCommand => new Command(async () => { Application.Current.Quit(); } );

        public AppShell()
        {
            InitializeComponent();

            RegisterRoutes();

            BindingContext = this;
            // Other code can send this message after changing the preference, so the menu updates
            // without the shell reappearing.
            WeakReferenceMessenger.Default.Register<AppShellMessage>(this, (r, m) =>
            {
                ConfigMenu();
            });
        }

        private void RegisterRoutes()
        {
            Routing.RegisterRoute("ConfigPage", typeof(ConfigWorkspacePage));
            Routing.RegisterRoute("ArticleQueryPage", typeof(ArticleQueryPage));
            Routing.RegisterRoute("ImportDataPage", typeof(ImportDataPage));
            Routing.RegisterRoute("InventoryCountPage", typeof(InventoryCountPage));
            Routing.RegisterRoute("TaskListPage", typeof(TaskListPage));
            Routing.RegisterRoute("StockControlPage", typeof(StockControlPage));
            Routing.RegisterRoute("ListarDatos", typeof(ListarDatos));
            Routing.RegisterRoute("NewTaskPage", typeof(NewTaskPage));
            Routing.RegisterRoute("NewItemPage", typeof(NewItemPage));
            Routing.RegisterRoute("ImpresionEtiqueta", typeof(ImpresionEtiqueta));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ConfigMenu();
        }

        private void ConfigMenu()
        {
            // A missing preference reads as empty, so the item is hidden. Only the exact string
            // "913" shows it.
            if (Preferences.Get("NroClienteNad", string.Empty) == "913")
            {
                StockControl.IsVisible = true;
            }
            else
            {
                StockControl.IsVisible = false;
            }
        }
    }
}
