/*
 * Binds an on/off angle-snap switch to a shared Devices.Sensors.AngleSnap setting object.
 * LoadFromSettings copies the stored value into the switch, and SaveToSettings copies the switch
 * state back. XML output, XML input and device packets are all built from SettingReference alone,
 * so switch changes reach them only after SaveToSettings has run. SettingReference must be
 * assigned before any of these methods is called, because each one dereferences it without a
 * check.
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
    /// Interaction logic for AngleSnap.xaml
    /// </summary>
    public partial class AngleSnap : UserControl, IProfileSetting
    {
        public AngleSnap()
        {
            this.InitializeComponent();
            
            // Reset and SaveToSettings both fall back to this value, so angle snap defaults to on
            // unless a caller assigns another Default.
            this.Default = true;
        }

        [System.ComponentModel.Category("AngleSnap")]
        public System.Windows.Media.ImageSource Image
        {
            get 
            {
                return w_image.Source;
            }
            set 
            {
                w_image.Source = value;
            }
        }

        public Zalvazo.Branding.Mainstream.AngleSnap Control
        {
            get { return this.w_angleSnap; }
        }
            
        public bool Default{get;set;}
        public Devices.Sensors.AngleSnap SettingReference {get;set;}

        public void ApplyLocalizationStrings()
        {
            this.w_description.Text = Pr0fileEditorForms.Localize.AngleSnapDescription;
            this.w_reset.Content = Pr0fileEditorForms.Localize.ResetToDefaults.ToUpper();
            this.w_angleSnap.ApplyLocalizationStrings();
        }

        public void Reset()
        {
            this.w_angleSnap.IsAngleSnapOn = this.Default;
        }

        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return (this.SettingReference.Serialize(xmlDoc, parent));
        }

        public bool Deserialize(XmlNode parent)
        {
            // Finds the child of parent whose tag matches the setting's XmlTag and passes that
            // node to the setting's Deserialize. The setting's own success result is returned
            // unchanged.
            return (this.SettingReference.Deserialize(Xml.FindNode(parent, this.SettingReference.XmlTag())));
        }

        public List<byte[]> SetFeaturePackets()
        {
            var packets = new List<byte[]>();
            // Two bytes: the report id goes at index 0, and the setting writes its single data
            // byte starting at index 1.
            byte[] data = new byte[2];

            data[0] = RatProInterface.REPORT_ANGLE_SNAP;
            this.SettingReference.Serialize(ref data, 1);
            packets.Add(data);

            return packets;
        }


        public void LoadFromSettings()
        {
            this.w_angleSnap.IsAngleSnapOn = this.SettingReference.Value;
        }

        public void SaveToSettings()
        {
            // The switch state is nullable, and when it is null the stored value becomes Default
            // instead.
            this.SettingReference.Value = this.w_angleSnap.IsAngleSnapOn??this.Default;
        }

        private void Event_Reset_Click(object sender, RoutedEventArgs e)
        {
            this.Reset();
        }

    }
}
