using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Parametro
    {
        [PrimaryKey]
        [JsonProperty(PropertyName = "Id")]
        public int IdParametro { get; set; }

        [JsonProperty(PropertyName = "Valor")]
        public string Valor { get; set; }

        /// <summary>
        /// Taken from Valor by DataBaseService.GetParameterById; kept only in memory.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public int InitialPos { get; set; }

        [Ignore]
        [JsonIgnore]
        public int Count { get; set; }
    }
}
