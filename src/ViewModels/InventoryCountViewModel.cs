/*
 * Lists the inventory counts stored on the device, downloads new ones from the API, and opens a
 * selected count for reading items, creating its task on first use. Company and warehouse come
 * from Preferences. The opened task is handed to the next page through the "TaskId", "From" and
 * "SerialNumber" preferences. Messages from the item template and from the sync step are handled
 * in the constructor, and every change reloads InventoryCountList from the database.
 */
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MvvmHelpers;
using ZenreDor.Messages;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;

namespace ZenreDor.ViewModels
{
    public class InventoryCountViewModel : BaseViewModel
    {
        private readonly IDataBaseService dbService;

        private ObservableRangeCollection<ConteoCab> inventoryCountList;
        private ConteoCab selectedInventoryCount;

        public ObservableRangeCollection<ConteoCab> InventoryCountList
        {
            get { return inventoryCountList; }
            set { SetProperty(ref inventoryCountList, value); }
        }

        public ConteoCab SelectedInventoryCount
        {
            get { return selectedInventoryCount; }
            set { SetProperty(ref selectedInventoryCount, value); }
        }

        public IAsyncRelayCommand DownloadInventoryCountCommand => new AsyncRelayCommand(DownloadInventoryCount);

        public IAsyncRelayCommand SelectionInventoryCountCommand => new AsyncRelayCommand(SelectionInventoryCount);

        public IAsyncRelayCommand LoadInitialDataCommand => new AsyncRelayCommand(LoadInitialData);

        public IAsyncRelayCommand RemoveInventoryCountCommand => new AsyncRelayCommand<ConteoCab>(RemoveInventoryCount);

        public IAsyncRelayCommand Listar_Click => new AsyncRelayCommand(ListarClick);

        public InventoryCountViewModel(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;

            InventoryCountList = new ObservableRangeCollection<ConteoCab>();

            // Both messages act on SelectedInventoryCount, so they are ignored while no count is
            // selected, as after opening one. The task list sends "ListarDatos" too: only the view
            // model of the page on screen answers it.
            WeakReferenceMessenger.Default.Register<NavigationMessage>(this, async (r, m) =>
            {
                if (m != null && m.Value == "InventoryCountItemTemplate" && SelectedInventoryCount != null)
                {
                    await SelectionInventoryCountCommand.ExecuteAsync("");
                }
                else if (m != null && m.Value == "ListarDatos" && SelectedInventoryCount != null && Shell.Current.CurrentPage?.BindingContext == this)
                {
                    Preferences.Set("TaskId", SelectedInventoryCount.IdTarea);
                    await Shell.Current.GoToAsync("ListarDatos");
                }
            });

            // After a count and its task are synced, the list is reloaded only when the sync
            // reports success. The busy flag is cleared either way, and an error is shown.
            WeakReferenceMessenger.Default.Register<SyncInventoryCountMessage>(this, async (r, m) =>
            {
                if (m.Value != null)
                {
                    try
                    {
                        IsBusy = true;
                        var result = await SyncWorkflow.SyncInventoryCountAndTask(dbService, m.Value.IdTarea, true, m.Value.IdConteoVs);
                        if (result)
                        {
                            await LoadInitialDataCommand.ExecuteAsync("");
                        }
                        IsBusy = false;
                    }
                    catch (Exception ex)
                    {
                        IsBusy = false;
                        await BaseToast.ShowAlert("Error al Sincronizar la informacion - " + ex.Message);
                    }
                }
            });
        }

        private async Task ListarClick()
        {
            await Shell.Current.GoToAsync("ListarDatos");
        }

        /// <summary>
        /// A null result keeps the current list. Otherwise its contents are replaced with one range
        /// add.
        /// </summary>
        private async Task LoadInitialData()
        {
            var newList = await dbService.GetInventoryCountList();

            if (newList != null)
            {
                InventoryCountList.Clear();
                InventoryCountList.AddRange(newList);
            }
        }

        /// <summary>
        /// Stores only the counts not already in the database, then reloads the list from the
        /// database, so it shows every local count and not just the downloaded ones. -1 is used for
        /// a company or warehouse that was never saved.
        /// </summary>
        private async Task DownloadInventoryCount()
        {
            try
            {

                IsBusy = true;

                int company = Preferences.Get("IdCompany", -1);
                int wareHouse = Preferences.Get("IdWarehouse", -1);

                // Cleared before the request, so a null API result leaves the list empty until the
                // next load.
                InventoryCountList.Clear();

                var results = await ApiService.GetInventoryCountList(company, wareHouse);

                if (results == null)
                {
                    IsBusy = false;
                    return;
                }

                await dbService.InsertOnlyNews(results.ToList());

                await LoadInitialDataCommand.ExecuteAsync("");

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await BaseToast.ShowAlert("Error al Sincronizar la informacion - " + ex.Message);
            }
        }

        /// <summary>
        /// A count with IdTarea 0 has no task yet. The next "CTT" number from the API becomes its
        /// task id, the count is saved with it, and a matching Tarea of type 1 is inserted. When
        /// the API returns nothing, the method ends without navigating or showing a message.
        /// </summary>
        private async Task SelectionInventoryCount()
        {
            bool continua = true;

            if (SelectedInventoryCount.IdTarea == 0)
            {
                int company = Preferences.Get("IdCompany", -1);
                int wareHouse = Preferences.Get("IdWarehouse", -1);
                var result = await ApiService.GetNumerator(company, "CTT");
                if (result != null && result.Any())
                {
                    SelectedInventoryCount.IdTarea = result.FirstOrDefault().Id;
                    await dbService.Update(SelectedInventoryCount);

                    Tarea tarea = new Tarea
                    {
                        IdTarea = result.FirstOrDefault().Id,
                        Descripcion = result.FirstOrDefault().Desc,
                        IdTipo = 1,
                        IdEmpresa = company,
                        IdDeposito = wareHouse,
                        IdConteoVs = SelectedInventoryCount.IdConteoVs,
                    };

                    await dbService.Insert(tarea);
                }
                else
                {
                    continua = false;
                }
            }

            if (continua)
            {
                // The preferences are written before the selection is cleared, because they read
                // from it.
                Preferences.Set("TaskId", SelectedInventoryCount.IdTarea);
                Preferences.Set("From", "InventoryCountPage");
                Preferences.Set("SerialNumber", SelectedInventoryCount.ConNroSerie);
                SelectedInventoryCount = null;
                await Shell.Current.GoToAsync("NewItemPage");
            }
        }

        /// <summary>
        /// Asks for confirmation first. A count without a task is deleted by its count id, while
        /// one with a task is removed together with that task by task id. The list is reloaded only
        /// after a delete.
        /// </summary>
        private async Task RemoveInventoryCount(ConteoCab item)
        {
            var answer = await BaseToast.ShowYesNoAlert("Desea Eliminar el Conteo seleccionado ?");

            if (answer)
            {
                if (item.IdTarea == 0)
                {
                    await dbService.BorrarConteo(item.IdConteoVs);
                }
                else
                {
                    await dbService.DeleteInventoryCountAndRelatedTask(item.IdTarea, true);
                }

                await LoadInitialDataCommand.ExecuteAsync("");
            }
        }
    }
}
