namespace ZenreDor.Views;

// PLACEHOLDER: being written (issue 6).
public partial class ListarDatos : ContentPage
{
}
