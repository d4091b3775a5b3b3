namespace ZenreDor.Controls
{
    /// <summary>
    /// Row of the parts list on ArticleQueryPage: a FilterModel's image and name.
    /// </summary>
    public class FilterListTemplate
    {
        public Page root { get; set; }

        public object LoadDataTemplate()
        {
            var image = new Image { WidthRequest = 60, HeightRequest = 60, Aspect = Aspect.AspectFit };
            image.SetBinding(Image.SourceProperty, "Image");

            var name = new Label { VerticalOptions = LayoutOptions.Center };
            name.SetBinding(Label.TextProperty, "FilterName");

            return new ViewCell { View = new HorizontalStackLayout { Spacing = 5, Children = { image, name } } };
        }
    }
}
