// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// Lift detection for the PMW3310: either the sensor's factory default or a calibrated height
    /// chosen on a slider, whose title shows the value times <see cref="DistanceMultiplier"/>.
    /// </summary>
    public partial class LiftHeight_PMW3310 : UserControl
    {
        #region Fields

        private const string TITLE_FORMAT = "{0:0.#}";
        private double m_distanceMultiplier = 1.0;
        private readonly TitledSlider m_slider = new TitledSlider { IsEnabled = false };

        #endregion

        public LiftHeight_PMW3310()
        {
            InitializeComponent();
            w_sliderHost.Content = m_slider;
            m_slider.ValueChanged += Event_Slider_ValueChanged;
            ApplyLocalizationStrings();
            UpdateTitle();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the lift height, the slider's value.
        /// </summary>
        public double Value
        {
            get { return m_slider.Value; }
            set { m_slider.Value = value; }
        }

        /// <summary>
        /// Gets or sets whether the calibrated height is chosen rather than the factory default;
        /// the slider is enabled only while it is.
        /// </summary>
        public bool IsCalibrated
        {
            get { return w_calibrated.IsChecked == true; }
            set
            {
                w_calibrated.IsChecked = value;
                w_factory.IsChecked = !value;
            }
        }

        /// <summary>
        /// Gets or sets the factor between the slider's value and the number shown in its title.
        /// </summary>
        public double DistanceMultiplier
        {
            get { return m_distanceMultiplier; }
            set
            {
                m_distanceMultiplier = value;
                UpdateTitle();
            }
        }

        public TitledSlider Slider
        {
            get { return m_slider; }
        }

        public ImageSource Image
        {
            get { return w_image.Source; }
            set { w_image.Source = value; }
        }

        public Thickness ImageMargin
        {
            get { return w_image.Margin; }
            set { w_image.Margin = value; }
        }

        #endregion

        #region Methods

        private void ApplyLocalizationStrings()
        {
            w_calibrated.Content = Strings.Get("Calibrated");
            w_factory.Content = Strings.Get("FactoryDefault");
        }

        private void UpdateTitle()
        {
            m_slider.Title = string.Format(TITLE_FORMAT, m_slider.Value * m_distanceMultiplier);
        }

        #endregion

        #region Event Handlers

        private void Event_Mode_Checked(object sender, RoutedEventArgs e)
        {
            m_slider.IsEnabled = w_calibrated != null && w_calibrated.IsChecked == true;
        }

        private void Event_Slider_ValueChanged(object sender, RoutedEventArgs e)
        {
            UpdateTitle();
        }

        #endregion
    }
}
