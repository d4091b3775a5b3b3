// Sustituto del servicio web del back-office de ZenreDor: las clases de los datos inventados que se leen de datos.json.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BackOffice;

public class Parametro { public int Id { get; set; } public string Valor { get; set; } }
public class Empresa { public int Id { get; set; } public string Desc { get; set; } }
public class Deposito { public int Id { get; set; } public string Desc { get; set; } public int IdTienda { get; set; } }
public class DepositoEmp { public int IdDep { get; set; } public int IdEmp { get; set; } public string Desc { get; set; } public int UbicWms { get; set; } }
public class TareaTipo { public int Id { get; set; } public string Descripcion { get; set; } }
public class Equipo { public int Id { get; set; } public string Desc { get; set; } public int IdDep { get; set; } public string Aplicacion { get; set; } }
public class Ubicacion { public string Id { get; set; } public int IdDep { get; set; } public string Desc { get; set; } }
public class Parte { public string Id { get; set; } public string Des { get; set; } }

public class Articulo
{
    public int IdEmp { get; set; }
    public string Id { get; set; }
    public string Des { get; set; }
    public int Sec { get; set; }
    public int Mar { get; set; }
    public int Pro { get; set; }
    public int Tem { get; set; }
    public int Gen { get; set; }
    public int Cla { get; set; }
    public int Cat { get; set; }
    public int Col { get; set; }
    public bool Ser { get; set; }
    public long NPro { get; set; }
    public decimal Precio { get; set; }
    public List<string> Barras { get; set; } = new();
    public List<Parte> Partes { get; set; } = new();

    /// <summary>El articulo y sus partes: el stock del articulo es la suma de todos.</summary>
    public List<string> Codigos() => Partes.Select(p => p.Id).Prepend(Id).ToList();
}

/// <summary>Stock de un articulo o de una parte en una ubicacion de un deposito; Res es lo reservado.</summary>
public class Stock { public int IdEmp { get; set; } public int IdDep { get; set; } public string IdUbic { get; set; } public string IdArt { get; set; } public int Stk { get; set; } public int Res { get; set; } }
public class Pendiente { public int IdEmp { get; set; } public int IdDep { get; set; } public string IdArt { get; set; } public int Cant { get; set; } }
/// <summary>Cab lleva las claves de ConteoCab tal como las lee la aplicacion.</summary>
public class Conteo { public int IdEmp { get; set; } public int IdDep { get; set; } public JsonObject Cab { get; set; } }
public class Numerador { public int IdEmp { get; set; } public string Tipo { get; set; } public int Ultimo { get; set; } public string Prefijo { get; set; } }
public class Disenio { public int IdDis { get; set; } public string Desc { get; set; } public int Tipo { get; set; } public List<string> Plantilla { get; set; } = new(); }

// Lo que llega en los POST, con los nombres que envia la aplicacion.
public record Tarea(int IdTarea, string Descripcion, int IdTipo, int IdEmpresa, int IdDeposito, int IdConteoVs);
public record TareaLectura(int IdTarea, string IdArticulo, double Lectura, int Lote);
public record TareaSerie(int IdTarea, string IdArticulo, string Serie, int Lote);
public record TareaRespaldo(string Dato);
public record AjusteStock(int IdEmp, int IdDep, int IdEquipo, int IdArt, int StkReal);

public class Datos
{
    public List<Parametro> Parametros { get; set; } = new();
    public List<Empresa> Empresas { get; set; } = new();
    public List<Deposito> Depositos { get; set; } = new();
    public List<DepositoEmp> DepositosEmp { get; set; } = new();
    public List<TareaTipo> TiposTarea { get; set; } = new();
    public List<Equipo> Equipos { get; set; } = new();
    public List<Articulo> Articulos { get; set; } = new();
    public List<Ubicacion> Ubicaciones { get; set; } = new();
    public List<Stock> Stock { get; set; } = new();
    public List<Pendiente> Pendientes { get; set; } = new();
    public List<Conteo> Conteos { get; set; } = new();
    public List<Numerador> Numeradores { get; set; } = new();
    public List<Disenio> Disenios { get; set; } = new();
    public string Imagen { get; set; }

    /// <summary>
    /// Orden de los codigos de articulo: por largo y luego caracter a caracter, que para codigos
    /// numericos es el orden numerico ("1030" antes que "100001").
    /// </summary>
    public static readonly Comparer<string> OrdenCodigo = Comparer<string>.Create((a, b) =>
        a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b));

    /// <summary>
    /// Lee el archivo y agrega "extra" articulos numerados (100001, 100002, ...) con un codigo de
    /// barras cada uno a la primera empresa, para probar la paginacion.
    /// </summary>
    public static Datos Cargar(string ruta, int extra)
    {
        var opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        var datos = JsonSerializer.Deserialize<Datos>(File.ReadAllText(ruta), opciones);
        int empresa = datos.Empresas.Select(e => e.Id).FirstOrDefault(1);
        for (int i = 1; i <= extra; i++)
        {
            string codigo = (100000 + i).ToString();
            datos.Articulos.Add(new Articulo
            {
                IdEmp = empresa, Id = codigo, Des = $"Articulo de prueba {i}", Sec = 9, Mar = 9, Pro = 9, Tem = 1, Gen = 3,
                Cla = 99, Cat = 99, Col = 2026, NPro = 5009, Precio = 100m, Barras = new() { $"20{codigo.PadLeft(11, '0')}" }
            });
        }
        datos.Articulos = datos.Articulos.OrderBy(a => a.Id, OrdenCodigo).ToList();
        return datos;
    }
}
