/*
 * Runs the configuration flow. LoadData fills the URL history from preferences and the company and
 * equipment lists from the local store. Sincronizar downloads six configuration tables, replaces
 * the local ones only when all six arrived, records the URL and reloads. Login checks the choice,
 * writes the session preferences, calls Sistema.ValidarLicencia, tells AppShell to refresh and
 * opens the stock query page. Login reads only local tables, so it depends on an earlier sync.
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
    /// First screen: downloads the configuration from the web service and stores the session
    /// (company, equipment and its warehouse) the other screens read from preferences.
    /// </summary>
    public class ConfigWorkspaceViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// Shared store: Sincronizar writes it, and LoadData and Login read it.
        /// </summary>
        readonly IDataBaseService dbService;

        string url;
        public string Url
        {
            get => url;
            // onChanged raises HabSinc, so the sync button follows every change of Url.
            set => SetProperty(ref url, value, onChanged: () => OnPropertyChanged(nameof(HabSinc)));
        }

        // Sync is enabled as soon as there is a URL, typed or chosen. Read-only: the page's TwoWay binding
        // on the button's IsEnabled would otherwise write back the false it takes while a sync runs.
        public bool HabSinc => !string.IsNullOrEmpty(Url);

        /// <summary>
        /// Device id shown on the page, read again on each LoadData.
        /// </summary>
        string androidID;
        public string AndroidID
        {
            get => androidID;
            set => SetProperty(ref androidID, value);
        }

        /// <summary>
        /// URL history, rebuilt from the ListaUrlIp preference by each LoadData.
        /// </summary>
        ObservableRangeCollection<string> listaUrlIp;
        public ObservableRangeCollection<string> ListaUrlIp
        {
            get => listaUrlIp;
            set => SetProperty(ref listaUrlIp, value);
        }

        string listaUrlIpSelectItem;
        public string ListaUrlIpSelectItem
        {
            get => listaUrlIpSelectItem;
            set => SetProperty(ref listaUrlIpSelectItem, value);
        }

        /// <summary>
        /// Exactly one of the picker and the free entry shows: the picker once any URL has been
        /// saved, the entry otherwise.
        /// </summary>
        bool verUrlIpPicker;
        public bool VerUrlIpPicker
        {
            get => verUrlIpPicker;
            set => SetProperty(ref verUrlIpPicker, value);
        }

        bool verUrlIpEntry;
        public bool VerUrlIpEntry
        {
            get => verUrlIpEntry;
            set => SetProperty(ref verUrlIpEntry, value);
        }

        /// <summary>
        /// Refilled in place by LoadData, so bindings keep the same collection instance.
        /// </summary>
        ObservableRangeCollection<Empresa> companyList;
        public ObservableRangeCollection<Empresa> CompanyList
        {
            get => companyList;
            set => SetProperty(ref companyList, value);
        }

        Empresa selectedCompany;
        public Empresa SelectedCompany
        {
            get => selectedCompany;
            set => SetProperty(ref selectedCompany, value);
        }

        ObservableRangeCollection<Equipo> equipmentList;
        public ObservableRangeCollection<Equipo> EquipmentList
        {
            get => equipmentList;
            set => SetProperty(ref equipmentList, value);
        }

        /// <summary>
        /// Its IdDeposito becomes the session warehouse at login.
        /// </summary>
        Equipo selectedEquipment;
        public Equipo SelectedEquipment
        {
            get => selectedEquipment;
            set => SetProperty(ref selectedEquipment, value);
        }

        #endregion

        #region Commands

        public IAsyncRelayCommand LoadDataCommand => new AsyncRelayCommand(LoadData);
        /// <summary>
        /// Runs when the picker's selection changes and copies the chosen address into Url.
        /// </summary>
        public IAsyncRelayCommand ListaUrlIpSelecIndexChagCommand => new AsyncRelayCommand(ListaUrlIpSelecIndexChag);
        public IAsyncRelayCommand Sincronizar_Click => new AsyncRelayCommand(Sincronizar);
        public IAsyncRelayCommand LoginCommand => new AsyncRelayCommand(Login);
        public IAsyncRelayCommand Salir_Click => new AsyncRelayCommand(Salir);

        #endregion

        #region Methods

        /// <summary>
        /// The collections are created here so that LoadData can call Clear and AddRange on them
        /// without null checks.
        /// </summary>
        public ConfigWorkspaceViewModel(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;

            ListaUrlIp = new ObservableRangeCollection<string>();
            CompanyList = new ObservableRangeCollection<Empresa>();
            EquipmentList = new ObservableRangeCollection<Equipo>();
        }

        async Task LoadData()
        {
            AndroidID = Sistema.ObtenerIdEquipoAndroid();

            // The addresses that synced before are kept in one preference, separated by ';'.
            ListaUrlIp.Clear();
            // E.g. a stored "a;b;" gives two entries, because the empty piece after the last ';'
            // is dropped.
            ListaUrlIp.AddRange(Preferences.Get("ListaUrlIp", string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries));
            VerUrlIpPicker = ListaUrlIp.Count > 0;
            VerUrlIpEntry = !VerUrlIpPicker;

            CompanyList.Clear();
            // The lists come from the local tables that the last sync stored; before any sync they
            // can be empty.
            CompanyList.AddRange(await dbService.GetCompanyList());
            EquipmentList.Clear();
            EquipmentList.AddRange(await dbService.GetEquipmentList());

            // Read last: refilling the URL picker may clear its selection and with it Url.
            Url = Preferences.Get("url", string.Empty);
        }

        Task ListaUrlIpSelecIndexChag()
        {
            Url = ListaUrlIpSelectItem;
            return Task.CompletedTask;
        }

        async Task Sincronizar()
        {
            IsBusy = true;
            try
            {
                // Stored even if the sync later fails, so the next LoadData shows this address.
                Preferences.Set("url", Url);
                ApiService.UpdateURL();

                // The six requests run one after another, and nothing is written until all of them
                // have answered.
                var parameters = await ApiService.GetParameterList();
                var companies = await ApiService.GetCompanyList();
                var warehouses = await ApiService.GetWarehouseList();
                var companyWarehouses = await ApiService.GetCompanyWarehouseList();
                var taskTypes = await ApiService.GetTaskTypeList();
                var equipments = await ApiService.GetEquipmentList();

                // A null answer means no network: the local configuration is kept.
                if (parameters == null || companies == null || warehouses == null || companyWarehouses == null || taskTypes == null || equipments == null)
                {
                    IsBusy = false;
                    await BaseToast.ShowAlert("Sin Conexion de Red, no se pudo Sincronizar");
                    return;
                }

                // Replaces the stored configuration: the tables are cleared first, then refilled
                // from the six answers.
                await dbService.ClearConfigDB();
                await dbService.Insert(parameters.ToList());
                await dbService.Insert(companies.ToList());
                await dbService.Insert(warehouses.ToList());
                await dbService.Insert(companyWarehouses.ToList());
                await dbService.Insert(taskTypes.ToList());
                await dbService.Insert(equipments.ToList());

                // Append builds a new sequence and leaves ListaUrlIp unchanged; the preference is
                // the only place the history is kept, and LoadData below reads it back into the
                // picker.
                if (!ListaUrlIp.Contains(Url))
                    Preferences.Set("ListaUrlIp", string.Join(";", ListaUrlIp.Append(Url)));

                // Reloads the lists from the new tables and the URL history from the updated
                // preference.
                await LoadData();

                IsBusy = false;
                await BaseToast.ShowToast("Sincronizacion Finalizada");
            }
            catch (Exception ex)
            {
                // Any exception from the requests or the store ends here and is shown with its
                // message.
                IsBusy = false;
                await BaseToast.ShowAlert("Error al Sincronizar - " + ex.Message);
            }
        }

        async Task Login()
        {
            // Both are needed: the warehouse comes from the equipment, and the company id and name
            // from the company.
            if (SelectedCompany == null || SelectedEquipment == null)
            {
                await BaseToast.ShowAlert("Debe Seleccionar Empresa y Equipo");
                return;
            }

            // Readings of another warehouse must be synced before changing it.
            if (SelectedEquipment.IdDeposito != Preferences.Get("IdWarehouse", -1) && await dbService.HayTareasOtrosDep(true) != null)
            {
                await BaseToast.ShowAlert("Existen Tareas con Lecturas de otro Deposito, Sincronicelas antes de cambiar de Equipo");
                return;
            }

            // Both lookups use the equipment's warehouse. When no company warehouse row exists,
            // UbicWms is stored as -1.
            var warehouse = await dbService.GetWarehouseById(SelectedEquipment.IdDeposito);
            var companyWarehouse = await dbService.GetCompanyWarehouseByCompanyAndWarehouseId(SelectedCompany.IdEmpresa, SelectedEquipment.IdDeposito);
            // Parameter 1 is stored as NroClienteNad and passed to the license check.
            var nroCliente = (await dbService.GetParameterById(1)).Valor;

            // These keys form the session: ArticleQueryViewModel reads IdCompany, IdWarehouse and
            // IdStore, and Settings reads CompanyName and WarehouseName.
            Preferences.Set("IdCompany", SelectedCompany.IdEmpresa);
            Preferences.Set("CompanyName", SelectedCompany.Descripcion);
            Preferences.Set("IdEquipment", SelectedEquipment.IdEquipo);
            Preferences.Set("IdWarehouse", SelectedEquipment.IdDeposito);
            Preferences.Set("WarehouseName", warehouse.Descripcion);
            Preferences.Set("IdStore", warehouse.IdTienda);
            Preferences.Set("UbicWms", companyWarehouse?.UbicWms ?? -1);
            Preferences.Set("NroClienteNad", nroCliente);

            // "CT" is the app's distribution code, the same one ApiService sends as TipoAplicacion.
            await Sistema.ValidarLicencia("CT", nroCliente);

            // Sent after the preferences are written, so AppShell sees the new session.
            WeakReferenceMessenger.Default.Send(new AppShellMessage());
            // The leading // makes this an absolute Shell route, which replaces the navigation
            // stack with the query page.
            await Shell.Current.GoToAsync("//ArticleQueryPage");
        }

        Task Salir()
        {
            // Closes the app without any further checks.
            Application.Current.Quit();
            return Task.CompletedTask;
        }

        #endregion
    }
}
