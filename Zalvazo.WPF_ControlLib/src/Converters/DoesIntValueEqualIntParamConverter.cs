/*
 * Binding converter that tests whether the bound integer equals the integer converter parameter,
 * and maps a true boolean back to that parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Zalvazo.WPF_ControlLib.Converters
{
    public class DoesIntValueEqualIntParamConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Int32 destValue = System.Convert.ToInt32(value);
                Int32 compareValue = System.Convert.ToInt32(parameter);

                // Example: value 3 with parameter "3" gives true, since ToInt32 also parses
                // strings.
                return destValue == compareValue;

            } catch
            {
                return DependencyProperty.UnsetValue;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                Boolean isChecked = System.Convert.ToBoolean(value);
                Int32 compareValue = System.Convert.ToInt32(parameter);

                // A false value writes 0 back to the source.
                return isChecked ? compareValue : 0;

            }
            catch
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
