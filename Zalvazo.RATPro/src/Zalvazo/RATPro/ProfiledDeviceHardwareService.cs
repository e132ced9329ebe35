/*
 * Keeps at most one HID profile device open for the hardware service base. Initialize listens for
 * arrivals and removals, then either opens the device named on the command line or enumerates the
 * devices already present. While no device is held, it adopts an arriving device that matches Vid,
 * Pid and interface 1. A removal with the same link name clears it. SaveToDevice sends the save
 * command to whatever device is held.
 */
using System;
using Zalvazo.Branding.Mainstream;
using Zalvazo.Branding.Mainstream.Services.Hardware;
using Zalvazo.Devices;
using ProfileDevice = Zalvazo.Devices.ProfileDevice;

namespace Zalvazo.RATPro
{
    public class ProfiledDeviceHardwareService : HardwareServiceBase<ProfileDevice>, IDisposable
    {
        private DeviceList m_deviceList;
        private bool m_disposed;

        public ProfiledDeviceHardwareService()
        {
            m_disposed = false;
        }

        /// <summary>
        /// Vid and Pid are compared in Event_OnDeviceAdded, so they must be set before Initialize
        /// reports any devices.
        /// </summary>
        public ushort Vid { get; set; }
        public ushort Pid { get; set; }

        public override void Initialize()
        {
            // listen for device changes
            m_deviceList = new DeviceList(HidDevice.InterfaceGuid);
            m_deviceList.OnDeviceAdded += Event_OnDeviceAdded;
            m_deviceList.OnDeviceRemoved += Event_OnDeviceRemoved;
            m_deviceList.StartListen();
            
            // If we have a valid command line, then find and open the device from that.
            if (!String.IsNullOrEmpty(STCommandLineArgs.LinkName))
            {
                // A link name on the command line opens that device directly, without the Vid, Pid
                // or interface checks.
                Device = new ProfileDevice(STCommandLineArgs.LinkName);
            }
            // Else, We need to enumerate the devices manually
            else
            {
                m_deviceList.EnumerateExistingDevices();
            }
        }

        public override void Uninitialize()
        {
            m_deviceList.OnDeviceAdded -= Event_OnDeviceAdded;
            m_deviceList.OnDeviceRemoved -= Event_OnDeviceRemoved;
            m_deviceList.Dispose();
            Device = null;
        }

        public override int SaveToDevice()
        {
            if (Device == null)
            {
                return -1;
            }
            // Returns -1 with no device. Otherwise it returns the SetFeature result for a two-byte
            // report holding the command report id and the save command.
            return Device.SetFeature(new byte[] { RatProInterface.REPORT_COMMAND, RatProInterface.COMMAND_SAVE });
        }

        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            // The flag is set first, so a second Dispose returns at once. Unlike Uninitialize,
            // this also stops listening.
            m_disposed = true;

            Device = null;
            if (m_deviceList != null)
            {
                m_deviceList.StopListen();
                m_deviceList.OnDeviceAdded -= Event_OnDeviceAdded;
                m_deviceList.OnDeviceRemoved -= Event_OnDeviceRemoved;
                m_deviceList.Dispose();
            }
        }

        private void Event_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            // Only one device is held: arrivals are ignored while one is open.
            if (Device != null)
            {
                return;
            }

            // Only interface 1 of the matching device is opened.
            if (e.Device.Vid == Vid &&
                e.Device.Pid == Pid &&
                e.Device.Interface == 1)
            {
                try
                {
                    Device = new ProfileDevice(e.Device.LinkName);
                }
                catch (Exception exp)
                {
                    // On failure Device stays null, so a later matching arrival tries again.
                    MessageBox.Show("Error", string.Format("Error loading device: {0}", exp.ToString()));
                }
            }
        }

        private void Event_OnDeviceRemoved(object sender, DeviceChangeEventArgs deviceChangeEventArgs)
        {
            if (Device == null)
            {
                return;
            }
            // Link names are compared case-insensitively with the invariant culture; other
            // removals leave Device as it is.
            if (String.Compare(deviceChangeEventArgs.Device.LinkName, Device.LinkName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                Device = null;
            }
        }
    }
}
