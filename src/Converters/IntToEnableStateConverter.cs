using System.Globalization;

namespace ZenreDor.Converters
{
    /// <summary>
    /// Enabled only when the number is above zero, e.g. a count with readings.
    /// </summary>
    public class IntToEnableStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int numero && numero > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
