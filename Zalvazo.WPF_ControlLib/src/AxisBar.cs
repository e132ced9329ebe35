/*
 * Draws a bar for a Value within a Minimum to Maximum range. It sizes and shifts the template's
 * "Bar" element, and places a "DeadbandMarker" element, by setting their margins and width.
 * Minimum, Maximum, Value and BarVisible changes flow from a static callback into a virtual
 * On...Changed method. That method clamps Value when a limit moves, recomputes the cached pixel
 * scale, redraws and then raises a routed event. Maximum, Value and BarVisible also raise a plain
 * CLR event. The HasCenter and DeadbandMarker callbacks go straight to the update methods, and the
 * scale is also recomputed on every SizeChanged because it depends on ActualWidth.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// Looks for template elements named "Bar" and "DeadbandMarker". Either may be absent, and then
    /// its update step is skipped. A named element that is not a FrameworkElement makes the cast in
    /// OnApplyTemplate throw.
    /// </summary>
    public class AxisBar : Control
    {
        #region Fields

        /// <summary>
        /// No default is given, so the marker starts at 0 percent, which UpdateDeadbandMarker
        /// treats as hidden.
        /// </summary>
        public static readonly DependencyProperty DeadbandMarkerProperty =
            DependencyProperty.Register("DeadbandMarker",
            typeof(double),
            typeof(AxisBar),
            new PropertyMetadata(DeadbandMarker_Changed));

        [Category("Common Properties")]
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum",
                typeof(double),
                typeof(AxisBar), new PropertyMetadata(0.0,
                  new PropertyChangedCallback(MinimumPropertyChanged)));

        /// <summary>
        /// Defaults to 0 like Minimum, so until one limit changes the range is empty and UpdateBar
        /// draws nothing.
        /// </summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum",
                typeof(double),
                typeof(AxisBar), new PropertyMetadata(0.0,
                  new PropertyChangedCallback(MaximumPropertyChanged)));

        /// <summary>
        /// Setting Value directly does not clamp it; only a change of Minimum or Maximum pulls it
        /// back into range.
        /// </summary>
        [Category("Common Properties")]
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value",
                typeof(double),
                typeof(AxisBar), new PropertyMetadata(0.0,
                  new PropertyChangedCallback(ValuePropertyChanged)));

        [Category("Common Properties")]
        public static readonly DependencyProperty BarVisibleProperty =
            DependencyProperty.Register("BarVisible",
                typeof(bool),
                typeof(AxisBar), new PropertyMetadata(true,
                  new PropertyChangedCallback(BarVisiblePropertyChanged)));

        /// <summary>
        /// Defaults to false; when true and Minimum is not negative, the bar's origin moves to
        /// mid-width.
        /// </summary>
        public static readonly DependencyProperty HasCenterProperty = DependencyProperty.Register("HasCenter",
            typeof(bool), typeof(AxisBar), new PropertyMetadata(HasCenterProperty_Changed));

        /// <summary>
        /// This is the only change event exposed as a routed-event wrapper; the other three are
        /// plain CLR events raised next to their routed counterparts.
        /// </summary>
        public event RoutedEventHandler MinimumChanged
        {
            add { AddHandler(AxisBar.MinimumChangedEvent, value); }
            remove { RemoveHandler(AxisBar.MinimumChangedEvent, value); }
        }
        public event EventHandler<EventArgs> BarVisibleChanged;

        public event EventHandler<EventArgs> MaximumChanged;
        public event EventHandler<EventArgs> ValueChanged;

        /// <summary>
        /// Raised with RoutedPropertyChangedEventArgs carrying the old and new values, bubbling up
        /// from the control.
        /// </summary>
        public static readonly RoutedEvent MinimumChangedEvent =
            EventManager.RegisterRoutedEvent("MinimumChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>),
                typeof(AxisBar));

        public static readonly RoutedEvent BarVisibleChangedEvent =
            EventManager.RegisterRoutedEvent("BarVisibleChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>),
                typeof(AxisBar));

        public static readonly RoutedEvent MaximumChangedEvent =
            EventManager.RegisterRoutedEvent("MaximumChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>),
                typeof(AxisBar));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged",
                RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>),
                typeof(AxisBar));

        #endregion
        #region Props

        [Category("Common Properties")]
        [Description("Shows a small deadband marker on the axis. This value is a percentage.")]
        public double DeadbandMarker
        {
            get
            {
                return (double)GetValue(DeadbandMarkerProperty);
            }
            set
            {
                // Clamps into 0 to 100 before storing, so 150 is stored as 100 and -5 as 0.
                if (value < 0)
                    value = 0;
                if (value > 100)
                    value = 100;
                SetValue(DeadbandMarkerProperty, value);
            }
        }

        [Category("Common Properties")]
        public double Minimum
        {
            get
            {
                return (double)GetValue(MinimumProperty);
            }

            set
            {
                SetValue(MinimumProperty, value);
            }
        }

        [Category("Common Properties")]
        public double Maximum
        {
            get
            {
                return (double)GetValue(MaximumProperty);
            }

            set
            {
                SetValue(MaximumProperty, value);
            }
        }

        [Category("Common Properties")]
        public double Value
        {
            get
            {
                return (double)GetValue(ValueProperty);
            }

            set
            {
                SetValue(ValueProperty, value);
            }
        }

        [Category("Common Properties")]
        public bool BarVisible
        {
            get
            {
                return (bool)GetValue(BarVisibleProperty);
            }

            set
            {
                SetValue(BarVisibleProperty, value);
            }
        }

        [Category("Common Properties")]
        public bool HasCenter
        {
            get { return (bool)GetValue(HasCenterProperty); }
            set { SetValue(HasCenterProperty, value); }
        }

        /// <summary>
        /// Each static callback casts the owner to AxisBar and unboxes the old and new values for
        /// the matching virtual handler, which subclasses can override.
        /// </summary>
        public static void BarVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axisBar = (AxisBar)d;
            bool oldBarVisible = (bool)e.OldValue;
            bool newBarVisible = (bool)e.NewValue;

            axisBar.OnBarVisibleChanged(oldBarVisible, newBarVisible);
        }

        public static void MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axisBar = (AxisBar)d;
            double oldMinimum = (double)e.OldValue;
            double newMinimum = (double)e.NewValue;

            axisBar.OnMinimumChanged(oldMinimum, newMinimum);
        }

        public static void MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axisBar = (AxisBar)d;
            double oldMaximum = (double)e.OldValue;
            double newMaximum = (double)e.NewValue;

            axisBar.OnMaximumChanged(oldMaximum, newMaximum);
        }

        public static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axisBar = (AxisBar)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;

            axisBar.OnValueChanged(oldValue, newValue);
        }

        #endregion

        /// <summary>
        /// Template elements found in OnApplyTemplate; each stays null if the template lacks it.
        /// </summary>
        private FrameworkElement m_bar;
        private FrameworkElement m_deadbandMarker;

        /// <summary>
        /// Cached scale set by UpdateBarCalcValues: m_range is Maximum minus Minimum, m_step is
        /// pixels per value unit, and m_mid is the pixel x of the bar's origin.
        /// </summary>
        private double m_range;
        private double m_step;
        private double m_mid;

        static AxisBar()
        {
            // Points the default style key at this type so the control picks up its theme style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AxisBar), new FrameworkPropertyMetadata(typeof(AxisBar)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_bar = (FrameworkElement)Template.FindName("Bar", this);
            m_deadbandMarker = (FrameworkElement)Template.FindName("DeadbandMarker", this);

            if (m_bar != null)
            {
                // Hidden rather than Collapsed keeps the bar's layout space when BarVisible is
                // false.
                m_bar.Visibility = BarVisible ? Visibility.Visible : Visibility.Hidden;
                m_bar.ApplyTemplate();
            }

            // Update Bar calcs after width changed. The control's own event keeps no outside
            // reference to it, and removing the handler first keeps a re-applied template from
            // adding it twice.
            SizeChanged -= Event_Width_Changed;
            SizeChanged += Event_Width_Changed;

            // ActualWidth may still be 0 here, giving m_step 0 and a zero-width bar; the
            // SizeChanged handler redraws once the width is known.
            UpdateBar();
        }

        protected virtual void OnMaximumChanged(double oldValue, double newValue)
        {
            // Clamping first raises ValueChanged through OnValueChanged, drawn with the old scale,
            // before MaximumChanged. The redraw below then corrects the bar.
            if (Value > Maximum)
                Value = Maximum;

            // The scale must be recomputed before UpdateBar, since m_step and m_mid depend on the
            // new range.
            UpdateBarCalcValues();
            UpdateBar();

            // Use the RaiseEvent method to raise the event.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBar.MaximumChangedEvent;
            this.RaiseEvent(args);

            if (MaximumChanged != null)
                MaximumChanged(this, new EventArgs());
        }

        protected virtual void OnBarVisibleChanged(bool oldValue, bool newValue)
        {
            if (m_bar != null)
                m_bar.Visibility = BarVisible ? Visibility.Visible : Visibility.Hidden;

            // Use the RaiseEvent method to raise the event.
            RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
            args.RoutedEvent = AxisBar.BarVisibleChangedEvent;
            this.RaiseEvent(args);

            if (BarVisibleChanged != null)
                BarVisibleChanged(this, new EventArgs());

        }

        protected virtual void OnMinimumChanged(double oldValue, double newValue)
        {
            if (Value < Minimum)
                Value = Minimum;

            UpdateBarCalcValues();
            UpdateBar();

            // Use the RaiseEvent method to raise the event.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            // Only the routed event is raised, because MinimumChanged is itself the routed-event
            // wrapper.
            args.RoutedEvent = AxisBar.MinimumChangedEvent;
            this.RaiseEvent(args);
        }

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            // Only redraws; the scale depends on the limits, HasCenter and width, not on Value.
            UpdateBar();

            // Use the RaiseEvent method to raise the event.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBar.ValueChangedEvent;
            this.RaiseEvent(args);

            if (ValueChanged != null)
                ValueChanged(this, new EventArgs());
        }

        /// <summary>
        /// HasCenter moves the origin, so the scale is recomputed before redrawing.
        /// </summary>
        private static void HasCenterProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axis = (AxisBar)d;
            axis.UpdateBarCalcValues();
            axis.UpdateBar();
        }

        /// <summary>
        /// The deadband marker does not affect the bar scale, so only the marker is updated.
        /// </summary>
        private static void DeadbandMarker_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBar axis = (AxisBar)d;
            axis.UpdateDeadbandMarker();
        }

        /// <summary>
        /// Hooked to SizeChanged. m_step is pixels per unit, so any width change needs a new scale
        /// and a redraw.
        /// </summary>
        private void Event_Width_Changed(object sender, EventArgs args)
        {
            UpdateBarCalcValues();
            UpdateBar();
        }

        /// <summary>
        /// Example: Minimum -50, Maximum 50 and ActualWidth 200 give range 100, step 2 and mid
        /// -100, flipped to 100, so value 0 sits at x 100. With Minimum 0, Maximum 100 and
        /// HasCenter, mid becomes half of range*step, which is 100. With a non-negative Minimum and
        /// no HasCenter, the origin stays at x 0.
        /// </summary>
        private void UpdateBarCalcValues()
        {
            m_range = Maximum - Minimum;
            // A zero range makes this infinite, or NaN with zero width; UpdateBar returns early
            // when the limits are equal.
            m_step = ActualWidth / m_range;
            m_mid = Minimum < 0 ? Minimum * m_step : 0;
            if (HasCenter && m_mid == 0)
            {
                m_mid = (m_range * m_step) / 2;
            }
            // A negative Minimum gives a negative product, so the sign is dropped to get an offset
            // from the left edge.
            m_mid = m_mid < 0 ? m_mid * -1 : m_mid;

            // The marker's margins also depend on ActualWidth, so they are refreshed with the
            // scale.
            UpdateDeadbandMarker();
        }

        private void UpdateBar()
        {
            // Equal limits leave no range to scale, so nothing is drawn.
            if (Minimum == Maximum)
                return;

            // m_step is 0 before the first scale computation or while ActualWidth is 0;
            // recomputing here covers the first draw.
            if (m_step == 0)
            {
                UpdateBarCalcValues();
            }

            // This is the pixel length from Minimum to Value, then made relative to the origin. In
            // the -50 to 50 example, Value 25 gives 150 - 100 = 50 and Value -25 gives 50 - 100 =
            // -50. A stale infinite or NaN m_step times a zero offset yields NaN, which becomes a
            // zero width.
            double barW = (Value - Minimum) * m_step;
            // Get relative to axis mid pos
            barW -= m_mid;
            // Fix for NaN
            barW = double.IsNaN(barW) ? 0.0 : barW;

            if (m_bar != null)
            {
                // A negative length draws leftward: the left margin moves back by the length and
                // the width takes its absolute value. So Value -25 above gives margin 50 and width
                // 50, ending at the origin.
                if (barW < 0)
                {
                    m_bar.Margin = new Thickness(m_mid + barW, m_bar.Margin.Top, 0, m_bar.Margin.Bottom);
                    m_bar.Width = barW * -1;
                }
                else
                {
                    // Non-negative lengths start at the origin and extend right. Top and Bottom
                    // keep the element's own values and Right is set to 0.
                    m_bar.Margin = new Thickness(m_mid, m_bar.Margin.Top, 0, m_bar.Margin.Bottom);
                    m_bar.Width = barW;
                }
                m_bar.InvalidateProperty(MarginProperty);
            }
        }

        private void UpdateDeadbandMarker()
        {
            if (m_deadbandMarker != null)
            {
                // Visibility only flips when it differs: hidden at 0 percent, shown above 0.
                if (DeadbandMarker == 0 && m_deadbandMarker.Visibility == Visibility.Visible)
                {
                    m_deadbandMarker.Visibility = Visibility.Hidden;
                }
                else if (DeadbandMarker > 0 && m_deadbandMarker.Visibility != Visibility.Visible)
                {
                    m_deadbandMarker.Visibility = Visibility.Visible;
                }

                // Example: ActualWidth 200 and 10 percent give a 20-pixel deadband and 180 pixels
                // left over.
                double deadZoneW = ActualWidth * (DeadbandMarker / 100d);
                double barRemainW = ActualWidth - deadZoneW;

                if (HasCenter)
                {
                    // Centered: 90 pixels on each side leaves the 20-pixel span around the middle.
                    double markerW = barRemainW / 2;
                    m_deadbandMarker.Margin = new Thickness(markerW, m_deadbandMarker.Margin.Top, markerW, m_deadbandMarker.Margin.Bottom);
                }
                else
                {
                    // Left-anchored: the whole remainder goes to the right margin, leaving the
                    // span from 0 to 20.
                    m_deadbandMarker.Margin = new Thickness(0, m_deadbandMarker.Margin.Top, barRemainW, m_deadbandMarker.Margin.Bottom);
                }
                m_deadbandMarker.InvalidateProperty(MarginProperty);
            }
        }
    }
}
