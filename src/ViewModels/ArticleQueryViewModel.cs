using MvvmHelpers;

namespace ZenreDor.ViewModels
{
    // PLACEHOLDER: being written (issue 7).
    public class ArticleQueryViewModel : BaseViewModel
    {
    }
}
