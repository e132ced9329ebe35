/*
 * A Slider that moves by SmallChange per mouse-wheel event and exposes an extra ValueDisplay text
 * for templates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalvazo.WPF_ControlLib
{
    public class ScrollWheelSlider : Slider
    {
        public static readonly DependencyProperty ValueDisplayProperty = DependencyProperty.Register("ValueDisplay", typeof(string), typeof(ScrollWheelSlider), new PropertyMetadata(""));

        /// <summary>
        /// Delta only picks the direction, so each event moves by one SmallChange; a zero delta
        /// decreases. RangeBase coerces Value into Minimum and Maximum. Handled stops parent
        /// scrolling.
        /// </summary>
        protected override void OnMouseWheel( MouseWheelEventArgs e )
        {
            base.OnMouseWheel( e );

            if ( e.Delta > 0 )
            {
                Value += SmallChange;
            }
            else
            {
               Value -= SmallChange;
            }
            e.Handled = true;
        }
        public string ValueDisplay
        {
            get { return (string)GetValue(ValueDisplayProperty); }
            set { SetValue(ValueDisplayProperty, value); }
        }
    }
}
