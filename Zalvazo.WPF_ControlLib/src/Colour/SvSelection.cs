/*
 * A WPF control that draws a saturation/value square for the current Hue and lets the user drag a
 * point within it. Pressing the left button captures the mouse, and every move while captured maps
 * the position to SaturationValue and Value, each clamped to 0..1. Each dependency property's
 * change callback raises the matching bubbling routed event, and AffectsRender makes WPF redraw
 * the square and marker. The mouse never changes Hue; OnRender reads all three properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Zalvazo.WPF_ControlLib.Colour
{
    /// <summary>
    /// Saturation/value square for one hue: the mouse picks saturation on x (left 0, right 1) and
    /// value on y (top 1, bottom 0). Every change of Hue, SaturationValue or Value, programmatic
    /// ones too, raises its routed event.
    /// </summary>
    public class SvSelection : Control
    {
        #region Fields

        /// <summary>
        /// AffectsRender invalidates the drawing on each change. Event_PropertyChanged runs only
        /// when the effective value actually changes, so setting the same value raises no event.
        /// </summary>
        public static readonly DependencyProperty HueProperty =
            DependencyProperty.Register("Hue", typeof(double), typeof(SvSelection),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, Event_PropertyChanged));

        public static readonly DependencyProperty SaturationValueProperty =
            DependencyProperty.Register("SaturationValue", typeof(double), typeof(SvSelection),
                new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, Event_PropertyChanged));

        /// <summary>
        /// Defaults to 1, so with saturation 0 the marker starts at the top-left corner, which is
        /// white.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(SvSelection),
                new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.AffectsRender, Event_PropertyChanged));

        /// <summary>
        /// The three events bubble, so any ancestor element can handle them.
        /// </summary>
        public static readonly RoutedEvent OnHuePropertyChangedEvent = EventManager.RegisterRoutedEvent("OnHuePropertyChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SvSelection));

        public static readonly RoutedEvent OnSaturationChangedEvent = EventManager.RegisterRoutedEvent("OnSaturationChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SvSelection));

        public static readonly RoutedEvent OnValuePropertyChangedEvent = EventManager.RegisterRoutedEvent("OnValuePropertyChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(SvSelection));

        #endregion

        static SvSelection()
        {
            // Points the default style key at this type, so a style keyed by SvSelection is the
            // one applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SvSelection), new FrameworkPropertyMetadata(typeof(SvSelection)));
        }

        #region Properties

        /// <summary>Hue in degrees.</summary>
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        /// <summary>Saturation, 0..1.</summary>
        public double SaturationValue
        {
            get { return (double)GetValue(SaturationValueProperty); }
            set { SetValue(SaturationValueProperty, value); }
        }

        /// <summary>Value (brightness), 0..1.</summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> OnHuePropertyChanged
        {
            add { AddHandler(OnHuePropertyChangedEvent, value); }
            remove { RemoveHandler(OnHuePropertyChangedEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> OnSaturationChanged
        {
            add { AddHandler(OnSaturationChangedEvent, value); }
            remove { RemoveHandler(OnSaturationChangedEvent, value); }
        }

        public event RoutedPropertyChangedEventHandler<double> OnValuePropertyChanged
        {
            add { AddHandler(OnValuePropertyChangedEvent, value); }
            remove { RemoveHandler(OnValuePropertyChangedEvent, value); }
        }

        #endregion

        private static void Event_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Picks the event by the property that changed. Any property that is neither Hue nor
            // SaturationValue maps to the Value event.
            RoutedEvent routedEvent = e.Property == HueProperty ? OnHuePropertyChangedEvent
                : e.Property == SaturationValueProperty ? OnSaturationChangedEvent : OnValuePropertyChangedEvent;
            // All three properties are registered as double, so both casts hold.
            var args = new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, routedEvent);
            ((SvSelection)d).RaiseEvent(args);
        }

        /// <summary>
        /// Draws the pure hue, whitened to the left and darkened to the bottom, with a ring on the
        /// selected point.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            var area = new Rect(0, 0, ActualWidth, ActualHeight);
            // Three layers: the hue at full saturation and value, then a white-to-transparent
            // gradient at angle 0 (left to right), then a transparent-to-black gradient at angle
            // 90 (top to bottom).
            drawingContext.DrawRectangle(new SolidColorBrush(new Color().FromHsv(Hue, 1, 1)), null, area);
            drawingContext.DrawRectangle(new LinearGradientBrush(Colors.White, Color.FromArgb(0, 255, 255, 255), 0), null, area);
            drawingContext.DrawRectangle(new LinearGradientBrush(Color.FromArgb(0, 0, 0, 0), Colors.Black, 90), null, area);
            // x = SaturationValue × width and y = (1 − Value) × height. In a 200×100 square,
            // saturation 0.25 and value 0.8 put the marker at (50, 20).
            var point = new Point(SaturationValue * ActualWidth, (1 - Value) * ActualHeight);
            // A white ring of radius 5 inside a black ring of radius 7 keeps the marker visible on
            // both light and dark areas.
            drawingContext.DrawEllipse(null, new Pen(Brushes.White, 2), point, 5, 5);
            drawingContext.DrawEllipse(null, new Pen(Brushes.Black, 1), point, 7, 7);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Capture keeps OnMouseMove firing while the button is held, even outside the control.
            // Dragging past an edge therefore pins the value at 0 or 1.
            CaptureMouse();
            SelectAt(e.GetPosition(this));
            // Marking the press handled stops it from bubbling to parent elements.
            e.Handled = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (IsMouseCaptured)
                SelectAt(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Releasing capture ends the drag, so later moves no longer change the selection.
            ReleaseMouseCapture();
        }

        private void SelectAt(Point position)
        {
            // Before layout, or while collapsed, the size is zero and the divisions below would
            // give Infinity or NaN, so the point is ignored.
            if (ActualWidth <= 0 || ActualHeight <= 0)
                return;
            // Each property set raises its own event, so one pick can raise two events, saturation
            // first and then value. For example, x = 150 in a 200-wide square gives 0.75, and x =
            // −20 clamps to 0.
            SaturationValue = Math.Max(0, Math.Min(1, position.X / ActualWidth));
            // y is inverted, with the top edge at 1 and the bottom at 0. For example, y = 25 in a
            // 100-high square gives 0.75.
            Value = Math.Max(0, Math.Min(1, 1 - position.Y / ActualHeight));
        }
    }
}
