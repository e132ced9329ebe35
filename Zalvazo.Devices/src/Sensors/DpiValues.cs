using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// The DPI modes of a sensor, in list order. On the wire the values are packed back to back,
    /// DpiValue.SIZE bytes each, in units of the sensor's DPI step.
    /// </summary>
    public class DpiValues : List<DpiValue>
    {
        public const string XML_TAG = "DpiValues";
        private const string XML_VALUE_TAG = "DpiValue";

        public DpiValues() { }

        public DpiValues(int dpiStep)
        {
            DpiStep = dpiStep;
        }

        public int DpiStep { get; private set; }

        /// <summary>
        /// The byte count of the packed values, e.g. 4 modes give 20.
        /// </summary>
        public UInt16 Size
        {
            get { return (UInt16)(Count * DpiValue.SIZE); }
        }

        /// <summary>
        /// Each value writes itself, so a sensor's own DpiValue subclass keeps its own encoding.
        /// </summary>
        static public void Serialize(ref byte[] data, int start, int dpiStep, DpiValues values)
        {
            int index = start;
            foreach (DpiValue value in values)
            {
                value.Serialize(ref data, index, dpiStep);
                index += DpiValue.SIZE;
            }
        }

        public void Serialize(ref byte[] data, int start)
        {
            Serialize(ref data, start, DpiStep, this);
        }

        #region Xml
        public string XmlTag()
        {
            return XML_TAG;
        }

        /// <summary>
        /// Appends &lt;DpiValues Step="50"&gt; with one &lt;DpiValue X="" Y="" Linked=""/&gt; per
        /// mode to parent and returns it.
        /// </summary>
        public XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent)
        {
            XmlElement node = xmlDoc.CreateElement(XmlTag());
            node.SetAttribute("Step", DpiStep.ToString(CultureInfo.InvariantCulture));
            foreach (DpiValue value in this)
            {
                XmlElement item = xmlDoc.CreateElement(XML_VALUE_TAG);
                item.SetAttribute("X", value.XAxis.ToString(CultureInfo.InvariantCulture));
                item.SetAttribute("Y", value.YAxis.ToString(CultureInfo.InvariantCulture));
                item.SetAttribute("Linked", value.Linked.ToString());
                node.AppendChild(item);
            }
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Replaces the list with the modes written by Serialize. The list is only changed when
        /// the whole node reads; false when it is missing or unreadable.
        /// </summary>
        public bool Deserialize(XmlNode node)
        {
            try
            {
                var values = new List<DpiValue>();
                foreach (XmlNode item in node.SelectNodes(XML_VALUE_TAG))
                {
                    values.Add(new DpiValue(UInt16.Parse(item.Attributes["X"].Value, CultureInfo.InvariantCulture),
                                            UInt16.Parse(item.Attributes["Y"].Value, CultureInfo.InvariantCulture),
                                            bool.Parse(item.Attributes["Linked"].Value)));
                }
                DpiStep = int.Parse(node.Attributes["Step"].Value, CultureInfo.InvariantCulture);
                Clear();
                AddRange(values);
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
