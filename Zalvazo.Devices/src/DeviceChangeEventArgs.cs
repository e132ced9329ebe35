using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Provides data for the DeviceChangeEvent.
    /// </summary>
    public class DeviceChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are set only in the constructor and exposed read-only, so the args cannot
        /// change after the event is raised.
        /// </summary>
        private Device m_device;
        private bool m_added;

        /// <summary>
        /// Initializes a new instance of the <see cref="Zalvazo.Devices.DeviceChangeEventArgs"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="added">if set to <c>true</c> [added].</param>
        public DeviceChangeEventArgs(Device device, bool added)
        {
            m_device = device;
            // True for a device arrival, false for a removal.
            m_added = added;
        }

        /// <summary>
        /// Gets the device.
        /// </summary>
        /// <value>The device.</value>
        public Device Device
        {
            get { return m_device; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Zalvazo.Devices.DeviceChangeEventArgs"/> is added.
        /// </summary>
        /// <value><c>true</c> if added; otherwise, <c>false</c>.</value>
        public bool Added
        {
            get { return m_added; }
        }
    }
}
