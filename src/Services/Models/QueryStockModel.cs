/*
 * Row shape holding depot and article identifiers, three description strings, a double Stk, a
 * string Pre and an int Ori.
 */
namespace ZenreDor.Services.Models
{
    public class QueryStockModel
    {
        public int IdDep { get; set; }
        public string IdArt { get; set; }
        public string Des { get; set; }
        public string DesA { get; set; }
        public string DesT { get; set; }
        public double Stk { get; set; }
        public string Pre { get; set; }
        public int Ori { get; set; }
    }
}
