/*
 * Wraps file checks, reads and writes on a path. Each catches any exception, shows its message
 * through BaseToast.ShowAlert, and returns false or null instead of throwing. A caller therefore
 * cannot tell a missing file from a failed read by the result alone, because LeerArchivo returns
 * null in both cases.
 */
namespace ZenreDor.Utils
{
    public class Archivos
    {
        public static async Task<bool> ExisteArchivo(string Archivo)
        {
            try
            {
                if (File.Exists(Archivo))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert("Error al Buscar Archivo " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the whole file as one string, or null when the path does not exist. An empty
        /// file yields an empty string, not null.
        /// </summary>
        public static async Task<string> LeerArchivo(string Archivo)
        {
            try
            {
                if (File.Exists(Archivo))
                {
                    using(Stream fileStream = File.OpenRead(Archivo))
                    {
                        using(StreamReader reader = new StreamReader(fileStream))
                        {
                            return await reader.ReadToEndAsync();
                        }
                    }
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert("Error al Leer el Archivo " + ex.Message);
                return null;
            }
        }

        public static async Task<bool> EscribirArchivo(string Archivo, string Datos)
        {
            try
            {
                // File.OpenWrite does not truncate, so deleting first keeps a shorter new text
                // from leaving the tail of a longer old file behind.
                if (File.Exists(Archivo))
                    File.Delete(Archivo);

                using (FileStream outputStream = File.OpenWrite(Archivo))
                {
                    using (StreamWriter streamWriter = new StreamWriter(outputStream))
                    {
                        await streamWriter.WriteAsync(Datos);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert("Error al Crear el Archivo " + ex.Message);
                return false;
            }
        }
    }
}
