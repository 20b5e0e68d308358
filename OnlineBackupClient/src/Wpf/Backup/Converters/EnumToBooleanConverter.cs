/*
 * Maps an enum value to a checked state and back, for binding option buttons to one enum property.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarneVio.Client.Wpf.Backup.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.Equals(parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a true check returns the parameter; unchecking leaves the source unchanged.
            if (!value.Equals(true))
                return Binding.DoNothing;

            return parameter;
        }
    }
}
