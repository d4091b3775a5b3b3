using System.Globalization;

namespace ZenreDor.Converters
{
    /// <summary>
    /// True shows in the normal text colour, false greyed out.
    /// </summary>
    public class BoolToFontColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is true ? Colors.Black : Colors.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
