/*
 * Keeps one ProfilerUi per device in a list that also serves as the lock for every member, so
 * Start, Stop, AddDevice and RemoveDevice never interleave. m_running records whether the plugin
 * is started, and AddDevice reads it to start a new entry at once. Pause and Resume are plain Stop
 * and Start. RemoveDevice matches entries to a device by LinkName, ignoring case.
 */
using System.Collections.Generic;
using System.Globalization;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
    /// <summary>
    /// Gives each device handed to it one tray entry, made by CreateUi, and closes the entry when
    /// the device goes. Entries run while the plugin runs.
    /// </summary>
    public abstract class DeviceUiPlugin<TDevice> : IPlugin where TDevice : HidDevice
    {
        private bool m_running = false;
        private List<ProfilerUi> m_deviceUis = new List<ProfilerUi>();

        /// <summary>
        /// The tray entry of one device.
        /// </summary>
        protected abstract ProfilerUi CreateUi(TDevice device);

        #region IPlugin Implementation

        public void Start()
        {
            lock (m_deviceUis)
            {
                m_running = true;
                foreach (ProfilerUi ui in m_deviceUis)
                {
                    ui.Start();
                }
            }
        }

        public void Stop()
        {
            lock (m_deviceUis)
            {
                foreach (ProfilerUi ui in m_deviceUis)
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

        #region Devices

        public void AddDevice(TDevice device)
        {
            // CreateUi runs before the lock is taken, so a slow subclass does not block Start or
            // Stop; the entry only joins the list inside the lock.
            ProfilerUi ui = CreateUi(device);
            lock (m_deviceUis)
            {
                m_deviceUis.Add(ui);
                if (m_running)
                {
                    ui.Start();
                }
            }
        }

        public void RemoveDevice(TDevice device)
        {
            lock (m_deviceUis)
            {
                // Loops over a copy so Remove can change the list mid-loop; every entry with the
                // device's link is closed, and a device with no entry is a no-op.
                foreach (ProfilerUi ui in m_deviceUis.ToArray())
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
