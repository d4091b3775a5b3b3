/*
 * Drives the stock query page. QueryStockItemCommand reads the session ids from preferences, asks
 * ApiService for stock rows and then for images, and fills the bindable properties the page shows.
 * The rows and images of the last query are kept in fields. FilterList mirrors the images one to
 * one, so choosing a part can regroup the rows without another call. IsBusy brackets each query,
 * and the option switches only shape the next request.
 */
using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;
using ZenreDor.Services;
using ZenreDor.Services.Models;
using ZenreDor.Templates.Models;
using ZenreDor.Utils;

namespace ZenreDor.ViewModels
{
    /// <summary>
    /// Stock query of one item: its description, price, image and parts, and its stock rows grouped
    /// by warehouse. Choosing a part narrows the rows and the image to that part.
    /// </summary>
    public class ArticleQueryViewModel : BaseViewModel
    {
        #region Properties

        // What the last query answered, kept to narrow by part.
        List<QueryStockModel> stockRows = new();
        /// <summary>
        /// Images of the last query, in FilterList order; SelectedFilter indexes into this list by
        /// position.
        /// </summary>
        List<ImageModel> images = new();

        /// <summary>
        /// The code typed or scanned; when it is empty, the query stops with an alert.
        /// </summary>
        string idItem;
        public string IdItem
        {
            get => idItem;
            set => SetProperty(ref idItem, value);
        }

        bool verOpciones;
        public bool VerOpciones
        {
            get => verOpciones;
            set => SetProperty(ref verOpciones, value);
        }

        bool usaParte;
        public bool UsaParte
        {
            get => usaParte;
            set => SetProperty(ref usaParte, value);
        }

        /// <summary>
        /// Sent to the stock request as "S" or "N".
        /// </summary>
        bool isParcial;
        public bool IsParcial
        {
            get => isParcial;
            set => SetProperty(ref isParcial, value);
        }

        /// <summary>
        /// Passed unchanged to the stock request.
        /// </summary>
        bool encStkLocal;
        public bool EncStkLocal
        {
            get => encStkLocal;
            set => SetProperty(ref encStkLocal, value);
        }

        /// <summary>
        /// When on, adds "P" to the fields string of the request.
        /// </summary>
        bool isPending;
        public bool IsPending
        {
            get => isPending;
            set => SetProperty(ref isPending, value);
        }

        /// <summary>
        /// When on, adds "R" to the fields string of the request.
        /// </summary>
        bool isReserved;
        public bool IsReserved
        {
            get => isReserved;
            set => SetProperty(ref isReserved, value);
        }

        bool showItemArea;
        public bool ShowItemArea
        {
            get => showItemArea;
            set => SetProperty(ref showItemArea, value);
        }

        /// <summary>
        /// Code of the row marked Ori == 1, or the typed code when no row is marked; images are
        /// requested for this code.
        /// </summary>
        string articuloOriginal;
        public string ArticuloOriginal
        {
            get => articuloOriginal;
            set => SetProperty(ref articuloOriginal, value);
        }

        string description;
        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        string price;
        public string Price
        {
            get => price;
            set => SetProperty(ref price, value);
        }

        ImageSource currentIma;
        public ImageSource CurrentIma
        {
            get => currentIma;
            set => SetProperty(ref currentIma, value);
        }

        /// <summary>
        /// True when more than one image came back, that is, when there are parts to choose from.
        /// </summary>
        bool listaPartes;
        public bool ListaPartes
        {
            get => listaPartes;
            set => SetProperty(ref listaPartes, value);
        }

        ObservableRangeCollection<FilterModel> filterList = new();
        public ObservableRangeCollection<FilterModel> FilterList
        {
            get => filterList;
            set => SetProperty(ref filterList, value);
        }

        FilterModel selectedFilter;
        public FilterModel SelectedFilter
        {
            get => selectedFilter;
            set
            {
                // SetProperty returns false when the same filter is chosen again, so nothing is
                // regrouped; a null selection is only stored.
                if (SetProperty(ref selectedFilter, value) && value != null)
                {
                    // FilterList is built in the same order as the images.
                    ImageModel part = images[FilterList.IndexOf(value)];
                    CurrentIma = value.Image;
                    // Without the part flag the rows are the whole item's, so they all stay.
                    var partRows = stockRows.Where(r => r.IdArt == part.Art).ToList();
                    // E.g. with rows for A (Ori 1), P1 and P2, choosing P1 keeps only P1's rows;
                    // if P1 has no rows, all rows stay.
                    FilteredItems.ReplaceRange(Group(partRows.Any() ? partRows : stockRows));
                }
            }
        }

