using System;
using System.Xml;

namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// The XML form the sensor settings share: one element whose text is the value.
    /// </summary>
    internal static class SettingXml
    {
        /// <summary>
        /// Appends &lt;tag&gt;value&lt;/tag&gt; to parent and returns it.
        /// </summary>
        internal static XmlNode Append(XmlDocument xmlDoc, XmlNode parent, string tag, object value)
        {
            XmlNode node = xmlDoc.CreateElement(tag);
            node.InnerText = value.ToString();
            parent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Reads the enum name written by Append; false when the node is missing or unreadable.
        /// </summary>
        internal static bool TryRead<T>(XmlNode node, out T value) where T : struct
        {
            value = default(T);
            return node != null && Enum.TryParse(node.InnerText, out value);
        }
    }
}
