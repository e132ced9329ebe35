using System;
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

        static public PowerLevel Deserialize(byte[] data, int start)
        {
            return (PowerLevel)data[start];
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
            XmlNode node = xmlDoc.CreateElement(XmlTag());
            node.InnerText = Value.ToString();
            parent.AppendChild(node);
            return node;
        }

        public bool Deserialize(XmlNode node)
        {
            try
            {
                Value = (PowerLevel)Enum.Parse(typeof(PowerLevel), node.InnerText);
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
