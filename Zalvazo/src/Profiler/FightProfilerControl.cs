/*
 * Tracks connected HID devices and hands them to the plugins that implement IHidDeviceAware. Start
 * starts or resumes the plugins through the base class, then enumerates the HID interface and
 * listens for changes. Each arrival that passes the validity delegate is opened as a new
 * HidDevice, kept in m_deviceList and given to every aware plugin. A removal matches link names
 * without regard to case, then disposes the device and drops it from the list and from the
 * plugins.
 */
using System.Collections.Generic;
using Zalvazo.Devices;
using Zalvazo.Profiler.Plugins;

namespace Zalvazo.Profiler
{
    public class FightProfilerControl : ProfilerControlBase
    {

        #region Declarations

        /// <summary>
        /// The base constructor does not store this delegate, so it is kept here for the arrival
        /// check.
        /// </summary>
        ProfilerControlBase.IsDeviceValidDelegate m_isDeviceValid = null;
        List<HidDevice> m_deviceList = new List<HidDevice>();
        #endregion

        #region Constructors

        public FightProfilerControl(ProfilerControlBase.IsDeviceValidDelegate isValid)
            : base(isValid)
        {
            m_isDeviceValid = isValid;
        }

        #endregion

        #region Public Methods

        public override void Start()
        {
            base.Start();
            // Plugins are started before enumeration begins, so devices already present reach
            // plugins that are running.
            StartDeviceEnumeration(HidDevice.InterfaceGuid);
        }

        #endregion
        
        #region Event Handlers

        protected override void Event_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            base.Event_OnDeviceAdded(sender, e);

            try
            {
                // Any exception thrown while checking, opening or adding the device is swallowed
                // by the empty catch below.
                if (m_isDeviceValid(e.Device))
                {
                    HidDevice device = new HidDevice(e.Device.LinkName);
                    m_deviceList.Add(device);
                    AddDeviceToPlugins(device);
                }
            }
            catch { }
        }

        protected override void Event_OnDeviceRemoved(object sender, DeviceChangeEventArgs e)
        {
            base.Event_OnDeviceRemoved(sender, e);

            // The loop runs over a copy because matching devices are removed from m_deviceList
            // inside it.
            foreach (HidDevice device in new List<HidDevice>(m_deviceList))
            {
                // The comparison ignores case under the invariant culture, so link names "ABC" and
                // "abc" match.
                if (string.Compare(e.Device.LinkName, device.LinkName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    device.Dispose();
                    m_deviceList.Remove(device);
                    RemoveDeviceFromPlugins(device);
                }
            }
 
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only plugins that implement IHidDeviceAware receive the device; the others are skipped.
        /// </summary>
        void AddDeviceToPlugins(HidDevice device)
        {
            foreach (IPlugin plugIn in Plugins)
            {
                if (plugIn is IHidDeviceAware)
                {
                    (plugIn as IHidDeviceAware).AddDevice(device);
                }
            }
        }

        void RemoveDeviceFromPlugins(HidDevice device)
        {
            foreach (IPlugin plugIn in Plugins)
            {
                if (plugIn is IHidDeviceAware)
                {
                    (plugIn as IHidDeviceAware).RemoveDevice(device);
                }
            }
        }
        #endregion

    }
}
