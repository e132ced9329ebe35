/*
 * Presents one HID device in the profiler UI. The constructor keeps the device, shows its friendly
 * name and starts a HidDeviceReader read thread on the device's link name. Close closes the base
 * UI and then disposes, which disposes the device and stops the reader thread. The IsDisposed flag
 * makes that cleanup run once, however often Close or Dispose is called.
 */
using System;
using Zalvazo.Devices;
using System.Drawing;
using System.Timers;

namespace Zalvazo.Profiler
{
    internal sealed class FightDeviceUi : ProfilerUi, IDisposable
    {
        #region Declarations
        HidDeviceReader m_hidReader;

        #endregion

        #region Constructors
        public FightDeviceUi(HidDevice device, Icon icon)
            : base(string.Empty, device.LinkName, string.Empty, icon, icon, string.Empty)
        {
            Device = device;
            DisplayName = device.FriendlyName;
            m_hidReader = new HidDeviceReader(device.LinkName);
            // The read thread runs from construction until Dispose stops it.
            m_hidReader.StartReadThread();
        }
        #endregion

        #region Public Methods

        public override void Close()
        {
            base.Close();
            this.Dispose();
        }

        /// <summary>
        /// The explorer context menu is rebuilt while holding a lock on the menu, so that no other
        /// thread holding the same lock can use it during the rebuild.
        /// </summary>
        public override void UpdateTheContextMenuProfileList()
        {
            try
            {
                // Locking ContextMenu throws ArgumentNullException when the menu is null; that
                // case is handled by closing this UI.
                lock (ContextMenu)
                {
                    ResetExplorerContextMenu();
                }
            }
            catch (ArgumentNullException)
            {
                Close();
            }
        }
        #endregion

        #region IDisposable Methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        #endregion

        /// <summary>
        /// Nothing is started here, because the reader thread is already running from the
        /// constructor.
        /// </summary>
        protected override void StartUiProcess()
        {
        }

        #region Virtual Methods

        void Dispose(bool disposing)
        {
            // A second call returns at once, so Device.Dispose and StopReadThread are each called
            // at most once.
            if (IsDisposed)
            {
                return;
            }

            if (Device != null)
            {
                Device.Dispose();
            }

            if (m_hidReader != null)
            {
                m_hidReader.StopReadThread();
            }
            // The flag is set only after both the device and the reader have been handled.
            IsDisposed = true;
        }

        #endregion        

        #region Private Properties
        bool IsDisposed
        {
            get;
            set;
        }

        public HidDevice Device
        {
            get;
            private set;
        }

        #endregion

    }
}
