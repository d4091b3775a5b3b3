/*
 * Reads the Android device id and model and uses them with a client number and distribution to
 * verify or activate a license through ApiService. The license text is kept in Nad.lic under the
 * app data directory, and a FechaLicencia preference holds a date. When the file exists it is
 * verified and reactivated if needed; when it is absent, activation starts from empty content.
 * Each failure path, including any exception, ends in a call to Quit.
 */
using ZenreDor.Services;

namespace ZenreDor.Utils;

public class Sistema
{
    public static string ObtenerIdEquipoAndroid()
    {
        // Secure.AndroidId identifies the device and is the second field of every request built
        // below.
        return Android.Provider.Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
    }

    public static string ObtenerNombreEquipoAndroid()
    {
        return Android.OS.Build.Model;
    }

    /// <summary>
    /// The method finishes without calling Quit only when the license is accepted or a new license
    /// text is written.
    /// </summary>
    public static async Task ValidarLicencia(string Distribucion, string NroCliente)
    {
        try
        {
            string pathFile = FileSystem.AppDataDirectory;
            if (await Archivos.ExisteArchivo(Path.Combine(pathFile, "Nad.lic")))
            {
                string contenidoenc = await Archivos.LeerArchivo(Path.Combine(pathFile, "Nad.lic"));
                bool grabarFecha = false;
                // Preferences.Get returns this value when nothing is stored, so a first run never
                // counts as later than now.
                DateTime fechaDefault = new DateTime(1950, 1, 1);
                DateTime fechaLicencia = Preferences.Get("FechaLicencia", fechaDefault);

                // True when the stored year is later than the current one, or the year matches and
                // the month is later; e.g. stored month 5 against current month 3 of the same year
                // resets the date to now and sends True.
                if (fechaLicencia.Year > DateTime.Now.Year || (fechaLicencia.Year == DateTime.Now.Year && fechaLicencia.Month > DateTime.Now.Month))
                {
                    grabarFecha = true;
                    Preferences.Set("FechaLicencia", DateTime.Now);
                }

                // Fields are joined with ';': client number, device id, distribution, flag; the
                // current file content is sent separately.
                var contenidod = await ApiService
                    .VerificarLicencia(NroCliente + ";" + ObtenerIdEquipoAndroid() + ";" + Distribucion + ";" + grabarFecha.ToString(), contenidoenc);
                if (contenidod != null)
                {
                    // Any first Id other than "1" triggers reactivation, and the returned
                    // Contenido overwrites the file.
                    if (contenidod.FirstOrDefault()!.Id != "1")
                    {
                        contenidod = await ApiService
                            .ActivarLicencia(NroCliente + ";" + ObtenerIdEquipoAndroid() + ";" + ObtenerNombreEquipoAndroid() + ";" + Distribucion,
                                contenidoenc);

                        if (contenidod != null && contenidod.FirstOrDefault()!.Contenido != "")
                        {
                            if (!await Archivos.EscribirArchivo(Path.Combine(pathFile, "Nad.lic"),
                                    contenidod.FirstOrDefault()!.Contenido))
                            {
                                await BaseToast.ShowAlert("No se puede crear archivo de Licencia");
                                Application.Current!.Quit();
                            }
                        }
                        else
                        {
                            Application.Current!.Quit();
                        }
                    }
                }
                else
                {
                    Application.Current!.Quit();
                }
            }
            else
            {
                // Activation adds the device model as a field and sends empty license content.
                var contenidod = await ApiService
                    .ActivarLicencia(NroCliente + ";" + ObtenerIdEquipoAndroid() + ";" + ObtenerNombreEquipoAndroid() + ";" + Distribucion,
                        "");

                if (contenidod != null && contenidod.FirstOrDefault()!.Contenido != "")
                {
                    if (!await Archivos.EscribirArchivo(Path.Combine(pathFile, "Nad.lic"),
                            contenidod.FirstOrDefault()!.Contenido))
                    {
                        await BaseToast.ShowAlert("No se puede crear archivo de Licencia");
                        Application.Current!.Quit();
                        return;
                    }
                    // The date is stored only after the file is written.
                    Preferences.Set("FechaLicencia", DateTime.Now);
                }
                else
                {
                    Application.Current!.Quit();
                }
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
            Application.Current!.Quit();
        }
    }
}
