/*
 * Drives a label-printing screen: the user enters an article and a quantity, picks a label design
 * and a paired Bluetooth printer, and the label text fetched from the API is sent to that printer.
 * IrCantValArt and IrImprimir check each entry in turn. They send ImpresionEtiquetaMessage values
 * ("Art", "Cant", "Imp") to tell the view which step comes next. LoadData resets the entries and
 * fills the design list and then the printer lists, which ImprimirCPCLClick reads.
 * RealizaImpresionDesdePagina then turns the selected printer name back into a device by its
 * position in ListaBT.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using InTheHand.Net.Sockets;
using MvvmHelpers;
using System.Collections.ObjectModel;
using ZenreDor.Messages;
using ZenreDor.Models;
using ZenreDor.Services;
using ZenreDor.Utils;

namespace ZenreDor.ViewModels
{
    public class ImpresionEtiquetaViewModel : BaseViewModel
    {
        private readonly IDataBaseService dbService;

        /// <summary>
        /// Null until the first print assigns a new client. It is also passed to the printer
        /// search, so a search receives whichever client the last print left here.
        /// </summary>
        private BluetoothClient dispositivoBluetooth;

        /// <summary>
        /// Designs last loaded from the API, used here only to build the strings in ListaDis.
        /// </summary>
        private IEnumerable<Disenio> disenio;

        private string listaDisSelectItem;
        private string listaBTNomSelectItem;
        private BluetoothDeviceInfo listaBTSelectItem;

        private string idArt;
        private string dArt;
        private string lect;

        private ObservableCollection<string> listaDis;
        /// <summary>
        /// Design entries in the form "IdDis - Desc". The number before the first dash is parsed
        /// back into the design id when printing.
        /// </summary>
        public ObservableCollection<string> ListaDis 
            {
                get { return listaDis; }
                set 
                { 
                    listaDis = value; 
                    OnPropertyChanged(nameof(ListaDis)); 
                }
            }

        public string ListaDisSelectItem
        {
            get { return listaDisSelectItem; }
            set
            {
                listaDisSelectItem = value;
                OnPropertyChanged(nameof(ListaDisSelectItem));
            }
        }

        private ObservableCollection<string> listaBTNom;
        /// <summary>
        /// Printer names prefixed with a 1-based position, for example "2 - name". That position
        /// indexes ListaBT, so both lists must be filled from the same device list in the same
        /// order.
        /// </summary>
        public ObservableCollection<string> ListaBTNom
            {
                get { return listaBTNom; }
                set
                {
                    listaBTNom = value;
                    OnPropertyChanged(nameof(ListaBTNom));
                }
            }

        public string ListaBTNomSelectItem 
        {
            get { return listaBTNomSelectItem; }
            set
            {
                listaBTNomSelectItem = value;
                OnPropertyChanged(nameof(ListaBTNomSelectItem));
            }
        }

        private ObservableCollection<BluetoothDeviceInfo> listaBT;
        /// <summary>
        /// Paired devices in the order the search returned them. The selection here is overwritten
        /// at print time from ListaBTNomSelectItem.
        /// </summary>
        public ObservableCollection<BluetoothDeviceInfo> ListaBT
            {
                get { return listaBT; }
                set
                {
                    listaBT = value;
                    OnPropertyChanged(nameof(ListaBT));
                }
            }

        public BluetoothDeviceInfo ListaBTSelectItem
        {
            get { return listaBTSelectItem; }
            set
            {
                listaBTSelectItem = value;
                OnPropertyChanged(nameof(ListaBTSelectItem));
            }
        }

        public string IdArticulo
        {
            get { return idArt; }
            set
            {
                SetProperty(ref idArt, value);
            }

        }

        public string DescArtic
        {
            get { return dArt; }
            set
            {
                SetProperty(ref dArt, value);
            }

        }
        /// <summary>
        /// Kept as text so the entry can hold whatever was typed. IrImprimir and ImprimirCPCLClick
        /// parse it when they need a number.
        /// </summary>
        public string Cantidad
        {
            get { return lect; }
            set
            {
                SetProperty(ref lect, value);
            }

        }

        /// <summary>
        /// Each of these properties builds a new command on every read rather than caching one.
        /// </summary>
        public IAsyncRelayCommand ArticuloEnter => new AsyncRelayCommand(IrCantValArt);
        public IAsyncRelayCommand CantidadEnter => new AsyncRelayCommand(IrImprimir);

        public IAsyncRelayCommand LoadDataCommand => new AsyncRelayCommand(LoadData);

        public IAsyncRelayCommand ImprimirCPCL_Click => new AsyncRelayCommand(ImprimirCPCLClick);
        public IAsyncRelayCommand BuscarImpreBT_Click => new AsyncRelayCommand(BuscarImpreBTClick);



        public ImpresionEtiquetaViewModel(IDataBaseService dataBaseService)
        {
            dbService = dataBaseService;
        }

        /// <summary>
        /// Looks the typed id up in the local database. On a match, the stored id and description
        /// replace what was typed and the view moves to the quantity. Otherwise both entries are
        /// cleared and the view is sent back to the article.
        /// </summary>
        private async Task IrCantValArt()
        {
            Articulo articulo =  await dbService.GetItemById(IdArticulo, true);
            if (articulo == null)
            {
                await BaseToast.ShowAlert("No se encontro el Articulo " + IdArticulo);

                IdArticulo = string.Empty;
                DescArtic = string.Empty;

                WeakReferenceMessenger.Default.Send(new ImpresionEtiquetaMessage("Art"));
            }
            else
            {
                IdArticulo = articulo.IdArticulo;
                DescArtic = articulo.Descripcion;

                WeakReferenceMessenger.Default.Send(new ImpresionEtiquetaMessage("Cant"));
            }
        }

        /// <summary>
        /// Checks the entries before printing. Without an article the view returns to the article
        /// step. A quantity outside 0 to 9999 is reset to 1 and the view stays on the quantity; any
        /// other case sends "Imp".
        /// </summary>
        private async Task IrImprimir()
        {
            if (!string.IsNullOrEmpty(IdArticulo))
            {
                // Empty or non-numeric text is rejected like an out-of-range number. Zero passes
                // this check, but ImprimirCPCLClick rejects it later.
                if (!int.TryParse(Cantidad, out int cantidad) || cantidad > 9999 || cantidad < 0)
                {
                    await BaseToast.ShowAlert("Cantidad No Valida");

                    Cantidad = "1";

                    WeakReferenceMessenger.Default.Send(new ImpresionEtiquetaMessage("Cant"));
                }
                else
                {
                    WeakReferenceMessenger.Default.Send(new ImpresionEtiquetaMessage("Imp"));
                }
            }
            else
            {
                await BaseToast.ShowAlert("Falta Ingresar el Articulo");

                WeakReferenceMessenger.Default.Send(new ImpresionEtiquetaMessage("Art"));
            }
        }

        /// <summary>
        /// Resets the entries, then rebuilds the design list and reselects the design saved by the
        /// last print if it is still offered. Otherwise it falls back to the first entry, which is
        /// null for an empty list. A null result from the API leaves the design list as it was. The
        /// printer search runs inside the same try, so an error while loading designs skips it.
        /// </summary>
        private async Task LoadData()
        {
            IdArticulo = string.Empty;
            DescArtic = string.Empty;
            Cantidad = "1";

            try
            {
                // Holds the full "IdDis - Desc" text that ImprimirCPCLClick saves, so a match
                // needs both the id and the description unchanged. It is empty when nothing was
                // saved.
                string DisAnt = Preferences.Get("DisenioEtiqueta", "");

                disenio = await ApiService.ConsDisenioEtiqueta();
                if (disenio != null)
                {
                    if (ListaDis == null)
                    {
                        ListaDis = new ObservableCollection<string>();
                    }
                    else
                    {
                        ListaDis.Clear();
                    }

                    bool encontro = false;
                    foreach (Disenio di in disenio)
                    {
                        ListaDis.Add(di.IdDis + " - " + di.Desc);
                        if (DisAnt == di.IdDis + " - " + di.Desc)
                        {
                            encontro = true;
                        }
                    }
                    if (ListaDis != null)
                    {
                        if (encontro)
                        {
                            ListaDisSelectItem = DisAnt;
                        }
                        else
                        {
                            ListaDisSelectItem = ListaDis.FirstOrDefault();
                        }
                    }
                }

                await BuscarImpreBTClick();
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await BaseToast.ShowAlert("Error al Cargar Diseños " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the Bluetooth helper for the devices and fills ListaBT and ListaBTNom from the same
        /// list, selecting the first entry of each. A null list leaves both lists and their
        /// selections untouched.
        /// </summary>
        private async Task BuscarImpreBTClick()
            {
                try
                {
                    IsBusy = true;
                    List<BluetoothDeviceInfo> btList = await ImpresionBluetooth.ConsultaPermisosBluetooth(dispositivoBluetooth);
                    IsBusy = false;
                    if (btList != null)
                    {
                        if (ListaBT == null)
                        {
                            ListaBT = new ObservableCollection<BluetoothDeviceInfo>();
                        }
                        else
                        {
                            ListaBT.Clear();
                        }

                        if (ListaBTNom == null)
                        {
                            ListaBTNom = new ObservableCollection<string>();
                        }
                        else
                        {
                            ListaBTNom.Clear();
                        }

                        int x;
                        foreach (BluetoothDeviceInfo bt in btList)
                        {
                            ListaBT.Add(bt);
                        }
                        if (ListaBT != null)
                        {
                            ListaBTSelectItem = ListaBT.FirstOrDefault();
                        }

                        // Numbering starts at 1 so that RealizaImpresionDesdePagina can subtract 1
                        // to get the ListaBT index. For example, three devices give "1 - A", "2 -
                        // B" and "3 - C".
                        x = 1;
                        foreach (BluetoothDeviceInfo bt in btList)
                        {
                            ListaBTNom.Add(x + " - " + bt.DeviceName);
                            x++;
                        }
                        if (ListaBTNom != null)
                        {
                            ListaBTNomSelectItem = ListaBTNom.FirstOrDefault();
                        }
                    }
                }
                catch (Exception ex)
                {
                    IsBusy = false;
                    await BaseToast.ShowAlert("Error al Cargar Datos " + ex.Message);
                }
            }

            /// <summary>
            /// Saves the chosen design before checking the printer and the entries, so it is
            /// remembered even when printing stops at a later check. The label text from the API is
            /// printed only when it is not null; a null result shows no message.
            /// </summary>
            private async Task ImprimirCPCLClick()
            {
            if (ListaDisSelectItem != null)
            {
                Preferences.Set("DisenioEtiqueta", ListaDisSelectItem);
                if (ListaBTSelectItem != null)
                {
                    // An empty quantity or text that is not a number is rejected like zero.
                    if (IdArticulo == null || IdArticulo == "" || Cantidad == null || Cantidad == ""
                            || !int.TryParse(Cantidad, out int cantidad) || cantidad <= 0)
                    {
                        await BaseToast.ShowAlert("Debe Ingresar Articulo y Cantidad");
                    }
                    else
                    {
                        IsBusy = true;
                        // The design id is the text before the first dash. "12 - Caja" gives "12
                        // ", which int.Parse accepts because surrounding spaces are allowed by
                        // default.
                        var etiqueta = await ApiService.CargarEtiqueta(int.Parse(ListaDisSelectItem.Split("-")[0]), IdArticulo, cantidad, 6);
                        IsBusy = false;
                        if (etiqueta != null)
                        {
                            await RealizaImpresionDesdePagina(etiqueta);
                        }
                    }
                }
                else
                {
                    await BaseToast.ShowAlert("Debe seleccionar Impresora");
                }
            }
            else
            {
                await BaseToast.ShowAlert("Debe Seleccionar Diseño");
            }
        }

            /// <summary>
            /// Sends the label text to the printer chosen in the name list. The leading number of
            /// ListaBTNomSelectItem picks the device: "2 - name" splits to "2 ", which gives index
            /// 1 in ListaBT, and that device becomes the selection.
            /// </summary>
            private async Task RealizaImpresionDesdePagina(string ticketDatos)
            {
                try
                {
                    if (ListaBT.Count == 0)
                    {
                        await BaseToast.ShowAlert("No hay ninguna impresora Bluetooth emparejada");
                    }
                    else
                    {
                        if (ListaBTSelectItem == null)
                        {
                            await BaseToast.ShowAlert("Debe seleccionar Impresora");
                        }
                        else
                        {
                            string[] espl = ListaBTNomSelectItem.Split("-");
                            ListaBTSelectItem = ListaBT[int.Parse(espl[0]) - 1];

                            var MacAdd = ListaBTSelectItem.DeviceAddress;
                            // Concatenating with an empty string turns a null address into "", so
                            // the empty check below also catches a device without an address.
                            string wcadena = "";
                            wcadena = wcadena + MacAdd;
                            var NomBT = ListaBTSelectItem.DeviceName.ToString();
                            if (string.IsNullOrEmpty(wcadena))
                            {
                                await BaseToast.ShowAlert("Debe seleccionar Impresora");
                            }
                            else
                            {
                                // A fresh client is made for each print and stays in the field
                                // afterwards.
                                dispositivoBluetooth = new BluetoothClient();
                                IsBusy = true;
                                // The helper reports a failure as false, and only that case shows
                                // the connection error. Exceptions go to the catch below.
                                if (await ImpresionBluetooth.RealizaImpresion(dispositivoBluetooth, MacAdd, ticketDatos))
                                    {
                                        IsBusy = false;
                                    }
                                    else
                                    {
                                        IsBusy = false;
                                        await BaseToast.ShowAlert("Error al establecer la conexión con el Dispositivo");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Clears the busy flag, which may have been set just before the print
                        // call.
                        IsBusy = false;
                        await BaseToast.ShowAlert("Error al Realizar Impresion " + ex.Message);
                    }
            }
    }
}
