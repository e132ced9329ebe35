using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Tray entry of one connected Toronto device: the profile chosen in the menu is put on the
    /// device, and the startup profile saved for the device's alias is applied when the device has
    /// none.
    /// </summary>
    internal sealed class DeviceUi : ProfilerUi
    {
        #region Declarations

        private TorontoDevice m_device;
        private string m_userInterface;

        #endregion

        #region Constructors

        public DeviceUi(string deviceName, TorontoDevice device, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
            : base(deviceName, device.LinkName, profileDirectory, unprofiledIcon, profiledIcon, userInterface)
        {
            m_device = device;
            m_userInterface = userInterface;
            // Falls back to the device's own friendly name when no display name is given.
            if (String.IsNullOrEmpty(deviceName))
            {
                DisplayName = device.FriendlyName;
            }
            ApplyStartupProfile();
        }

        #endregion

        #region Overrides of ProfilerUi

        public override void ClearProfile()
        {
            try
            {
                m_device.ClearProfile();
            }
            catch { }
        }

        public override string CurrentProfile()
        {
            try
            {
                return m_device.Profile;
            }
            catch (Exceptions.DeviceException)
            {
                return null;
            }
        }

        public override bool IsProfileActive()
        {
            return !string.IsNullOrEmpty(CurrentProfile());
        }

        /// <summary>
        /// A failed write gets three more tries 50 ms apart.
        /// </summary>
        public override void SetProfile(string profile)
        {
            for (int i = 4; i > 0; i--)
            {
                try
                {
                    m_device.Profile = profile;
                    break;
                }
                catch (Exceptions.DeviceException)
                {
                    Thread.Sleep(50);
                }
            }
        }

        protected override void StartUiProcess()
        {
            // The editor opens on this device: its link name follows "-l" directly.
            Process.Start(m_userInterface, " -l" + LinkName);
        }

        #endregion

        #region Private Methods

        private void ApplyStartupProfile()
        {
            string profile = string.Empty;
            if (Registry.GetStartupProfile(m_device.Alias, ref profile))
            {
                try
                {
                    // A profile already on the device is not replaced.
                    if (string.IsNullOrEmpty(m_device.Profile) && !string.IsNullOrEmpty(profile))
                    {
                        m_device.ClearProfile();
                        m_device.Profile = profile;
                    }
                }
                catch (Exceptions.DeviceException)
                {
                }
            }
        }

        #endregion
    }
}
