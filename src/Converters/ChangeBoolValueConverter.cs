/*
 * Negates in both directions, so a TwoWay binding stays consistent. Anything other than a boxed
 * true, including null, becomes true.
 */
using System.Globalization;

namespace ZenreDor.Converters
{
    /// <summary>
    /// Inverts a bool.
    /// </summary>
    public class ChangeBoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is not true;
        }
    }
}
