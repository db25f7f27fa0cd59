using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace WelriVik.Converters
{
    /// <summary>
    /// Turns true into the brush named by the converter parameter (green when none is given) and
    /// false into red.
    /// </summary>
    public class BoolToColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return value is true
                ? new SolidColorBrush(Color.Parse(parameter as string ?? "Green"))
                : new SolidColorBrush(Colors.Red);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
