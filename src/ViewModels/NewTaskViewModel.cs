/*
 * Backs a form that creates a local task. At construction it loads the task types from the local
 * database into a list. On AddTaskCommand it builds a task from the selected type, the entered
 * description, and the company and warehouse from preferences. The task id comes from the API
 * numerator for code "CTT", and the task is inserted into the local database before navigating
 * back.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;

namespace ZenreDor.ViewModels
{
    public class NewTaskViewModel : BaseViewModel
    {
        string description;
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        TareaTipo selectedTaskType;
        public TareaTipo SelectedTaskType
        {
            get => selectedTaskType;
            set => SetProperty(ref selectedTaskType, value);
        }

        ObservableRangeCollection<TareaTipo> taskTypeList;
        public ObservableRangeCollection<TareaTipo> TaskTypeList
        {
            get => taskTypeList;
            set => SetProperty(ref taskTypeList, value);
        }

        public IAsyncRelayCommand AddTaskCommand => new AsyncRelayCommand(AddTask);
        readonly IDataBaseService dbService;

        public NewTaskViewModel( IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;
            // The collection is created before loading, so the types are added to the same
            // instance the view binds to.
            TaskTypeList = new ObservableRangeCollection<TareaTipo>();
            LoadInitialData();
        }

        private async void LoadInitialData()
        {
            var types = await dbService.GetTaskTypeList();

            if (types != null)
                TaskTypeList.AddRange(types);
        }

        async Task AddTask()
        {
            IsBusy = true;

            // Missing preferences yield -1 for both ids, which are stored in the task unchanged.
            int company = Preferences.Get("IdCompany", -1);
            int wareHouse = Preferences.Get("IdWarehouse", -1);

            try
            {
                if (SelectedTaskType == null)
                {
                    await BaseToast.ShowAlert("Falta Seleccionar el Tipo de Tarea");
                    IsBusy = false;
                    return;
                }

                // If the API returns no numerator, the method only clears IsBusy, with no message
                // and no task saved.
                var numerators = await ApiService.GetNumerator(company, "CTT");
                if (numerators != null && numerators.Any())
                {
                    Tarea newTask = new Tarea()
                    {
                        IdTarea = numerators.FirstOrDefault().Id,
                        Descripcion = Description,
                        IdTipo = SelectedTaskType.Id,
                        IdEmpresa = company,
                        IdDeposito = wareHouse,
                    };

                    await dbService.Insert(newTask);

                    IsBusy = false;

                    // Navigating ".." returns to the previous page only after the insert has
                    // completed.
                    await Shell.Current.GoToAsync("..");
                }
                else
                    IsBusy =false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await BaseToast.ShowAlert("Error al Sincronizr la informacion - " + ex.Message);
            }
        }
    }
}
