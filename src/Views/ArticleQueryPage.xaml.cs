/*
 * Builds the page's whole view tree in code, binding the code entry, option switches, lists and
 * busy indicator to binding-context properties named by string.
 */
namespace ZenreDor.Views;

using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using ZenreDor.Controls;

public partial class ArticleQueryPage : ContentPage
{
	/// <summary>
	/// Assigns both named fields, hence the MemberNotNull attributes; it requires the
	/// "BarraFondoColor" and "LabelMedium" application resources, since their indexer lookups and
	/// casts are unchecked.
	/// </summary>
	[MemberNotNull(nameof(ItemCodeEntry))]
	[MemberNotNull(nameof(CompanyInfoLabel))]
	private void InitializeComponent()
	{
		INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);

		ItemCodeEntry = new Entry();
		nameScope.RegisterName("ItemCodeEntry", ItemCodeEntry);
		if (ItemCodeEntry.StyleId == null)
			ItemCodeEntry.StyleId = "ItemCodeEntry";

		CompanyInfoLabel = new Label();
		nameScope.RegisterName("CompanyInfoLabel", CompanyInfoLabel);
		if (CompanyInfoLabel.StyleId == null)
			CompanyInfoLabel.StyleId = "CompanyInfoLabel";

		Title = "Consulta de Artículos";

		var optionsItem = new ToolbarItem();
		optionsItem.SetBinding(MenuItem.CommandProperty, "Opciones_Click");
		optionsItem.IconImageSource = new FontImageSource
		{
			FontFamily = "FAS",
			Glyph = "\uF142",
			Color = Colors.Black,
			Size = 18d
		};
		ToolbarItems.Add(optionsItem);

