namespace ZenreDor.Controls
{
    /// <summary>
    /// Top of the side menu: the app's name.
    /// </summary>
    public class FlyoutHeader : ContentView
    {
        public FlyoutHeader()
        {
            Padding = 20;
            Content = new Label { Text = "ZenreDor", FontSize = 24, FontAttributes = FontAttributes.Bold };
        }
    }
}
