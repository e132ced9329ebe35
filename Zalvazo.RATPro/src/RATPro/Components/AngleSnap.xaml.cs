using System;
using System.Windows;
using System.Windows.Media;
using Zalvazo.Branding.Mainstream;

namespace RATPro.Components
{
    /// <summary>
    /// Interaction logic for AngleSnap.xaml for RATPro
    /// </summary>
    public partial class AngleSnap : IProfileSetting
    {
        /// <summary> 
        /// Initializes a new instance of the <see cref="AngleSnap"/> class.
        /// </summary>
        public AngleSnap()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Triggered when Reset button has been clicked.   
        /// </summary>
        public event RoutedEventHandler Reset
        {
            // Handlers are attached straight to the reset button's Click event, so they receive
            // the button as sender and the Click arguments.
            add { this.w_reset.Click += value; }
            remove { this.w_reset.Click -= value; }
        }

        /// <summary>
        /// Gets or sets a image.
        /// </summary>
        [System.ComponentModel.Category("AngleSnap")]
        public ImageSource Image
        {
            // A null source clears the picture, and its Auto-sized row then takes no height.
            get { return this.w_image.Source; }
            set { this.w_image.Source = value; }
        }

        /// <summary>
        /// Gets angle snap control.
        /// </summary>
        public Zalvazo.Branding.Mainstream.AngleSnap Control
        {
            get { return this.w_angleSnap; }
        }

        /// <summary>
        /// Apply localization strings
        /// </summary>
        public void ApplyLocalizationStrings()
        {
            w_description.Text = Pr0fileEditorForms.Localize.AngleSnapDescription; 
            // ToUpper without a culture argument uses the current culture, so the label's casing
            // follows it.
            w_reset.Content = Pr0fileEditorForms.Localize.Reset.ToUpper();
            w_angleSnap.ApplyLocalizationStrings();
        }
    }
}
