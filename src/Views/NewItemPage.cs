/*
 * Stores the page's view model for its other partial members.
 */
using ZenreDor.ViewModels;

namespace ZenreDor.Views;

public partial class NewItemPage
{
    /// <summary>
    /// Null when the binding context is not a NewItemViewModel.
    /// </summary>
    private NewItemViewModel viewModel;
}
