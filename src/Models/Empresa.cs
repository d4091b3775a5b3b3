/*
 * Company row, stored in SQLite keyed by IdEmpresa and read from the JSON fields Id and Desc;
 * pickers show its Descripcion.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Empresa
    {
        [PrimaryKey]
        [JsonProperty(PropertyName = "Id")]
        public int IdEmpresa { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }

        public override string ToString()
        {
            return Descripcion;
        }
    }
}
