/*
 * Records readings for one task. LoadData reads the task id, origin and serial mode from
 * preferences and resets the form. An item code entered then does one of three things: it saves
 * one unit at once, asks for a quantity, or, for serial items in serial mode, waits for a serial
 * number. Each saved reading either updates the item's TareaLectura row or adds a TareaSerie row,
 * and ShowTotals then recomputes the same-item and task totals. Only LoadData sets the fields
 * taskId, from and serialMode, so it must run before the other commands.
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
    /// <summary>
    /// View model for reading items and serial numbers into the task stored in Preferences
    /// "TaskId", opened from an inventory count ("InventoryCountPage") or a task ("TaskListPage").
    /// Focus changes are asked of the page with NewItemMessage: "Item", "ItemVac", "Cantidad" and
    /// "NroSerie".
    /// </summary>
    public class NewItemViewModel : BaseViewModel
    {
        #region Properties

        readonly IDataBaseService dbService;

        /// <summary>
        /// Read once per LoadData; -1 when no task was chosen.
        /// </summary>
        int taskId;
        /// <summary>
        /// Name of the origin page; only "InventoryCountPage" changes how the sync runs.
        /// </summary>
        string from;
        /// <summary>
        /// Serial mode for the whole session: quantities are off, and serial items need one serial
        /// number per unit.
        /// </summary>
        bool serialMode;

        bool verOpciones;
        public bool VerOpciones
        {
            get => verOpciones;
            set => SetProperty(ref verOpciones, value);
        }

        /// <summary>
        /// Enables the quantity switch; false in serial mode.
        /// </summary>
        bool switchEnabled;
        public bool SwitchEnabled
        {
            get => switchEnabled;
            set => SetProperty(ref switchEnabled, value);
        }

        /// <summary>
        /// When true, Enter in the item field moves focus to the quantity field instead of saving.
        /// </summary>
        bool isCountEnabled;
        public bool IsCountEnabled
        {
            get => isCountEnabled;
            set => SetProperty(ref isCountEnabled, value);
        }

        string itemId;
        public string ItemId
        {
            get => itemId;
            set => SetProperty(ref itemId, value);
        }

        /// <summary>
        /// Quantity text, parsed only by NewCount.
        /// </summary>
        string count;
        public string Count
        {
            get => count;
            set => SetProperty(ref count, value);
        }

        /// <summary>
        /// Sign of the next reading: true adds, false subtracts.
        /// </summary>
        bool showPlus;
        public bool ShowPlus
        {
            get => showPlus;
            set => SetProperty(ref showPlus, value);
        }

        bool showItemArea;
        public bool ShowItemArea
        {
            get => showItemArea;
            set => SetProperty(ref showItemArea, value);
        }

        /// <summary>
        /// The last item read; in serial mode, the serial number is saved against it.
        /// </summary>
        Articulo lastItem;
        public Articulo LastItem
        {
            get => lastItem;
            set => SetProperty(ref lastItem, value);
        }

        /// <summary>
        /// Signed quantity of the last reading, or 1 for a serial number.
        /// </summary>
        int lecturaCantidad;
        public int LecturaCantidad
        {
            get => lecturaCantidad;
            set => SetProperty(ref lecturaCantidad, value);
        }

        bool showSerialNumberArea;
        public bool ShowSerialNumberArea
        {
            get => showSerialNumberArea;
            set => SetProperty(ref showSerialNumberArea, value);
        }

        string serialNumber;
        public string SerialNumber
        {
            get => serialNumber;
            set => SetProperty(ref serialNumber, value);
        }

        /// <summary>
        /// Expected serial number length, as text; an empty, non-numeric or zero value turns the
        /// check off.
        /// </summary>
        string serialNumberLenght;
        public string SerialNumberLenght
        {
            get => serialNumberLenght;
            set => SetProperty(ref serialNumberLenght, value);
        }

        /// <summary>
        /// Readings plus serial numbers of LastItem in this task.
        /// </summary>
        int sameItemCount;
        public int SameItemCount
        {
            get => sameItemCount;
            set => SetProperty(ref sameItemCount, value);
        }

        /// <summary>
        /// Whole-task total, as GetTotalInventoryCountByTaskId reports it.
        /// </summary>
        int totalInventory;
        public int TotalInventory
        {
            get => totalInventory;
            set => SetProperty(ref totalInventory, value);
        }

        #endregion

        #region Commands

        public IAsyncRelayCommand LoadDataCommand => new AsyncRelayCommand(LoadData);
        public IAsyncRelayCommand NewCountOrChangeFocusCommand => new AsyncRelayCommand(NewCountOrChangeFocus);
        public IAsyncRelayCommand NewCountCommand => new AsyncRelayCommand(NewCount);
        public IAsyncRelayCommand NewSerialNumberCountCommand => new AsyncRelayCommand(NewSerialNumberCount);
        public IAsyncRelayCommand SyncInventoryCountCommand => new AsyncRelayCommand(SyncInventoryCount);
        /// <summary>
        /// Only moves focus to the serial number field; nothing is saved.
        /// </summary>
        public IRelayCommand UpdateStockCommand => new RelayCommand(() => WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie")));
        public IRelayCommand ChangePlusStateCommand => new RelayCommand(() => ShowPlus = !ShowPlus);
        public IRelayCommand Opciones_Click => new RelayCommand(() => VerOpciones = !VerOpciones);

        #endregion

        #region Methods

        public NewItemViewModel(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;
        }

        async Task LoadData()
        {
            taskId = Preferences.Get("TaskId", -1);
            from = Preferences.Get("From", string.Empty);
            serialMode = Preferences.Get("SerialNumber", false);

            // The null check means a missing task leaves Title null instead of throwing.
            Title = (await dbService.GetTaskByTaskId(taskId))?.Descripcion;
            TotalInventory = await dbService.GetTotalInventoryCountByTaskId(taskId);

            // By default each reading counts one unit; in serial mode the quantity cannot be enabled.
            ShowSerialNumberArea = serialMode;
            IsCountEnabled = false;
            SwitchEnabled = !serialMode;
            ShowPlus = true;

            // Clears what the previous visit left, so each visit starts with an empty form.
            ItemId = string.Empty;
            Count = string.Empty;
            SerialNumber = string.Empty;
            LastItem = null;
            ShowItemArea = false;

            // Sent last, so the page focuses the item field once the form is reset.
            WeakReferenceMessenger.Default.Send(new NewItemMessage("Item"));
        }

        /// <summary>
        /// Runs on Enter in the item field (the scanner sends it after the code).
        /// </summary>
        async Task NewCountOrChangeFocus()
        {
            var item = await FindItem();
            if (item == null)
                return;

            // E.g. in serial mode, an item without the serial flag falls through to the quantity
            // branch or the one-unit branch.
            if (serialMode && item.UsaNroSerie)
            {
                LastItem = item;
                WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie"));
            }
            else if (IsCountEnabled)
            {
                WeakReferenceMessenger.Default.Send(new NewItemMessage("Cantidad"));
            }
            else
            {
                // With the quantity switch off, each scan counts one unit: e.g. three scans give
                // +3 when ShowPlus is on and -3 when it is off.
                await SaveReading(item, ShowPlus ? 1 : -1);
            }
        }

        /// <summary>
        /// Runs on Enter in the quantity field.
        /// </summary>
        async Task NewCount()
        {
            // E.g. "5" passes, while "0", "-2" or "abc" are refused and focus goes back to the
            // quantity field.
            if (!int.TryParse(Count, out int cantidad) || cantidad <= 0)
            {
                await BaseToast.ShowAlert("La cantidad debe ser un numero entero mayor que 0");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("Cantidad"));
                return;
            }

            // The item code is still in ItemId, so it is looked up again here.
            var item = await FindItem();
            if (item == null)
                return;

            // Cleared only after the item is found, so a missing item keeps the typed quantity.
            Count = string.Empty;
            // E.g. 5 with ShowPlus off saves -5.
            await SaveReading(item, ShowPlus ? cantidad : -cantidad);
        }

        /// <summary>
        /// Runs on Enter in the serial number field, for the item read before it (LastItem).
        /// </summary>
        async Task NewSerialNumberCount()
        {
            // Read and cleared first, so every path below, including a refusal, leaves the field
            // empty.
            string serie = SerialNumber;
            SerialNumber = string.Empty;

            // Also refuses when LastItem is null.
            if (LastItem?.UsaNroSerie != true)
            {
                await BaseToast.ShowAlert("Lea primero un articulo con numero de serie");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("ItemVac"));
                return;
            }

            if (string.IsNullOrEmpty(serie))
            {
                await BaseToast.ShowAlert("Ingrese el numero de serie");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie"));
                return;
            }

            // E.g. a length of "10" refuses an 8-character serial number; an empty length skips
            // the check.
            if (int.TryParse(SerialNumberLenght, out int largo) && largo > 0 && serie.Length != largo)
            {
                await BaseToast.ShowAlert($"El numero de serie debe tener {largo} caracteres");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie"));
                return;
            }

            // The same serial number may be read for different items, but only once per item in a
            // task.
            if (await dbService.GetSerialTaskByTaskIdAndItemId(taskId, LastItem.IdArticulo, serie) != null)
            {
                await BaseToast.ShowAlert($"El numero de serie {serie} ya fue leido para el articulo {LastItem.IdArticulo}");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie"));
                return;
            }

            await dbService.Insert(new TareaSerie
            {
                IdTarea = taskId,
                IdArticulo = LastItem.IdArticulo,
                Serie = serie,
                Lote = 0
            });

            // A serial reading always counts as one unit.
            LecturaCantidad = 1;
            await ShowTotals(LastItem);

            // Focus stays on the serial field, so the next serial number of the same item can be
            // read without scanning the item again.
            WeakReferenceMessenger.Default.Send(new NewItemMessage("NroSerie"));
        }

        async Task SyncInventoryCount()
        {
            IsBusy = true;

            // The count gives the IdConteoVs used to rebuild the task if it is missing from the database.
            var conteo = await dbService.GetInventoryCountByTaskId(taskId);
            // The flag is true only when the page was opened from the count page; when no count is
            // found, 0 is passed as IdConteoVs.
            await SyncWorkflow.SyncInventoryCountAndTask(dbService, taskId, from == "InventoryCountPage", conteo?.IdConteoVs ?? 0);

            IsBusy = false;
        }

        /// <summary>
        /// Looks up ItemId as a barcode, then as an item code. If neither is found, shows an alert
        /// and sends focus back to the emptied item field.
        /// </summary>
        async Task<Articulo> FindItem()
        {
            // An empty code skips the lookup and goes straight to the not-found alert.
            var item = string.IsNullOrEmpty(ItemId) ? null : await dbService.GetItemById(ItemId, true);

            if (item == null)
            {
                await BaseToast.ShowAlert("Articulo no encontrado");
                WeakReferenceMessenger.Default.Send(new NewItemMessage("ItemVac"));
            }

            return item;
        }

        /// <summary>
        /// Adds the quantity (negative when subtracting) to the item's reading in the task.
        /// </summary>
        async Task SaveReading(Articulo item, int cantidad)
        {
            // There is one TareaLectura per task and item: the first reading inserts it, and later
            // ones add to it, e.g. +1, +1 and -1 leave 1.
            var lectura = await dbService.GetReadTaskByTaskIdAndItemId(taskId, item.IdArticulo);

            if (lectura == null)
            {
                await dbService.Insert(new TareaLectura
                {
                    IdTarea = taskId,
                    IdArticulo = item.IdArticulo,
                    Lectura = cantidad,
                    Lote = 0
                });
            }
            else
            {
                lectura.Lectura += cantidad;
                await dbService.Update(lectura);
            }

            // Signed, so a subtraction shows as a negative number.
            LecturaCantidad = cantidad;
            await ShowTotals(item);

            // Only the item code is cleared; ShowPlus and the quantity switch keep their state for
            // the next read.
            ItemId = string.Empty;
            WeakReferenceMessenger.Default.Send(new NewItemMessage("ItemVac"));
        }

        /// <summary>
        /// Same item count: its reading plus its serial numbers in the task.
        /// </summary>
        async Task ShowTotals(Articulo item)
        {
            var lectura = await dbService.GetReadTaskByTaskIdAndItemId(taskId, item.IdArticulo);
            // All serial numbers of the task are loaded, then filtered by item below.
            var series = await dbService.GetSerialTaskListByTaskId(taskId);

            LastItem = item;
            // E.g. a reading of 3 plus two serial rows of the same item gives 5; the double
            // Lectura is cast to int.
            SameItemCount = (int)(lectura?.Lectura ?? 0) + series.Count(s => s.IdArticulo == item.IdArticulo);
            TotalInventory = await dbService.GetTotalInventoryCountByTaskId(taskId);
            ShowItemArea = true;
        }

        #endregion
    }
}
