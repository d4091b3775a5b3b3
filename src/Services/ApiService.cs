/*
 * Wraps the program's HTTP web API in static methods that share one HttpClient, whose base address
 * comes from the "url" preference through UpdateURL, which the static constructor calls before any
 * member is used. The read methods first check that an Ethernet or WiFi profile is present, return
 * null if neither is, and otherwise GET a relative path and deserialize the JSON body with
 * Newtonsoft. The write methods POST a JSON body and return the string the server sends back, or a
 * message when the call fails. Free-text values bound for a query string pass through
 * CambiarString first.
 */
using Microsoft.Maui.Networking;
using Newtonsoft.Json;
using System.Net.Http.Json;
using System.Text;
using ZenreDor.Models;
using ZenreDor.Services.Models;
using ZenreDor.Utils;

namespace ZenreDor.Services;

public static class ApiService
{
    /// <summary>
    /// The last value read from the "url" preference, assigned on every UpdateURL call even when
    /// building the client from it fails.
    /// </summary>
    private static string BaseUrl;
    /// <summary>
    /// Every request method uses this instance. UpdateURL swaps in a new one, and a request already
    /// started keeps the instance it read when it began.
    /// </summary>
    private static HttpClient client;
    /// <summary>
    /// Runs once, before the first use of any member, so the client is built from whatever the
    /// "url" preference holds at that moment.
    /// </summary>
    static ApiService()
    {
        UpdateURL();
    }
    /// <summary>
    /// The only await is in the catch, so both assignments finish before the call returns, even
    /// though callers cannot await an async void. Call it again after changing the "url"
    /// preference, or requests keep going to the old address.
    /// </summary>
    public static async void UpdateURL()
    {
        try
        {
            // An empty or relative value makes the Uri constructor throw, which is caught below.
            // BaseUrl is then updated but client keeps its previous instance, and on the first run
            // that is null. Relative request paths resolve against this address, so a base with a
            // path needs a trailing slash or its last segment is dropped.
            BaseUrl = Preferences.Get("url", string.Empty);
            client = new() { BaseAddress = new(BaseUrl) };
        }
        catch (Exception ex)
        {
            // The failure is only shown as an alert and is not rethrown.
            await BaseToast.ShowAlert("Error al Actualizar URL - " + ex.Message);
        }
    }
    /// <summary>
    /// Returns null when there is no Ethernet or WiFi profile, so a cellular-only device counts as
    /// offline. GetStringAsync throws on a non-success status or a network error, and with no catch
    /// here that exception reaches the caller.
    /// </summary>
    public static async Task<IEnumerable<Parametro>> GetParameterList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        // Only these two profile types count as online. The same check opens every GET method
        // below.
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Parametro>>(await client.GetStringAsync("Api/Parametro/ConsParametros"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same offline rule and exception behavior as GetParameterList, for a different endpoint.
    /// </summary>
    public static async Task<IEnumerable<Empresa>> GetCompanyList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Empresa>>(await client.GetStringAsync("Api/Empresa/ConsEmpresa"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same offline rule and exception behavior as GetParameterList.
    /// </summary>
    public static async Task<IEnumerable<Deposito>> GetWarehouseList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Deposito>>(await client.GetStringAsync("Api/Deposito/ConsDeposito"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same offline rule and exception behavior as GetParameterList.
    /// </summary>
    public static async Task<IEnumerable<DepositoEmp>> GetCompanyWarehouseList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<DepositoEmp>>(await client.GetStringAsync("Api/Deposito/ConsDepositoEmp"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same offline rule and exception behavior as GetParameterList.
    /// </summary>
    public static async Task<IEnumerable<TareaTipo>> GetTaskTypeList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<TareaTipo>>(await client.GetStringAsync("Api/Tarea/ConsTareaTipo"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same pattern, with a fixed TipoAplicacion query value that the caller cannot change.
    /// </summary>
    public static async Task<IEnumerable<Equipo>> GetEquipmentList()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Equipo>>(await client.GetStringAsync("Api/Equipo/ConsEquipo?TipoAplicacion=CT"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The integer warehouse id goes into the URL as is, while the text location id is encoded.
    /// Network and status failures propagate to the caller.
    /// </summary>
    public static async Task<IEnumerable<Ubicacion>> ValidateLocation(int idWarehouse, string idLocation)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Ubicacion>>(await client.GetStringAsync($"Api/Ubicacion/ConsUbicacionId?IdDeposito={idWarehouse}&IdUbicacion={CambiarString(idLocation)}"));
        }
        else
        {
            return null;
        }
    }
    public static async Task<IEnumerable<ArticuloTorrinix>> GetItemBy_IdCompany_IdWarehouse_IdItem(int idCompany, int idWarehouse, string idItem, string idNewLocation)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            // The item code and the location id go through CambiarString because they are free
            // text placed in a query string.
            return JsonConvert.DeserializeObject<IEnumerable<ArticuloTorrinix>>(await client.GetStringAsync($"Api/Torrinix/ConsTorrinixArticulo?IdDep={idWarehouse}&IdArt={CambiarString(idItem)}&IdEmp={idCompany}&IdUbicNueva={CambiarString(idNewLocation)}"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Sends the request whether or not a network profile is present. There are three outcomes: the
    /// server's string on success, a fixed error message on a non-success status, and an empty
    /// string when anything throws, including a network failure or a body that is not a JSON
    /// string.
    /// </summary>
    public static async Task<string> UpdateStock(UpdateStockModel item)
    {
        try
        {
            var serialize = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("Api/Torrinix/TorrinixAjuste", serialize);
            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                if (responseBody != null)
                {
                    // The body is expected to be a JSON string literal, so deserializing removes
                    // its quotes and escapes.
                    return JsonConvert.DeserializeObject<string>(responseBody);
                }
            }
            return "Error al Consultar el Servicio";
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Both this method and GetItemBarCodeList send the item code as DesdeArt after encoding it.
    /// Failures propagate to the caller.
    /// </summary>
    public static async Task<IEnumerable<Articulo>> GetItemList(int idCompany, string idItem)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Articulo>>(await client.GetStringAsync($"Api/Articulo/ConsArticulo?IdEmp={idCompany}&DesdeArt={CambiarString(idItem)}"));
        }
        else
        {
            return null;
        }
    }
    public static async Task<IEnumerable<ArtBarra>> GetItemBarCodeList(int idCompany, string idItem)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<ArtBarra>>(await client.GetStringAsync($"Api/Articulo/ConsArtBarra?IdEmp={idCompany}&DesdeArt={CambiarString(idItem)}"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Both ids are integers, so no encoding is needed. Failures propagate to the caller.
    /// </summary>
    public static async Task<IEnumerable<ConteoCab>> GetInventoryCountList(int idCompany, int idWarehouse)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<ConteoCab>>(await client.GetStringAsync($"Api/ConteoInv/ConsConteoInv?IdEmp={idCompany}&IdDep={idWarehouse}"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Same offline rule and exception behavior as GetParameterList, keyed by one count id.
    /// </summary>
    public static async Task<IEnumerable<Tarea>> ConsConteoInv(int idConteoVs)
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            return JsonConvert.DeserializeObject<IEnumerable<Tarea>>(await client.GetStringAsync($"Api/Tarea/ConsTareaConteo?IdInv={idConteoVs}"));
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Unlike the earlier GETs, a failure here is caught, shown as an alert and turned into null,
    /// so null means either offline or failed. The type value is sent without CambiarString.
    /// </summary>
    public static async Task<IEnumerable<NumeratorModel>> GetNumerator(int idCompany, string type)
    {
        try
        {
            var current = Connectivity.Current.ConnectionProfiles;
            if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
            {
                return JsonConvert.DeserializeObject<IEnumerable<NumeratorModel>>(await client.GetStringAsync($"Api/Numerador/ActNumerador?IdEmp={idCompany}&IdTipo={type}"));
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
            return null;
        }
    }
    public static async Task<IEnumerable<QueryStockModel>> GetQueryStockItem(int idCompany, int idWarehouse, int idStore, string idItem, string fields, string byPart, bool StkLocal)
    {
        try
        {
            var current = Connectivity.Current.ConnectionProfiles;
            if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
            {
                string idItemChange = CambiarString(idItem);
                // All arguments travel in one Params value, separated by semicolons in this fixed
                // order with a literal 0 in second place. For example, company 1, store 2, item
                // "A&B", fields "x", byPart "N", StkLocal true and warehouse 3 give
                // "1;0;2;A%26B;x;N;True;3", because a bool formats as "True" or "False".
                string concat = $"{idCompany};0;{idStore};{idItemChange};{fields};{byPart};{StkLocal};{idWarehouse}";
                return JsonConvert.DeserializeObject<IEnumerable<QueryStockModel>>(await client.GetStringAsync("Api/Stock/ConsStock2?Params=" + concat));
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
            return null;
        }
    }
    /// <summary>
    /// Catches failures, shows an alert and returns null, the same as GetNumerator.
    /// </summary>
    public static async Task<IEnumerable<ImageModel>> GetItemImage(int idCompany, int idStore, string idItem)
    {
        try
        {
            var current = Connectivity.Current.ConnectionProfiles;
            if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
            {
                return JsonConvert.DeserializeObject<IEnumerable<ImageModel>>(await client.GetStringAsync($"Api/Articulo/ConsArtImagen?IdEmp={idCompany}&IdTie={idStore}&IdArt={CambiarString(idItem)}"));
            }
            else
            {
                return null;
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
            return null;
        }
    }
    /// <summary>
    /// Unlike UpdateStock, both failure paths return a message with details: the HTTP reason phrase
    /// for a non-success status, or the innermost exception message. There is no connectivity
    /// check.
    /// </summary>
    public static async Task<string> SyncTask(Tarea item)
    {
        try
        {
            var serialize = new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("Api/Tarea/GrabarTarea", serialize);
            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                if (responseBody != null)
                {
                    return JsonConvert.DeserializeObject<string>(responseBody);
                }
            }
            return "Error en Servicio - " + response.ReasonPhrase;
        }
        catch (Exception ex)
        {
            return "Error en Servicio - " + ex.GetBaseException().Message;
        }
    }
    /// <summary>
    /// Posts the whole collection as one JSON array. The return values follow UpdateStock: the
    /// server string, a fixed message, or an empty string on an exception.
    /// </summary>
    public static async Task<string> SyncReadTaskList(IEnumerable<TareaLectura> items)
    {
        try
        {
            var serialize = new StringContent(JsonConvert.SerializeObject(items), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("api/Tarea/GrabarTareaLec", serialize);
            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                if (responseBody != null)
                {
                    return JsonConvert.DeserializeObject<string>(responseBody);
                }
            }
            return "Error al Consular el Servicio";
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Same contract as SyncReadTaskList, for serial-number task rows.
    /// </summary>
    public static async Task<string> SyncSerialTaskList(IEnumerable<TareaSerie> items)
    {
        try
        {
            var serialize = new StringContent(JsonConvert.SerializeObject(items), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("Api/Tarea/GrabarTareaSerie", serialize);
            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                if (responseBody != null)
                {
                    return JsonConvert.DeserializeObject<string>(responseBody);
                }
            }
            return "Error al Consultar el Servicio";
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// Same contract as SyncReadTaskList. The fixed message names the backup save.
    /// </summary>
    public static async Task<string> GrabarTareaRespaldo(IList<TareaRespaldo> items)
    {
        try
        {
            var serialize = new StringContent(JsonConvert.SerializeObject(items), Encoding.UTF8, "application/json");
            var response = await client.PostAsync("api/Tarea/GrabarTareaRespaldo", serialize);
            if (response.IsSuccessStatusCode)
            {
                var responseBody = await response.Content.ReadAsStringAsync();
                if (responseBody != null)
                {
                    return JsonConvert.DeserializeObject<string>(responseBody);
                }
            }
            return "Error en Servicio Grabar Respaldo";
        }
        catch
        {
            return string.Empty;
        }
    }
    /// <summary>
    /// The company and equipment ids come from preferences, defaulting to 1 and -1 when they are
    /// unset. Because GetAsync does not throw on an error status, the status is checked by hand.
    /// Every failure shows an alert and returns null, while offline returns null with no alert.
    /// </summary>
    public static async Task<IEnumerable<Disenio>> ConsDisenioEtiqueta()
    {
        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            try
            {
                var idEquipo = Preferences.Get("IdEquipment", -1);
                var idEmp = Preferences.Get("IdCompany", 1);

                HttpResponseMessage resp = await client.GetAsync($"Api/ImpreEtiqueta/ConsDisenioEtiqueta?IdEmp={idEmp}&IdEquipo={idEquipo}&TipoDisenio=0");
                if (resp.IsSuccessStatusCode)
                {
                    return JsonConvert.DeserializeObject<IEnumerable<Disenio>>(await resp.Content.ReadAsStringAsync());
                }
                else
                {
                    await BaseToast.ShowAlert("Error en la respuesta: " + resp.StatusCode.ToString());
                }
            }
            catch (HttpRequestException httpEx)
            {
                await BaseToast.ShowAlert(httpEx.Message);
            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert(ex.GetBaseException().Message);
            }
            return null;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Builds a label print request from the stored company, store and equipment ids plus the
    /// design id, the encoded item code, the quantity and the language value. It returns the text
    /// the server produces, or null after an alert on failure, or null with no alert when offline.
    /// </summary>
    public static async Task<string> CargarEtiqueta(int IdDis, string Art, int Cant, int Leng)
    {

        var current = Connectivity.Current.ConnectionProfiles;
        if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
        {
            try
            {
                var idEmp = Preferences.Get("IdCompany", 1);
                var idTda = Preferences.Get("IdStore", -1);
                var idEqui = Preferences.Get("IdEquipment", -1);

                HttpResponseMessage resp = await client.GetAsync($"Api/ImpreEtiqueta/GenerarImpresionEtiqueta?IdEmp={idEmp}&IdTienda={idTda}&IdEquipo={idEqui}&IdDis={IdDis}&Articulo={CambiarString(Art)}&Cantidad={Cant}&Lenguaje={Leng}");
                if (resp.IsSuccessStatusCode)
                {
                    var code = await resp.Content.ReadAsStringAsync();
                    // The body is a JSON string, so it is deserialized to strip the quotes and
                    // unescape it, for example "\"^XA^XZ\"" becomes "^XA^XZ". A body that is not
                    // a JSON string throws here and is caught below.
                    code = JsonConvert.DeserializeObject<string>(code);
                    // Each "þ" character in the returned text becomes a line feed before it is
                    // handed back.
                    code = code.Replace("þ", "\n");
                    return code;
                }
                else
                {
                    await BaseToast.ShowAlert("Error en la respuesta: " + resp.StatusCode.ToString());
                }
            }
            catch (HttpRequestException httpEx)
            {
                await BaseToast.ShowAlert(httpEx.Message);
            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert(ex.GetBaseException().Message);
            }
            return null;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// The param value is encoded but contenido is added to the URL unchanged. When offline,
    /// control skips to the final return null without any alert.
    /// </summary>
    public static async Task<IEnumerable<Licencia>> ActivarLicencia(string param, string contenido)
    {
        try
        {
            var current = Connectivity.Current.ConnectionProfiles;
            if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
            {
                param = CambiarString(param);
                var licences = JsonConvert.DeserializeObject<IEnumerable<Licencia>>(await client.GetStringAsync("Api/Licencia/ActivarLicencia?Params=" + param + "&ContenidoEnc=" + contenido));
                // A first element with Id "-1" is treated as an error: its Descripcion is shown
                // and null is returned. An empty array gets a generic alert. Any other result is
                // returned as it is.
                if (licences.Any() && licences.FirstOrDefault().Id == "-1")
                {
                    await BaseToast.ShowAlert(licences.FirstOrDefault().Descripcion);
                }
                else if (!licences.Any())
                {
                    await BaseToast.ShowAlert("Error al Activar Licencia");
                }
                else
                {
                    return licences;
                }
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
        }
        return null;
    }
    /// <summary>
    /// Same request shape and result rules as ActivarLicencia, against the verification endpoint.
    /// </summary>
    public static async Task<IEnumerable<Licencia>> VerificarLicencia(string param, string contenidoenc)
    {
        try
        {
            var current = Connectivity.Current.ConnectionProfiles;
            if (current.Contains(ConnectionProfile.Ethernet) || current.Contains(ConnectionProfile.WiFi))
            {
                param = CambiarString(param);
                var licences = JsonConvert.DeserializeObject<IEnumerable<Licencia>>(await client.GetStringAsync("Api/Licencia/VerificarLicencia?Params=" + param + "&ContenidoEnc=" + contenidoenc));
                if (licences.Any() && licences.FirstOrDefault().Id == "-1")
                {
                    await BaseToast.ShowAlert(licences.FirstOrDefault().Descripcion);
                }
                else if (!licences.Any())
                {
                    await BaseToast.ShowAlert("Error al Verificar Licencia");
                }
                else
                {
                    return licences;
                }
            }
        }
        catch (Exception ex)
        {
            await BaseToast.ShowAlert(ex.GetBaseException().Message);
        }
        return null;
    }
    /// <summary>
    /// Percent-encodes a fixed set of URL-reserved and unsafe characters so that free text stays a
    /// single query value. For example, "50% A&amp;B/C" becomes "50%25 A%26B%2FC". Spaces,
    /// semicolons, "=" and quotes pass through unchanged, and a null argument throws at the first
    /// Replace.
    /// </summary>
    private static string CambiarString(string cadena)
    {
        // "%" must be replaced first. Otherwise the "%" signs added by the later replacements
        // would be encoded a second time, turning "&" into "%2526".
        cadena = cadena.Replace("%", "%25");
        cadena = cadena.Replace("<", "%3C").Replace(">", "%3E").Replace("#", "%23");
        cadena = cadena.Replace("+", "%2B").Replace("{", "%7B").Replace("}", "%7D");
        cadena = cadena.Replace("|", "%7C").Replace("\\", "%5C").Replace("^", "%5E");
        cadena = cadena.Replace("~", "%7E").Replace("[", "%5B").Replace("]", "%5D");
        cadena = cadena.Replace("`", "%60").Replace("/", "%2F");
        cadena = cadena.Replace("?", "%3F").Replace(":", "%3A").Replace("@", "%40");
        cadena = cadena.Replace("&", "%26").Replace("$", "%24");
        return cadena;
    }
}
