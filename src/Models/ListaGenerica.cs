/*
 * Two plain shapes: a row of seven string fields named by position, and an empty class with no
 * members.
 */
namespace ZenreDor.Models
{
    public class ListaGenerica
    {
        public string Campo1 { get; set; }
        public string Campo2 { get; set; }
        public string Campo3 { get; set; }
        public string Campo4 { get; set; }
        public string Campo5 { get; set; }
        public string Campo6 { get; set; }
        public string Campo7 { get; set; }
    }

    public class RespGenerica
    {
    }
}
