/*
 * Writes and reads the PMW3310 sensor settings as XML. Serialize adds an XML_TAG element to the
 * given parent containing the poll rate, the DPI values if present and the angle-snap flag.
 * Deserialize receives that sensor element, dispatches on each child's name and sets the matching
 * property. Both methods swallow exceptions and return false instead.
 */
using System.Windows;
using System.Xml;
using Zalvazo.Helpers.Serialization;

namespace Zalvazo.RATPro.Sensors.PMW3310
{
    /// <summary>
    /// Sensor class for the PMW3310 sensor model. Handles all the serialzation and deserialization.
    /// </summary>
    public class Sensor : Zalvazo.Devices.Sensors.PMW3310
    {
        /// <summary>
        /// Element name for the whole PMW3310 block; Deserialize works on the children of this
        /// element rather than looking it up.
        /// </summary>
        public const string XML_TAG = "PMW3310_SensorConfig";

        private const string XML_ANGLE_SNAP_TAG = "AngleSnap";

        #region Public_Methods


        /// <summary>
        /// Serialize the supported sensor properties.
        /// </summary>
        public bool Serialize(XmlDocument xmlDoc, XmlNode parentNode)
        {
            bool status = true;

            try
            {
                // Add the tag for the sensor since we intend to serialize at least on item.
                XmlNode sensorNode = xmlDoc.CreateElement(XML_TAG);
                // Appending first means an exception while writing children leaves an incomplete
                // element under parentNode, with false returned.
                parentNode.AppendChild(sensorNode);

                PollRate.Serialize(xmlDoc, sensorNode);

                // DPI Values
                if (DpiValues != null)
                {
                    DpiValues.Serialize(xmlDoc, sensorNode);
                }
                
                // Stored as "True" or "False" through bool.ToString, the form bool.Parse accepts
                // on reading.
                Xml.AddFeatureNode(xmlDoc, sensorNode, XML_ANGLE_SNAP_TAG, AngleSnap.ToString());

            }
            catch
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Deserialize the sensor values.
        /// </summary>
        public bool Deserialize(XmlNode parentNode)
        {
            bool status = true;

            try
            {
                string xmlReadValue, deviceSetValue;

                // Loop all the nodes in the sensor section.
                foreach (XmlNode iterNode in parentNode.ChildNodes)
                {
                    // Only the element name is compared, so children may come in any order and
                    // unknown ones are skipped by default.
                    switch (iterNode.Name)
                    {
                        // DPI Values.
                        case "DpiValues":
                            Zalvazo.Devices.Sensors.DpiValues dpi = new Zalvazo.Devices.Sensors.DpiValues();
                            status = dpi.Deserialize(iterNode);
                            if (status == false)
                            {
                                // Leaves the switch, not the loop; the status test below stops
                                // iteration, and DpiValues is not replaced.
                                break;
                            }

                            DpiValues = dpi;
                                
                            break;

                        case "PollRate":
                            PollRate.Deserialize(iterNode);
                            break;

                        case XML_ANGLE_SNAP_TAG:
                            status = Xml.GetFeatureNode(iterNode, out xmlReadValue, out deviceSetValue);

                            if (status == true)
                            {
                                // Unparseable text makes bool.Parse throw; the catch converts that
                                // into a false return.
                                AngleSnap = bool.Parse(deviceSetValue);
                            }
                            break;

                        default : break;
                    }

                    if (status == false)
                    {
                        // No rollback: properties set by earlier children remain changed after a
                        // failure.
                        break;
                    }
                }
            }
            catch
            {
                status = false;
            }

            return status;

        }

        #endregion // Public_Methods
    }
}
