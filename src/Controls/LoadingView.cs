namespace ZenreDor.Controls
{
    /// <summary>
    /// Spinner shown over a page while its view model is busy.
    /// </summary>
    public class LoadingView : ContentView
    {
        public LoadingView()
        {
            Content = new VerticalStackLayout
            {
                Spacing = 10,
                Children =
                {
                    new ActivityIndicator { IsRunning = true, Color = Color.FromArgb("#512BD4") },
                    new Label { Text = "Cargando...", HorizontalOptions = LayoutOptions.Center }
                }
            };
        }
    }
}
