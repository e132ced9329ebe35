using System.Xml;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// The sensor power level, written as one byte. No file gives the levels below _5W: the
    /// members _1W to _4W (the byte being the level's number) are this project's choice.
    /// </summary>
    public class PowerConsumption : BindableBase
    {
        public const int SIZE = 1;
        public const string XML_TAG = "PowerConsumption";

        public enum PowerLevel : byte
        {
            _1W = 1,
            _2W = 2,
            _3W = 3,
            _4W = 4,
            _5W = 5
        }

        private PowerLevel m_value = PowerLevel._5W;

        public PowerConsumption() { }

        public PowerLevel Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        static public void Serialize(ref byte[] data, int start, PowerLevel value)
        {
            data[start] = (byte)value;
        }

        public void Serialize(ref byte[] data, int index)
        {
            Serialize(ref data, index, Value);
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
            PowerLevel value;
            if (!SettingXml.TryRead(node, out value))
                return false;
            Value = value;
            return true;
        }
        #endregion
    }
}
