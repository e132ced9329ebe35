using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Gives each Toronto device handed to it one tray entry, and closes the entry when the device
    /// goes. The control has already filtered the devices by alias.
    /// </summary>
    public class DeviceProfiler : IPlugin, ITorontoDeviceAware
    {
        private string m_deviceName;
        private Icon m_unprofiledIcon;
        private Icon m_profiledIcon;
        private string m_userInterface;
        private string m_profileDirectory;
        private bool m_running = false;
        private List<DeviceUi> m_deviceUis = new List<DeviceUi>();

        public DeviceProfiler(string deviceName, Icon unprofiledIcon, Icon profiledIcon, string userInterface, string profileDirectory)
        {
            m_deviceName = deviceName;
            m_unprofiledIcon = unprofiledIcon;
            m_profiledIcon = profiledIcon;
            m_userInterface = userInterface;
            m_profileDirectory = profileDirectory;
        }

        #region IPlugin Implementation

        public void Start()
        {
            lock (m_deviceUis)
            {
                m_running = true;
                foreach (DeviceUi ui in m_deviceUis)
                {
                    ui.Start();
                }
            }
        }

        public void Stop()
        {
            lock (m_deviceUis)
            {
                foreach (DeviceUi ui in m_deviceUis)
                {
                    ui.Stop();
                }
                m_running = false;
            }
        }

        public void Pause()
        {
            Stop();
        }

        public void Resume()
        {
            Start();
        }

        #endregion

        #region ITorontoDeviceAware Implementation

        public void AddDevice(TorontoDevice device)
        {
            DeviceUi ui = new DeviceUi(m_deviceName, device, m_profileDirectory, m_unprofiledIcon, m_profiledIcon, m_userInterface);
            lock (m_deviceUis)
            {
                m_deviceUis.Add(ui);
                if (m_running)
                {
                    ui.Start();
                }
            }
        }

        public void RemoveDevice(TorontoDevice device)
        {
            lock (m_deviceUis)
            {
                foreach (DeviceUi ui in m_deviceUis.ToArray())
                {
                    if (string.Compare(ui.LinkName, device.LinkName, true, CultureInfo.InvariantCulture) == 0)
                    {
                        ui.Close();
                        m_deviceUis.Remove(ui);
                    }
                }
            }
        }

        #endregion
    }
}
