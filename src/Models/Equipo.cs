/*
 * Equipment row, stored in SQLite by IdEquipo and parsed from the JSON fields Id, Desc and IdDep.
 * Its IdDeposito becomes the session warehouse when login picks this equipment.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Equipo
    {
        [PrimaryKey]
        [JsonProperty(PropertyName = "Id")]
        public int IdEquipo { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "IdDep")]
        public int IdDeposito { get; set; }

        public override string ToString()
        {
            return Descripcion;
        }
    }
}
