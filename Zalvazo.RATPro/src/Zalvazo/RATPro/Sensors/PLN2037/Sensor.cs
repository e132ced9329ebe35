/*
 * Writes and reads the PLN2037 sensor settings as XML. Serialize creates an XML_TAG element under
 * the given parent holding the power-saving level, the damping level, the poll rate and, when set,
 * the DPI values. Deserialize takes that sensor element and assigns each child it recognises by
 * name. The two levels are stored as enum member names and parsed back with Enum.Parse. Any
 * exception, or a false result from a child reader, stops the work and yields false.
 */
using System;
using System.Windows;
using System.Xml;
using Zalvazo.Helpers.Serialization;

namespace Zalvazo.RATPro.Sensors.PLN2037
{
    /// <summary>
    /// Sensor class for the PLN2037 sensor model.
    /// </summary>
    public class Sensor : Zalvazo.Devices.Sensors.PLN2037
    {
        /// <summary>
        /// Name of the element wrapping all PLN2037 settings; Deserialize expects to be given this
        /// element and reads its children directly.
        /// </summary>
        public const string XML_TAG = "PLN2037_SensorConfig";

        private const string XML_POWER_TAG = "PowerConsumption";
        private const string XML_SENSOR_DAMPING_TAG = "SensorDamping";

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
                // Attached before its children are filled, so a failure mid-way leaves a partial
                // element in parentNode while false is returned.
                parentNode.AppendChild(sensorNode);

                // Enum ToString writes the member's name, which Enum.Parse in Deserialize maps
                // back to the same value.
                Xml.AddFeatureNode(xmlDoc, sensorNode, XML_POWER_TAG, PowerSaving.ToString());
                Xml.AddFeatureNode(xmlDoc, sensorNode, XML_SENSOR_DAMPING_TAG, SensorDamping.ToString());

                PollRate.Serialize(xmlDoc, sensorNode);

                // DPI Values
                if (DpiValues != null)
                {
                    // DPI values are written only when set; when reading, a missing DpiValues
                    // child leaves the property as it was.
                    DpiValues.Serialize(xmlDoc, sensorNode);
                }                

            }
            catch
            {
                status = false;
            }

            return status;
        }

        /// <summary>
        /// Deserialize the data.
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
                    // Dispatch is by element name, so child order is free and unrecognised
                    // elements are ignored.
                    switch (iterNode.Name)
                    {
                        // Power Level.
                        case XML_POWER_TAG:
                            status = Xml.GetFeatureNode(iterNode, out xmlReadValue, out deviceSetValue);

                            if (status == false)
                            {
                                break;
                            }

                            // Enum.Parse also accepts a numeric string; a name that is not a
                            // PowerLevel member throws, and the catch turns that into false.
                            PowerSaving = (Zalvazo.Devices.Sensors.PLN2037.PowerLevel)Enum.Parse(typeof(Zalvazo.Devices.Sensors.PLN2037.PowerLevel), deviceSetValue);

                            break;

                        case XML_SENSOR_DAMPING_TAG:
                            status = Xml.GetFeatureNode(iterNode, out xmlReadValue, out deviceSetValue);

                            if (status == false)
                            {
                                break;
                            }

                            // The same parse rule applies to DampingLevel: an unknown name throws
                            // and ends with a false result.
                            SensorDamping = (Zalvazo.Devices.Sensors.PLN2037.DampingLevel)Enum.Parse(typeof(Zalvazo.Devices.Sensors.PLN2037.DampingLevel), deviceSetValue);

                            break;

                        // DPI Values.
                        case "DpiValues":
                            Zalvazo.Devices.Sensors.DpiValues dpi = new Zalvazo.Devices.Sensors.DpiValues();
                            status = dpi.Deserialize(iterNode);
                            if (status == false)
                            {
                                // Exits the switch only; the check after the switch then ends the
                                // loop, and the existing DpiValues object is left in place.
                                break;
                            }

                            DpiValues = dpi;

                            break;

                        case "PollRate":
                             // PollRate's own result decides whether reading continues.
                             status = PollRate.Deserialize(iterNode);

                            break;

                        default: break;
                    }

                    if (status == false)
                    {
                        // Values assigned from earlier children are kept when a later one fails.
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
