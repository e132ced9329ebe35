/*
 * Keeps three RangeBase parts from the control template, named Left, Middle and Right, in sync
 * with the control's own dependency properties. Minimum, Maximum, SmallChange and LargeChange are
 * forwarded to all three parts whenever they change, and again when the template is applied. Value
 * changes arrive from two directions: the LeftValue, MiddleValue and RightValue property
 * callbacks, and the parts' ValueChanged handlers. Both directions funnel into the same
 * overridable On...Changed methods, which also raise the matching bubbling routed event. A left or
 * right change pulls the middle value along with it, and a focused middle part pushes its value
 * out to both sides.
 */
namespace Zalvazo.WPF_ControlLib
{
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

public class DoubleSlider : Control
{
    #region Class Members

    /// <summary>
    /// Template parts found in OnApplyTemplate. They are null until a template is applied, which is
    /// why every forwarding method checks them before use.
    /// </summary>
    private RangeBase m_left;
    private RangeBase m_middle;
    private RangeBase m_right;

    #endregion

    #region Static Members

    #region Common Properties
    [Category("Common Properties")]
    public static readonly DependencyProperty LargeChangeProperty;
    [Category("Common Properties")]
    public static readonly DependencyProperty SmallChangeProperty;
    [Category("Common Properties")]
    public static readonly DependencyProperty MaximumProperty;
    [Category("Common Properties")]
    public static readonly DependencyProperty MinimumProperty;
    #endregion

    #region LeftValue
    [Category("Common Properties")]
    public static readonly DependencyProperty LeftValueProperty;
    public static readonly RoutedEvent LeftValueChangedEvent;
    #endregion

    #region MiddleValue
    [Category("Common Properties")]
    public static readonly DependencyProperty MiddleValueProperty;
    public static readonly RoutedEvent MiddleValueChangedEvent;
    #endregion

    #region RightValue
    [Category("Common Properties")]
    public static readonly DependencyProperty RightValueProperty;
    public static readonly RoutedEvent RightValueChangedEvent;
    #endregion

    static DoubleSlider()
    {
        #region Dependency Properties

        LargeChangeProperty = DependencyProperty.Register("LargeChange", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, LargeChangeChanged));

        SmallChangeProperty = DependencyProperty.Register("SmallChange", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, SmallChangeChanged));

