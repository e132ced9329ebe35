// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;
using System.Windows.Controls;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// A slider with a title above it and texts under its two ends; the owner sets the range and writes the title.
    /// </summary>
    public partial class TitledSlider : UserControl
    {
        #region Fields

        /// <summary>
        /// Identifies the <see cref="ValueChanged"/> routed event.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TitledSlider));

        #endregion

        public TitledSlider()
        {
            InitializeComponent();
        }

        #region Properties

        public string Title
        {
            get { return w_title.Text; }
            set { w_title.Text = value; }
        }

        public string MinimumText
        {
            get { return w_minimumText.Text; }
            set { w_minimumText.Text = value; }
        }

        public string MaximumText
        {
            get { return w_maximumText.Text; }
            set { w_maximumText.Text = value; }
        }

        public double Minimum
        {
            get { return w_slider.Minimum; }
            set { w_slider.Minimum = value; }
        }

        public double Maximum
        {
            get { return w_slider.Maximum; }
            set { w_slider.Maximum = value; }
        }

        public double SmallChange
        {
            get { return w_slider.SmallChange; }
            set { w_slider.SmallChange = value; }
        }

        public double LargeChange
        {
            get { return w_slider.LargeChange; }
            set { w_slider.LargeChange = value; }
        }

        public double TickFrequency
        {
            get { return w_slider.TickFrequency; }
            set { w_slider.TickFrequency = value; }
        }

        /// <summary>
        /// Gets or sets whether the thumb snaps to the ticks.
        /// </summary>
        internal bool IsSnapToTickEnabled
        {
            get { return w_slider.IsSnapToTickEnabled; }
            set { w_slider.IsSnapToTickEnabled = value; }
        }

        public double Value
        {
            get { return w_slider.Value; }
            set { w_slider.Value = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="Value"/> changes.
        /// </summary>
        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        private void Event_Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            RaiseEvent(new RoutedEventArgs(ValueChangedEvent, this));
        }

        #endregion
    }
}
