/*
 * Task row stored in SQLite by IdTarea, naming its type, company, warehouse and IdConteoVs. The
 * last two properties are excluded from both the table and JSON, so they exist only on the loaded
 * object.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Tarea
    {
        [PrimaryKey]
        public int IdTarea { get; set; }

        public string Descripcion { get; set; }

        public int IdTipo { get; set; }

        public int IdEmpresa { get; set; }

        public int IdDeposito { get; set; }

        public int IdConteoVs { get; set; }

        /// <summary>
        /// Kept only in memory: filled by DataBaseService.GetTaskList.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public string TareaTipo { get; set; }

        [Ignore]
        [JsonIgnore]
        public int Lecturas { get; set; }
    }
}
