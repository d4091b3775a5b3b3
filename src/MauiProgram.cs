using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using ZenreDor.Services;
using ZenreDor.ViewModels;

namespace ZenreDor
{
    public static class MauiProgram
    {
        public static MauiApp CreateMauiApp()
        {
            var builder = MauiApp.CreateBuilder();
            builder
                .UseMauiApp<App>()
                .UseMauiCommunityToolkit()
                .ConfigureFonts(fonts =>
                {
                    fonts.AddFont("fa-solid-900.ttf", "FAS");
                });

#if ANDROID
            builder.ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler<Entry, Utils.CustomEntryHandler>();
            });
#endif

            builder.Services.AddSingleton<IDataBaseService, DataBaseService>();

            builder.Services.AddTransient<ConfigWorkspaceViewModel>();
            builder.Services.AddTransient<ArticleQueryViewModel>();
            builder.Services.AddTransient<ImportDataViewModel>();
            builder.Services.AddTransient<InventoryCountViewModel>();
            builder.Services.AddTransient<TaskListViewModel>();
            builder.Services.AddTransient<NewTaskViewModel>();
            builder.Services.AddTransient<NewItemViewModel>();
            builder.Services.AddTransient<ListarDatosModelo>();
            builder.Services.AddTransient<StockControlViewModel>();
            builder.Services.AddTransient<ImpresionEtiquetaViewModel>();

            return builder.Build();
        }
    }
}
