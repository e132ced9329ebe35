/*
 * Hosts a lift-height slider limited to 0.2–1 mm in 0.001 steps and keeps it in step with one
 * device feature report. Assigning Device disables the control, and for a non-null device enables
 * it and loads the slider from GetFeature(FeatureId), using Default when that read returns null.
 * Apply copies the slider value onto SettingReference and serializes it into a buffer after the
 * FeatureId byte. It sends the buffer and asks the device to save only when the send returns 0.
 * Each slider change rewrites the title from GetValidLiftHeightValue, so the title can differ from
 * the raw slider position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Zalvazo.Devices;
using Zalvazo.Devices.Sensors.PLN2037;
using Zalvazo.RATPro.Components;


namespace Zalvazo.RATPro.Components.PLN2037
{
    public partial class LiftHeight : UserControl, ICommonSetting
    {
        /// <summary>
        /// Backing field for Device; while it is null the control stays disabled.
        /// </summary>
        private ProfileDevice m_profileDevice = null;

        /// <summary>
        /// Three decimals match SmallChange 0.001, so a slider value of 0.35 is titled "0.350 mm".
        /// </summary>
        private const string TITLE_FORMAT = "{0:N3} mm";
        /// <summary>
        /// With one decimal the footer shows 0.2 as "0.2 mm" and 1 as "1.0 mm".
        /// </summary>
        private const string FOOTER_FORMAT = "{0:N1} mm";



        public LiftHeight()
        {
            InitializeComponent();

            ApplyLocalizationStrings();

            // These labels are built from the same literals as Minimum and Maximum below, so a
            // range change must update both.
            w_liftHeight.Slider.MinimumText = string.Format(FOOTER_FORMAT, 0.2);
            w_liftHeight.Slider.MaximumText = string.Format(FOOTER_FORMAT, 1);
            w_liftHeight.Slider.Minimum = 0.2;
            w_liftHeight.Slider.Maximum = 1;
            w_liftHeight.Slider.SmallChange = 0.001;
            w_liftHeight.Slider.LargeChange = 0.01;
            // Ticks every 0.01 mm give 80 intervals across the 0.2–1 range.
            w_liftHeight.Slider.TickFrequency = w_liftHeight.Slider.LargeChange;
            // The handler is attached after the range is set, so the first title comes from
            // UpdateUi in OnApplyTemplate.
            w_liftHeight.Slider.ValueChanged += new RoutedEventHandler(Event_Slider_ValueChanged);
        }

        #region Properties - Common Profile

        [System.ComponentModel.Category("LiftHeight")]
        public ImageSource Image
        {
            get { return w_liftHeight.Image; }
            set { w_liftHeight.Image = value; }
        }

        [System.ComponentModel.Category("LiftHeight")]
        public Thickness ImageMargin
        {
            get { return w_liftHeight.ImageMargin; }
            set { w_liftHeight.ImageMargin = value; }
        }
        #endregion

        #region Properties - ISettings

        /// <summary>
        /// Must be assigned before Apply, because SetLiftHeight writes the value into it and
        /// serializes from it.
        /// </summary>
        public Zalvazo.Devices.Sensors.PLN2037.LiftHeight SettingReference { get; set; }


        /// <summary>
        /// Used by Reset and as the fallback when the device returns no feature data.
        /// </summary>
        public double Default { get; set; }


        public byte FeatureId { get; set; }


        /// <summary>
        /// Assigning a device immediately reads its current lift height into the slider.
        /// </summary>
        public ProfileDevice Device
        {
            private get { return m_profileDevice; }
            set
            {
                m_profileDevice = value;
                ProfileDeviceUpdated();
            }
        }
        #endregion

        #region Methods - WPF
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Refreshes the title once the template exists. Localization is applied again here
            // after the constructor's call.
            UpdateUi();
            ApplyLocalizationStrings();
        }
        #endregion

        #region Methods - ICommonSetting
        public void ApplyLocalizationStrings()
        {
            // The three literals fill the description's placeholders in order, as {0}, {1} and
            // {2}.
            w_description.Text = string.Format(
                                  Pr0fileEditorForms.Localize.LiftOffHeightDescription,
                                  "0.2",
                                  "0.35",
                                  "0.5");
            w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
        }

        public void Apply()
        {
                // Sends the raw slider value, not the validated value shown in the title.
                SetLiftHeight(w_liftHeight.Value);
        }

        public void Reset()
        {
            // Only moves the slider; nothing reaches the device until Apply.
            w_liftHeight.Value = Default;
        }
        #endregion

        #region Methods - UI
        private void UpdateUi()
        {

            // The title shows the value returned by GetValidLiftHeightValue rather than the
            // slider's own value.
            w_liftHeight.Slider.Title = string.Format(TITLE_FORMAT, Zalvazo.Devices.Sensors.PLN2037.LiftHeight.GetValidLiftHeightValue(w_liftHeight.Slider.Value));
        }

        #endregion

        #region Methods - Reading and Writing
        private double GetLiftHeight()
        {
            // Needs a non-null Device; it is only called from ProfileDeviceUpdated after that
            // check.
            byte[] feature = Device.GetFeature(FeatureId);
            double liftHeight = Default;
            if (feature != null)
            {
                // Offset 1 skips the feature id in byte 0.
                liftHeight = Zalvazo.Devices.Sensors.PLN2037.LiftHeight.Deserialize(feature, 1);
            }
            return liftHeight;
        }

        private void SetLiftHeight(double value)
        {
            // Set before Serialize, which writes from SettingReference.
            SettingReference.Value = value;
            // Byte 0 holds the feature id, and Serialize fills the buffer from offset 1.
            byte[] feature = new byte[3];
            feature[0] = FeatureId;
            SettingReference.Serialize(ref feature, 1);
            // A non-zero send result skips the save.
            if (RatProInterface.SendDataToDevice(Device, feature) == 0)
            {
                RatProInterface.SendSaveToDevice(Device);

            }
        }
        #endregion
        #region Methods - Helpers
        private void ProfileDeviceUpdated()
        {
            // Disabling first means a null device leaves the control disabled.
            IsEnabled = false;

            if (Device != null)
            {
                IsEnabled = true;
                w_liftHeight.Value = GetLiftHeight();
            }
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Keeps the title in step with every slider change.
        /// </summary>
        private void Event_Slider_ValueChanged(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }
        #endregion
    }
}
