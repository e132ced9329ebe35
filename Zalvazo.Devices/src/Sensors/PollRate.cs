using System.Xml;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// The USB poll rate. The enum values are the rates in Hz, written as a big-endian 16-bit
    /// number (the same byte order as DpiValue).
    /// </summary>
    public class PollRate : BindableBase
    {
        public const int SIZE = 2;
        public const string XML_TAG = "PollRate";

        public enum Hz : ushort
        {
            Hz125 = 125,
            Hz250 = 250,
            Hz500 = 500,
            Hz1000 = 1000
        }

        private Hz m_value = Hz.Hz1000;

        public PollRate() { }

        public Hz Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        /// <summary>
        /// Example: Hz1000 is written as 0x03 0xE8.
        /// </summary>
        static public void Serialize(ref byte[] data, int start, Hz value)
        {
            data[start] = (byte)(((ushort)value >> 8) & 0xff);
            data[start + 1] = (byte)((ushort)value & 0xff);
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

        /// <summary>
        /// Appends &lt;PollRate&gt;Hz1000&lt;/PollRate&gt; to parent and returns it.
        /// </summary>
        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return SettingXml.Append(xmlDoc, parent, XmlTag(), Value);
        }

        /// <summary>
        /// Reads the rate name written by Serialize; false when the node is missing or unreadable.
        /// </summary>
        public bool Deserialize(XmlNode node)
        {
            Hz value;
            if (!SettingXml.TryRead(node, out value))
                return false;
            Value = value;
            return true;
        }
        #endregion
    }
}
