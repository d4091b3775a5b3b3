/*
 * Simple pair of an integer Id and a Desc string, with no attributes.
 */
namespace ZenreDor.Services.Models
{
    public class NumeratorModel
    {
        public int Id { get; set; }
        public string Desc { get; set; }
    }
}
