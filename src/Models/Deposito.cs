/*
 * Defines two depot shapes: Deposito, stored as a sqlite-net table and shown by its description,
 * and DepositoEmp, a JSON-only record that pairs a depot with an IdEmpresa.
 */
using Newtonsoft.Json;
using SQLite;

namespace ZenreDor.Models
{
    public class Deposito
    {
        [PrimaryKey]
        [JsonProperty(PropertyName = "Id")]
        public int IdDeposito { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "IdTienda")]
        public int IdTienda { get; set; }

        /// <summary>
        /// Returning Descripcion lets controls that display items by their string show the name. A
        /// null Descripcion yields null.
        /// </summary>
        public override string ToString()
        {
            return Descripcion;
        }
    }

    public class DepositoEmp
    {
        /// <summary>
        /// DepositoEmp reads this value from the key IdDep rather than Id as in Deposito, so the
        /// two classes expect different JSON keys for the same property name.
        /// </summary>
        [JsonProperty(PropertyName = "IdDep")]
        public int IdDeposito { get; set; }

        [JsonProperty(PropertyName = "IdEmp")]
        public int IdEmpresa { get; set; }

        [JsonProperty(PropertyName = "Desc")]
        public string Descripcion { get; set; }

        [JsonProperty(PropertyName = "UbicWms")]
        public int UbicWms { get; set; }
    }
}
