using System;
using System.Windows;
using System.Windows.Media;
using Zalvazo.Branding.Mainstream;

namespace RATPro.Components
{
    /// <summary>
    /// Interaction logic for Dpi.xaml for RATPro
    /// </summary>
    public partial class Dpi : IProfileSetting
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="Dpi"/> class.
        /// </summary>
        public Dpi()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Triggered when Reset button has been clicked.   
        /// </summary>
        public event RoutedEventHandler Reset
        {
            // Subscribers are added to the reset button's own Click event, so the button is the
            // sender they see.
            add { this.w_reset.Click += value; }
            remove { this.w_reset.Click -= value; }
        }

        /// <summary>
        /// Gets or sets a image.
        /// </summary>
        [System.ComponentModel.Category("DPI")]
        public ImageSource Image
        {
            // The picture sits in the last row, below the reset button, rather than above the
            // control as in the angle snap panel.
            get { return this.w_image.Source; }
            set { this.w_image.Source = value; }
        }

        /// <summary>
        /// Gets dpi control.
        /// </summary>
        public Zalvazo.Branding.Mainstream.DpiControl Control
        {
            get { return this.w_dpiControl; }
        }

        /// <summary>
        /// Apply localization strings
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            // The current culture decides how the reset label is upper-cased.
            this.w_reset.Content = Pr0fileEditorForms.Localize.Reset.ToUpper();
            this.w_description.Text = Pr0fileEditorForms.Localize.DpiControlDescriptionGeneric;
            this.w_dpiControl.ApplyLocalizationStrings();
        }
    }
}
