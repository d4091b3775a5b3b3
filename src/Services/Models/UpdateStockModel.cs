/*
 * Groups integer identifiers with StkReal. IdArt is an int here, unlike the string article ids in
 * the other models.
 */
namespace ZenreDor.Services.Models
{
    public class UpdateStockModel
    {
        public int IdEmp { get; set; }
        public int IdDep { get; set; }
        public int IdEquipo { get; set; }
        public int IdArt { get; set; }
        public int StkReal { get; set; }
    }
}
