/*
 * Connects a poll-rate selector to a shared Devices.Sensors.PollRate setting. SaveToSettings moves
 * the selector's value into the setting, and LoadFromSettings moves it back. XML and device
 * packets are built only from SettingReference, which must be assigned before any of these methods
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Xml;
using Zalvazo.Devices.Sensors;
using Zalvazo.Helpers;
namespace Zalvazo.RATPro.Components
{
    /// <summary>
    /// Interaction logic for PollRate.xaml
    /// </summary>
    public partial class PollRate : UserControl, IProfileSetting
    {
        public PollRate()
        {
            InitializeComponent();
            // Reset restores 1000 Hz unless a caller assigns another Default.
            this.Default = Devices.Sensors.PollRate.Hz.Hz1000;
        }
        [System.ComponentModel.Category("Poll Rate")]
        public System.Windows.Media.ImageSource Image
        {
            get { return w_image.Source; }
            set { w_image.Source = value; }
        }

        public Zalvazo.Branding.Mainstream.PollRate Control
        {
            get { return this.w_pollRate; }
        }

        public Devices.Sensors.PollRate.Hz Default{get;set;}
        public Devices.Sensors.PollRate SettingReference {get;set;}

        public void ApplyLocalizationStrings()
        {
            this.w_description.Text = Pr0fileEditorForms.Localize.PollRateDescription;
            this.w_reset.Content = Pr0fileEditorForms.Localize.ResetToDefaults.ToUpper();
        }

        public void Reset()
        {
            // Control returns the same w_pollRate widget that LoadFromSettings and SaveToSettings
            // use. The stored setting stays unchanged until SaveToSettings runs.
            this.Control.Value = this.Default;
        }

        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return (this.SettingReference.Serialize(xmlDoc, parent));
        }

        public bool Deserialize(XmlNode parent)
        {
            // Finds the child of parent whose tag matches the setting's XmlTag, hands it to the
            // setting, and returns the setting's own result.
            return (this.SettingReference.Deserialize(Xml.FindNode(parent, this.SettingReference.XmlTag())));
        }

        public List<byte[]> SetFeaturePackets()
        {
            var packets = new List<byte[]>();
            // Three bytes: the report id goes at index 0, and the setting writes two bytes
            // starting at index 1.
            byte[] data = new byte[3];
            data[0] = RatProInterface.REPORT_POLL_RATE;
            this.SettingReference.Serialize(ref data, 1);
            packets.Add(data);

            return packets;
        }


        public void LoadFromSettings()
        {
            this.w_pollRate.Value = this.SettingReference.Value;
        }

        public void SaveToSettings()
        {
            this.SettingReference.Value = this.w_pollRate.Value;
        }

        private void Event_Reset_Click(object sender, RoutedEventArgs e)
        {
            this.Reset();
        }
    }
}
