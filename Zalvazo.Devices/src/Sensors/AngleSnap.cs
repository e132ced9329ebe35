/*
 * Holds an on/off angle snap setting that can be bound to, and converts it to and from one byte of
 * a device report and one XML element named AngleSnap. The byte and XML forms both go through
 * Value.
 */
using System.Xml;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    public class AngleSnap : BindableBase
    {
        public const int SIZE = 1;
        public const string XML_TAG = "AngleSnap";

        private bool m_value;

        public bool Value
        {
            get { return m_value; }
            set { Set("Value", ref m_value, value); }
        }

        /// <summary>
        /// Stored as a single byte, 1 or 0. Deserialize reads any non-zero byte as true.
        /// </summary>
        static public void Serialize(ref byte[] data, int start, bool value)
        {
            data[start] = value == true ? (byte)1 : (byte)0;
        }

        static public bool Deserialize(byte[] data, int start)
        {
            return data[start] != 0;
        }

        /// <summary>
        /// Writes the current Value as one byte at index, so data needs at least one byte from
        /// index on.
        /// </summary>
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
        /// Appends &lt;AngleSnap&gt;True&lt;/AngleSnap&gt; (or False) to parent and returns it.
        /// </summary>
        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            return SettingXml.Append(xmlDoc, parent, XmlTag(), Value);
        }

        public bool Deserialize(XmlNode node)
        {
            try
            {
                // bool.Parse accepts True or False in any letter case, with whitespace around it.
                // Any other text, or a null node, throws and is caught, and Value keeps its old
                // setting.
                Value = bool.Parse(node.InnerText);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
