/*
 * Pairs a filter name with an image source, both settable without any checks.
 */
namespace ZenreDor.Templates.Models
{
    public class FilterModel
    {
        public string FilterName { get; set; }
        public ImageSource Image { get; set; }
    }
}
