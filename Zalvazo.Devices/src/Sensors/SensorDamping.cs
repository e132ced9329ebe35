using System.Xml;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// Base of the sensor damping settings: the level and its XML form. Each sensor's subclass
    /// writes the packet. No file gives the levels above Level0: Level1 to Level4 are this
    /// project's choice.
    /// </summary>
    public class SensorDamping : BindableBase
    {
        public const string XML_TAG = "SensorDamping";

        public enum DampingLevel : byte
        {
            Level0 = 0,
            Level1,
            Level2,
            Level3,
            Level4
        }

        private DampingLevel m_value = DampingLevel.Level0;

        public DampingLevel Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        #region Xml
        public string XmlTag()
        {
            return XML_TAG;
        }

        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return SettingXml.Append(xmlDoc, parent, XmlTag(), Value);
        }

        public bool Deserialize(XmlNode node)
        {
            DampingLevel value;
            if (!SettingXml.TryRead(node, out value))
                return false;
            Value = value;
            return true;
        }
        #endregion
    }
}
