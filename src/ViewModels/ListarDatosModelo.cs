using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using System.Collections.ObjectModel;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;


namespace ZenreDor.ViewModels
{
    /// <summary>
    /// View model for the page that lists the serial numbers and item reads for the task whose id
    /// is stored in Preferences under "TaskId".
    /// </summary>
    public class ListarDatosModelo : BaseViewModel
    {
        private bool c2;
        private bool c3;
        private bool c4;
        private bool c5;
        private bool c6;
        private bool c7;

        private readonly IDataBaseService dbService;

        public ObservableCollection<ListaGenerica> Datos { get; private set; }
        public ObservableCollection<ListaGenerica> ListaDatos
            {
                get { return Datos; }
                set { Datos = value; OnPropertyChanged(nameof(ListaDatos)); }
            }

        public List<RespGenerica> TitListado { get; set; }

        private string titl;
        private bool proc;
        private bool verd;

        public bool VerCampo2
        {
            get { return c2; }
            set { SetProperty(ref c2, value); }
        }
        public bool VerCampo3
        {
            get { return c3; }
            set { SetProperty(ref c3, value); }
        }
        public bool VerCampo4
        {
            get { return c4; }
            set { SetProperty(ref c4, value); }
        }
        public bool VerCampo5
        {
            get { return c5; }
            set { SetProperty(ref c5, value); }
        }
        public bool VerCampo6
        {
            get { return c6; }
            set { SetProperty(ref c6, value); }
        }
        public bool VerCampo7
        {
            get { return c7; }
            set { SetProperty(ref c7, value); }
        }
        public string TitLista
        {
            get { return titl; }
            set { SetProperty(ref titl, value); }
        }
        public bool EnProceso
        {
            get { return proc; }
            set { SetProperty(ref proc, value); }
        }
        public bool VerListaListado
        {
            get { return verd; }
            set { SetProperty(ref verd, value); }
        }

        public IAsyncRelayCommand CargoAlInicioCommand => new AsyncRelayCommand(CargoAlInicio);

        public ListarDatosModelo(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;
        }

        async Task CargoAlInicio()
        {
            // The short delay is here before loading starts.
            await Task.Delay(500);
            await Iniciar();
        }

        private async Task Iniciar()
        {
            // -1 is used when no task id was stored, and it is passed to the queries unchanged.
            int IdTarea = Preferences.Get("TaskId", -1);

            if (ListaDatos == null)
            {
                ListaDatos = new ObservableCollection<ListaGenerica>();
            }
            else
            {
                ListaDatos.Clear();
            }

            EnProceso = true;

            var results = await dbService.GetSerialTaskListByTaskId(IdTarea);

            EnProceso = false;

            if (results != null && results.Any())
            {
                TitLista = "Series Leidas";
                var campo = new ListaGenerica()
                {
                    Campo1 = "Articulo",
                    Campo2 = "Nro. Serie",
                };

                // Each block starts with a header row at index 0, followed by its data rows from
                // index 1 in the order they were returned.
                ListaDatos.Insert(0, campo);

                EnProceso = true;

                int x = 1;

                foreach (var item in results)
                {
                    var campo1 = new ListaGenerica()
                    {
                        Campo1 = item.IdArticulo,
                        Campo2 = item.Serie,
                    };

                    ListaDatos.Insert(x, campo1);

                    x++;
                }

                EnProceso = false;
            }

            EnProceso = true;

            var results1 = await dbService.GetReadTaskListByTaskId(IdTarea);

            EnProceso = false;

            if (results1 != null && results1.Any())
            {
                // The list is non-empty here only if serials were added above, which is why the
                // title then mentions both.
                if (ListaDatos.Any())
                {
                    TitLista = "Articulos y Series Leidos";
                }
                else
                {
                    TitLista = "Articulos Leidos";
                }

                var campo = new ListaGenerica()
                {
                    Campo1 = "Articulo",
                    Campo2 = "Lectura"
                };

                // The reads block is inserted at the top, so it appears above any serials block.
                // For example, 2 reads and 3 serials give a read header, 2 reads, a serial header,
                // then 3 serials.
                ListaDatos.Insert(0,campo);

                EnProceso = true;

                int x = 1;

                foreach (var item in results1)
                {
                    var campo1 = new ListaGenerica()
                    {
                        Campo1 = item.IdArticulo,
                        Campo2 = item.Lectura.ToString()
                    };

                    ListaDatos.Insert(x,campo1);

                    x++;
                }

                EnProceso = false;
            }
        }
    }
}
