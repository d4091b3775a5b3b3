/*
 * Holds a header record, keyed by IdConteoVs, that is deserialized from JSON and saved as a
 * sqlite-net table. Most properties come in matching Des and Has pairs (IdSecDes/IdSecHas,
 * NroProvDes/NroProvHas, ArtDescDes/ArtDescHas and so on), and the two members of each pair share
 * one type. SoloLeido and ConNroSerie are flags, and Lecturas lives only in memory.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class ConteoCab
    {
        /// <summary>
        /// The JSON key IdVs differs from the property name IdConteoVs, so payloads must use IdVs.
        /// Being the primary key, each value can appear only once in the table.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "IdVs")]
        public int IdConteoVs { get; set; }

        [JsonProperty(PropertyName = "IdTarea")]
        public int IdTarea { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "Comentario")]
        public string Comentario { get; set; }

        [JsonProperty(PropertyName = "SoloLeido")]
        public bool SoloLeido { get; set; }

        [JsonProperty(PropertyName = "ConNroSerie")]
        public bool ConNroSerie { get; set; }

        /// <summary>
        /// FecHasta is kept as a string, so no date parsing or validation happens on
        /// deserialization, and whatever text the payload sends is stored as it is.
        /// </summary>
        [JsonProperty(PropertyName = "FecHasta")]
        public string FecHasta { get; set; }

        [JsonProperty(PropertyName = "IdSecDes")]
        public int IdSecDes { get; set; }

        [JsonProperty(PropertyName = "IdSecHas")]
        public int IdSecHas { get; set; }

        /// <summary>
        /// This pair is long, matching Articulo.NProveedor, while the other Des/Has identifiers are
        /// int.
        /// </summary>
        [JsonProperty(PropertyName = "NroProvDes")]
        public long NroProvDes { get; set; }

        [JsonProperty(PropertyName = "NroProvHas")]
        public long NroProvHas { get; set; }

        [JsonProperty(PropertyName = "ArtDescDes")]
        public  string ArtDescDes { get; set; }

        [JsonProperty(PropertyName = "ArtDescHas")]
        public string ArtDescHas { get; set; }

        [JsonProperty(PropertyName = "IdMarcaDes")]
        public int IdMarcaDes { get; set; }

        [JsonProperty(PropertyName = "IdMarcaHas")]
        public int IdMarcaHas { get; set; }

        [JsonProperty(PropertyName = "IdTempDes")]
        public int IdTempDes { get; set; }

        [JsonProperty(PropertyName = "IdTempHas")]
        public int IdTempHas { get; set; }

        [JsonProperty(PropertyName = "IdGeneroDes")]
        public int IdGeneroDes { get; set; }

        [JsonProperty(PropertyName = "IdGeneroHas")]
        public int IdGeneroHas { get; set; }

        [JsonProperty(PropertyName = "IdClaseDes")]
        public int IdClaseDes { get; set; }

        [JsonProperty(PropertyName = "IdClaseHas")]
        public int IdClaseHas { get; set; }

        [JsonProperty(PropertyName = "IdCategDes")]
        public int IdCategDes { get; set; }

        [JsonProperty(PropertyName = "IdCategHas")]
        public int IdCategHas { get; set; }

        [JsonProperty(PropertyName = "IdColeccion")]
        public int IdColeccion { get; set; }

        /// <summary>
        /// Lecturas is neither stored nor serialized, so it starts at zero on every load and must
        /// be filled in memory.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int Lecturas { get; set; }
    }
}
