using MvvmHelpers;

namespace ZenreDor.Templates.Models;

/// <summary>
/// Bindable group of article query rows: the base list is what a grouped view enumerates, and it
/// starts with the same rows as List, the collection passed in by the caller.
/// </summary>
public class ArticleQueryItemGroupModel : List<ArticleQueryItemModel>
{
    public string Name { get; set; }
    public ObservableRangeCollection<ArticleQueryItemModel> List { get; set; }
    public ArticleQueryItemGroupModel(string name, ObservableRangeCollection<ArticleQueryItemModel> list) : base(list)
    {
        Name = name;
        List = list;
    }
}
