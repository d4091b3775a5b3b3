// Sustituto del dispositivo Android (stubs/AndroidHost): los servicios de la plataforma que MAUI no trae
// fuera de Android (preferencias, carpeta de datos, red, datos del equipo, vibración, tamaños de letra), y los
// permisos de Android: como un terminal cuyo usuario los concedió, CheckStatusAsync y RequestAsync de
// Permissions.BasePlatformPermission contestan Granted, por un parche de Lib.Harmony (MAUI no da otra forma de
// contestarlos); no se parchea ningún otro miembro de MAUI.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using HarmonyLib;

namespace AndroidHost;

public static class ServiciosPlataforma
{
    public const string Modelo = "TC21";
    public const string IdAndroid = "9f3a6c2e81d47b05";

    // MAUI solo acepta estas implementaciones por sus métodos internos SetDefault/SetCurrent.
    public static void Instalar(string carpeta)
    {
        Directory.CreateDirectory(carpeta);
        Fijar(typeof(Preferences), "SetDefault", new Preferencias(carpeta));
        Fijar(typeof(FileSystem), "SetCurrent", new SistemaArchivos(carpeta));
        Fijar(typeof(Connectivity), "SetCurrent", new Conectividad());
        Fijar(typeof(DeviceInfo), "SetCurrent", new InfoDispositivo());
        Fijar(typeof(Vibration), "SetDefault", new Vibracion());
        Fijar(typeof(AppInfo), "SetCurrent", new InfoAplicacion());
        DependencyService.RegisterSingleton<IFontNamedSizeService>(new TamanosLetra());
        ConcederPermisos();

        // stubs/Android lee de aquí el id y el modelo del equipo (Utils/Sistema.cs).
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANDROID_ID")))
            Environment.SetEnvironmentVariable("ANDROID_ID", IdAndroid);
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ANDROID_MODEL")))
            Environment.SetEnvironmentVariable("ANDROID_MODEL", Modelo);
    }

    static bool permisosConcedidos;

    // Una sola vez por proceso: todo permiso pedido o consultado está concedido.
    static void ConcederPermisos()
    {
        if (permisosConcedidos)
            return;
        var harmony = new Harmony("AndroidHost.Permisos");
        var concedido = new HarmonyMethod(typeof(ServiciosPlataforma), nameof(Concedido));
        var permiso = typeof(Permissions.BasePlatformPermission);
        harmony.Patch(permiso.GetMethod(nameof(Permissions.BasePlatformPermission.CheckStatusAsync)), prefix: concedido);
        harmony.Patch(permiso.GetMethod(nameof(Permissions.BasePlatformPermission.RequestAsync)), prefix: concedido);
        permisosConcedidos = true;
    }

    static bool Concedido(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }

    public static void Fijar(Type tipo, string metodo, object valor)
    {
        tipo.GetMethod(metodo, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new[] { valor });
    }
}

// Preferencias guardadas como texto en preferencias.json dentro de la carpeta de datos.
public class Preferencias : IPreferences
{
    readonly string archivo;
    readonly Dictionary<string, string> valores;

    public Preferencias(string carpeta)
    {
        archivo = Path.Combine(carpeta, "preferencias.json");
        valores = File.Exists(archivo)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(archivo))
            : new Dictionary<string, string>();
    }

    public bool ContainsKey(string key, string sharedName = null)
    {
        lock (valores) return valores.ContainsKey(key);
    }

    public void Remove(string key, string sharedName = null)
    {
        lock (valores) { valores.Remove(key); Guardar(); }
    }

    public void Clear(string sharedName = null)
    {
        lock (valores) { valores.Clear(); Guardar(); }
    }

    public void Set<T>(string key, T value, string sharedName = null)
    {
        lock (valores)
        {
            if (value == null)
                valores.Remove(key);
            else if (value is DateTime fecha)
                valores[key] = fecha.ToString("O", CultureInfo.InvariantCulture);
            else
                valores[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            Guardar();
        }
    }

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        string texto;
        lock (valores)
        {
            if (!valores.TryGetValue(key, out texto))
                return defaultValue;
        }
        if (typeof(T) == typeof(DateTime))
            return (T)(object)DateTime.Parse(texto, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        return (T)Convert.ChangeType(texto, typeof(T), CultureInfo.InvariantCulture);
    }

    void Guardar()
    {
        File.WriteAllText(archivo, JsonSerializer.Serialize(valores, new JsonSerializerOptions { WriteIndented = true }));
    }
}

// FileSystem.AppDataDirectory es la carpeta de datos: ahí quedan la base SQLite y el archivo de licencia.
public class SistemaArchivos : IFileSystem
{
    public SistemaArchivos(string carpeta)
    {
        AppDataDirectory = carpeta;
        CacheDirectory = Path.Combine(carpeta, "cache");
        Directory.CreateDirectory(CacheDirectory);
    }

    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }

    public Task<Stream> OpenAppPackageFileAsync(string filename) =>
        Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

    public Task<bool> AppPackageFileExistsAsync(string filename) =>
        Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

// Siempre conectado por WiFi.
public class Conectividad : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

// Un terminal Android 13.
public class InfoDispositivo : IDeviceInfo
{
    public string Model => ServiciosPlataforma.Modelo;
    public string Manufacturer => "Zebra Technologies";
    public string Name => "Terminal " + ServiciosPlataforma.Modelo;
    public string VersionString => "13";
    public Version Version => new(13, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

// La versión es la del ensamblado de la aplicación.
public class InfoAplicacion : IAppInfo
{
    public string PackageName => "com.zenredor.app";
    public string Name => "ZenreDor";
    public Version Version => typeof(ZenreDor.MauiProgram).Assembly.GetName().Version;
    public string VersionString => Version.ToString(3);
    public string BuildString => Version.Revision.ToString(CultureInfo.InvariantCulture);
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    public void ShowSettingsUI() { }
}

// La vibración no hace nada.
public class Vibracion : IVibration
{
    public bool IsSupported => true;
    public void Vibrate() { }
    public void Vibrate(double duration) { }
    public void Vibrate(TimeSpan duration) { }
    public void Cancel() { }
}

// FontSize="Medium" y Device.GetNamedSize lo piden; los valores son los de Android.
public class TamanosLetra : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        NamedSize.Caption => 12,
        NamedSize.Header => 14,
        _ => 14,
    };
}
