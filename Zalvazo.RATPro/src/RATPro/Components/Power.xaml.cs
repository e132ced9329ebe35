using System;
using System.Windows;
using Zalvazo.Branding.Mainstream;

namespace RATPro.Components
{
    /// <summary>
    /// Interaction logic for Power.xaml for RATPro
    /// </summary>
    public partial class Power : IProfileSetting
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="Power"/> class.
        /// </summary>
        public Power()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Triggered when Reset button has been clicked.   
        /// </summary>
        public event RoutedEventHandler Reset
        {
            // Handlers are forwarded to the reset button's Click event, so the button is the
            // sender they receive.
            add { this.w_reset.Click += value; }
            remove { this.w_reset.Click -= value; }
        }

        /// <summary>
        /// Gets power consumption control.
        /// </summary>
        public Zalvazo.Branding.Mainstream.PowerConsumption Control
        {
            get { return this.w_powerConsumption; }
        }

        /// <summary>
        /// Apply localization strings
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            w_description.Text = Pr0fileEditorForms.Localize.PowerConsumptionDescription;
            // The inner control localizes its own strings; the reset label is upper-cased with the
            // current culture.
            w_powerConsumption.ApplyLocalizationStrings();
            w_reset.Content = Pr0fileEditorForms.Localize.Reset.ToUpper();
        }
    }
}
