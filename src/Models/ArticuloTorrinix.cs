/*
 * Plain property bag without attributes, so serializers see the names unchanged.
 */
namespace ZenreDor.Models
{
    public class ArticuloTorrinix
    {
        public int Id { get; set; }
        public string Desc { get; set; }
        public string IdUbic { get; set; }
        public int StkAct { get; set; }
        public int StkRes { get; set; }
    }
}
