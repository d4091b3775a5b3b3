/*
 * Holds one key and value text pair, the row type grouped by ArticleQueryItemGroupModel.
 */
namespace ZenreDor.Templates.Models;

public class ArticleQueryItemModel
{
    public string Key { get; set; }
    public string Value { get; set; }
}
