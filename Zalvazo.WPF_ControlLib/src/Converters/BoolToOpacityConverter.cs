/*
 * WPF binding converter that turns a boolean into opacity 1 or 0 and turns a number back into a
 * boolean; any input that cannot be converted gives UnsetValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zalvazo.WPF_ControlLib.Converters
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return System.Convert.ToBoolean(value) ? 1d : 0d;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Int32 convertedValue = System.Convert.ToInt32(value);
                // ToInt32 rounds to the nearest integer, so opacity 0.4 or 0.5 becomes 0 and gives
                // false, while 0.6 becomes 1 and gives true.
                if(convertedValue == 0) { return false; }
                return true;
            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
