using System;
using System.Drawing;
using System.Windows.Forms;
using Zalvazo.Devices;
using Zalvazo.Profiler;


namespace Zalvazo.StoredProfiler.Plugins.Profiler
{  

    /// <summary>
    /// a device UI for stored devices (a device that isn't connected)
    /// </summary>
    class StoredDeviceUi : ProfilerUi, IDisposable
    {
        private HidDevice m_device;
        private string m_userInterface;
        private HidDeviceReader m_deviceReader;
        #region Properties

        /// <summary>
        /// Internal device object.  This is the device that is created and associated
        /// with this UI when it detects a removal of an attached device.
        /// </summary>
        public HidDevice Device
        {
            get { return m_device;  }
            private set
            {
                //set into the private member to prevent recursion setting  //kind o hackage but should work
                this.m_device = value; 
                // Dispose any existing reader before opening one for the new value, so this UI
                // holds at most one reader. Assigning null only closes the reader.
                if (this.m_deviceReader!=null)
                {
                    m_deviceReader.Dispose();
                    this.m_deviceReader = null;
                }
                if (this.Device != null)
                {
                //try a reader just to wake the sucker up
                    try
                    {
                        // Failures are swallowed so that a device that can't be opened still
                        // yields a usable UI, and the constructor doesn't throw.
                        m_deviceReader = new HidDeviceReader(Device.LinkName);
                         
                        // A reader whose thread won't start is released, so a non-null
                        // m_deviceReader always has a running read thread.
                        if (m_deviceReader.StartReadThread() == false)
                        {
                            m_deviceReader.Dispose();
                            m_deviceReader = null;
                        }
                    }
                    catch
                    { }

                }
            }
        }

        private bool IsDisposed { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// device must not be null, because its LinkName is read in the base call.
        /// </summary>
        public StoredDeviceUi(string deviceName, HidDevice device, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface)
            : base(deviceName, device.LinkName, profileDirectory, unprofiledIcon, profiledIcon, userInterface)
        {
            Device = device;
            m_userInterface = userInterface;
            // Falls back to the device's own friendly name when no display name is given.
            if (String.IsNullOrEmpty(deviceName))
            {
                DisplayName = device.FriendlyName;
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Overrides of ProfilerUi

        ///no-op because no device to call it on
        public override void ClearProfile()
        {
        }

        /// <returns>
        /// null because no device to call it on
        /// </returns>
        public override string CurrentProfile()
        {
            return null;
        }

        /// <returns>
        /// false because no device to call it on
        /// </returns>
        public override bool IsProfileActive()
        {
            return false;
        }

        ///no-op because no device to call it on
        public override void SetProfile(string profile)
        {
        }

        public override void Close()
        {
            base.Close();
            if (Device != null)
            {
                Device.Dispose();
                // Assigning through the setter also disposes the reader opened for this device.
                Device = null;
            }
        }

        protected override void StartUiProcess()
        {
            // The link name follows "-l" directly, with no space. This needs Device to be
            // non-null, so it isn't valid after Close.
            System.Diagnostics.Process.Start(m_userInterface, " -l" + Device.LinkName);
        }
        #endregion

        #region Helper Functions

        private void Dispose(bool disposing)
        {
            // Repeated calls return early, so Dispose can be called more than once.
            if (IsDisposed) return;
            // Disposing without Close releases the same: the entry, the device and its reader.
            Close();
            IsDisposed = true;
        }
        #endregion
    }
}
