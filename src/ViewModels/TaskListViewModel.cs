/*
 * Shows the tasks kept in the local database and reacts to two messages registered in the
 * constructor. NavigationMessage opens the selected task or navigates to ListarDatos.
 * SyncTaskMessage syncs one task's inventory count through SyncWorkflow and reloads the list when
 * that succeeds. Opening a task passes its data to the next page through Preferences rather than
 * navigation parameters. The list is refilled in place, so the view keeps the same bound
 * collection.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ZenreDor.Models;
using ZenreDor.Views;
using ZenreDor.Services;
using ZenreDor.Utils;
using CommunityToolkit.Mvvm.Messaging;
using ZenreDor.Messages;

namespace ZenreDor.ViewModels
{
    public class TaskListViewModel : BaseViewModel
    {
        #region Properties

        readonly IDataBaseService dbService;

        ObservableRangeCollection<Tarea> taskList;
        public ObservableRangeCollection<Tarea> TaskList
        {
            get => taskList;
            set => SetProperty(ref taskList, value);
        }

        Tarea selectedTask;
        public Tarea SelectedTask
        {
            get => selectedTask;
            set => SetProperty(ref selectedTask, value);
        }

        #endregion

        #region Commands

        public IAsyncRelayCommand AddTaskCommand => new AsyncRelayCommand(AddTask);
        public IAsyncRelayCommand SelectionTaskCommand => new AsyncRelayCommand(SelectionTask);
        public IAsyncRelayCommand RemoveTaskCommand => new AsyncRelayCommand<Tarea>(RemoveTask);
        public IAsyncRelayCommand LoadInitialDataCommand => new AsyncRelayCommand(LoadInitialData);
        public IAsyncRelayCommand Listar_Click => new AsyncRelayCommand(ListarClick);
        
        #endregion

        #region Methods

        public TaskListViewModel( IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;

            TaskList = new ObservableRangeCollection<Tarea>();

            // Registered with this instance as recipient, so the handler runs for each
            // NavigationMessage sent while the registration lasts.
            WeakReferenceMessenger.Default.Register<NavigationMessage>(this, async (r, m) =>
            {
                if (m != null)
                {
                    // Both act on the selected task, so they are ignored while none is selected,
                    // as after opening one.
                    if (m.Value == "NewTaskItemTemplate" && SelectedTask != null)
                    {
                        await SelectionTaskCommand.ExecuteAsync("");
                    }
                    else if (m.Value == "ListarDatos" && SelectedTask != null && Shell.Current.CurrentPage?.BindingContext == this)
                    {
                        // Requires a selected task, whose id is handed to the next page through
                        // preferences. The count list sends "ListarDatos" too: only the view model
                        // of the page on screen answers it.
                        Preferences.Set("TaskId", SelectedTask.IdTarea);
                        await Shell.Current.GoToAsync("ListarDatos");
                    }
                }
            });

            WeakReferenceMessenger.Default.Register<SyncTaskMessage>(this, async (r, m) =>
            {
                // The message value carries the task id and count id; a null value is ignored.
                if (m.Value != null)
                {
                    IsBusy = true;

                    bool res = await SyncWorkflow.SyncInventoryCountAndTask(dbService, m.Value.IdTarea, false, m.Value.IdConteoVs);

                    // The list is reloaded only when the sync reports success, and IsBusy is
                    // cleared in both cases.
                    if (res)
                    {
                        await LoadInitialDataCommand.ExecuteAsync("");
                    }

                    IsBusy = false;
                }
            });
        }

        async Task ListarClick()
        {
            // Unlike the ListarDatos message, this navigates without storing a TaskId first.
            await Shell.Current.GoToAsync("ListarDatos");
        }

        async Task AddTask()
        {
            await Shell.Current.GoToAsync(nameof(NewTaskPage));
        }

        async Task SelectionTask()
        {
            // The preferences are written from SelectedTask before it is cleared, since it is null
            // afterwards. These four values are all this method passes on before navigating to
            // NewItemPage.
            Preferences.Set("TaskId", SelectedTask.IdTarea);
            Preferences.Set("From", "TaskListPage");
            Preferences.Set("SerialNumber", false);
            Preferences.Set("Lecturas", SelectedTask.Lecturas);

            SelectedTask = null;
            await Shell.Current.GoToAsync(nameof(NewItemPage));
        }

        async Task RemoveTask(Tarea item)
        {
            // Nothing is deleted unless the user presses Aceptar. The task and its inventory count
            // are deleted together, then the list is reloaded.
            bool delete = await BaseToast.ShowYesNoAlert("Desea Eliminar la Tarea seleccionada ?");

            if (delete)
            {
                await dbService.DeleteInventoryCountAndRelatedTask(item.IdTarea, false);
                await LoadInitialDataCommand.ExecuteAsync("");
            }
        }

        private async Task LoadInitialData()
        {
            // A null result leaves the current list untouched; otherwise it is cleared and
            // refilled in the same collection.
            IEnumerable<Tarea> tasks = await dbService.GetTaskList();

            if (tasks != null)
            {
                TaskList.Clear();
                TaskList.AddRange(tasks);
            }
        }

        #endregion
    }
}