		var mainGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Auto)
			}
		};
		var scrollView = new ScrollView();

		var optionsFrame = new Frame { BorderColor = Colors.Black };
		Grid.SetRow(optionsFrame, 0);
		optionsFrame.SetBinding(VisualElement.IsVisibleProperty, "VerOpciones", BindingMode.TwoWay);
		optionsFrame.BackgroundColor = (Color)Application.Current!.Resources["BarraFondoColor"];

		var labelMedium = (Style)Application.Current.Resources["LabelMedium"];
		Label CreateOptionLabel(string text) => new Label
		{
			Text = text,
			Style = labelMedium,
			VerticalOptions = LayoutOptions.Center
		};

		var optionsGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Auto)
			},
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(new GridLength(50d)),
				new ColumnDefinition(GridLength.Auto),
				new ColumnDefinition(GridLength.Star)
			}
		};

		optionsGrid.Add(CreateOptionLabel("Parcial:"), 0, 0);

		var partialSwitch = new Switch();
		partialSwitch.SetBinding(VisualElement.IsEnabledProperty, "UsaParte");
		partialSwitch.SetBinding(Switch.IsToggledProperty, "IsParcial", BindingMode.TwoWay);
		optionsGrid.Add(partialSwitch, 1, 0);

		optionsGrid.Add(CreateOptionLabel("Stock Local:"), 3, 0);

		var localStockSwitch = new Switch();
		localStockSwitch.SetBinding(Switch.IsToggledProperty, "EncStkLocal", BindingMode.TwoWay);
		optionsGrid.Add(localStockSwitch, 4, 0);

		optionsGrid.Add(CreateOptionLabel("Pendiente:"), 0, 1);

		var pendingSwitch = new Switch();
		pendingSwitch.SetBinding(Switch.IsToggledProperty, "IsPending", BindingMode.TwoWay);
		optionsGrid.Add(pendingSwitch, 1, 1);

		optionsGrid.Add(CreateOptionLabel("Reservado:"), 3, 1);

		var reservedSwitch = new Switch();
		reservedSwitch.SetBinding(Switch.IsToggledProperty, "IsReserved", BindingMode.TwoWay);
		optionsGrid.Add(reservedSwitch, 4, 1);

		optionsFrame.Content = optionsGrid;
		mainGrid.Children.Add(optionsFrame);

		var contentGrid = new Grid
		{
			RowDefinitions =
			{
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Star),
				new RowDefinition(GridLength.Star)
			}
		};
		Grid.SetRow(contentGrid, 1);

		var queryStack = new VerticalStackLayout { Margin = new Thickness(10d), Spacing = 5d };
		Grid.SetRow(queryStack, 0);

		Grid.SetColumn(ItemCodeEntry, 1);
		ItemCodeEntry.FontSize = Device.GetNamedSize(NamedSize.Medium, ItemCodeEntry.GetType());
		ItemCodeEntry.SetBinding(Entry.TextProperty, "IdItem", BindingMode.TwoWay);
		ItemCodeEntry.Placeholder = "Codigo de articulo";
		ItemCodeEntry.SetBinding(Entry.ReturnCommandProperty, "QueryStockItemCommand");
		queryStack.Children.Add(ItemCodeEntry);

		var itemArea = new VerticalStackLayout();
		Grid.SetRow(itemArea, 2);
		itemArea.SetBinding(VisualElement.IsVisibleProperty, "ShowItemArea");

		var originalItemLabel = new Label { Style = labelMedium };
		originalItemLabel.SetBinding(Label.TextProperty, "ArticuloOriginal");
		originalItemLabel.MaxLines = 3;
		itemArea.Children.Add(originalItemLabel);

		var descriptionLabel = new Label { Style = labelMedium };
		descriptionLabel.SetBinding(Label.TextProperty, "Description");
		descriptionLabel.MaxLines = 3;
		itemArea.Children.Add(descriptionLabel);

		var priceLabel = new Label { Style = labelMedium };
		priceLabel.SetBinding(Label.TextProperty, "Price");
		itemArea.Children.Add(priceLabel);

		var imageGrid = new Grid
		{
			ColumnSpacing = 5d,
			ColumnDefinitions =
			{
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)
			}
		};

		var itemImage = new Image
		{
			WidthRequest = 150d,
			HeightRequest = 150d,
			Aspect = Aspect.AspectFit
		};
		itemImage.SetBinding(Image.SourceProperty, "CurrentIma");
		imageGrid.Children.Add(itemImage);

		var partsList = new ListView();
		partsList.SetBinding(VisualElement.IsVisibleProperty, "ListaPartes");
		Grid.SetColumn(partsList, 1);
		partsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "FilterList");
		partsList.SetBinding(ListView.SelectedItemProperty, "SelectedFilter");
		partsList.SelectionMode = ListViewSelectionMode.Single;
		partsList.RowHeight = 65;
		var filterListTemplate = new FilterListTemplate { root = this };
		partsList.ItemTemplate = new DataTemplate(filterListTemplate.LoadDataTemplate);
		imageGrid.Children.Add(partsList);

		itemArea.Children.Add(imageGrid);

		var itemsView = new CollectionView
		{
			BackgroundColor = Colors.Transparent,
			Margin = new Thickness(0d, 20d, 0d, 0d)
		};
		itemsView.SetBinding(ItemsView.ItemsSourceProperty, "FilteredItems");
		itemsView.SelectionMode = SelectionMode.Single;
		itemsView.HeightRequest = 240d;
		var filteredItemsTemplate = new FilteredItemsTemplate { root = this };
		itemsView.ItemTemplate = new DataTemplate(filteredItemsTemplate.LoadDataTemplate);
		itemArea.Children.Add(itemsView);

		queryStack.Children.Add(itemArea);

		var loadingView = new LoadingView();
		Grid.SetRow(loadingView, 3);
		loadingView.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
		loadingView.Margin = new Thickness(0d, 20d);
		loadingView.HorizontalOptions = LayoutOptions.Center;
		loadingView.VerticalOptions = LayoutOptions.Center;
		queryStack.Children.Add(loadingView);

		contentGrid.Children.Add(queryStack);
		mainGrid.Children.Add(contentGrid);

		Grid.SetRow(CompanyInfoLabel, 2);
		CompanyInfoLabel.VerticalOptions = LayoutOptions.End;
		CompanyInfoLabel.HorizontalOptions = LayoutOptions.Center;
		mainGrid.Children.Add(CompanyInfoLabel);

		scrollView.Content = mainGrid;
		Content = scrollView;
	}
}
