/*
 * Hosts the power-consumption picker as a profile setting backed by a shared PowerConsumption
 * object. The picker and that object exchange values only through LoadFromSettings and
 * SaveToSettings. Serialize, Deserialize and SetFeaturePackets work on the object alone, so
 * SaveToSettings must run before them for edits in the picker to reach XML or the device.
 */
using Zalvazo.Devices.Sensors;

namespace Zalvazo.RATPro.Components
{
    public partial class Power : System.Windows.Controls.UserControl, IProfileSetting
    {
        public Power()
        {
            this.InitializeComponent();
            // Default is 5 W unless a caller assigns another level; Reset uses it.
            this.Default = Zalvazo.Devices.Sensors.PowerConsumption.PowerLevel._5W;
        }

        public Zalvazo.Branding.Mainstream.PowerConsumption Control { get { return this.w_powerConsumption; } }
        public Zalvazo.Devices.Sensors.PowerConsumption.PowerLevel Default { get; set; }

        public Zalvazo.Devices.Sensors.PowerConsumption SettingReference { get; set; }

        public void ApplyLocalizationStrings()
        {
            this.w_description.Text = Pr0fileEditorForms.Localize.PowerConsumptionDescription;
            this.w_powerConsumption.ApplyLocalizationStrings();
            this.w_reset.Content = Pr0fileEditorForms.Localize.ResetToDefaults.ToUpper();
        }

        public void Reset()
        {
            // Changes only the picker; SettingReference keeps its value until SaveToSettings.
            this.w_powerConsumption.Value = this.Default;
        }

        public System.Xml.XmlNode Serialize(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode parent)
        {
            return this.SettingReference.Serialize(xmlDoc, parent);
        }

        public bool Deserialize(System.Xml.XmlNode parent)
        {
            // Looks up the child node named by the setting's XmlTag under parent, and the setting
            // parses it and supplies the returned bool.
            return this.SettingReference.Deserialize(Zalvazo.Helpers.Xml.FindNode(parent, this.SettingReference.XmlTag()));
        }

        public System.Collections.Generic.List<byte[]> SetFeaturePackets()
        {
            System.Collections.Generic.List<byte[]> result = new System.Collections.Generic.List<byte[]>();
            // A single 2-byte packet: REPORT_POWER as report id at byte 0, then the serialized
            // level from offset 1.
            byte[] packet = new byte[2];

            packet[0] = RatProInterface.REPORT_POWER;
            this.SettingReference.Serialize(ref packet, 1);
            result.Add(packet);

            return result;
        }

        public void LoadFromSettings()
        {
            // Copies the stored level into the picker, e.g. after Deserialize has loaded it from
            // XML.
            this.w_powerConsumption.Value = this.SettingReference.Value;
        }

        public void SaveToSettings()
        {
            this.SettingReference.Value = this.w_powerConsumption.Value;
        }

        private void Event_Reset_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Reset();
        }
    }
}
