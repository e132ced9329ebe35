using System;
using System.Windows;
using System.Windows.Media;
using Zalvazo.Branding.Mainstream;

namespace RATPro.Components
{
    /// <summary>
    /// Interaction logic for SensorDamping.xaml for RATPro
    /// </summary>
    public partial class SensorDamping : IProfileSetting
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="SensorDamping"/> class.
        /// </summary>
        public SensorDamping()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Triggered when Reset button has been pressed,   
        /// </summary>
        public event RoutedEventHandler Reset
        {
            // Handlers attach directly to the reset button's Click event.
            add { this.w_reset.Click += value; }
            remove { this.w_reset.Click -= value; }
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        [System.ComponentModel.Category("Sensor Damping")]
        public ImageSource Image
        {
            // The picture goes to the damping control's own Image, not to the w_image element in
            // this panel's grid.
            get { return this.w_sensorDamping.Image; }
            set { this.w_sensorDamping.Image = value; }
        }

        /// <summary>
        /// Gets sensor damping control.
        /// </summary>
        public Zalvazo.Branding.Mainstream.SensorDamping Control
        {
            get { return this.w_sensorDamping; }
        }

        /// <summary>
        /// Apply localization strings
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            w_description.Text = Pr0fileEditorForms.Localize.SensorDampingDescription;
            // The flag is set before the control applies its strings, so it is already in effect
            // when they are applied.
            w_sensorDamping.ToUpper = true;
            w_sensorDamping.ApplyLocalizationStrings();
            w_reset.Content = Pr0fileEditorForms.Localize.Reset.ToUpper();
        }
    }
}