        // Minimum and Maximum both default to 0. Until they are set, each part's range is 0 to 0,
        // so RangeBase clamps any value pushed to a part down to 0.
        MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, MaximumChanged));

        MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, MinimumChanged));

        LeftValueProperty = DependencyProperty.Register("LeftValue", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, LeftValuePropertyChanged));

        LeftValueChangedEvent = EventManager.RegisterRoutedEvent("LeftValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(DoubleSlider));

        MiddleValueProperty = DependencyProperty.Register("MiddleValue", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, MiddleValuePropertyChanged));

        MiddleValueChangedEvent = EventManager.RegisterRoutedEvent("MiddleValuePropertyChanged",
    RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(DoubleSlider));

        RightValueProperty = DependencyProperty.Register("RightValue", typeof(double), typeof(DoubleSlider),
            new PropertyMetadata(0.0, RightValuePropertyChanged));

        RightValueChangedEvent = EventManager.RegisterRoutedEvent("RightValueChanged",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(DoubleSlider));

        #endregion

        // Makes the control look up a default style keyed by DoubleSlider instead of inheriting
        // Control's. That style's template must supply the three named parts.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(DoubleSlider), new FrameworkPropertyMetadata(typeof(DoubleSlider)));
    }
    #endregion

    #region Common Properties
    #region LargeChange
    [Category("Common Properties")]
    public double LargeChange
    {
        get { return (double)GetValue(LargeChangeProperty); }
        set { SetValue(LargeChangeProperty, value); }
    }

    /// <summary>
    /// WPF calls this only when the stored value actually changes. It unboxes the old and new
    /// doubles and hands them to the overridable instance method, and every property callback below
    /// follows the same pattern.
    /// </summary>
    public static void LargeChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnLargeChangeChanged(oldValue, newValue);
    }

    /// <summary>
    /// Updates only the parts that exist yet. Before OnApplyTemplate runs, nothing is forwarded
    /// here, and the current value is copied to the parts when the template is applied instead.
    /// </summary>
    protected virtual void OnLargeChangeChanged(double oldValue, double newValue)
    {
        if (m_left != null)
            m_left.LargeChange = newValue;
        if (m_middle != null)
            m_middle.LargeChange = newValue;
        if (m_right != null)
            m_right.LargeChange = newValue;
    }
    #endregion

    #region SmallChange
    [Category("Common Properties")]
    public double SmallChange
    {
        get { return (double)GetValue(SmallChangeProperty); }
        set { SetValue(SmallChangeProperty, value); }
    }
    public static void SmallChangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnSmallChangeChanged(oldValue, newValue);
    }

    protected virtual void OnSmallChangeChanged(double oldValue, double newValue)
    {
        if (m_left != null)
            m_left.SmallChange = newValue;
        if (m_middle != null)
            m_middle.SmallChange = newValue;
        if (m_right != null)
            m_right.SmallChange = newValue;
    }
    #endregion

    #region Maximum
    /// <summary>
    /// Maximum value of the silder
    /// </summary>
    [Category("Common Properties")]
    public double Maximum
    {
        get { return (double)GetValue(MaximumProperty); }
        set { SetValue(MaximumProperty, value); }
    }

    public static void MaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnMaximumChanged(oldValue, newValue);
    }
    #endregion

    #region Minimum
    [Category("Common Properties")]
    public double Minimum
    {
        get { return (double)GetValue(MinimumProperty); }
        set { SetValue(MinimumProperty, value); }
    }

    public static void MinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnMinimumChanged(oldValue, newValue);
    }

    protected virtual void OnMinimumChanged(double oldValue, double newValue)
    {
        if (m_left != null)
            m_left.Minimum = newValue;
        if (m_middle != null)
            m_middle.Minimum = newValue;
        if (m_right != null)
            m_right.Minimum = newValue;
    }
    #endregion
    /// <summary>
    /// Same forwarding as Minimum. Each part's RangeBase keeps its own Maximum from dropping below
    /// its Minimum.
    /// </summary>
    protected virtual void OnMaximumChanged(double oldValue, double newValue)
    {
        if (m_left != null)
            m_left.Maximum = newValue;
        if (m_middle != null)
            m_middle.Maximum = newValue;
        if (m_right != null)
            m_right.Maximum = newValue;
    }
    #endregion

    #region LeftValueSlider

    #region LeftValueProperty
    [Category("Common Properties")]
    public double LeftValue
    {
        get { return (double)GetValue(LeftValueProperty); }
        set { SetValue(LeftValueProperty, value); }
    }
    #endregion

    #region LeftValueChangedEvent
    //Provide CLR accessors for the event
    public event RoutedEventHandler LeftValueChanged
    {
        // AddHandler accepts a plain RoutedEventHandler for any routed event. Subscribers
        // therefore receive RoutedEventArgs and must cast to
        // RoutedPropertyChangedEventArgs<double> to read OldValue and NewValue.
        add { AddHandler(LeftValueChangedEvent, value); }
        remove { RemoveHandler(LeftValueChangedEvent, value); }
    }
    #endregion

    #region Callbacks
    public static void LeftValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnLeftValueChanged(oldValue, newValue);
    }

    //Update the value
    protected virtual void OnLeftValueChanged(double oldValue, double newValue)
    {
        // Reached both from the property callback and from the left part's ValueChanged handler.
        // Assigning LeftValue the value it already holds fires no callback, so re-entry through
        // LeftValuePropertyChanged stops after at most one extra pass.
        LeftValue = newValue;
        // The middle value follows the left one. For example, dragging Left to 30 sets MiddleValue
        // to 30, and OnMiddleValueChanged then leaves RightValue alone because the middle part is
        // not focused.
        MiddleValue = newValue;

        if (m_left != null)
            m_left.Value = newValue;
        // Changing the middle part's Value raises its ValueChanged event, which re-enters
        // OnMiddleValueChanged with the same new value.
        if (m_middle != null)
            m_middle.Value = newValue;

        //Raise the LeftValueChanged event so applications can be alerted
        //to the change of state.
        RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
        // Bubbles up from this control. Handlers on ancestors see the change unless an earlier
        // handler marks it handled.
        args.RoutedEvent = LeftValueChangedEvent;
        RaiseEvent(args);
    }
    #endregion
    #endregion

    #region MiddleValueSlider

    #region MiddleValueProperty
    [Category("Common Properties")]
    public double MiddleValue
    {
        get { return (double)GetValue(MiddleValueProperty); }
        set { SetValue(MiddleValueProperty, value); }
    }
    #endregion

    #region MiddleValueChangedEvent
    //Provide CLR accessors for the event
    public event RoutedEventHandler MiddleValueChanged
    {
        add { AddHandler(MiddleValueChangedEvent, value); }
        remove { RemoveHandler(MiddleValueChangedEvent, value); }
    }
    #endregion

    #region Callbacks
    public static void MiddleValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnMiddleValueChanged(oldValue, newValue);
    }

    //Update the value
    protected virtual void OnMiddleValueChanged(double oldValue, double newValue)
    {
        // When called from the middle part's handler, this assignment is what stores the dragged
        // value. When called from the property callback, it is a no-op.
        MiddleValue = newValue;

        //Only if the user was dragging middle slider controll, should all values change.
        if (m_middle != null && m_middle.IsFocused)
        {
            LeftValue = newValue;
            RightValue = newValue;

            // Both side parts are moved explicitly. Their ValueChanged handlers then re-enter
            // OnLeftValueChanged and OnRightValueChanged with the same value, which stops on the
            // unchanged-value checks.
            if (m_left != null)
                m_left.Value = newValue;

            if (m_right != null)
                m_right.Value = newValue;
        }
        //Raise the MiddleValueChanged event so applications can be alerted
        //to the change of state.
        RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
        args.RoutedEvent = MiddleValueChangedEvent;
        RaiseEvent(args);
    }
    #endregion
    #endregion

    #region RightValueSlider
    #region RightValueProperty
    [Category("Common Properties")]
    public double RightValue
    {
        get { return (double)GetValue(RightValueProperty); }
        set { SetValue(RightValueProperty, value); }
    }
    #endregion

    #region RightValueChangedEvent
    //Provide CLR accessors for the event
    public event RoutedEventHandler RightValueChanged
    {
        add { AddHandler(RightValueChangedEvent, value); }
        remove { RemoveHandler(RightValueChangedEvent, value); }
    }
    #endregion

    #region Callbacks
    public static void RightValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        DoubleSlider control = (DoubleSlider)d;
        double oldValue = (double)e.OldValue;
        double newValue = (double)e.NewValue;
        control.OnRightValueChanged(oldValue, newValue);
    }

    //Update the value
    protected virtual void OnRightValueChanged(double oldValue, double newValue)
    {
        // Mirrors OnLeftValueChanged for the right side: a right change pulls MiddleValue and the
        // middle part to the same number, while the left value stays as it was.
        MiddleValue = newValue;
        RightValue = newValue;

        if (m_right != null)
            m_right.Value = newValue;
        if (m_middle != null)
            m_middle.Value = newValue;

        //Raise the RightValueChanged event so applications can be alerted
        //to the change of state.
        RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
        // Raised after the parts are updated, so handlers reading the parts see the new value.
        args.RoutedEvent = RightValueChangedEvent;
        RaiseEvent(args);
    }
    #endregion
    #endregion

    #region Methods
    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The template must contain RangeBase elements named Left, Middle and Right. FindName
        // returns null for a missing name, which makes the next line throw, and an element of
        // another type fails the cast.
        m_left = (RangeBase)Template.FindName("Left", this);
        // Handlers are attached before the values below are pushed. Any part whose Value changes
        // here therefore raises ValueChanged, which flows back through the On...Changed methods
        // and their routed events.
        m_left.ValueChanged += control_LeftValueChanged;

        m_middle = (RangeBase)Template.FindName("Middle", this);
        m_middle.ValueChanged += control_MiddleValueChanged;

        m_right = (RangeBase)Template.FindName("Right", this);
        m_right.ValueChanged += control_RightValueChanged;

        // The range is set before Value, so each pushed value is clamped against the control's
        // Minimum and Maximum rather than the part's earlier range. Minimum is set before Maximum
        // for each part.
        m_left.Minimum = Minimum;
        m_left.Maximum = Maximum;
        m_left.SmallChange = SmallChange;
        m_left.LargeChange = LargeChange;
        m_left.Value = LeftValue;

        m_right.Minimum = Minimum;
        m_right.Maximum = Maximum;
        m_right.SmallChange = SmallChange;
        m_right.LargeChange = LargeChange;
        m_right.Value = RightValue;

        m_middle.Minimum = Minimum;
        m_middle.Maximum = Maximum;
        m_middle.SmallChange = SmallChange;
        m_middle.LargeChange = LargeChange;
        // The middle part starts at LeftValue, the same rule OnLeftValueChanged applies when the
        // left value moves.
        m_middle.Value = LeftValue;
    }

    private void control_LeftValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        OnLeftValueChanged(e.OldValue, e.NewValue);
    }

    private void control_MiddleValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Passes the control's stored MiddleValue as the old value rather than e.OldValue, so the
        // raised event reports the change relative to the dependency property.
        OnMiddleValueChanged(MiddleValue, e.NewValue);
    }

    private void control_RightValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        // Forwards the right part's own old and new values, as the left handler does.
        OnRightValueChanged(e.OldValue, e.NewValue);
    }
    #endregion
}
}
