/*
 * Moves a child element named Pointer inside the box so that its position shows an (X, Y) value
 * within adjustable X and Y ranges. Each range, value and pointer option is a dependency property.
 * Its change callback casts the sender and calls the matching On...Changed method, which
 * repositions the pointer through UpdatePointer and then raises a bubbling routed event with the
 * old and new values. OnApplyTemplate fetches the pointer from the template, hooks SizeChanged,
 * and starts a one-shot timer. The timer retries on the UI thread until the control has a nonzero
 * height, then places the pointer. Before a template is applied, UpdatePointer returns without
 * doing anything.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zalvazo.WPF_ControlLib
{
    public class AxisBox : System.Windows.Controls.Control
    {
        /// <summary>
        /// Defaults to 0.0, and any change, whether set directly, bound or styled, runs
        /// X_MinimumPropertyChanged. Nothing keeps it below X_Maximum, and a reversed range mirrors
        /// the mapping. Example: minimum 100, maximum 0 and X 25 give xScale (25 - 100) / -100 =
        /// 0.75.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty X_MinimumProperty =
            DependencyProperty.Register("X_Minimum", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(X_MinimumPropertyChanged)));

        /// <summary>
        /// Uses bubble routing, so a handler on any ancestor element can observe the change; the
        /// args carry the old and new doubles.
        /// </summary>
        public static readonly RoutedEvent X_MinimumChangedEvent =
            EventManager.RegisterRoutedEvent("X_MinimumChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double X_Minimum
        {
            get { return (double)GetValue(X_MinimumProperty); }
            set { SetValue(X_MinimumProperty, value); }
        }

        /// <summary>
        /// Handlers receive RoutedPropertyChangedEventArgs&lt;double&gt; instances and can cast the
        /// RoutedEventArgs parameter to read the old and new values.
        /// </summary>
        public event RoutedEventHandler X_MinimumChanged
        {
            add { AddHandler(X_MinimumChangedEvent, value); }
            remove { RemoveHandler(X_MinimumChangedEvent, value); }
        }

        /// <summary>
        /// WPF invokes this only when the effective value changes, so assigning the current value
        /// again neither moves the pointer nor raises the event.
        /// </summary>
        public static void X_MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnX_MinimumChanged(oldValue, newValue);
        }

        /// <summary>
        /// The pointer is repositioned before RaiseEvent, so handlers that inspect the pointer's
        /// Margin already see the new position.
        /// </summary>
        protected virtual void OnX_MinimumChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.X_MinimumChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// At X equal to X_Maximum the pointer's right edge meets the box's right edge in the
        /// default mode, or its centre does in centre mode.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty X_MaximumProperty =
            DependencyProperty.Register("X_Maximum", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(X_MaximumPropertyChanged)));

        public static readonly RoutedEvent X_MaximumChangedEvent =
            EventManager.RegisterRoutedEvent("X_MaximumChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double X_Maximum
        {
            get { return (double)GetValue(X_MaximumProperty); }
            set { SetValue(X_MaximumProperty, value); }
        }

        public event RoutedEventHandler X_MaximumChanged
        {
            add { AddHandler(X_MaximumChangedEvent, value); }
            remove { RemoveHandler(X_MaximumChangedEvent, value); }
        }

        public static void X_MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnX_MaximumChanged(oldValue, newValue);
        }

        protected virtual void OnX_MaximumChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.X_MaximumChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// Y_Minimum corresponds to the top edge of the box, because the vertical offset grows with
        /// (Y - Y_Minimum) and the pointer is top-aligned.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty Y_MinimumProperty =
            DependencyProperty.Register("Y_Minimum", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(Y_MinimumPropertyChanged)));

        public static readonly RoutedEvent Y_MinimumChangedEvent =
            EventManager.RegisterRoutedEvent("Y_MinimumChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double Y_Minimum
        {
            get { return (double)GetValue(Y_MinimumProperty); }
            set { SetValue(Y_MinimumProperty, value); }
        }

        public event RoutedEventHandler Y_MinimumChanged
        {
            add { AddHandler(Y_MinimumChangedEvent, value); }
            remove { RemoveHandler(Y_MinimumChangedEvent, value); }
        }

        public static void Y_MinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnY_MinimumChanged(oldValue, newValue);
        }

        protected virtual void OnY_MinimumChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.Y_MinimumChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// At Y equal to Y_Maximum the pointer's bottom edge meets the box's bottom edge, or its
        /// centre does in centre mode.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty Y_MaximumProperty =
            DependencyProperty.Register("Y_Maximum", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(Y_MaximumPropertyChanged)));

        public static readonly RoutedEvent Y_MaximumChangedEvent =
            EventManager.RegisterRoutedEvent("Y_MaximumChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double Y_Maximum
        {
            get { return (double)GetValue(Y_MaximumProperty); }
            set { SetValue(Y_MaximumProperty, value); }
        }

        public event RoutedEventHandler Y_MaximumChanged
        {
            add { AddHandler(Y_MaximumChangedEvent, value); }
            remove { RemoveHandler(Y_MaximumChangedEvent, value); }
        }

        public static void Y_MaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnY_MaximumChanged(oldValue, newValue);
        }

        protected virtual void OnY_MaximumChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.Y_MaximumChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// The displayed value is not clamped to the X range. Example: with range 0..100 in a
        /// 200-wide box, X = 150 gives xScale 1.5 and an offset of 300 minus 1.5 pointer widths,
        /// which lies outside the box.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(XPropertyChanged)));

        public static readonly RoutedEvent XChangedEvent =
            EventManager.RegisterRoutedEvent("XChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { SetValue(XProperty, value); }
        }

        public event RoutedEventHandler XChanged
        {
            add { AddHandler(XChangedEvent, value); }
            remove { RemoveHandler(XChangedEvent, value); }
        }

        public static void XPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnXChanged(oldValue, newValue);
        }

        protected virtual void OnXChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.XChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// Like X, the value is not clamped, so a Y outside its range places the pointer above or
        /// below the box.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(AxisBox),
                new PropertyMetadata(0.0, new PropertyChangedCallback(YPropertyChanged)));

        public static readonly RoutedEvent YChangedEvent =
            EventManager.RegisterRoutedEvent("YChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<double>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { SetValue(YProperty, value); }
        }

        public event RoutedEventHandler YChanged
        {
            add { AddHandler(YChangedEvent, value); }
            remove { RemoveHandler(YChangedEvent, value); }
        }

        public static void YPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            double oldValue = (double)e.OldValue;
            double newValue = (double)e.NewValue;
            inst.OnYChanged(oldValue, newValue);
        }

        protected virtual void OnYChanged(double oldValue, double newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = AxisBox.YChangedEvent;

            RaiseEvent(args);
        }

        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty PointerVisibleProperty =
            DependencyProperty.Register("PointerVisible", typeof(bool), typeof(AxisBox),
                new PropertyMetadata(true, new PropertyChangedCallback(PointerVisiblePropertyChanged)));

        /// <summary>
        /// The registered name is PointerVisibleValueChanged, not the CLR event name, so any lookup
        /// through EventManager by name must use the registered string.
        /// </summary>
        public static readonly RoutedEvent PointerVisibleChangedEvent =
            EventManager.RegisterRoutedEvent("PointerVisibleValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public bool PointerVisible
        {
            get { return (bool)GetValue(PointerVisibleProperty); }
            set { SetValue(PointerVisibleProperty, value); }
        }

        public event RoutedEventHandler PointerVisibleChanged
        {
            add { AddHandler(PointerVisibleChangedEvent, value); }
            remove { RemoveHandler(PointerVisibleChangedEvent, value); }
        }

        public static void PointerVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            inst.OnPointerVisibleChanged(oldValue, newValue);
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the pointer in layout, so its ActualWidth and
        /// ActualHeight stay valid for the offset arithmetic in UpdatePointer.
        /// </summary>
        protected virtual void OnPointerVisibleChanged(bool oldValue, bool newValue)
        {
            // The property can change before the template has been applied, while m_pointer is
            // still null.
            if (null != m_pointer)
            {
                m_pointer.Visibility = (PointerVisible) ? Visibility.Visible : Visibility.Hidden;
            }
            UpdatePointer();
            RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
            args.RoutedEvent = AxisBox.PointerVisibleChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// False (the default) moves the anchor point across the pointer in proportion to the
        /// value, which keeps the pointer inside the box at both range ends. True puts the
        /// pointer's centre on the value.
        /// </summary>
        [System.ComponentModel.Category("Common Properties")]
        public static readonly DependencyProperty PointerDrawPointAtCentreProperty =
            DependencyProperty.Register("PointerDrawPointAtCentre", typeof(bool), typeof(AxisBox),
                new PropertyMetadata(false, new PropertyChangedCallback(PointerDrawPointAtCentrePropertyChanged)));

        public static readonly RoutedEvent PointerDrawPointAtCentreChangedEvent =
            EventManager.RegisterRoutedEvent("PointerDrawPointAtCentreValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedPropertyChangedEventHandler<bool>), typeof(AxisBar));

        [System.ComponentModel.Category("Common Properties")]
        public bool PointerDrawPointAtCentre
        {
            get { return (bool)GetValue(PointerDrawPointAtCentreProperty); }
            set { SetValue(PointerDrawPointAtCentreProperty, value); }
        }

        public event RoutedEventHandler PointerDrawPointAtCentreChanged
        {
            add { AddHandler(PointerDrawPointAtCentreChangedEvent, value); }
            remove { RemoveHandler(PointerDrawPointAtCentreChangedEvent, value); }
        }

        public static void PointerDrawPointAtCentrePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AxisBox inst = (AxisBox)d;
            bool oldValue = (bool)e.OldValue;
            bool newValue = (bool)e.NewValue;
            inst.OnPointerDrawPointAtCentreChanged(oldValue, newValue);
        }

        protected virtual void OnPointerDrawPointAtCentreChanged(bool oldValue, bool newValue)
        {
            UpdatePointer();
            RoutedPropertyChangedEventArgs<bool> args = new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue);
            args.RoutedEvent = AxisBox.PointerDrawPointAtCentreChangedEvent;

            RaiseEvent(args);
        }

        /// <summary>
        /// Makes the control look up its default style, and so its template, under its own type key
        /// instead of Control's.
        /// </summary>
        static AxisBox()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AxisBox), 
                new System.Windows.FrameworkPropertyMetadata(typeof(AxisBox)));
        }

        /// <summary>
        /// Set in OnApplyTemplate and null until then; UpdatePointer and OnPointerVisibleChanged
        /// both check for that.
        /// </summary>
        private System.Windows.FrameworkElement m_pointer = null;
        /// <summary>
        /// Exists only until the control first has a nonzero height, at which point it is disposed
        /// and set back to null.
        /// </summary>
        private System.Timers.Timer m_initTimer = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a FrameworkElement named Pointer, because the lines below
            // use the result without a null check.
            m_pointer = (System.Windows.FrameworkElement)Template.FindName("Pointer", this);
            m_pointer.Visibility = (PointerVisible) ? Visibility.Visible : Visibility.Hidden;
            // Left and top alignment makes the Margin's left and top values act as offsets from
            // the box's top-left corner.
            m_pointer.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            m_pointer.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            // Right after the template is applied, ActualWidth and ActualHeight can still be 0,
            // which would put the pointer at the origin. The one-shot 10 ms timer waits for
            // layout.
            m_initTimer = new System.Timers.Timer(10);
            m_initTimer.Elapsed += Event_InitTimer_Elapsed;
            m_initTimer.AutoReset = false;
            m_initTimer.Start();

            // From here on, every resize repositions the pointer, because its offsets are
            // proportional to ActualWidth and ActualHeight.
            SizeChanged += Event_AxisBox_SizeChanged;
        }

        private void Event_AxisBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePointer();
        }

        /// <summary>
        /// Maps the values linearly into the box's actual size. Example: X range 0..100, X = 25,
        /// box width 200 and pointer width 20 give xScale 0.25 and xPos 50. Centre mode then gives
        /// 50 - 10 = 40, and the default mode gives 50 - 20 * 0.25 = 45. At X = 100 the default
        /// mode gives 200 - 20 = 180, so the pointer's right edge touches the box's edge.
        /// </summary>
        public virtual void UpdatePointer()
        {
            if (null == m_pointer)           
                return;

            // The vertical mapping works the same way but runs downward: Y = Y_Minimum gives yPos
            // 0, the top edge.
            double xRange = X_Maximum - X_Minimum;
            double yRange = Y_Maximum - Y_Minimum;

            double width = ActualWidth;
            double height = ActualHeight;
            double xScale = (X - X_Minimum) / (xRange);
            double yScale = (Y - Y_Minimum) / (yRange);
            double xPos = width * xScale;
            double yPos = height * yScale;
            if (PointerDrawPointAtCentre)
            {
                xPos = xPos - (m_pointer.ActualWidth * 0.5);
                yPos = yPos - (m_pointer.ActualHeight * 0.5);
            } 
            else
            {
                xPos = xPos - (m_pointer.ActualWidth * xScale);
                yPos = yPos - (m_pointer.ActualHeight * yScale);
            }

            // A zero range yields NaN or an infinity, margins that WPF rejects or cannot lay out;
            // falling back to 0 parks the pointer top-left.
            xPos = (Double.IsNaN(xPos) || Double.IsInfinity(xPos)) ? 0 : xPos;
            yPos = (Double.IsNaN(yPos) || Double.IsInfinity(yPos)) ? 0 : yPos;

            // The negative right and bottom margins give back the space the offsets take from the
            // layout slot. The slot width left for the pointer is width - xPos + pointerWidth,
            // which is exactly 20 at xPos 180 in the example above, so the pointer keeps its full
            // size near the far edges.
            m_pointer.Margin = new System.Windows.Thickness(xPos, yPos, -m_pointer.ActualWidth, -m_pointer.ActualHeight);
            m_pointer.InvalidateProperty(MarginProperty);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread. Dispatcher.Invoke runs the
        /// work on the UI thread, where ActualHeight and the pointer can be accessed, and blocks
        /// until it finishes.
        /// </summary>
        private void Event_InitTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            Dispatcher.Invoke(delegate() {
                // A nonzero height is taken as the sign that layout has run. The timer is stopped,
                // unhooked, disposed and cleared before UpdatePointer, so it cannot fire again.
                if (0 != ActualHeight)
                {
                    m_initTimer.Stop();
                    m_initTimer.Elapsed -= Event_InitTimer_Elapsed;
                    m_initTimer.Dispose();
                    m_initTimer = null;

                    UpdatePointer();
                }
                else
                {
                    // AutoReset is false, so the timer must be restarted by hand, and it keeps
                    // polling every 10 ms for as long as ActualHeight stays 0.
                    m_initTimer.Start();
                }                
            });
        }
    }
}
