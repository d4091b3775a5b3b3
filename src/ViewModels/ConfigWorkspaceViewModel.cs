using CommunityToolkit.Mvvm.Input;
using MvvmHelpers;

namespace ZenreDor.ViewModels
{
    // PLACEHOLDER: being written (issue 5).
    public class ConfigWorkspaceViewModel : BaseViewModel
    {
        public IAsyncRelayCommand LoadDataCommand => new AsyncRelayCommand(() => Task.CompletedTask);
    }
}
