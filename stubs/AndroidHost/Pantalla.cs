// Sustituto del dispositivo Android (stubs/AndroidHost): la pantalla leída como texto, sin dibujar nada.
namespace AndroidHost;

// Un control que los comandos pueden nombrar: por su x:Name, su texto de ayuda o la etiqueta que lo precede.
public class Control
{
    public Element Elemento { get; set; }
    public List<string> Nombres { get; } = new();
}

// Una fila de una lista, hecha con el ItemTemplate de la lista.
public class Fila
{
    public Element Lista { get; set; }
    public int Indice { get; set; }
    public object Dato { get; set; }
    public Element Vista { get; set; }
    public List<Control> Botones { get; } = new();
    public SwipeView Deslizable { get; set; }
}

public class Pantalla
{
    public List<string> Lineas { get; } = new();
    public List<Control> Controles { get; } = new();
    public List<Fila> Filas { get; } = new();
    string ultimaEtiqueta;
    List<string> destino;
    Fila filaActual;

    // Glifos de la fuente de íconos (FAS) que usan los botones, con un nombre que se pueda escribir.
    static readonly Dictionary<string, string> Iconos = new()
    {
        ["\uF105"] = "Entrar", ["\uF002"] = "Buscar", ["\uF067"] = "Mas", ["\uF068"] = "Menos", ["\uF142"] = "Opciones",
    };

    public Pantalla(Page pagina)
    {
        destino = Lineas;
        if (pagina == null)
        {
            Lineas.Add("(sin página)");
            return;
        }
        Lineas.Add("== " + pagina.Title + " ==");
        var barra = new List<string>();
        foreach (var item in pagina.ToolbarItems)
        {
            var texto = TextoDe(item);
            barra.Add("[" + texto + "]");
            Agregar(item, texto);
        }
        if (barra.Count > 0)
            Lineas.Add("Barra: " + string.Join(" ", barra));
        Recorrer(pagina);
    }

    public static string TextoDe(MenuItem item) =>
        !string.IsNullOrEmpty(item.Text) ? item.Text : item.IconImageSource is FontImageSource f ? NombreIcono(f.Glyph) : "?";

    public static string NombreIcono(string texto) =>
        texto != null && Iconos.TryGetValue(texto, out var nombre) ? nombre : texto;

    void Recorrer(Element elemento)
    {
        if (elemento is VisualElement visual && !visual.IsVisible)
            return;
        switch (elemento)
        {
            case Label label:
                var texto = label.FormattedText?.ToString() ?? label.Text;
                if (string.IsNullOrEmpty(texto))
                    return;
                destino.Add(texto);
                ultimaEtiqueta = texto;
                return;
            case Entry entry:
                destino.Add("Entrada" + Nombre(entry) + Entre(entry.Placeholder) + ": " + entry.Text + Inactivo(entry));
                Agregar(entry, entry.StyleId, entry.Placeholder, ultimaEtiqueta);
                return;
            case Button boton:
                var nombre = NombreIcono(boton.Text);
                destino.Add("[" + nombre + "]" + Inactivo(boton));
                var control = Agregar(boton, nombre, boton.StyleId);
                filaActual?.Botones.Add(control);
                return;
            case Picker picker:
                var opciones = picker.Items.Select((o, i) => (i + 1) + ") " + o);
                destino.Add("Selector" + Nombre(picker) + Entre(picker.Title) + ": "
                    + string.Join("  ", opciones) + " -> " + (picker.SelectedIndex >= 0 ? picker.Items[picker.SelectedIndex] : "(nada)") + Inactivo(picker));
                Agregar(picker, picker.StyleId, picker.Title, ultimaEtiqueta);
                return;
            case Switch interruptor:
                destino.Add("Interruptor" + Nombre(interruptor) + Entre(ultimaEtiqueta?.Trim().TrimEnd(':')) + ": " + (interruptor.IsToggled ? "si" : "no") + Inactivo(interruptor));
                Agregar(interruptor, interruptor.StyleId, ultimaEtiqueta);
                return;
            case ActivityIndicator indicador:
                if (indicador.IsRunning)
                    destino.Add("(cargando...)");
                return;
            case ListView lista:
                for (int i = 0; i < lista.TemplatedItems.Count; i++)
                    AgregarFila(lista, i, lista.TemplatedItems[i].BindingContext, lista.TemplatedItems[i]);
                return;
            // Header, Footer and EmptyView are not read here, so an empty list shows nothing at
            // all, while Android shows those views around the rows or in place of them.
            case CollectionView coleccion:
                int n = 0;
                foreach (var dato in coleccion.ItemsSource ?? Array.Empty<object>())
                    AgregarFila(coleccion, n++, dato, CrearVista(coleccion, dato));
                return;
            case Grid grilla:
                foreach (var fila in grilla.Children.OfType<Element>().GroupBy(h => Grid.GetRow((BindableObject)h)).OrderBy(g => g.Key))
                    EnUnaLinea(fila.OrderBy(h => Grid.GetColumn((BindableObject)h)));
                return;
            case HorizontalStackLayout horizontal:
                EnUnaLinea(horizontal.Children.OfType<Element>());
                return;
            case SwipeView deslizable:
                if (filaActual != null)
                    filaActual.Deslizable = deslizable;
                Recorrer(deslizable.Content);
                return;
        }
        if (elemento is IVisualTreeElement arbol)
            foreach (var hijo in arbol.GetVisualChildren())
                if (hijo is Element e)
                    Recorrer(e);
    }

