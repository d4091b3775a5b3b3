/*
 * Task type row keyed by Id in SQLite; pickers and ToString show its Descripcion.
 */
using SQLite;

namespace ZenreDor.Models
{
    public class TareaTipo
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Descripcion { get; set; }

        public override string ToString()
        {
            return Descripcion;
        }
    }
}
