/*
 * Hosts a rotation-angle control limited to −30..30 and keeps it in step with one device feature
 * report; the image properties only pass through to the inner control. The control starts
 * disabled. Assigning a non-null Device enables it and loads the angle via GetRotax, which falls
 * back to Default when the feature read returns null. Apply stores the angle on SettingReference,
 * serializes it into a 2-byte buffer after the FeatureId byte and sends it. The save is requested
 * only when the send returns 0. Reset only moves the control back to Default without touching the
 * device.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Zalvazo.Devices;
using Zalvazo.Devices.Sensors.PMW3310;
using Zalvazo.RATPro.Components;
namespace Zalvazo.RATPro.Components.PMW3310
{
    public partial class Rotax : UserControl, ICommonSetting
    {
        /// <summary>
        /// Backing field for Device; while it is null the control stays disabled.
        /// </summary>
        private ProfileDevice m_profileDevice = null;

        public Rotax()
        {
            InitializeComponent();
            // Starts disabled so it cannot be used before a device is assigned;
            // ProfileDeviceUpdated enables it.
            IsEnabled = false;
        }

        #region Properties - Common Profile

        [System.ComponentModel.Category("Rotax")]
        public System.Windows.Media.ImageSource DeviceImage
        {
            get { return w_rotax.DeviceImage; }
            set { w_rotax.DeviceImage = value; }
        }

        [System.ComponentModel.Category("Rotax")]
        public Point DeviceImageRenderTransformOrigin
        {
            get { return w_rotax.DeviceImageRenderTransformOrigin; }
            set { w_rotax.DeviceImageRenderTransformOrigin = value; }
        }

        [System.ComponentModel.Category("Rotax")]
        public double DeviceImageWidth
        {
            get { return w_rotax.DeviceImageWidth; }
            set { w_rotax.DeviceImageWidth = value; }
        }

        [System.ComponentModel.Category("Rotax")]
        public double DeviceImageHeight
        {
            get { return w_rotax.DeviceImageHeight; }
            set { w_rotax.DeviceImageHeight = value; }
        }

        [System.ComponentModel.Category("Rotax")]
        public Thickness DeviceImageMargin
        {
            get { return w_rotax.DeviceImageMargin; }
            set { w_rotax.DeviceImageMargin = value; }
        }
        #endregion

        #region Properties - ISettings

        /// <summary>
        /// Written into byte 0 of outgoing reports and used to read the current value.
        /// </summary>
        public byte FeatureId { private get; set; }
        /// <summary>
        /// Must be assigned before Apply; SetRotax sets Angle on it and serializes from it.
        /// </summary>
        public Zalvazo.Devices.Sensors.PMW3310.Rotax SettingReference { get; set; }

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
        /// Used by Reset and when the device returns no feature data.
        /// </summary>
        public double Default { private get; set; }
        #endregion

        #region Methods - WPF
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ApplyLocalizationStrings();

            // The labels reuse the same literals without a unit, giving "-30" and "30" in a
            // culture with a plain minus sign, so a range change must update both.
            w_rotax.Minimum = -30;
            w_rotax.Maximum = 30;
            w_rotax.MinimumText = (-30).ToString();
            w_rotax.MaximumText = 30.ToString();
        }
        #endregion

        #region Methods - ISettings
        public void ApplyLocalizationStrings()
        {
            w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
            w_description.Text = Pr0fileEditorForms.Localize.Rotax_Description;
        }

        public void Apply()
        {
            // Sends whatever the control currently shows, including a value restored by Reset.
            SetRotax(w_rotax.Value);
        }

        public void Reset()
        {
            w_rotax.Value = Default;
        }
        #endregion

        #region Methods - Reading and Writing
        private double GetRotax()
        {
            // Needs a non-null Device; only reached from ProfileDeviceUpdated after that check.
            byte[] feature = Device.GetFeature(FeatureId);
            double value = Default;
            if (feature != null)
            {
                // Offset 1 skips the feature id in byte 0.
                value = Zalvazo.Devices.Sensors.PMW3310.Rotax.Deserialize(feature, 1);
            }
            return value;
        }


        private void SetRotax(double value)
        {
            // Byte 0 holds the feature id and Serialize fills the buffer from offset 1.
            byte[] feature = new byte[2];

            // Angle must be set before Serialize, which reads it.
            SettingReference.Angle = value;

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
            // Disabling first leaves the control disabled when Device is null.
            IsEnabled = false;
            if (Device != null)
            {
                IsEnabled = true;
                w_rotax.Value = GetRotax();
            }
        }

        #endregion
        #region Event Handlers

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }
        #endregion
    }
}
