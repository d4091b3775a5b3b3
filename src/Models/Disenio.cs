/*
 * Plain pair of an integer id and a description text.
 */
namespace ZenreDor.Models
{
    public class Disenio
    {
        public int IdDis { get; set; }
        public string Desc { get; set; }
    }
}
