// Sustituto del servicio web del back-office de ZenreDor: una API minima de ASP.NET que atiende las
// rutas que llama src/Services/ApiService.cs, con datos inventados leidos de datos.json y lo que le
// envian. Se levanta solo en 127.0.0.1 (--urls) y no tiene autenticacion.
//
// Configuracion (linea de comandos --Clave=valor, variables de entorno o appsettings):
//   Datos           archivo de datos (por defecto datos.json junto al dll)
//   Recibidos       archivo donde se agrega una linea JSON por cada POST recibido (por defecto recibidos.jsonl junto al dll)
//   ArticulosExtra  cantidad de articulos numerados que se agregan a la primera empresa (por defecto 0)
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using BackOffice;

var builder = WebApplication.CreateBuilder(args);
// Las claves salen con el nombre de la propiedad (la aplicacion lee "Id", "Desc", ...) y sin
// escapar lo que no es ASCII: la aplicacion busca el caracter 'þ' tal cual en las etiquetas.
builder.Services.ConfigureHttpJsonOptions(o =>
{
    o.SerializerOptions.PropertyNamingPolicy = null;
    o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
});
var app = builder.Build();

string Ruta(string clave, string porDefecto)
{
    string valor = app.Configuration[clave];
    return Path.GetFullPath(string.IsNullOrWhiteSpace(valor) ? Path.Combine(AppContext.BaseDirectory, porDefecto) : valor);
}
string rutaDatos = Ruta("Datos", "datos.json");
string rutaRecibidos = Ruta("Recibidos", "recibidos.jsonl");
int extra = app.Configuration.GetValue("ArticulosExtra", 0);

var datos = Datos.Cargar(rutaDatos, extra);
app.Logger.LogInformation("Datos: {Ruta} ({Articulos} articulos). Recibidos: {Recibidos}", rutaDatos, datos.Articulos.Count, rutaRecibidos);

// Un solo candado para todo lo que cambia: stock, numeradores, ubicacion consultada y lo recibido.
var candado = new object();
// Ultima ubicacion consultada por empresa, deposito y articulo: TorrinixAjuste no la recibe, y
// ajusta la que el equipo acaba de consultar.
var ultimaUbicacion = new Dictionary<(int, int, string), string>();
var tareas = new List<Tarea>();
var recibidos = new List<JsonNode>();
var opcionesArchivo = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

// Articulo de la empresa por codigo o por codigo de barras.
Articulo Buscar(int idEmp, string codigo)
{
    codigo = (codigo ?? "").Trim();
    return datos.Articulos.FirstOrDefault(a => a.IdEmp == idEmp && a.Id == codigo)
        ?? datos.Articulos.FirstOrDefault(a => a.IdEmp == idEmp && a.Barras.Contains(codigo));
}

IEnumerable<Stock> StockDe(int idEmp, int idDep, ICollection<string> codigos) =>
    datos.Stock.Where(s => s.IdEmp == idEmp && s.IdDep == idDep && codigos.Contains(s.IdArt));

bool DepositoDeEmpresa(int idEmp, int idDep) => datos.DepositosEmp.Any(d => d.IdEmp == idEmp && d.IdDep == idDep);

// Ubicacion pedida ("-1": la primera ubicacion del deposito donde el articulo tiene stock, si no la
// primera del deposito); null si la pedida no existe en el deposito.
string UbicacionDe(int idEmp, int idDep, Articulo art, string pedida)
{
    var delDeposito = datos.Ubicaciones.Where(u => u.IdDep == idDep).Select(u => u.Id).OrderBy(u => u, StringComparer.Ordinal).ToList();
    if (string.IsNullOrWhiteSpace(pedida) || pedida == "-1")
        return StockDe(idEmp, idDep, art.Codigos()).Select(s => s.IdUbic).OrderBy(u => u, StringComparer.Ordinal).FirstOrDefault()
            ?? delDeposito.FirstOrDefault() ?? "";
    return delDeposito.FirstOrDefault(u => string.Equals(u, pedida.Trim(), StringComparison.OrdinalIgnoreCase));
}

string Precio(Articulo art) => art.Precio.ToString("0.00", CultureInfo.InvariantCulture);

