/*
 * Gives user feedback, each kind starting with a device vibration: a long toast after 500 ms of
 * vibration, a one-button alert after 1000 ms, or a two-button alert that returns true when
 * Aceptar is pressed. Alerts are shown on the current main page.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using System.Threading.Tasks;

namespace ZenreDor.Utils
{
    public static class BaseToast
    {
        public static async Task ShowToast(string text)
        {
            Vibration.Default.Vibrate(500);

            var toast = Toast.Make(text, ToastDuration.Long, 14);
            await toast.Show();
        }

        public static async Task ShowAlert(string text)
        {
            Vibration.Default.Vibrate(1000);

            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("", text, "Aceptar");
        }

        public static async Task<bool> ShowYesNoAlert(string text)
        {
            Vibration.Default.Vibrate(500);
            return await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("", text, "Aceptar", "Cancelar");
        }
    }
}
