/*
 * Describes an article record that is deserialized from JSON with short keys and also stored as a
 * sqlite-net table keyed by IdArticulo. Most properties are integer identifiers, while NProveedor
 * is a long and UsaNroSerie is a flag.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Articulo
    {
        /// <summary>
        /// IdArticulo is a string primary key, so no two rows in the table can share the same
        /// value.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "Id")]
        public string IdArticulo { get; set; }

        [JsonProperty(PropertyName = "Des")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "Sec")]
        public int IdSeccion { get; set; }

        [JsonProperty(PropertyName = "Mar")]
        public int IdMarca { get; set; }

        [JsonProperty(PropertyName = "Pro")]
        public int IdProveedor { get; set; }

        [JsonProperty(PropertyName = "Tem")]
        public int IdTemporada { get; set; }

        [JsonProperty(PropertyName = "Gen")]
        public int IdGenero { get; set; }

        [JsonProperty(PropertyName = "Cla")]
        public int IdClase { get; set; }

        [JsonProperty(PropertyName = "Cat")]
        public int IdCategoria { get; set; }

        [JsonProperty(PropertyName = "Col")]
        public int Coleccion { get; set; }

        [JsonProperty(PropertyName = "Ser")]
        public bool UsaNroSerie { get; set; }

        [JsonProperty(PropertyName = "NPro")]
        public long NProveedor { get; set; }

        /// <summary>
        /// LecturaCantidad is excluded from both the table and the JSON, so it only holds a value
        /// set in memory and is zero whenever a record is read back or deserialized.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int LecturaCantidad { get; set; }
    }
}