// Guarda lo recibido en memoria y lo agrega como una linea JSON al archivo de recibidos.
IResult Recibir(string ruta, object contenido)
{
    var linea = new JsonObject
    {
        ["Fecha"] = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture),
        ["Ruta"] = ruta,
        ["Datos"] = JsonSerializer.SerializeToNode(contenido, opcionesArchivo)
    };
    lock (candado)
    {
        recibidos.Add(linea);
        File.AppendAllText(rutaRecibidos, linea.ToJsonString(opcionesArchivo) + Environment.NewLine);
    }
    return Results.Json("0");
}

var api = app.MapGroup("/Api");

// ---- Tablas de la configuracion y del ingreso ----
api.MapGet("/Parametro/ConsParametros", () => datos.Parametros);
api.MapGet("/Empresa/ConsEmpresa", () => datos.Empresas);
api.MapGet("/Deposito/ConsDeposito", () => datos.Depositos);
api.MapGet("/Deposito/ConsDepositoEmp", () => datos.DepositosEmp);
api.MapGet("/Tarea/ConsTareaTipo", () => datos.TiposTarea);
api.MapGet("/Equipo/ConsEquipo", (string TipoAplicacion) => datos.Equipos
    .Where(e => string.IsNullOrEmpty(TipoAplicacion) || string.Equals(e.Aplicacion, TipoAplicacion, StringComparison.OrdinalIgnoreCase))
    .Select(e => new { e.Id, e.Desc, e.IdDep }));

// ---- Articulos y codigos de barras, en paginas de 10000 por codigo despues del cursor ----
const int TamPagina = 10000;
IEnumerable<Articulo> Desde(int idEmp, string desde) => datos.Articulos.Where(a => a.IdEmp == idEmp
    && (string.IsNullOrEmpty(desde) || desde == "-1" || Datos.OrdenCodigo.Compare(a.Id, desde) > 0));

api.MapGet("/Articulo/ConsArticulo", (int IdEmp, string DesdeArt) => Desde(IdEmp, DesdeArt).Take(TamPagina)
    .Select(a => new { a.Id, a.Des, a.Sec, a.Mar, a.Pro, a.Tem, a.Gen, a.Cla, a.Cat, a.Col, a.Ser, a.NPro }));

api.MapGet("/Articulo/ConsArtBarra", (int IdEmp, string DesdeArt) => Desde(IdEmp, DesdeArt)
    .SelectMany(a => a.Barras.Select(b => new { Art = a.Id, Bar = b })).Take(TamPagina));

api.MapGet("/Ubicacion/ConsUbicacionId", (int IdDeposito, string IdUbicacion) => datos.Ubicaciones
    .Where(u => u.IdDep == IdDeposito && string.Equals(u.Id, (IdUbicacion ?? "").Trim(), StringComparison.OrdinalIgnoreCase)));

// ---- Control de stock (Torrinix) ----
api.MapGet("/Torrinix/ConsTorrinixArticulo", (int IdDep, string IdArt, int IdEmp, string IdUbicNueva) =>
{
    object Error(string motivo) => new[] { new { Id = -1, Desc = motivo, IdUbic = "", StkAct = 0, StkRes = 0 } };
    lock (candado)
    {
        var art = Buscar(IdEmp, IdArt);
        if (art == null || !int.TryParse(art.Id, out int id))
            return Error($"Articulo {IdArt} no existe en la empresa {IdEmp}");
        if (!DepositoDeEmpresa(IdEmp, IdDep))
            return Error($"El deposito {IdDep} no pertenece a la empresa {IdEmp}");
        string ubic = UbicacionDe(IdEmp, IdDep, art, IdUbicNueva);
        if (ubic == null)
            return Error($"La ubicacion {IdUbicNueva} no existe en el deposito {IdDep}");
        ultimaUbicacion[(IdEmp, IdDep, art.Id)] = ubic;
        var filas = StockDe(IdEmp, IdDep, art.Codigos()).Where(s => s.IdUbic == ubic).ToList();
        return new[] { new { Id = id, Desc = art.Des, IdUbic = ubic, StkAct = filas.Sum(s => s.Stk), StkRes = filas.Sum(s => s.Res) } };
    }
});

