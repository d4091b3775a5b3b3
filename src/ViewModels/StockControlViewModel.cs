/*
 * Runs a stock-count screen in three steps. A location is validated against the API for the stored
 * warehouse, an item id is looked up for company, warehouse and location, and a real stock count
 * for that item is sent to the API. Each step sends a StockControlMessage through
 * WeakReferenceMessenger with fixed texts such as "Ubicacion valida" or "Stock no valido", and
 * toggles IsBusy and ShowItem for the view. FindItem first revalidates any entered location, and
 * UpdateStock reloads the item through FindItem after a successful save. Company, warehouse and
 * equipment ids are read from Preferences on each call.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenreDor.Models;
using ZenreDor.Views;
using ZenreDor.Services;
using ZenreDor.Utils;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;
using System.Threading.Tasks;
using ZenreDor.Services.Models;

namespace ZenreDor.ViewModels
{
    public class StockControlViewModel : BaseViewModel
    {
        #region Properties

        string location;
        public string Location
        {
            get => location;
            set => SetProperty(ref location, value);
        }

        string itemId;
        public string ItemId
        {
            get => itemId;
            set => SetProperty(ref itemId, value);
        }

        ArticuloTorrinix currentItem;
        public ArticuloTorrinix CurrentItem
        {
            get => currentItem;
            set => SetProperty(ref currentItem, value);
        }

        /// <summary>
        /// Set by ValidateLocation. FindItem reads it right after awaiting validation to decide
        /// whether to continue.
        /// </summary>
        bool isValidLocation;
        public bool IsValidLocation
        {
            get => isValidLocation;
            set => SetProperty(ref isValidLocation, value);
        }

        string stock;
        public string Stock
        {
            get => stock;
            set => SetProperty(ref stock, value);
        }

        bool showItem;
        public bool ShowItem
        {
            get => showItem;
            set => SetProperty(ref showItem, value);
        }

        /// <summary>
        /// Fixed at construction from the UbicWms preference and not changed afterwards.
        /// </summary>
        bool enableLocation;
        public bool EnableLocation
        {
            get => enableLocation;
            set => SetProperty(ref enableLocation, value);
        }

        #endregion

        #region Methods

        async Task ValidateLocation()
        {
            int wareHouse = Preferences.Get("IdWarehouse", -1);

            try
            {
                // An empty location only sends the invalid message: no alert, no API call, and
                // IsValidLocation keeps its previous value.
                if (string.IsNullOrEmpty(Location))
                {
                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Ubicacion no valida"));
                    return;
                }

                IsBusy = true;

                // Any non-empty result counts as valid; the entries themselves are not read.
                IEnumerable<Ubicacion> ubicaciones = await ApiService.ValidateLocation(wareHouse, Location);

                if (ubicaciones == null || !ubicaciones.Any())
                {
                    IsValidLocation = false;
                    IsBusy = false;

                    // Clearing the text means a later FindItem skips validation and searches
                    // without a location.
                    Location = string.Empty;
                    
                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Ubicacion no valida"));
                    await BaseToast.ShowAlert("Ubicacion no valida");

                    return;
                }

                IsBusy = false;
                IsValidLocation = true;

                WeakReferenceMessenger.Default.Send(new StockControlMessage("Ubicacion valida"));
            }
            catch (Exception ex)
            {
                IsBusy = false;

                // On an exception the text is cleared and the location is no longer valid, so a
                // lookup that revalidated it stops.
                IsValidLocation = false;
                Location = string.Empty;

                WeakReferenceMessenger.Default.Send(new StockControlMessage("Ubicacion no valida"));

                await BaseToast.ShowAlert("Error al validar la Ubicacion - " + ex.Message);
            }
        }

        async Task FindItem(string id)
        {
            // A non-empty parameter takes precedence over the bound ItemId, which lets UpdateStock
            // reload a saved id. An empty or null parameter falls back to ItemId.
            string baseItemId = string.IsNullOrEmpty(id) ? ItemId : id;

            if (string.IsNullOrEmpty(baseItemId))
            {
                WeakReferenceMessenger.Default.Send(new StockControlMessage("Articulo no valido"));
                return;
            }

            IsBusy = true;
            ShowItem = false;

            // A typed location is revalidated before every lookup, and a failed validation stops
            // the search. ValidateLocation handles its own errors and alerts.
            if (!string.IsNullOrEmpty(Location))
            {
                await ValidateLocationCommand.ExecuteAsync("");
                if (!isValidLocation)
                {
                    IsBusy = false;
                    return;
                }

            }
            int company = Preferences.Get("IdCompany", 1);
            int wareHouse = Preferences.Get("IdWarehouse", -1);

            try
            {
                // With no location, the API receives "-1" instead of an empty string.
                string baseLocation = string.IsNullOrEmpty(Location) ? "-1" : Location;
                IEnumerable<ArticuloTorrinix> torrinix = await ApiService.GetItemBy_IdCompany_IdWarehouse_IdItem(company, wareHouse, baseItemId, baseLocation);

                if (torrinix == null || !torrinix.Any())
                {
                    await BaseToast.ShowAlert("No se pudo consultar el Articulo");

                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Articulo no valido"));
                    ItemId = string.Empty;

                    IsBusy = false;

                    return;
                }

                // A first entry with Id -1 is a rejection from the API, and its Desc holds the
                // text shown to the user. Only the first entry is used in either case.
                if (torrinix.FirstOrDefault().Id != -1)
                {
                    CurrentItem = torrinix.FirstOrDefault();
                    ShowItem = true;

                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Articulo valido"));
                }
                else
                {
                    ItemId = string.Empty;
                    ShowItem = false;

                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Articulo no valido"));
                    await BaseToast.ShowAlert(torrinix.FirstOrDefault().Desc);
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                WeakReferenceMessenger.Default.Send(new StockControlMessage("Articulo no valido"));

                await BaseToast.ShowAlert("Error al consultar el objeto - " + ex.Message);
            }
        }

        async Task UpdateStock()
        {
            IsBusy = true;
            ShowItem = false;

            try
            {
                // A blank count skips the API: the item id is cleared and the step is reported as
                // valid.
                if (stock != null && stock != string.Empty)
                {
                    // The length check runs before parsing, so "123456" is refused here while
                    // "99999" passes. Text such as "12a" throws in int.Parse and ends in the catch
                    // block.
                    if (stock.Length > 5)
                    {
                        WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock no valido"));
                        await BaseToast.ShowAlert("Stock supera 5 Digitos");

                        Stock = string.Empty;

                        IsBusy = false;

                        ShowItem = true;
                        return;
                    }

                    int newStock = int.Parse(Stock);

                    // Counts such as "0" or "-3" (length 2, parses to -3) are refused; the item
                    // stays shown and the count is cleared.
                    if (newStock <= 0)
                    {
                        WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock no valido"));
                        await BaseToast.ShowAlert("Stock debe ser mayor que 0");

                        Stock = string.Empty;

                        IsBusy = false;

                        ShowItem = true;
                        return;
                    }

                    // Taken before the API call, so the reload below uses the id that was saved.
                    string savedItemId = ItemId;

                    // ItemId must parse as an integer here; otherwise the catch block reports the
                    // error.
                    string result = await ApiService.UpdateStock(new UpdateStockModel()
                    {
                        IdEmp = Preferences.Get("IdCompany", -1),
                        IdDep = Preferences.Get("IdWarehouse", -1),
                        IdEquipo = Preferences.Get("IdEquipment", -1),
                        IdArt = int.Parse(ItemId),
                        StkReal = newStock
                    });

                    // The API signals success with "0". Any other returned text is shown to the
                    // user as the alert message.
                    if (result != null && result == "0")
                    {
                        Stock = string.Empty;
                        // Reloading shows the item's updated data and sets ShowItem again; ItemId
                        // is cleared only afterwards.
                        await FindItemCommand.ExecuteAsync(savedItemId);
                        ItemId = string.Empty;
                        WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock valido"));
                    }
                    else
                    {
                        WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock no valido"));
                        await BaseToast.ShowAlert(result);
                        Stock = string.Empty;
                        ShowItem = true;
                    }
                }
                else
                {
                    ItemId = string.Empty;
                    WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock valido"));
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;

                ShowItem = true;
                Stock = string.Empty;

                WeakReferenceMessenger.Default.Send(new StockControlMessage("Stock no valido"));
                await BaseToast.ShowAlert("Error al Grabar - " + ex.Message);
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read of these properties builds a new command. Awaiting ExecuteAsync from code
        /// therefore runs the method through a fresh instance, not the one the view holds.
        /// </summary>
        public IAsyncRelayCommand ValidateLocationCommand => new AsyncRelayCommand(ValidateLocation);
        public IAsyncRelayCommand FindItemCommand => new AsyncRelayCommand<string>(FindItem);
        public IAsyncRelayCommand UpdateStockCommand => new AsyncRelayCommand(UpdateStock);

        #endregion

        public StockControlViewModel()
        {
            // A missing preference gives -1, so only a stored value of 2 enables location entry.
            // Any other value disables it and shows a toast that is not awaited.
            int warehouseType = Preferences.Get("UbicWms", -1);

            if (warehouseType != 2)
            {
                BaseToast.ShowToast("Ubicacion y Stock Real estan deshabilitados por el Tipo de Deposito");
                EnableLocation = false;
            }
            else EnableLocation = true;
        }
    }
}
