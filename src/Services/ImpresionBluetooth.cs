/*
 * Handles Bluetooth printing through the InTheHand.Net library and MAUI permissions.
 * ConsultaPermisosBluetooth requests the permissions the Android version needs and returns the
 * paired devices. RealizaImpresion then connects to one address over the serial port profile and
 * writes a string as Latin-1 bytes. Both methods report failures with a toast and return null or
 * false instead of throwing.
 */
using InTheHand.Net.Sockets;
using System.Net.Sockets;
using ZenreDor.Utils;
using InTheHand.Net;
using Microsoft.Maui.ApplicationModel;
using ZenreDor.Models;
using InTheHand.Net.Bluetooth;

namespace ZenreDor.Services
{
    public class ImpresionBluetooth
    {
        public static async Task<List<BluetoothDeviceInfo>> ConsultaPermisosBluetooth(BluetoothClient dispositivoBluetooth)
        {
            try
            {
                // Takes the major version from text such as "13.0", giving 13, or "11", giving 11
                // and the else branch. A non-numeric first segment throws FormatException, which
                // lands in the catch and returns null.
                if (Convert.ToInt32(InformacionDispositivo.VersionSistemaOperativo.Split('.')[0]) >= 12) //ANDROID 12+
                {
                    // The request result is not read, so execution continues whether or not the
                    // permission is granted.
                    if (await Permissions.CheckStatusAsync<Permissions.Bluetooth>() != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.Bluetooth>();
                }
                else //VERSIONES INFERIORES A ANDROID 12
                {
                    // Location is requested unless it is already Granted or Limited. The status is
                    // read once for each comparison.
                    if (await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Granted &&
                        await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>() != PermissionStatus.Limited)
                        await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                    if (await Permissions.CheckStatusAsync<Permissions.Bluetooth>() != PermissionStatus.Granted)
                        await Permissions.RequestAsync<Permissions.Bluetooth>();
                }

                dispositivoBluetooth = new BluetoothClient();
                // Only already paired devices are listed, and no scan for new devices is made.
                var listaDispositivos = dispositivoBluetooth?.PairedDevices.ToList();

                // An empty list is treated like a failure: the user sees a toast and the caller
                // gets null rather than an empty list, so callers must check for null.
                if (listaDispositivos == null || listaDispositivos.Count == 0)
                {
                    await BaseToast.ShowAlert("No hay dispositivos Bluetooth emparejados");
                    return null;
                }
                else
                    return listaDispositivos;
            }
            catch (Exception ex)
            {
                // Any exception, including permission or version-parse errors, shows this message
                // with ex.Message appended and returns null.
                await BaseToast.ShowAlert("Error en Permisos Bluetooth, " +
                    "Por favor validar que los permisos de ubicación y detección de dispositivos cercanos estén activos, " +
                    "si el problema persiste contacte a nuestro soporte mostrando este error: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns true once the write path completes, and false when Connected is not reported
        /// after Connect or when an exception is caught.
        /// </summary>
        public static async Task<bool> RealizaImpresion(BluetoothClient dispositivoBluetooth, BluetoothAddress bluetoothAddress, string strDatos)
        {
            try
            {
                // This is the synchronous Connect, so it blocks the calling thread until the link
                // is made or fails.
                dispositivoBluetooth.Connect(bluetoothAddress, BluetoothService.SerialPort);

                if (dispositivoBluetooth.Connected)
                {
                    using (NetworkStream nS = dispositivoBluetooth.GetStream())
                    {
                        // If the stream cannot write, nothing is sent but the method still returns
                        // true.
                        if (nS.CanWrite)
                        {
                            // Latin-1 keeps one byte per character, as ASCII did, and also sends
                            // accented letters and 'ñ' instead of '?'.
                            byte[] bytes = System.Text.Encoding.Latin1.GetBytes(strDatos);
                            await nS.WriteAsync(bytes, 0, bytes.Length);
                            await nS.FlushAsync(); // Asegura que la impresora procese los datos inmediatamente
                            // The half-second wait gives the printer time to take the data before
                            // the using block disposes the stream.
                            await Task.Delay(500);
                        }
                    }
                    return true;
                }
                else
                    return false;
            }
            catch (IOException ex)
            {
                // IOException is caught first so stream and connection errors get their own
                // message, and every other exception falls to the general handler.
                await BaseToast.ShowAlert("Error de E/S: " + ex.Message);
                return false;

            }
            catch (Exception ex)
            {
                await BaseToast.ShowAlert("Error al Realizar Impresion " + ex.Message);
                return false;
            }
        }
    }
}
