/*
 * Exposes the device's operating system version string from MAUI DeviceInfo.
 */
namespace ZenreDor.Models
{
    public static class InformacionDispositivo
    {
        public static string VersionSistemaOperativo => DeviceInfo.Current.VersionString;
    }
}