// Fija el stock real del articulo en la ubicacion consultada: lo que no esta en sus partes queda
// en la fila del propio articulo.
api.MapPost("/Torrinix/TorrinixAjuste", (AjusteStock ajuste) =>
{
    lock (candado)
    {
        var art = Buscar(ajuste.IdEmp, ajuste.IdArt.ToString());
        if (art == null)
            return Results.Json($"Articulo {ajuste.IdArt} no existe en la empresa {ajuste.IdEmp}");
        if (!DepositoDeEmpresa(ajuste.IdEmp, ajuste.IdDep))
            return Results.Json($"El deposito {ajuste.IdDep} no pertenece a la empresa {ajuste.IdEmp}");
        if (ajuste.StkReal < 0)
            return Results.Json($"Stock real {ajuste.StkReal} no valido");
        if (!ultimaUbicacion.TryGetValue((ajuste.IdEmp, ajuste.IdDep, art.Id), out string ubic))
            ubic = UbicacionDe(ajuste.IdEmp, ajuste.IdDep, art, "-1");
        var filas = StockDe(ajuste.IdEmp, ajuste.IdDep, art.Codigos()).Where(s => s.IdUbic == ubic).ToList();
        int enPartes = filas.Where(s => s.IdArt != art.Id).Sum(s => s.Stk);
        if (ajuste.StkReal < enPartes)
            return Results.Json($"El stock real {ajuste.StkReal} es menor que el de las partes del articulo en {ubic} ({enPartes})");
        var propia = filas.FirstOrDefault(s => s.IdArt == art.Id);
        if (propia == null)
        {
            propia = new Stock { IdEmp = ajuste.IdEmp, IdDep = ajuste.IdDep, IdUbic = ubic, IdArt = art.Id };
            datos.Stock.Add(propia);
        }
        propia.Stk = ajuste.StkReal - enPartes;
        return Results.Json("0");
    }
});

// ---- Conteos de inventario ----
api.MapGet("/ConteoInv/ConsConteoInv", (int IdEmp, int IdDep) => datos.Conteos
    .Where(c => c.IdEmp == IdEmp && c.IdDep == IdDep).Select(c => c.Cab));

// Cabezal de la tarea del conteo: la ultima tarea recibida para el conteo, si no la armada con el conteo.
api.MapGet("/Tarea/ConsTareaConteo", (int IdInv) =>
{
    lock (candado)
    {
        var recibida = tareas.LastOrDefault(t => t.IdConteoVs == IdInv);
        if (recibida != null)
            return new[] { recibida };
        var conteo = datos.Conteos.FirstOrDefault(c => (int)c.Cab["IdVs"] == IdInv);
        if (conteo == null)
            return Array.Empty<Tarea>();
        return new[] { new Tarea((int)conteo.Cab["IdTarea"], (string)conteo.Cab["Desc"], 1, conteo.IdEmp, conteo.IdDep, IdInv) };
    }
});

api.MapGet("/Numerador/ActNumerador", (int IdEmp, string IdTipo) =>
{
    lock (candado)
    {
        var num = datos.Numeradores.FirstOrDefault(n => n.IdEmp == IdEmp && string.Equals(n.Tipo, IdTipo, StringComparison.OrdinalIgnoreCase));
        if (num == null)
            return new[] { new { Id = -1, Desc = $"No existe el numerador {IdTipo} para la empresa {IdEmp}" } };
        num.Ultimo++;
        return new[] { new { Id = num.Ultimo, Desc = $"{num.Prefijo} {num.Ultimo}" } };
    }
});

