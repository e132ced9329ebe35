using System;
using System.Windows;
using System.Windows.Media;
using Zalvazo.Branding.Mainstream;

namespace RATPro.Components
{
    /// <summary>
    /// Interaction logic for PollRate.xaml for RATPro
    /// </summary>
    public partial class PollRate : IProfileSetting
    {
        /// <summary>
        /// poll rate value.
        /// </summary>
        private ushort m_pollRateSetting = 0;

        /// <summary> 
        /// Initializes a new instance of the <see cref="PollRate"/> class.
        /// </summary>
        public PollRate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Triggered when Reset button has been clicked.  
        /// </summary>
        public event RoutedEventHandler Reset
        {
            // Handlers go straight onto the reset button's Click event, so the button is the
            // sender.
            add { this.w_reset.Click += value; }
            remove { this.w_reset.Click -= value; }
        }

        /// <summary>
        /// Gets or sets image.
        /// </summary>
        [System.ComponentModel.Category("Poll Rate")]
        public ImageSource Image
        {
            // A null source leaves the Auto-sized picture row with no height.
            get { return this.w_image.Source; }
            set { this.w_image.Source = value; }
        }

        /// <summary>
        /// Gets poll rate control.
        /// </summary>
        public Zalvazo.Branding.Mainstream.PollRate Control
        {
            get { return this.w_pollRate; }
        }

        /// <summary>
        /// Apply localization.
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            this.w_description.Text = Pr0fileEditorForms.Localize.PollRateDescription;
            w_reset.Content = Pr0fileEditorForms.Localize.Reset.ToUpper();
        }

        /// <summary>
        /// Refresh the UI.
        /// </summary>
        /// <param name="pollRate">new setting</param>
        private void SetUiPollRate(ushort pollRate)
        {
            // The cast checks no range: any ushort becomes a Hz value, whether or not the enum
            // defines it.
            this.w_pollRate.Value = (Zalvazo.Devices.Sensors.PollRate.Hz)pollRate;
        }

        /// <summary>
        /// Event handler to trigger save
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">routed event</param>
        private void Event_PollRateChanged(object sender, RoutedEventArgs e)
        {
            // Runs through the PollRateChanged handler attached in the XAML and keeps the
            // control's latest value as a raw ushort; the field stays 0 until the first change.
            this.m_pollRateSetting = (ushort)this.w_pollRate.Value;
        }
    }
}
