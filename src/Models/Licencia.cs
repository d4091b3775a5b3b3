/*
 * Plain holder of an id, a description and a content string.
 */
namespace ZenreDor.Models
{
    public class Licencia
    {
        public string Id { get; set; }
        public string Descripcion { get; set; }
        public string Contenido { get; set; }
    }
}
