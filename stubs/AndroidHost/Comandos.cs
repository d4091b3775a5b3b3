// Sustituto del dispositivo Android (stubs/AndroidHost): los comandos que una persona escribe, uno por línea.
namespace AndroidHost;

public class Comandos
{
    public const string Ayuda =
        "Comandos: menu | go RUTA | type CAMPO TEXTO | enter CAMPO | tap BOTON | pick SELECTOR N | toggle INTERRUPTOR\n" +
        "          row N | rowtap N BOTON | swipe N | back | show | quit   (a una pregunta se responde si o no)";

    readonly Dispositivo dispositivo;

    public Comandos(Dispositivo dispositivo)
    {
        this.dispositivo = dispositivo;
    }

    // Ejecuta una línea, espera a que la aplicación quede quieta y devuelve lo que hay que mostrar.
    public string Ejecutar(string linea)
    {
        linea = linea.Trim();
        if (linea.Length == 0 || linea.StartsWith("#"))
            return "";
        if (dispositivo.PreguntaPendiente != null)
        {
            var respuesta = linea.ToLowerInvariant();
            if (respuesta != "si" && respuesta != "sí" && respuesta != "no")
                return "Responda si o no: " + dispositivo.PreguntaPendiente;
            var pagina = dispositivo.PaginaActual;
            dispositivo.Responder(respuesta != "no");
            return PantallaSiCambio(pagina);
        }
        var partes = linea.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var resto = partes.Length > 1 ? partes[1].Trim() : "";
        var antes = dispositivo.PaginaActual;
        var resultado = partes[0].ToLowerInvariant() switch
        {
            "menu" => Menu(),
            "go" => Ir(resto),
            "type" => Escribir(resto),
            "enter" => ConControl<Entry>(resto, "campo", e => e.SendCompleted()),
            "tap" => Tocar(resto),
            "pick" => Elegir(resto),
            "toggle" => ConControl<Switch>(resto, "interruptor", s => s.IsToggled = !s.IsToggled),
            "row" => ConFila(resto, SeleccionarFila),
            "rowtap" => TocarEnFila(resto),
            "swipe" => ConFila(resto, Deslizar),
            "back" => Atras(),
            "show" => dispositivo.Pantalla().ToString(),
            "help" or "ayuda" => Ayuda,
            _ => "Comando desconocido: " + partes[0] + "\n" + Ayuda,
        };
        return resultado ?? PantallaSiCambio(antes);
    }

    // Cuando la acción lleva a otra página, la pantalla nueva se muestra sola.
    string PantallaSiCambio(Page antes)
    {
        var ahora = dispositivo.PaginaActual;
        return ahora != antes && !dispositivo.Cerrada ? dispositivo.Pantalla().ToString() : "";
    }

    string Menu()
    {
        var opciones = dispositivo.Menu();
        return string.Join("\n", opciones.Select((o, i) => (i + 1) + ". " + MenuTitulo(o)));
    }

    // Las opciones como "Salir" llegan envueltas en un ShellItem interno que guarda el MenuItem.
    static MenuItem ComoMenuItem(Element opcion) => opcion as MenuItem ?? opcion?.GetType().GetProperty("MenuItem")?.GetValue(opcion) as MenuItem;

    static string MenuTitulo(Element opcion) => opcion switch
    {
        MenuItem m => m.Text,
        BaseShellItem b => b.Title,
        _ => opcion.ToString(),
    };

    string Ir(string destino)
    {
        if (destino.Length == 0)
            return "Falta la ruta: go RUTA";
        var opciones = dispositivo.Menu();
        var opcion = int.TryParse(destino, out var n) && n >= 1 && n <= opciones.Count ? opciones[n - 1]
            : opciones.FirstOrDefault(o => Igual(MenuTitulo(o), destino) || Igual(RutaDe(o), destino));
        if (ComoMenuItem(opcion) is MenuItem menuItem)
        {
            dispositivo.Ejecutar(() => ((IMenuItemController)menuItem).Activate());
            return null;
        }
        var ruta = opcion != null ? "//" + RutaDe(opcion) : destino;
        dispositivo.Ejecutar(async () => await dispositivo.Shell.GoToAsync(ruta));
        return null;
    }

    static string RutaDe(Element opcion) => opcion switch
    {
        ShellSection s => s.CurrentItem?.Route,
        ShellItem i => i.CurrentItem?.CurrentItem?.Route,
        BaseShellItem b => b.Route,
        _ => null,
    };

    string Escribir(string resto)
    {
        var (control, texto) = Buscar<Entry>(resto);
        if (control == null)
            return "No hay ningún campo así en la pantalla: " + resto;
        if (!control.IsEnabled)
            return "El campo está inactivo.";
        dispositivo.Ejecutar(() => control.Text = texto);
        return null;
    }

