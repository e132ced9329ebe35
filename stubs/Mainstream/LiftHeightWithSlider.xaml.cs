// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// A lift height picture beside a titled slider; the owner sets the slider's range, texts and title.
    /// </summary>
    public partial class LiftHeightWithSlider : UserControl
    {
        private readonly TitledSlider m_slider = new TitledSlider();

        public LiftHeightWithSlider()
        {
            InitializeComponent();
            w_sliderHost.Content = m_slider;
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

        public TitledSlider Slider
        {
            get { return m_slider; }
        }

        #endregion
    }
}
