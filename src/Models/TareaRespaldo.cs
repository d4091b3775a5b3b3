/*
 * Holds one string, Dato, with no storage or JSON attributes.
 */
namespace ZenreDor.Models
{
    public class TareaRespaldo
    {
        public string Dato { get; set; }
    }
}
