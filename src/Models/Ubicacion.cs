/*
 * Location parsed from the JSON fields Id, IdDep and Desc. Its id is text, and it carries no
 * SQLite attributes.
 */
using Newtonsoft.Json;

namespace ZenreDor.Models
{
    public class Ubicacion
    {
        [JsonProperty(PropertyName = "Id")]
        public string IdUbicacion { get; set; }

        [JsonProperty(PropertyName = "IdDep")]
        public int IdDeposito { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }
    }
}
