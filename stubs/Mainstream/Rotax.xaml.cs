// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// An angle in whole degrees chosen on a slider, shown by turning the device picture by that angle.
    /// </summary>
    public partial class Rotax : UserControl
    {
        #region Fields

        private const string TITLE_FORMAT = "{0:N0}°";
        private readonly TitledSlider m_slider = new TitledSlider();

        #endregion

        public Rotax()
        {
            InitializeComponent();
            w_sliderHost.Content = m_slider;
            m_slider.ValueChanged += Event_Slider_ValueChanged;
            m_slider.TickFrequency = 1;
            m_slider.IsSnapToTickEnabled = true;
            UpdateAngle();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the angle in degrees.
        /// </summary>
        public double Value
        {
            get { return m_slider.Value; }
            set { m_slider.Value = value; }
        }

        public double Minimum
        {
            get { return m_slider.Minimum; }
            set { m_slider.Minimum = value; }
        }

        public double Maximum
        {
            get { return m_slider.Maximum; }
            set { m_slider.Maximum = value; }
        }

        public string MinimumText
        {
            get { return m_slider.MinimumText; }
            set { m_slider.MinimumText = value; }
        }

        public string MaximumText
        {
            get { return m_slider.MaximumText; }
            set { m_slider.MaximumText = value; }
        }

        public ImageSource DeviceImage
        {
            get { return w_deviceImage.Source; }
            set { w_deviceImage.Source = value; }
        }

        /// <summary>
        /// Gets or sets the point of the device picture it turns about, relative to its size.
        /// </summary>
        public Point DeviceImageRenderTransformOrigin
        {
            get { return w_deviceImage.RenderTransformOrigin; }
            set { w_deviceImage.RenderTransformOrigin = value; }
        }

        public double DeviceImageWidth
        {
            get { return w_deviceImage.Width; }
            set { w_deviceImage.Width = value; }
        }

        public double DeviceImageHeight
        {
            get { return w_deviceImage.Height; }
            set { w_deviceImage.Height = value; }
        }

        public Thickness DeviceImageMargin
        {
            get { return w_deviceImage.Margin; }
            set { w_deviceImage.Margin = value; }
        }

        #endregion

        #region Methods

        private void UpdateAngle()
        {
            w_rotation.Angle = m_slider.Value;
            m_slider.Title = string.Format(TITLE_FORMAT, m_slider.Value);
        }

        #endregion

        #region Event Handlers

        private void Event_Slider_ValueChanged(object sender, RoutedEventArgs e)
        {
            UpdateAngle();
        }

        #endregion
    }
}
