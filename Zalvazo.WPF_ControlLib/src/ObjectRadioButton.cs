using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Radio button which features dynamic GUI element changes on clicks.
    /// </summary>
    public class ObjectRadioButton : RadioButton
    {
        //Control these within the item so the object radio buttons cn move together depending on the contents.
        public static readonly DependencyProperty CheckedElementProperty =
            DependencyProperty.Register("CheckedElement", typeof(FrameworkElement), typeof(ObjectRadioButton), new PropertyMetadata());

        /// <summary>
        /// No default is given, so this stays null until set and the template has nothing to show
        /// for the unchecked state.
        /// </summary>
        public static readonly DependencyProperty UncheckedElementProperty =
            DependencyProperty.Register("UncheckedElement", typeof(FrameworkElement), typeof(ObjectRadioButton), new PropertyMetadata());

        /// <summary>
        /// Shown by the template when the button is unchecked and under the mouse; null unless set.
        /// </summary>
        public static readonly DependencyProperty UncheckedMouseOverElementProperty =
            DependencyProperty.Register("UncheckedMouseOverElement", typeof(FrameworkElement), typeof(ObjectRadioButton), new PropertyMetadata());

        /// <summary>
        /// Static constructor to override the default stype.
        /// </summary>
        static ObjectRadioButton()
        {
            //Specifies the theme style for the custom control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ObjectRadioButton), new FrameworkPropertyMetadata(typeof(ObjectRadioButton)));
        }


        /// <summary>
        /// These elements are placed by the template, so the same element should not be given to
        /// two buttons, since a WPF element can have only one parent.
        /// </summary>
        [Category("ObjectRadioButton")]
        public FrameworkElement CheckedElement
        {
            get { return (FrameworkElement)GetValue(CheckedElementProperty); }
            set { SetValue(CheckedElementProperty, value); }
        }

        [Category("ObjectRadioButton")]
        public FrameworkElement UncheckedElement
        {
            get { return (FrameworkElement)GetValue(UncheckedElementProperty); }
            set { SetValue(UncheckedElementProperty, value); }
        }

        [Category("ObjectRadioButton")]
        public FrameworkElement UncheckedMouseOverElement
        {
            get { return (FrameworkElement)GetValue(UncheckedMouseOverElementProperty); }
            set { SetValue(UncheckedMouseOverElementProperty, value); }
        }


        ////Call base constructor.
        public ObjectRadioButton() : base()
        {          
        }

    }
}
