/*
 * Defines a template-driven control that only holds values for a view to bind to: two axis titles,
 * minimum, maximum, link and active labels, a step, a minimum and maximum value, current X and Y
 * values, a link flag and a tick frequency. All state lives in dependency properties registered
 * once in the static constructor. The class has no drawing or input logic of its own, so
 * everything visible comes from the default style looked up through its type key. Values flow only
 * through bindings and setters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Zalvazo.WPF_ControlLib
{
    public class DpiControl : Control
    {
        #region Constructors

        /// <summary>
        /// Runs once before the first instance or static member access, so every static readonly
        /// property field below is assigned before any wrapper can call GetValue or SetValue with
        /// it. Each registered name must match its CLR wrapper for XAML and bindings to resolve the
        /// property.
        /// </summary>
        static DpiControl()
        {
            XTitleStringProperty = DependencyProperty.Register("XTitleString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            YTitleStringProperty = DependencyProperty.Register("YTitleString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            MinimumStringProperty = DependencyProperty.Register("MinimumString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            MaximumStringProperty = DependencyProperty.Register("MaximumString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            LinkAxisStringProperty = DependencyProperty.Register("LinkAxisString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            ActiveStringProperty = DependencyProperty.Register("ActiveString", typeof(string), typeof(DpiControl), new UIPropertyMetadata(string.Empty));
            // The default must be boxed as the exact property type, so the (ushort) casts and 0.0
            // are required; a bare 0 is an int and registration would throw. SetValue also rejects
            // values of another type, so an int cannot be assigned to these ushort properties.
            DpiStepProperty = DependencyProperty.Register("DpiStep", typeof(ushort), typeof(DpiControl), new UIPropertyMetadata((ushort)0));
            MinimumValueProperty = DependencyProperty.Register("MinimumValue", typeof(ushort), typeof(DpiControl), new UIPropertyMetadata((ushort)0));
            MaximumValueProperty = DependencyProperty.Register("MaximumValue", typeof(ushort), typeof(DpiControl), new UIPropertyMetadata((ushort)0));
            CurrentXValueProperty = DependencyProperty.Register("CurrentXValue", typeof(ushort), typeof(DpiControl), new UIPropertyMetadata((ushort)0));
            CurrentYValueProperty = DependencyProperty.Register("CurrentYValue", typeof(ushort), typeof(DpiControl), new UIPropertyMetadata((ushort)0));
            CurrentlyLinkedProperty = DependencyProperty.Register("CurrentlyLinked", typeof(bool), typeof(DpiControl), new UIPropertyMetadata(false));
            TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(DpiControl), new UIPropertyMetadata(0.0));

            // Makes WPF resolve the default style by the key typeof(DpiControl) in the theme
            // resources instead of inheriting Control's style; without it the control has no
            // template and shows nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DpiControl), new FrameworkPropertyMetadata(typeof(DpiControl)));
        }

        #endregion
        #region Properties
        /// <summary>
        /// The XAML loader and bindings call GetValue and SetValue directly and bypass these
        /// wrappers, so any logic added inside a getter or setter would not run for those paths;
        /// put side effects in metadata callbacks instead.
        /// </summary>
        public string XTitleString
        {
            get { return (string)GetValue(XTitleStringProperty); }
            set { SetValue(XTitleStringProperty, value); }
        }
        public static readonly DependencyProperty XTitleStringProperty;

        public string YTitleString
        {
            get { return (string)GetValue(YTitleStringProperty); }
            set { SetValue(YTitleStringProperty, value); }
        }
        public static readonly DependencyProperty YTitleStringProperty;

        public string MinimumString
        {
            get { return (string)GetValue(MinimumStringProperty); }
            set { SetValue(MinimumStringProperty, value); }
        }
        public static readonly DependencyProperty MinimumStringProperty;

        public string MaximumString
        {
            get { return (string)GetValue(MaximumStringProperty); }
            set { SetValue(MaximumStringProperty, value); }
        }
        public static readonly DependencyProperty MaximumStringProperty;

        public string LinkAxisString
        {
            get { return (string)GetValue(LinkAxisStringProperty); }
            set { SetValue(LinkAxisStringProperty, value); }
        }
        public static readonly DependencyProperty LinkAxisStringProperty;

        public string ActiveString
        {
            get { return (string)GetValue(ActiveStringProperty); }
            set { SetValue(ActiveStringProperty, value); }
        }
        public static readonly DependencyProperty ActiveStringProperty;

        public ushort DpiStep
        {
            get { return (ushort)GetValue(DpiStepProperty); }
            set { SetValue(DpiStepProperty, value); }
        }
        public static readonly DependencyProperty DpiStepProperty;

        /// <summary>
        /// No coercion or validation callback is registered for MinimumValue, MaximumValue or the
        /// current values, so nothing here keeps CurrentXValue or CurrentYValue between the two
        /// bounds. Any range rule has to come from the template's own controls or from the caller.
        /// </summary>
        public ushort MinimumValue
        {
            get { return (ushort)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }
        public static readonly DependencyProperty MinimumValueProperty;

        public ushort MaximumValue
        {
            get { return (ushort)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }
        public static readonly DependencyProperty MaximumValueProperty;

        /// <summary>
        /// The metadata sets no BindsTwoWayByDefault flag, so a binding from a view model to
        /// CurrentXValue, CurrentYValue or CurrentlyLinked is one-way unless Mode=TwoWay is given.
        /// </summary>
        public ushort CurrentXValue
        {
            get { return (ushort)GetValue(CurrentXValueProperty); }
            set { SetValue(CurrentXValueProperty, value); }
        }
        public static readonly DependencyProperty CurrentXValueProperty;

        public ushort CurrentYValue
        {
            get { return (ushort)GetValue(CurrentYValueProperty); }
            set { SetValue(CurrentYValueProperty, value); }
        }
        public static readonly DependencyProperty CurrentYValueProperty;

        public bool CurrentlyLinked
        {
            get { return (bool)GetValue(CurrentlyLinkedProperty); }
            set { SetValue(CurrentlyLinkedProperty, value); }
        }
        public static readonly DependencyProperty CurrentlyLinkedProperty;

        public double TickFrequency
        {
            get { return (double)GetValue(TickFrequencyProperty); }
            set { SetValue(TickFrequencyProperty, value); }
        }
        public static readonly DependencyProperty TickFrequencyProperty;

        #endregion //Properties
    }
}