        ObservableRangeCollection<ArticleQueryItemGroupModel> filteredItems = new();
        public ObservableRangeCollection<ArticleQueryItemGroupModel> FilteredItems
        {
            get => filteredItems;
            set => SetProperty(ref filteredItems, value);
        }

        #endregion

        #region Methods

        async Task QueryStockItem()
        {
            if (string.IsNullOrEmpty(IdItem))
            {
                await BaseToast.ShowAlert("Ingrese el codigo del articulo");
                return;
            }

            // Cleared before the not-found return and again at the end.
            IsBusy = true;

            // -1 when no login has stored the value; it is passed on as it is.
            int company = Preferences.Get("IdCompany", -1);
            int wareHouse = Preferences.Get("IdWarehouse", -1);
            int store = Preferences.Get("IdStore", -1);
            // Both switches on give "PR", only pending gives "P", and neither gives an empty
            // string.
            string fields = (IsPending ? "P" : "") + (IsReserved ? "R" : "");

            IEnumerable<QueryStockModel> rows = await ApiService.GetQueryStockItem(company, wareHouse, store, IdItem, fields, IsParcial ? "S" : "N", EncStkLocal);

            // A null answer and an empty one are both reported as not found, and the previous
            // result is hidden.
            if (rows == null || !rows.Any())
            {
                ShowItemArea = false;
                IsBusy = false;
                await BaseToast.ShowAlert("No se encontro el articulo " + IdItem);
                return;
            }

            stockRows = rows.ToList();
            // Description and price are read from the first row only.
            Description = stockRows[0].Des;
            Price = stockRows[0].Pre;
            // E.g. rows whose Ori 1 row has IdArt A make A the original, whatever code was typed.
            ArticuloOriginal = stockRows.FirstOrDefault(r => r.Ori == 1)?.IdArt ?? IdItem;
            FilteredItems.ReplaceRange(Group(stockRows));

            // A null image answer becomes an empty list, which leaves no image and no parts.
            images = (await ApiService.GetItemImage(company, store, ArticuloOriginal))?.ToList() ?? new();
            foreach (ImageModel image in images)
            {
                // The bytes are decoded once here; the factory below opens a new stream over them
                // each time it is called.
                byte[] bytes = Convert.FromBase64String(image.Ima ?? "");
                image.ImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
            }
            CurrentIma = images.FirstOrDefault()?.ImageSource;
            // Entry n of FilterList is built from images[n]; SelectedFilter relies on this order.
            FilterList.ReplaceRange(images.Select(i => new FilterModel { FilterName = i.Art + " - " + i.Des, Image = i.ImageSource }));
            // With a single image there is nothing to choose, so the parts list and the part flag
            // stay off.
            ListaPartes = FilterList.Count > 1;
            UsaParte = ListaPartes;

            ShowItemArea = true;
            IsBusy = false;
        }

        /// <summary>
        /// One group per warehouse; a part's rows carry the part code before the row type.
        /// </summary>
        static IEnumerable<ArticleQueryItemGroupModel> Group(IEnumerable<QueryStockModel> rows)
        {
            // Groups by DesA, keeping the first-seen order of groups and rows. E.g. a part row
            // with IdArt P1 and DesT T shows the key "P1 T", while an Ori 1 row shows only T.
            return rows.GroupBy(r => r.DesA).Select(g =>
            {
                var items = new ObservableRangeCollection<ArticleQueryItemModel>(g.Select(r => new ArticleQueryItemModel
                {
                    Key = r.Ori == 1 ? r.DesT : r.IdArt + " " + r.DesT,
                    Value = r.Stk.ToString()
                }));
                // ToList runs the query once, so the groups are not rebuilt each time they are
                // enumerated.
                return new ArticleQueryItemGroupModel(g.Key, items);
            }).ToList();
        }

        #endregion

        #region Commands

        public IAsyncRelayCommand QueryStockItemCommand => new AsyncRelayCommand(QueryStockItem);
        /// <summary>
        /// Shows or hides the option switches; the query does not read VerOpciones.
        /// </summary>
        public IRelayCommand Opciones_Click => new RelayCommand(() => VerOpciones = !VerOpciones);

        #endregion
    }
}
