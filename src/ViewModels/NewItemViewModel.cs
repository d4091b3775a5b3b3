using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;

namespace ZenreDor.ViewModels
{
    // PLACEHOLDER: being written (issue 6).
    public class NewItemViewModel : BaseViewModel
    {
        public IAsyncRelayCommand LoadDataCommand => new AsyncRelayCommand(() => Task.CompletedTask);
    }
}