    // Lo que está lado a lado (una fila de una grilla, una pila horizontal) va en una línea si cada parte
    // ocupa una sola y ninguna es un campo, un selector o un interruptor.
    void EnUnaLinea(IEnumerable<Element> elementos)
    {
        var anterior = destino;
        var partes = new List<List<string>>();
        foreach (var elemento in elementos)
        {
            destino = new List<string>();
            Recorrer(elemento);
            partes.Add(destino);
        }
        destino = anterior;
        if (partes.All(p => p.Count <= 1) && !elementos.Any(e => e is Entry || e is Picker || e is Switch))
        {
            var linea = string.Join(" ", partes.SelectMany(p => p).Select(p => p.TrimEnd()));
            if (linea.Length > 0)
                destino.Add(linea);
        }
        else
            destino.AddRange(partes.SelectMany(p => p));
    }

    void AgregarFila(Element lista, int indice, object dato, Element vista)
    {
        var fila = new Fila { Lista = lista, Indice = indice, Dato = dato, Vista = vista };
        Filas.Add(fila);
        var anterior = destino;
        destino = new List<string>();
        filaActual = fila;
        Recorrer(vista is ViewCell celda ? celda.View : vista is TextCell texto ? new Label { Text = texto.Text + " " + texto.Detail } : vista);
        filaActual = null;
        var linea = "  " + Filas.Count + ". " + string.Join(" | ", destino);
        destino = anterior;
        if (fila.Deslizable != null)
            linea += "  <deslizar>";
        if (SeleccionDe(lista) == dato && dato != null)
            linea += "  (elegida)";
        destino.Add(linea);
    }

    static object SeleccionDe(Element lista) => lista switch
    {
        ListView l => l.SelectedItem,
        CollectionView c => c.SelectedItem,
        _ => null,
    };

    // Lo que hace el manejador de Android con cada elemento: crear la vista con la plantilla y darle el dato.
    static Element CrearVista(CollectionView coleccion, object dato)
    {
        // Here every item of ItemsSource gets its view at once, each time the screen is read,
        // whereas the Android handler, built on RecyclerView, creates views only for the rows on
        // screen and reuses them. With IsGrouped set, each group counts as one row here, with no
        // group headers or footers.
        var plantilla = coleccion.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(dato, coleccion) : coleccion.ItemTemplate;
        var vista = plantilla?.CreateContent() as View ?? new Label { Text = dato?.ToString() };
        vista.BindingContext = dato;
        vista.Parent = coleccion;
        return vista;
    }

    Control Agregar(Element elemento, params string[] nombres)
    {
        var control = new Control { Elemento = elemento };
        control.Nombres.AddRange(nombres.Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim().TrimEnd(':').Trim()));
        Controles.Add(control);
        return control;
    }

    static string Nombre(Element e) => string.IsNullOrEmpty(e.StyleId) ? "" : " " + e.StyleId;
    static string Entre(string texto) => string.IsNullOrEmpty(texto) ? "" : " (" + texto + ")";
    static string Inactivo(VisualElement e) => e.IsEnabled ? "" : " (inactivo)";

    public override string ToString() => string.Join(Environment.NewLine, Lineas);
}
