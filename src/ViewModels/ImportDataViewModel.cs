/*
 * Downloads the company's items and then their barcodes from the API into the local database, page
 * by page, and shows running counts of what is stored. DownloadItems pulls each page, inserts it
 * and then runs the count commands, which query the database and rewrite the two message
 * properties. IsBusy stays set for the whole import.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;

namespace ZenreDor.ViewModels;

public class ImportDataViewModel : BaseViewModel
{
    IDataBaseService dbService;

    string itemMessage;
    public string ItemMessage { get => itemMessage; set => SetProperty(ref itemMessage, value); }

    string barCodeMessage;
    public string BarCodeMessage { get => barCodeMessage; set => SetProperty(ref barCodeMessage, value); }

    /// <summary>
    /// Each read of these properties builds a new AsyncRelayCommand around the matching method.
    /// </summary>
    public IAsyncRelayCommand DownloadItemsCommand { get { return new AsyncRelayCommand(DownloadItems); } }
    public IAsyncRelayCommand GetItemCountCommand { get { return new AsyncRelayCommand(GetItemCount); } }
    public IAsyncRelayCommand GetCodeBarCountCommand { get { return new AsyncRelayCommand(GetBarCodeCount); } }

    public ImportDataViewModel(IDataBaseService dataBaseService)
    {
        dbService = dataBaseService;
    }

    async Task DownloadItems()
    {
        IsBusy = true;
        // Falls back to -1 when no company id is stored, and that value is still sent to the API.
        int idCompany = Preferences.Get("IdCompany", -1);
        try
        {
            // "-1" is both the cursor for the first request and the signal that paging is
            // finished.
            string idItem = "-1";
            do
            {
                var items = await ApiService.GetItemList(idCompany, idItem);
                // A null page (no network) ends the import early with an alert, and whatever rows
                // were already inserted stay in the database.
                if (items == null)
                {
                    IsBusy = false;
                    await BaseToast.ShowAlert("Sin Conexion de Red, no se pudo Importar");
                    return;
                }
                if (idItem == "-1")
                {
                    // The local item list is emptied once the first page has arrived, so each
                    // import starts from nothing rather than adding onto an earlier one, and a
                    // failed first request keeps the earlier list.
                    await dbService.ClearItemListDB();

                    ItemMessage = "Articulos Descargados: 0";
                    BarCodeMessage = "Codigos de Barra Descargados: 0";
                }
                await dbService.Insert(items.ToList());
                // Only an exactly full page of 10000 asks for more, using the last item's
                // IdArticulo as the cursor; a 9500-row page sets "-1" and ends the loop.
                if (items.Count() == 10000)
                {
                    idItem = items.LastOrDefault().IdArticulo;
                }
                else
                    idItem = "-1";

                // Refreshes the item count after every page so progress shows during long imports.
                await GetItemCountCommand.ExecuteAsync("");
            } while (idItem != "-1");

            idItem = "-1";
            do
            {
                var items = await ApiService.GetItemBarCodeList(idCompany, idItem);
                if (items == null)
                {
                    IsBusy = false;
                    await BaseToast.ShowAlert("Sin Conexion de Red, no se pudo Importar");
                    return;
                }

                await dbService.Insert(items.ToList());
                // Barcode paging continues on 10000 or more rows and uses the last row's Articulo
                // as the next cursor.
                if (items.Count() >= 10000)
                {
                    idItem = items.LastOrDefault().Articulo;
                }
                else
                    idItem = "-1";
                await GetCodeBarCountCommand.ExecuteAsync("");
            } while (idItem != "-1");

            // Final refresh so both messages match the database once both loops end.
            await GetItemCountCommand.ExecuteAsync("");
            await GetCodeBarCountCommand.ExecuteAsync("");
        }
        catch (Exception ex)
        {
            // Any exception ends the import with its message, and rows inserted before it stay
            // stored.
            IsBusy = false;
            await BaseToast.ShowAlert($"Error al Importar Datos - {ex.Message}");
        }
        IsBusy = false;
    }

    async Task GetItemCount()
    {
        // The count comes from the local database, so it includes every stored row.
        var count = await dbService.GetItemListCount();
        ItemMessage = $"Articulos Descargados: {count}";
    }

    async Task GetBarCodeCount()
    {
        var count = await dbService.GetBarCodeCount();
        BarCodeMessage = $"Codigos de Barra Descargados: {count}";
    }
}
