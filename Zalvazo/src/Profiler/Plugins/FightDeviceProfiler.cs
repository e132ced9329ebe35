using System.Drawing;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Gives each HID device handed to it one tray entry (FightDeviceUi), and closes the entry
    /// when the device goes.
    /// </summary>
    public class FightDeviceProfiler : DeviceUiPlugin<HidDevice>, IHidDeviceAware
    {
        private Icon m_icon;

        public FightDeviceProfiler(Icon icon)
        {
            m_icon = icon;
        }

        protected override ProfilerUi CreateUi(HidDevice device)
        {
            return new FightDeviceUi(device, m_icon);
        }
    }
}
