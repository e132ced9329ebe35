/*
 * Hosts the sensor-damping picker as a profile setting stored in a PLN2037 SensorDamping object.
 * Values move between the picker and that object only through LoadFromSettings and SaveToSettings.
 * Serialize, Deserialize and SetFeaturePackets read or write the object, not the picker, so a
 * change in the picker reaches XML or the device only after SaveToSettings.
 */
using Zalvazo.Devices.Sensors;

namespace Zalvazo.RATPro.Components
{
    public partial class SensorDamping : System.Windows.Controls.UserControl, IProfileSetting
    {
        public SensorDamping()
        {
            this.InitializeComponent();
            // Level0 is the reset level unless a caller assigns another.
            this.Default = Zalvazo.Devices.Sensors.SensorDamping.DampingLevel.Level0;
        }

        /// <summary>
        /// Pass-through to the inner picker's image, grouped under Sensor Damping in the designer's
        /// property grid.
        /// </summary>
        [System.ComponentModel.Category("Sensor Damping")]
        public System.Windows.Media.ImageSource Image { get { return this.w_sensorDamping.Image; } set { this.w_sensorDamping.Image = value; } }

        public Zalvazo.Branding.Mainstream.SensorDamping Control { get { return this.w_sensorDamping; } }
        public Zalvazo.Devices.Sensors.SensorDamping.DampingLevel Default { get; set; }
        public Zalvazo.Devices.Sensors.PLN2037.SensorDamping SettingReference { get; set; }

        /// <summary>
        /// Report id placed in byte 0 of the packet; Power uses the fixed REPORT_POWER constant
        /// instead, but here the caller supplies the id.
        /// </summary>
        public byte FeatureId { get; set; }

        public void ApplyLocalizationStrings()
        {
            this.w_description.Text = Pr0fileEditorForms.Localize.SensorDampingDescription;
            this.w_sensorDamping.ToUpper = true;
            this.w_sensorDamping.ApplyLocalizationStrings();
            this.w_reset.Content = Pr0fileEditorForms.Localize.ResetToDefaults.ToUpper();
        }

        public void Reset()
        {
            // Changes only the picker; SettingReference keeps its value until SaveToSettings.
            this.w_sensorDamping.Value = this.Default;
        }

        public System.Xml.XmlNode Serialize(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode parent)
        {
            return this.SettingReference.Serialize(xmlDoc, parent);
        }

        public bool Deserialize(System.Xml.XmlNode parent)
        {
            // Finds the child node named by the setting's XmlTag under parent and passes it to the
            // setting to parse.
            return this.SettingReference.Deserialize(Zalvazo.Helpers.Xml.FindNode(parent, this.SettingReference.XmlTag()));
        }

        public System.Collections.Generic.List<byte[]> SetFeaturePackets()
        {
            System.Collections.Generic.List<byte[]> result = new System.Collections.Generic.List<byte[]>();
            // 6-byte packet: report id at byte 0 and the setting's serialized form from offset 1,
            // which leaves it up to 5 bytes.
            byte[] packet = new byte[6];

            packet[0] =  this.FeatureId;
            this.SettingReference.Serialize(ref packet, 1);
            result.Add(packet);

            return result;
        }

        public void LoadFromSettings()
        {
            this.w_sensorDamping.Value = this.SettingReference.Value;
        }

        public void SaveToSettings()
        {
            // Copies the picker's level into the setting object, which Serialize and
            // SetFeaturePackets then read.
            this.SettingReference.Value = this.w_sensorDamping.Value;
        }

        private void Event_Reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Reset();
        }
    }
}
