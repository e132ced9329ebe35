using System;
using System.Windows;
using System.Windows.Data;

namespace Zalvazo.WPF_ControlLib.Converters
{
    public class EnumToBoolConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter must be a string naming an enum member, for example "Left".
            String checkValue = parameter as String;
            if(checkValue == null) { return DependencyProperty.UnsetValue; }

            // Null (a nullable enum holding none) matches no member, so it gives false; values that
            // name no member of their enum give UnsetValue instead of false.
            if(value == null) { return false; }
            if(!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            Object testValue = Enum.Parse(value.GetType(), checkValue);

            return testValue.Equals(value);
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            String checkValue = parameter as String;
            if(checkValue == null) { return DependencyProperty.UnsetValue; }

            // Only a checked control should map back, to the enum member named by the parameter.
            return true.Equals(value) ? Enum.Parse(targetType, checkValue) : Binding.DoNothing;
        }
    }
}
