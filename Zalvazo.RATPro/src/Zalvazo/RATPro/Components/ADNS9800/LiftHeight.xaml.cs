/*
 * Shows the ADNS9800 lift height on a slider and writes it to the device. Assigning Device enables
 * the control and loads the device's value through GetLiftHeight. Moving the slider only refreshes
 * the title, and nothing reaches the device until Apply. Apply sends the slider value through
 * SetLiftHeight and, when that write succeeds, asks the device to save. FeatureId and Default
 * should be set before Device, because loading reads both; SettingReference must be set before
 * Apply, because SetLiftHeight writes through it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Zalvazo.Devices;
using Zalvazo.Devices.Sensors.ADNS9800;
using Zalvazo.RATPro.Components;
namespace Zalvazo.RATPro.Components.ADNS9800
{
    public partial class LiftHeight : UserControl, ICommonSetting
    {
        /// <summary>
        /// Also formats the slider title in UpdateUi, so the title and the limit labels look the
        /// same.
        /// </summary>
        private const string TEXT_FORMAT = "{0:N1} mm";
        private ProfileDevice m_profileDevice = null;

        public LiftHeight()
        {
            InitializeComponent();
            ApplyLocalizationStrings();

            // The slider spans 0.3 to 3 mm in 0.3 steps, giving ten positions; one decimal shows
            // each step exactly.
            w_liftHeight.Slider.MinimumText = string.Format(TEXT_FORMAT, 0.3);
            w_liftHeight.Slider.MaximumText = string.Format(TEXT_FORMAT, 3);

            w_liftHeight.Slider.Minimum = 0.3;
            w_liftHeight.Slider.Maximum = 3;
            w_liftHeight.Slider.SmallChange = 0.3;
            w_liftHeight.Slider.LargeChange = 0.3;
            w_liftHeight.Slider.TickFrequency = 0.3;

            // A slider move only refreshes the title; the device is written only by Apply.
            w_liftHeight.Slider.ValueChanged += new RoutedEventHandler(Event_Slider_ValueChanged);

            // Stays disabled until a device is assigned.
            IsEnabled = false;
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
        /// Setting the device reads its value into the slider; assigning null disables the control.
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

        /// <summary>
        /// Written to byte 0 of the outgoing report, and used to request the incoming one.
        /// </summary>
        public byte FeatureId { private get; set; }
        public Zalvazo.Devices.Sensors.ADNS9800.LiftHeight SettingReference { get; set; }

        /// <summary>
        /// Used by Reset, and by GetLiftHeight when the device returns no report.
        /// </summary>
        public double Default { private get; set; }
        #endregion

        #region Methods - WPF
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The title is refreshed here as well as on every slider change, so it is correct
            // before the first move.
            UpdateUi();
        }
        #endregion

        #region Methods - ICommonSetting
        public void ApplyLocalizationStrings()
        {
            // The description values are fixed strings and are not taken from the slider limits.
            w_description.Text = string.Format(
                                  Pr0fileEditorForms.Localize.LiftOffHeightDescription,
                                  "0.3",
                                  "0.6",
                                  "0.6");

            w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
        }

        public void Apply()
        {
            // Always writes the slider value, even when it matches what the device already holds.
            SetLiftHeight(w_liftHeight.Value);
        }

        public void Reset()
        {
            // Only moves the slider; the device keeps its value until Apply is called.
            w_liftHeight.Value = Default;
        }
        #endregion

        #region Methods - UI
        private void UpdateUi()
        {
            // The title shows the slider value after GetValidLiftHeightValue, not the raw slider
            // value.
            w_liftHeight.Slider.Title = string.Format(TEXT_FORMAT, Zalvazo.Devices.Sensors.ADNS9800.LiftHeight.GetValidLiftHeightValue(w_liftHeight.Slider.Value));
        }

        #endregion
        #region Methods - Reading and Writing
        /// <summary>
        /// Decodes the value from offset 1 of the report; falls back to Default when the device
        /// returns null.
        /// </summary>
        private double GetLiftHeight()
        {
            // Device is not checked for null here; the only caller, ProfileDeviceUpdated, checks
            // it first.
            byte[] feature = Device.GetFeature(FeatureId);
            double liftHeight = Default;
            if (feature != null)
            {
                liftHeight = Zalvazo.Devices.Sensors.ADNS9800.LiftHeight.Deserialize(feature, 1);
            }
            return liftHeight;
        }

        /// <summary>
        /// Two-byte report: the feature id, then the serialized value at offset 1.
        /// </summary>
        private void SetLiftHeight(double value)
        {
            byte[] feature = new byte[2];

            // SettingReference gets the value before Serialize writes to offset 1; a null
            // SettingReference throws a NullReferenceException here.
            SettingReference.Value = value;

            feature[0] = FeatureId;
            SettingReference.Serialize(ref feature, 1);
            // The save command is sent only when the write returns 0.
            if (RatProInterface.SendDataToDevice(Device, feature) == 0)
            {
                RatProInterface.SendSaveToDevice(Device);
            }
        }
        #endregion


        #region Methods - Helpers
        private void ProfileDeviceUpdated()
        {
            // The control is disabled first, so assigning null leaves it off.
            IsEnabled = false;
            if (Device != null)
            {
                IsEnabled = true;
                // Each assignment of Device reads the device again and replaces any slider change
                // that was not applied.
                w_liftHeight.Value = GetLiftHeight();
            }
        }
        #endregion

        #region Event Handlers
        private void Event_Slider_ValueChanged(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }

        private void Event_ResetCommonSettings(object sender, System.EventArgs e)
        {
            Reset();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }
        #endregion
    }
}
