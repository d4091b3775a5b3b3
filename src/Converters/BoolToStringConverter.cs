/*
 * Turns a serial-number flag into label text. Only a boxed true gives the "Con" text; false, null
 * or any other value gives the "Sin" text.
 */
using System.Globalization;

namespace ZenreDor.Converters
{
    /// <summary>
    /// Tells whether a count takes serial numbers.
    /// </summary>
    public class BoolToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? "Con Nro. Serie" : "Sin Nro. Serie";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
