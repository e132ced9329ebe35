using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Gives each HID device handed to it one tray entry (FightDeviceUi), and closes the entry
    /// when the device goes.
    /// </summary>
    public class FightDeviceProfiler : IPlugin, IHidDeviceAware
    {
        private Icon m_icon;
        private bool m_running = false;
        private List<FightDeviceUi> m_deviceUis = new List<FightDeviceUi>();

        public FightDeviceProfiler(Icon icon)
        {
            m_icon = icon;
        }

        #region IPlugin Implementation

        public void Start()
        {
            lock (m_deviceUis)
            {
                m_running = true;
                foreach (FightDeviceUi ui in m_deviceUis)
                {
                    ui.Start();
                }
            }
        }

        public void Stop()
        {
            lock (m_deviceUis)
            {
                foreach (FightDeviceUi ui in m_deviceUis)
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

        #region IHidDeviceAware Implementation

        public void AddDevice(HidDevice device)
        {
            FightDeviceUi ui = new FightDeviceUi(device, m_icon);
            lock (m_deviceUis)
            {
                m_deviceUis.Add(ui);
                if (m_running)
                {
                    ui.Start();
                }
            }
        }

        public void RemoveDevice(HidDevice device)
        {
            lock (m_deviceUis)
            {
                foreach (FightDeviceUi ui in m_deviceUis.ToArray())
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