// ---- Consulta de stock ----
// Params = empresa;0;tienda;articulo;campos;porParte(S/N);stockLocal(True/False);deposito
api.MapGet("/Stock/ConsStock2", (string Params) =>
{
    var p = (Params ?? "").Split(';');
    if (p.Length != 8 || !int.TryParse(p[0], out int idEmp) || !int.TryParse(p[2], out int idTienda) || !int.TryParse(p[7], out int idDep))
        return Results.BadRequest($"Parametros no validos: {Params}");
    string campos = p[4].ToUpperInvariant();
    bool porParte = p[5].Trim().Equals("S", StringComparison.OrdinalIgnoreCase);
    bool soloLocal = bool.TryParse(p[6], out bool local) && local;

    lock (candado)
    {
        var art = Buscar(idEmp, p[3]);
        if (art == null)
            return Results.Json(Array.Empty<object>());
        // Con partes y porParte: una fila por parte (Ori 0); si no, el articulo entero (Ori 1).
        var unidades = porParte && art.Partes.Count > 0
            ? art.Partes.Select(pt => (Id: pt.Id, Des: pt.Des, Codigos: new List<string> { pt.Id }, Ori: 0)).ToList()
            : new() { (Id: art.Id, Des: art.Des, Codigos: art.Codigos(), Ori: 1) };
        // Depositos de la empresa (solo los de la tienda si es stock local), el del equipo primero.
        var depositos = datos.DepositosEmp.Where(d => d.IdEmp == idEmp
                && (!soloLocal || datos.Depositos.Any(x => x.Id == d.IdDep && x.IdTienda == idTienda)))
            .OrderBy(d => d.IdDep == idDep ? 0 : 1).ThenBy(d => d.IdDep);
        var filas = new List<object>();
        foreach (var dep in depositos)
            foreach (var u in unidades)
            {
                object Fila(string tipo, double stk) => new { IdDep = dep.IdDep, IdArt = u.Id, Des = u.Des, DesA = dep.Desc, DesT = tipo, Stk = stk, Pre = Precio(art), Ori = u.Ori };
                var stock = StockDe(idEmp, dep.IdDep, u.Codigos).ToList();
                filas.Add(Fila("Stock", stock.Sum(s => s.Stk)));
                if (campos.Contains('P'))
                    filas.Add(Fila("Pendiente", datos.Pendientes.Where(x => x.IdEmp == idEmp && x.IdDep == dep.IdDep && u.Codigos.Contains(x.IdArt)).Sum(x => x.Cant)));
                if (campos.Contains('R'))
                    filas.Add(Fila("Reservado", stock.Sum(s => s.Res)));
            }
        return Results.Json(filas);
    }
});

api.MapGet("/Articulo/ConsArtImagen", (int IdEmp, int IdTie, string IdArt) =>
{
    var art = Buscar(IdEmp, IdArt);
    if (art == null)
        return Array.Empty<object>();
    return art.Partes.Count > 0
        ? art.Partes.Select(pt => (object)new { Art = pt.Id, Des = pt.Des, Ima = datos.Imagen }).ToArray()
        : new object[] { new { Art = art.Id, Des = art.Des, Ima = datos.Imagen } };
});

// ---- Grabacion de tareas: se guarda lo recibido y se contesta "0" ----
api.MapPost("/Tarea/GrabarTarea", (Tarea tarea) =>
{
    lock (candado) tareas.Add(tarea);
    return Recibir("GrabarTarea", tarea);
});
api.MapPost("/Tarea/GrabarTareaLec", (List<TareaLectura> lecturas) => Recibir("GrabarTareaLec", lecturas));
api.MapPost("/Tarea/GrabarTareaSerie", (List<TareaSerie> series) => Recibir("GrabarTareaSerie", series));
api.MapPost("/Tarea/GrabarTareaRespaldo", (List<TareaRespaldo> respaldo) => Recibir("GrabarTareaRespaldo", respaldo));

// ---- Etiquetas ----
api.MapGet("/ImpreEtiqueta/ConsDisenioEtiqueta", (int IdEmp, int IdEquipo, int? TipoDisenio) => datos.Disenios
    .Where(d => TipoDisenio == null || d.Tipo == TipoDisenio).Select(d => new { d.IdDis, d.Desc }));

// La plantilla del disenio con los datos del articulo, las lineas separadas por 'þ', como string JSON.
api.MapGet("/ImpreEtiqueta/GenerarImpresionEtiqueta", (int IdEmp, int IdTienda, int IdEquipo, int IdDis, string Articulo, int Cantidad, int Lenguaje) =>
{
    var disenio = datos.Disenios.FirstOrDefault(d => d.IdDis == IdDis);
    if (disenio == null)
        return Results.NotFound($"No existe el disenio de etiqueta {IdDis}");
    var art = Buscar(IdEmp, Articulo);
    if (art == null)
        return Results.NotFound($"Articulo {Articulo} no existe en la empresa {IdEmp}");
    string codigo = string.Join("þ", disenio.Plantilla)
        .Replace("{Codigo}", art.Id).Replace("{Descripcion}", art.Des)
        .Replace("{Precio}", Precio(art)).Replace("{Cantidad}", Cantidad.ToString(CultureInfo.InvariantCulture));
    return Results.Json(codigo);
});

// ---- Licencias: sin servidor de licencias, siempre se rechaza ----
object[] SinLicencia() => new object[] { new { Id = "-1", Descripcion = "Licencia no valida para este equipo: no hay servidor de licencias", Contenido = "" } };
api.MapGet("/Licencia/ActivarLicencia", SinLicencia);
api.MapGet("/Licencia/VerificarLicencia", SinLicencia);

app.Run();
