/*
 * Edits the PMW3360 lift height as a Distance choice, with no calibration step. Assigning Device
 * enables the control and loads the value from the device's feature report, falling back to
 * Default when no report comes back. Apply serializes the slider value into a 2-byte packet and
 * saves it once the send succeeds. Reset changes only the slider, and nothing reaches the device
 * until Apply is pressed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Zalvazo.Devices.Sensors.PMW3360;

namespace Zalvazo.RATPro.Components.PMW3360
{
    /// <summary>
    /// Interaction logic for LiftHeight.xaml
    /// </summary>
    public partial class LiftHeight : UserControl, ICommonSetting
    {
        public LiftHeight()
        {
            InitializeComponent();
        }

        private Zalvazo.Devices.ProfileDevice m_profileDevice;

        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Media.ImageSource DeviceImage
        {
            get
            {
                return this.w_liftHeight.Image;
            }
            set
            {
                this.w_liftHeight.Image = value;
            }
        }

        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Thickness ImageMargin
        {
            get
            {
                return this.w_liftHeight.ImageMargin;
            }
            set
            {
                this.w_liftHeight.ImageMargin = value;
            }
        }

        public Zalvazo.Devices.ProfileDevice Device
        {
            private get
            {
                return this.m_profileDevice;
            }

            set
            {
                this.m_profileDevice = value;
                this.ProfileDeviceUpdated();
            }
        }

        /// <summary>
        /// Report id for byte 0 of the packet and for GetFeature; other classes can only set it.
        /// </summary>
        public byte FeatureId
        {
            private get;
            set;
        }

        public Zalvazo.Devices.Sensors.PMW3360.LiftHeight SettingReference { get; set; }
        /// <summary>
        /// Used by Reset and as GetLiftHeight's fallback when the device gives no report; other
        /// classes can only set it.
        /// </summary>
        public Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Distance Default { private get; set; }

        public void ApplyLocalizationStrings()
        {
            // Fills the description's placeholders with the localized Off text and the literals
            // "+2mm" and "+3mm".
            this.w_description.Text = string.Format(Pr0fileEditorForms.Localize.LiftOffHeightDescription, Pr0fileEditorForms.Localize.Off, "+2mm", "+3mm");
            this.w_apply.Content = Pr0fileEditorForms.Localize.Apply.ToUpper();
        }

        public void Apply()
        {
            // Sends the slider's value to the device right away.
            this.SetLiftHeight(this.w_liftHeight.Value);
        }

        public void Reset()
        {
            this.w_liftHeight.Value = this.Default;
        }

        /// <summary>
        /// Returns Default unless the device answers; if it does, the Distance is decoded from
        /// offset 1, after the report id.
        /// </summary>
        private Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Distance GetLiftHeight()
        {
            byte[] feature = this.Device.GetFeature(this.FeatureId);
            Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Distance value = Default;

            if (feature != null)
            {
                value = Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Deserialize(feature, 1);
            }

            return value;
        }

        private void SetLiftHeight(Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Distance value)
        {
            byte[] packet = new byte[2];
            
            // The shared setting object takes the new value before serialization, so it holds the
            // last applied choice even if the send fails.
            this.SettingReference.Value = value;
            
            packet[0] = this.FeatureId;
            this.SettingReference.Serialize(ref packet, 1);
            
            // The value is saved to device memory only when the send returns 0.
            if (RatProInterface.SendDataToDevice(this.Device, packet) == 0)
            {
                RatProInterface.SendSaveToDevice(this.Device);
            }
        }

        private void ProfileDeviceUpdated()
        {
            // Disables first, so a null Device leaves the control disabled.
            this.IsEnabled = false;

            if (this.Device == null)
            {
                return;
            }

            this.IsEnabled = true;

            this.w_liftHeight.Value = this.GetLiftHeight();
        }

        #region Events
        /// <summary>
        /// Same as Reset: only the slider changes, not the device.
        /// </summary>
        private void Event_ResetCommonSettings(object sender, System.EventArgs e)
        {
            this.Reset();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            this.Apply();
        }
        #endregion
    }
}
