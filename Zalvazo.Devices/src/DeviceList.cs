/*
 * Tracks the device interfaces of one class GUID. GetDeviceLinks walks SetupAPI for the interfaces
 * present now, and a hidden message-only window receives WM_DEVICECHANGE notifications for later
 * arrivals and removals. Both paths end in FireDeviceChange, which wraps the link name in a new
 * Device and raises OnDeviceAdded or OnDeviceRemoved. StartListen creates the window and then
 * registers for notifications; StopListen undoes both in reverse order, and Dispose calls
 * StopListen. Window messages are handled on the thread that created the window, so the change
 * events are raised on that thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Zalvazo.Devices
{
    /// <summary>
    /// The devices of one interface class: those present (SetupAPI) and, while listening,
    /// arrivals and removals (WM_DEVICECHANGE on a hidden message window).
    /// </summary>
    public class DeviceList : IDisposable
    {
        #region Fields

        /// <summary>
        /// The class GUID serves both the SetupAPI enumeration and the notification filter.
        /// </summary>
        private readonly Guid m_interfaceGuid;
        /// <summary>
        /// Non-null exactly while listening. StartListen checks it to avoid a second window and a
        /// second registration.
        /// </summary>
        private MessageWindow m_window;
        /// <summary>
        /// The handle from RegisterDeviceNotification. It stays IntPtr.Zero when registration
        /// fails, and StopListen then skips the unregister call.
        /// </summary>
        private IntPtr m_notificationHandle = IntPtr.Zero;

        #endregion

        public DeviceList(Guid interfaceGuid)
        {
            m_interfaceGuid = interfaceGuid;
        }

        #region Events

        public event EventHandler<DeviceChangeEventArgs> OnDeviceAdded;
        public event EventHandler<DeviceChangeEventArgs> OnDeviceRemoved;

        #endregion

        #region Methods

        /// <summary>
        /// Raises OnDeviceAdded for each device of the class present now.
        /// </summary>
        public void EnumerateExistingDevices()
        {
            // GetDeviceLinks returns the complete list before any event is raised, so handlers
            // only run after the SetupAPI info set has been destroyed.
            foreach (string link in GetDeviceLinks(m_interfaceGuid))
            {
                FireDeviceChange(link, true);
            }
        }

        /// <summary>
        /// Registers for arrival and removal notifications. Call it on a thread that pumps
        /// messages (the UI thread).
        /// </summary>
        public void StartListen()
        {
            // A second call while already listening does nothing.
            if (m_window != null)
            {
                return;
            }
            // The window must exist before registering, because its handle is the recipient of the
            // notifications.
            m_window = new MessageWindow();
            m_window.MessageReceived += Event_Window_MessageReceived;

            NativeMethods.User32.DEV_BROADCAST_DEVICEINTERFACE filter = new NativeMethods.User32.DEV_BROADCAST_DEVICEINTERFACE();
            // dbcc_size is the marshalled size of the struct, which includes the one-short
            // dbcc_name field.
            filter.dbcc_size = Marshal.SizeOf(filter);
            filter.dbcc_devicetype = NativeMethods.User32.DBT_DEVTYP_DEVICEINTERFACE;
            filter.dbcc_classguid = m_interfaceGuid;
            // DEVICE_NOTIFY_WINDOW_HANDLE means the recipient is a window handle, so notifications
            // arrive as WM_DEVICECHANGE in m_window's WndProc.
            m_notificationHandle = NativeMethods.User32.RegisterDeviceNotification(m_window.Handle, ref filter,
                NativeMethods.User32.DEVICE_NOTIFY_WINDOW_HANDLE);
            // On failure the error code is logged and the window is kept. StopListen still
            // destroys it.
            if (m_notificationHandle == IntPtr.Zero)
            {
                Device.PR("DeviceList: ", "RegisterDeviceNotification failed: ErrorNo: " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Ends the notifications and destroys the message window.
        /// </summary>
        public void StopListen()
        {
            // Each step is guarded, so StopListen can run twice, before StartListen, or after a
            // failed registration. The notification is ended before the window it targets is
            // destroyed.
            if (m_notificationHandle != IntPtr.Zero)
            {
                NativeMethods.User32.UnregisterDeviceNotification(m_notificationHandle);
                m_notificationHandle = IntPtr.Zero;
            }
            if (m_window != null)
            {
                // The handler is detached before DestroyHandle, so messages sent during
                // destruction do not reach Event_Window_MessageReceived.
                m_window.MessageReceived -= Event_Window_MessageReceived;
                m_window.DestroyHandle();
                m_window = null;
            }
        }

        public void Dispose()
        {
            StopListen();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The link names of the present devices of an interface class.
        /// </summary>
        internal static List<string> GetDeviceLinks(Guid interfaceGuid)
        {
            List<string> links = new List<string>();
            // DIGCF_PRESENT limits the set to devices connected now. DIGCF_DEVICEINTERFACE makes
            // SetupAPI read the GUID as an interface class.
            IntPtr infoSet = NativeMethods.SetupApi.SetupDiGetClassDevs(ref interfaceGuid, IntPtr.Zero, IntPtr.Zero,
                NativeMethods.SetupApi.DIGCF_PRESENT | NativeMethods.SetupApi.DIGCF_DEVICEINTERFACE);
            // A value of -1 (INVALID_HANDLE_VALUE) means the info set could not be built. An empty
            // list is returned and no error is raised.
            if (infoSet == new IntPtr(-1))
            {
                return links;
            }
            try
            {
                NativeMethods.SetupApi.SP_DEVICE_INTERFACE_DATA data = new NativeMethods.SetupApi.SP_DEVICE_INTERFACE_DATA();
                data.cbSize = Marshal.SizeOf(data);
                // The member index climbs from 0 until SetupDiEnumDeviceInterfaces returns false.
                // That ends the loop both past the last interface and on any other error.
                for (int i = 0; NativeMethods.SetupApi.SetupDiEnumDeviceInterfaces(infoSet, IntPtr.Zero, ref interfaceGuid, i, ref data); i++)
                {
                    int size;
                    // This first call passes no buffer and only writes the needed byte count into
                    // size. Its false return is expected and ignored.
                    NativeMethods.SetupApi.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, IntPtr.Zero, 0, out size, IntPtr.Zero);
                    IntPtr detail = Marshal.AllocHGlobal(size);
                    try
                    {
                        // cbSize of SP_DEVICE_INTERFACE_DETAIL_DATA_W: 8 on 64-bit, 6 on 32-bit.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                        // The second call fills the buffer. The cbSize written above is the fixed
                        // size of the struct header, not the buffer length, which is passed
                        // separately as size.
                        if (NativeMethods.SetupApi.SetupDiGetDeviceInterfaceDetail(infoSet, ref data, detail, size, out size, IntPtr.Zero))
                        {
                            // DevicePath follows the 4-byte cbSize, so the link name is read at
                            // detail + 4 as a null-terminated UTF-16 string.
                            links.Add(Marshal.PtrToStringUni(detail + 4));
                        }
                    }
                    finally
                    {
                        // The buffer is freed for every interface, whether or not the detail call
                        // succeeded.
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                // The info set is destroyed even if an exception leaves the loop.
                NativeMethods.SetupApi.SetupDiDestroyDeviceInfoList(infoSet);
            }
            return links;
        }

        #endregion

        #region Helpers

        private void Event_Window_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            Message message = e.Message;
            // wParam holds the DBT_ event code. It is only used once the Msg check below has
            // passed.
            int change = message.WParam.ToInt32();
            // Only arrivals and completed removals that carry a broadcast header in lParam go on.
            // Other WM_DEVICECHANGE codes, such as removal queries, and every other message are
            // dropped.
            if (message.Msg != NativeMethods.User32.WM_DEVICECHANGE || message.LParam == IntPtr.Zero ||
                (change != NativeMethods.User32.DBT_DEVICEARRIVAL && change != NativeMethods.User32.DBT_DEVICEREMOVECOMPLETE))
            {
                return;
            }
            // Offset 4 is dbcc_devicetype, which follows the 4-byte dbcc_size. Other broadcast
            // types carry no interface name.
            if (Marshal.ReadInt32(message.LParam, 4) != NativeMethods.User32.DBT_DEVTYP_DEVICEINTERFACE)
            {
                return;
            }
            // The interface's link name is read from DBCC_NAME_OFFSET up to its null terminator.
            string link = Marshal.PtrToStringUni(message.LParam + NativeMethods.User32.DBCC_NAME_OFFSET);
            FireDeviceChange(link, change == NativeMethods.User32.DBT_DEVICEARRIVAL);
        }

        private void FireDeviceChange(string link, bool added)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            EventHandler<DeviceChangeEventArgs> handler = added ? OnDeviceAdded : OnDeviceRemoved;
            if (handler != null)
            {
                // Every event gets a new Device built from the link name. No list of devices is
                // kept, so a removal matches an earlier arrival only through its link.
                handler(this, new DeviceChangeEventArgs(new Device(link), added));
            }
        }

        /// <summary>
        /// A hidden message-only window that hands each message on as MessageReceived.
        /// </summary>
        private class MessageWindow : NativeWindow
        {
            /// <summary>HWND_MESSAGE: the parent of message-only windows.</summary>
            private static readonly IntPtr HwndMessage = new IntPtr(-3);

            /// <summary>
            /// With HWND_MESSAGE as the parent, CreateHandle builds a message-only window. Such a
            /// window is invisible and gets no broadcast messages, so device notifications reach it
            /// only through RegisterDeviceNotification.
            /// </summary>
            public MessageWindow()
            {
                CreateParams cp = new CreateParams();
                cp.Parent = HwndMessage;
                CreateHandle(cp);
            }

            public event EventHandler<MessageReceivedEventArgs> MessageReceived;

            /// <summary>
            /// Every message is handed on, not only WM_DEVICECHANGE, and the listener does the
            /// filtering. base.WndProc then does the default processing.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
                if (handler != null)
                {
                    handler(this, new MessageReceivedEventArgs(m));
                }
                base.WndProc(ref m);
            }
        }

        #endregion
    }
}