    string Tocar(string nombre)
    {
        var (control, sobra) = Buscar<Element>(nombre, e => e is Button || e is MenuItem);
        if (control == null || sobra.Length > 0)
            return "No hay ningún botón así en la pantalla: " + nombre;
        return Pulsar(control);
    }

    string Pulsar(Element control)
    {
        if (control is Button boton)
        {
            if (!boton.IsEnabled)
                return "El botón está inactivo.";
            dispositivo.Ejecutar(() => ((IButtonController)boton).SendClicked());
        }
        else if (control is MenuItem item)
        {
            if (!item.IsEnabled)
                return "El botón está inactivo.";
            dispositivo.Ejecutar(() => ((IMenuItemController)item).Activate());
        }
        return null;
    }

    string Elegir(string resto)
    {
        var corte = resto.LastIndexOf(' ');
        if (corte < 0 || !int.TryParse(resto[(corte + 1)..], out var n))
            return "Uso: pick SELECTOR N";
        return ConControl<Picker>(resto[..corte], "selector", p =>
        {
            if (n < 1 || n > p.Items.Count)
                throw new ArgumentException("El selector tiene " + p.Items.Count + " opciones.");
            p.SelectedIndex = n - 1;
        });
    }

    string ConControl<T>(string nombre, string tipo, Action<T> accion) where T : VisualElement
    {
        var (control, sobra) = Buscar<T>(nombre);
        if (control == null || sobra.Length > 0)
            return "No hay ningún " + tipo + " así en la pantalla: " + nombre;
        if (!control.IsEnabled)
            return "El " + tipo + " está inactivo.";
        try { dispositivo.Ejecutar(() => accion(control)); }
        catch (ArgumentException e) { return e.Message; }
        return null;
    }

    // Busca el control por el nombre más largo que coincida con el comienzo del texto; devuelve también lo que sobra.
    (T, string) Buscar<T>(string texto, Func<Element, bool> filtro = null) where T : Element
    {
        var controles = dispositivo.Pantalla().Controles.Where(c => c.Elemento is T && (filtro == null || filtro(c.Elemento))).ToList();
        var palabras = texto.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int n = palabras.Length; n >= 1; n--)
        {
            var nombre = string.Join(" ", palabras.Take(n));
            var sobra = string.Join(" ", palabras.Skip(n));
            var control = controles.FirstOrDefault(c => c.Nombres.Any(x => Igual(x, nombre)));
            if (control == null && int.TryParse(nombre, out var orden) && orden >= 1 && orden <= controles.Count)
                control = controles[orden - 1];
            if (control != null)
                return ((T)control.Elemento, sobra);
        }
        return (null, texto);
    }

    string ConFila(string texto, Func<Fila, string> accion)
    {
        var filas = dispositivo.Pantalla().Filas;
        if (!int.TryParse(texto, out var n) || n < 1 || n > filas.Count)
            return "No hay fila " + texto + " (hay " + filas.Count + ").";
        return accion(filas[n - 1]);
    }

    string SeleccionarFila(Fila fila)
    {
        dispositivo.Ejecutar(() =>
        {
            if (fila.Lista is ListView lista)
                lista.NotifyRowTapped(fila.Indice, fila.Vista as Cell);
            else if (fila.Lista is CollectionView coleccion)
                coleccion.SelectedItem = fila.Dato;
        });
        return null;
    }

    string TocarEnFila(string texto)
    {
        var partes = texto.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (partes.Length < 2)
            return "Uso: rowtap N BOTON";
        return ConFila(partes[0], fila =>
        {
            var boton = fila.Botones.FirstOrDefault(b => b.Nombres.Any(x => Igual(x, partes[1])));
            if (boton == null && int.TryParse(partes[1], out var orden) && orden >= 1 && orden <= fila.Botones.Count)
                boton = fila.Botones[orden - 1];
            return boton == null ? "La fila no tiene el botón " + partes[1] + "." : Pulsar(boton.Elemento);
        });
    }

    string Deslizar(Fila fila)
    {
        var item = fila.Deslizable == null ? null
            : fila.Deslizable.RightItems.Concat(fila.Deslizable.LeftItems).OfType<Microsoft.Maui.ISwipeItem>().FirstOrDefault();
        if (item == null)
            return "La fila no se puede deslizar.";
        dispositivo.Ejecutar(() => item.OnInvoked());
        return null;
    }

    string Atras()
    {
        var volvio = false;
        dispositivo.Ejecutar(() => volvio = dispositivo.Shell.SendBackButtonPressed());
        return volvio ? null : "Ya está en la primera página de esta sección.";
    }

    static bool Igual(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
}
