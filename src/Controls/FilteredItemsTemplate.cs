/*
 * Builds, in code, the view for one warehouse group of the stock query. It shows a bold name and,
 * below it, one two-column row for each entry of the group's List, with the key on the left and
 * the value right-aligned. LoadDataTemplate builds a new view on each call.
 */
namespace ZenreDor.Controls
{
    /// <summary>
    /// Row of the stock list on ArticleQueryPage: an ArticleQueryItemGroupModel's name over its
    /// key/value rows.
    /// </summary>
    public class FilteredItemsTemplate
    {
        public Page root { get; set; }

        public object LoadDataTemplate()
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, "Name");

            var rows = new VerticalStackLayout();
            // Each entry of the bound List gets its own child, built by the template below.
            rows.SetBinding(BindableLayout.ItemsSourceProperty, "List");
            BindableLayout.SetItemTemplate(rows, new DataTemplate(() =>
            {
                var key = new Label();
                key.SetBinding(Label.TextProperty, "Key");

                var value = new Label { HorizontalTextAlignment = TextAlignment.End };
                value.SetBinding(Label.TextProperty, "Value");
                Grid.SetColumn(value, 1);

                // The Star column takes whatever width the Auto column leaves after fitting the
                // value, so the value keeps its full width and the key takes the rest.
                return new Grid { ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Auto) }, Children = { key, value } };
            }));

            return new VerticalStackLayout { Padding = new Thickness(0, 5), Children = { name, rows } };
        }
    }
}
