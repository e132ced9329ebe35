/*
 * Shows and edits a PMW3330 sensor's lift-off distance for one profile device, reading it when a
 * device is assigned and writing it when Apply is pressed. Assigning Device disables the control,
 * then, if non-null, re-enables it and loads the device's value via GetFeature, so FeatureId and
 * Default must be set first. Apply packs the w_liftHeight value into a two-byte feature report and
 * asks the device to save only when the send returns zero.
 */
namespace Zalvazo.RATPro.Components.PMW3330
{
    using Pr0fileEditorForms;
    using Zalvazo.Branding.Mainstream;
    using Zalvazo.Devices;
    using Zalvazo.Devices.Sensors.PMW3330;
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    
    public partial class LiftDetection : UserControl, ICommonSetting, ISetting
    {
        /// <summary>
        /// Backing field for Device; null leaves the control disabled.
        /// </summary>
        private ProfileDevice m_profileDevice;

        public LiftDetection()
        {
            this.InitializeComponent();
        }

        #region Branding

        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Media.ImageSource DeviceImage
        {
            set
            {
                this.w_liftHeight.Image = value;
            }
            get
            {
                return this.w_liftHeight.Image;
            }
        }

        [System.ComponentModel.Category("LiftHeight")]
        public System.Windows.Thickness ImageMargin
        {
            set
            {
                this.w_liftHeight.ImageMargin = value;
            }
            get
            {
                return this.w_liftHeight.ImageMargin;
            }
        }

        #endregion 

        #region IProfileSetting

        public ProfileDevice Device
        {
            set
            {
                this.m_profileDevice = value;
                this.ProfileDeviceUpdated(); 
            }
            private get
            {
                return m_profileDevice; 
            }
        }

        public byte FeatureId
        {
            set;
            private get;
        }

        public LiftHeight SettingReference
        {
            get;
            set;
        }

        public LiftHeight.Distance Default
        {
            set;
            private get;
        }

        #endregion 

        #region ICommonSetting 

        public void ApplyLocalizationStrings()
        {
            // Fills the description's placeholders with the Off label and the two fixed lift
            // heights.
            this.w_description.Text = String.Format(
                Localize.LiftOffHeightDescription, 
                Localize.Off, 
                "+2mm",
                "+3mm");
            
            this.w_apply.Content = Localize.Apply.ToUpper();
        }

        public void Apply()
        {
            this.SetLiftHeight(this.w_liftHeight.Value);
        }

        public void Reset()
        {
            this.w_liftHeight.Value = this.Default;
        }

        #endregion



        private LiftHeight.Distance GetLiftHeight()
        {
            var response = this.Device.GetFeature(FeatureId); 
            // A null response leaves Default as the result; otherwise the distance is read from
            // offset 1, past the feature id byte.
            LiftHeight.Distance deviceValue = Default;

            if (response != null)
            {
                deviceValue = LiftHeight.Deserialize(response, 1);
            }

            return deviceValue;
        }

        private void SetLiftHeight(LiftHeight.Distance value)
        {
            // Report layout: byte 0 is the feature id, byte 1 the serialized distance.
            var report = new byte[2];
            // SettingReference takes the new value before sending, so it changes even if the send
            // fails; it must be set before Apply is used.
            this.SettingReference.Value = value;

            report[0] = this.FeatureId;
            this.SettingReference.Serialize(ref report, 1);

            if (RatProInterface.SendDataToDevice(Device, report) == 0)
            {
                RatProInterface.SendSaveToDevice(this.Device);
            }
        }

        private void ProfileDeviceUpdated()
        {
            // Disabled before the null check so a missing device leaves the control inert.
            this.IsEnabled = false;
            if (this.Device == null)
            {
                return; 
            }

            this.IsEnabled = true;
            this.w_liftHeight.Value = this.GetLiftHeight(); 
        }

        /// <summary>
        /// Restores Default on screen only; nothing reaches the device until Apply.
        /// </summary>
        private void Event_ResetCommonSettings(object sender, EventArgs e)
        {
            Reset();
        }

        private void Event_Apply_Click(object sender, RoutedEventArgs e)
        {
            Apply();
        }
    }
}
