/*
 * One serial number read for an item in a task; each row counts as one unit. Id is generated by
 * SQLite and not serialized.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class TareaSerie
    {
        [PrimaryKey, AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }

        public int IdTarea { get; set; }

        public string IdArticulo { get; set; }

        public string Serie { get; set; }

        public int Lote { get; set; }
    }
}
