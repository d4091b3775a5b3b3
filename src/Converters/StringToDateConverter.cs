using System.Globalization;

namespace ZenreDor.Converters
{
    /// <summary>
    /// Shows a date string as day/month/year; text that is not a date is shown as it is.
    /// </summary>
    public class StringToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string texto && DateTime.TryParse(texto, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime fecha))
                return fecha.ToString("dd/MM/yyyy");
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
