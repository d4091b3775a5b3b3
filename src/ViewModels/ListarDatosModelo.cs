/*
 * Shows what was recorded for the task whose id was saved under "TaskId": the serial numbers read
 * and the article reads, both taken from the local database. They appear in one list of two-column
 * rows, with a header row for each kind. EnProceso is raised around each database query and each
 * fill loop. TitLista names which kinds were found.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using System.Collections.ObjectModel;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;


namespace ZenreDor.ViewModels
{
    public class ListarDatosModelo : BaseViewModel
    {
        private bool verCampo2;
        private bool verCampo3;
        private bool verCampo4;
        private bool verCampo5;
        private bool verCampo6;
        private bool verCampo7;

        private readonly IDataBaseService dbService;

        private ObservableCollection<ListaGenerica> listaDatos;
        public ObservableCollection<ListaGenerica> ListaDatos
            {
                get { return listaDatos; }
                set { listaDatos = value; OnPropertyChanged(nameof(ListaDatos)); }
            }

        public List<RespGenerica> TitListado { get; set; }

        private string titLista;
        private bool enProceso;
        private bool verListaListado;

        public bool VerCampo2
        {
            get { return verCampo2; }
            set { SetProperty(ref verCampo2, value); }
        }
        public bool VerCampo3
        {
            get { return verCampo3; }
            set { SetProperty(ref verCampo3, value); }
        }
        public bool VerCampo4
        {
            get { return verCampo4; }
            set { SetProperty(ref verCampo4, value); }
        }
        public bool VerCampo5
        {
            get { return verCampo5; }
            set { SetProperty(ref verCampo5, value); }
        }
        public bool VerCampo6
        {
            get { return verCampo6; }
            set { SetProperty(ref verCampo6, value); }
        }
        public bool VerCampo7
        {
            get { return verCampo7; }
            set { SetProperty(ref verCampo7, value); }
        }
        public string TitLista
        {
            get { return titLista; }
            set { SetProperty(ref titLista, value); }
        }
        public bool EnProceso
        {
            get { return enProceso; }
            set { SetProperty(ref enProceso, value); }
        }
        public bool VerListaListado
        {
            get { return verListaListado; }
            set { SetProperty(ref verListaListado, value); }
        }

        public IAsyncRelayCommand CargoAlInicioCommand => new AsyncRelayCommand(CargoAlInicio);

        public ListarDatosModelo(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;
        }

        async Task CargoAlInicio()
        {
            await Task.Delay(500);
            await Iniciar();
        }

        private async Task Iniciar()
        {
            // -1 is used when no task id was saved.
            int idTarea = Preferences.Get("TaskId", -1);

            // Created on the first run and cleared on later ones, so each run rebuilds the list
            // instead of adding to it.
            if (ListaDatos == null)
            {
                ListaDatos = new ObservableCollection<ListaGenerica>();
            }
            else
            {
                ListaDatos.Clear();
            }

            EnProceso = true;

            var series = await dbService.GetSerialTaskListByTaskId(idTarea);

            EnProceso = false;

            if (series != null && series.Any())
            {
                TitLista = "Series Leidas";
                var encabezado = new ListaGenerica()
                {
                    Campo1 = "Articulo",
                    Campo2 = "Nro. Serie",
                };

                // The series block gets its header at position 0 and its rows from position 1, in
                // the order they were read.
                ListaDatos.Insert(0, encabezado);

                EnProceso = true;

                int x = 1;

                foreach (var item in series)
                {
                    var fila = new ListaGenerica()
                    {
                        Campo1 = item.IdArticulo,
                        Campo2 = item.Serie,
                    };

                    ListaDatos.Insert(x, fila);

                    x++;
                }

                EnProceso = false;
            }

            // Reads are queried even when series were found.
            EnProceso = true;

            var lecturas = await dbService.GetReadTaskListByTaskId(idTarea);

            EnProceso = false;

            if (lecturas != null && lecturas.Any())
            {
                // Any row here means series were added earlier, so the title names both kinds.
                // With no series the list is still empty at this point.
                if (ListaDatos.Any())
                {
                    TitLista = "Articulos y Series Leidos";
                }
                else
                {
                    TitLista = "Articulos Leidos";
                }

                var encabezado = new ListaGenerica()
                {
                    Campo1 = "Articulo",
                    Campo2 = "Lectura"
                };

                // Inserting the reads header at 0 and the rows from 1 puts the reads block above
                // the series block. With two series and one read, the list goes from "series
                // header, s1, s2" to "reads header, r1, series header, s1, s2".
                ListaDatos.Insert(0,encabezado);

                EnProceso = true;

                int x = 1;

                foreach (var item in lecturas)
                {
                    var fila = new ListaGenerica()
                    {
                        Campo1 = item.IdArticulo,
                        Campo2 = item.Lectura.ToString()
                    };

                    ListaDatos.Insert(x,fila);

                    x++;
                }

                EnProceso = false;
            }
        }
    }
}
