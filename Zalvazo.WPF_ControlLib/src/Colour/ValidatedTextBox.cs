using System.Windows;
using System.Windows.Controls;

namespace Zalvazo.WPF_ControlLib.Colour
{
    /// <summary>
    /// TextBox whose owner marks its text as valid or not; a template or style can show ValidInput.
    /// </summary>
    public class ValidatedTextBox : TextBox
    {
        public static readonly DependencyProperty ValidInputProperty =
            DependencyProperty.Register("ValidInput", typeof(bool), typeof(ValidatedTextBox), new PropertyMetadata(true));

        public bool ValidInput
        {
            get { return (bool)GetValue(ValidInputProperty); }
            set { SetValue(ValidInputProperty, value); }
        }
    }
}
