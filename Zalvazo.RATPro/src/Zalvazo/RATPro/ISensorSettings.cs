/*
 * Declares what a sensor-settings object exposes: an id from RatProInterface.SupportedSensors, a
 * display name, XML read and write, a form as a list of byte arrays, resets, and ways to register
 * profile and common settings.
 */
using System;
using System.Collections.Generic;
using System.Xml; 
using Zalvazo.Devices;

namespace Zalvazo.RATPro
{
    public interface ISensorSettings
    {
        RatProInterface.SupportedSensors SensorId { get; }
        string FriendlyName { get; }
        Boolean Deserialize(XmlNode parent);
        Boolean Serialize(XmlDocument xmlDoc, XmlNode parent);
        List<Byte[]> ToFeatureBlock();

        void ResetToDefaults();
        void ResetGlobalSettings(HidDevice device);
        void SaveProfileSettings();

        void AddProfileSetting(IProfileSetting setting);
        void AddCommonSetting(ICommonSetting setting);
    }
}
