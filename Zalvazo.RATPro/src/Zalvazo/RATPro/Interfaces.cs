using System.Collections.Generic;
using System.Xml;
using Zalvazo.Devices;
using Zalvazo.Devices.Sensors;

namespace Zalvazo.RATPro
{
    public interface ICommonSettingsPage
    {
        RatProInterface.SupportedSensors SensorId { get; }

        /// <summary>
        /// Initialize the SettingsPage. If it uses a link to the device it will
        /// make that connection. 
        /// </summary>
        /// <param name="ratInterface">The RatPro interface</param>
        void Initialize(RatProInterface ratInterface);

        /// <summary>
        /// The control is about to be destroyed. If any device links are open close them.
        /// </summary>
        void Uninitialize();
    }

    /// <summary>
    /// A setting that is bound to a live device and written to it when Apply is called.
    /// </summary>
    public interface ICommonSetting : ISetting
    {
        /// <summary>
        /// Set-only; implementations read the device's current value whenever it is assigned.
        /// </summary>
        ProfileDevice Device { set; }
        void Apply();
    }

    /// <summary>
    /// A setting stored in a profile as XML and sent to the device as a list of feature packets.
    /// </summary>
    public interface IProfileSetting : ISetting
    {
        XmlNode Serialize(XmlDocument xmlDoc, XmlNode parent);
        bool Deserialize(XmlNode parent);
        List<byte[]> SetFeaturePackets();
        void LoadFromSettings();
        void SaveToSettings();
    }

    public interface IProfileSettingsPage
    {
        /// <summary>
        /// Return the sensor Id this paqe represents.. 
        /// </summary>
        RatProInterface.SupportedSensors SensorId { get; }
        /// <summary>
        /// Profile page only. Device settings page uses getFeature.
        /// </summary>
        void ApplyLocalizationStrings();
    }
}
