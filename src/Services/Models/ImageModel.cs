/*
 * Carries Art, Des and Ima from JSON. ImageSource is skipped by the serializer and is set in code
 * for display.
 */
using Microsoft.Maui.Controls;
using Newtonsoft.Json;

namespace ZenreDor.Services.Models
{
    public class ImageModel
    {
        public string Art { get; set; }

        public string Des { get; set; }

        public string Ima { get; set; }

        [JsonIgnore]
        public ImageSource ImageSource
        { get; set; }
    }
}
