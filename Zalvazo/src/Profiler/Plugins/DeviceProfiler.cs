using System.Drawing;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Gives each Toronto device handed to it one tray entry (DeviceUi), and closes the entry when
    /// the device goes. The control has already filtered the devices by alias.
    /// </summary>
    public class DeviceProfiler : DeviceUiPlugin<TorontoDevice>, ITorontoDeviceAware
    {
        private string m_deviceName;
        private Icon m_unprofiledIcon;
        private Icon m_profiledIcon;
        private string m_userInterface;
        private string m_profileDirectory;

        public DeviceProfiler(string deviceName, Icon unprofiledIcon, Icon profiledIcon, string userInterface, string profileDirectory)
        {
            m_deviceName = deviceName;
            m_unprofiledIcon = unprofiledIcon;
            m_profiledIcon = profiledIcon;
            m_userInterface = userInterface;
            m_profileDirectory = profileDirectory;
        }

        protected override ProfilerUi CreateUi(TorontoDevice device)
        {
            return new DeviceUi(m_deviceName, device, m_profileDirectory, m_unprofiledIcon, m_profiledIcon, m_userInterface);
        }
    }
}
