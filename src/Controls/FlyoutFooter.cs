namespace ZenreDor.Controls
{
    /// <summary>
    /// Bottom of the side menu: the app's version.
    /// </summary>
    public class FlyoutFooter : ContentView
    {
        public FlyoutFooter()
        {
            Padding = 20;
            Content = new Label { Text = "Version " + AppInfo.Current.VersionString, HorizontalOptions = LayoutOptions.Center };
        }
    }
}
