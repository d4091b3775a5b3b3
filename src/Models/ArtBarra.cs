/*
 * Maps the short JSON keys Art and Bar onto two string properties.
 */
using Newtonsoft.Json;

namespace ZenreDor.Models
{
    public class ArtBarra
    {
        [JsonProperty(PropertyName = "Art")]
        public string Articulo { get; set; }

        [JsonProperty(PropertyName = "Bar")]
        public string Barra { get; set; }
    }
}
