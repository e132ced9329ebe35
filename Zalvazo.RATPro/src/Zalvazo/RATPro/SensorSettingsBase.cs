using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Zalvazo.Devices;
using ProfileDevice = Zalvazo.Devices.ProfileDevice;

namespace Zalvazo.RATPro
{
    public abstract class SensorSettingsBase
    {
        /// <summary>
        /// Number of DPI modes. Nothing in this class uses it.
        /// </summary>
        public const int DPI_MODES = 3;

        private List<IProfileSetting> m_profileSettings = new List<IProfileSetting>();
        private List<ICommonSetting> m_commonSettings = new List<ICommonSetting>();

        public SensorSettingsBase(Enum values)
        {
            FeatureMap = new FeatureMapping(values);
        }

        /// <summary>
        /// Gets the feature map
        /// </summary>
        public FeatureMapping FeatureMap { get; private set; }

        /// <summary>
        /// Profile Setting list used by derived classes
        /// </summary>
        protected List<IProfileSetting> ProfileSettings { get { return m_profileSettings; } }

        /// <summary>
        /// Common Setting list used by derived classes
        /// </summary>
        protected List< ICommonSetting> CommonSettings { get { return m_commonSettings; } }
        
        /// <summary>
        /// Adds a global setting.
        /// </summary>
        /// <param name="setting">Setting to add</param>
        public void AddCommonSetting(ICommonSetting setting)
        {
            m_commonSettings.Add(setting);
        }

        /// <summary>
        /// Adds a profile setting.
        /// </summary>
        /// <param name="setting">Setting to add</param>
        public void AddProfileSetting(IProfileSetting setting)
        {
            m_profileSettings.Add(setting);
        }

        /// <summary>
        ///     Saves the profile settings.
        /// </summary>
        public void SaveProfileSettings()
        {
            // Each setting saves on its own, so one that throws does not stop the others.
            foreach (IProfileSetting setting in ProfileSettings)
            {
                try
                {
                    setting.SaveToSettings();
                }
                catch (Exception exp)
                {
                    Debug(exp);
                }
            }
        }

        /// <summary>
        /// Resets settings to their defaults
        /// </summary>
        public virtual void ResetToDefaults()
        {
            foreach (IProfileSetting setting in m_profileSettings)
            {
                try
                {
                    setting.Reset();
                    // The reset value is written back to the settings straight away, so the reset
                    // survives a later load.
                    setting.SaveToSettings();
                }
                catch (Exception exp)
                {
                    Debug(exp);
                }
            }
        }

        /// <summary>
        ///     Serializes the current data into an XML file.
        /// </summary>
        /// <param name="xmlDoc">The associated XML document.</param>
        /// <param name="parent">The parent of this class.</param>
        /// <returns>True if successful.</returns>
        public virtual bool Serialize(System.Xml.XmlDocument xmlDoc, System.Xml.XmlNode parent)
        {
            bool success = false;
            bool settingsDone = true;

            try
            {
                foreach (IProfileSetting setting in ProfileSettings)
                {
                    try
                    {
                        // Each setting saves to its settings before serializing, so the XML holds
                        // the current values.
                        setting.SaveToSettings();
                        setting.Serialize(xmlDoc, parent);
                    }
                    catch (Exception exp)
                    {
                        // The other settings are still written, but the result is false.
                        settingsDone = false;
                        Debug(exp);
                    }
                }


                // The feature map is written after the profile settings. An exception here makes
                // the method return false.
                FeatureMap.Serialize(xmlDoc, parent);

                success = settingsDone;
            }
            catch (Exception exp)
            {
                Debug(exp);
            }

            return (success);
        }

        /// <summary>
        ///     Deserializes data.
        /// </summary>
        /// <param name="parent">The parent node.</param>
        public virtual bool Deserialize(System.Xml.XmlNode parent)
        {
            bool success = false;
            bool settingsDone = true;

            try
            {
                // The feature map must be present under its tag. If reading it fails, no profile
                // setting is read and the result is false.
                FeatureMap.Deserialize(parent[FeatureMap.XmlTag()]);

                foreach (IProfileSetting setting in ProfileSettings)
                {
                    try
                    {
                        setting.Deserialize(parent);
                        // Deserialize fills the setting's stored values, and LoadFromSettings then
                        // applies them to the setting.
                        setting.LoadFromSettings();
                    }
                    catch (Exception exp)
                    {
                        // The other settings are still read, but the result is false.
                        settingsDone = false;
                        Debug(exp);
                    }
                }

                success = settingsDone;
            }
            catch (Exception exp)
            {
                Debug(exp);
            }

            return (success);
        }

        /// <summary>
        ///     Converts all feature data into a list of feature blocks to be sent to the device.
        /// </summary>
        /// <returns>The list of feature blocks.</returns>
        public virtual List<byte[]> ToFeatureBlock()
        {
            List<byte[]> packets = new List<byte[]>();

            byte[] data;

            // Add profile mapping
            foreach (byte[] buffer in FeatureMap.Serialize())
            {
                // Each feature map chunk gets a three-byte header of 1, 6, 1. For example, a
                // 10-byte chunk becomes a 13-byte packet.
                data = new byte[buffer.Length + 3];

                data[0] = 1;
                data[1] = 6;
                data[2] = 1;
                
                for (int loop = 0; loop < buffer.Length; ++loop)
                {
                    data[loop + 3] = buffer[loop];
                }

                packets.Add(data);
            }


            // add profile update
            foreach (IProfileSetting setting in ProfileSettings)
            {
                setting.SaveToSettings();
                packets.AddRange(setting.SetFeaturePackets());
            }
            return (packets);
        }

        public void ResetGlobalSettings(HidDevice device)
        {
            foreach (ICommonSetting setting in CommonSettings)
            {
                try
                {
                    // Each common setting is pointed at the device before Reset and Apply. The
                    // device must be a ProfileDevice, or the cast fails and that setting is
                    // skipped.
                    setting.Device = (ProfileDevice)device;
                    setting.Reset();
                    setting.Apply();
                }
                catch (Exception exp)
                {
                    Debug(exp);
                }
            }
        }
        #region Private
        private void Debug(Exception exp)
        {
            // Exceptions are swallowed here. Callers only go on to the next setting.
            exp = null;
        }
        #endregion
    }
}
