using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    /// <summary>
    /// A device interface named by its link name (the path SetupAPI and the arrival notifications
    /// give). The IDs are parsed from the link name, so nothing is opened until Open is called.
    /// </summary>
    public class Device : IDisposable
    {
        #region Fields

        private readonly string m_linkName;
        private readonly ushort m_vid;
        private readonly ushort m_pid;
        private readonly int m_interface;
        private readonly int m_interfaceColumn;
        private readonly Guid m_linkGuid;
        private SafeFileHandle m_deviceHandle;
        private SafeFileHandle m_deviceHandleAsync;

        #endregion

        #region Construction

        /// <summary>
        /// Parses the link name, e.g. <c>\\?\hid#vid_0738&amp;pid_8250&amp;mi_01&amp;col01#…#{guid}</c>.
        /// </summary>
        public Device(string linkName)
        {
            m_linkName = linkName;
            m_vid = (ushort)ParseHex(linkName, @"vid[_&]([0-9a-f]+)", 0);
            m_pid = (ushort)ParseHex(linkName, @"pid[_&]([0-9a-f]+)", 0);
            m_interface = ParseHex(linkName, @"&mi_([0-9a-f]+)", -1);
            m_interfaceColumn = ParseHex(linkName, @"&col([0-9a-f]+)", -1);
            m_linkGuid = GetTransportGuid(linkName);
            ReadTimeout = 1000;
            WriteTimeout = 1000;
        }

        #endregion

        #region Properties

        public string LinkName
        {
            get { return m_linkName; }
        }

        /// <summary>USB vendor id from <c>vid_</c> (0 when the link name has none).</summary>
        public ushort Vid
        {
            get { return m_vid; }
        }

        /// <summary>USB product id from <c>pid_</c> (0 when the link name has none).</summary>
        public ushort Pid
        {
            get { return m_pid; }
        }

        /// <summary>USB interface number from <c>mi_</c>, or -1 for a single-interface device.</summary>
        public int Interface
        {
            get { return m_interface; }
        }

        /// <summary>HID top-level collection from <c>col</c>, or -1 when the interface has only one.</summary>
        public int InterfaceColumn
        {
            get { return m_interfaceColumn; }
        }

        /// <summary>The transport GUID of the link name (e.g. a Bluetooth service), or Guid.Empty.</summary>
        public Guid LinkGuid
        {
            get { return m_linkGuid; }
        }

        private const int ERROR_CALL_NOT_IMPLEMENTED = 120;

        /// <summary>The Win32 error of the last failed call.</summary>
        public int LastError { get; protected set; }

        /// <summary>Milliseconds a timed Read waits.</summary>
        public int ReadTimeout { get; set; }

        /// <summary>Milliseconds a timed Write waits.</summary>
        public int WriteTimeout { get; set; }

        /// <summary>The handle opened by Open(false), or null.</summary>
        public SafeFileHandle DeviceHandle
        {
            get { return m_deviceHandle; }
        }

        /// <summary>The overlapped handle opened by Open(true), or null.</summary>
        public SafeFileHandle DeviceHandleAsync
        {
            get { return m_deviceHandleAsync; }
        }

        protected bool IsDisposed { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the GUID that follows the bus name (<c>hid#{guid}_…</c>), as Bluetooth HID link
        /// names carry it, or Guid.Empty.
        /// </summary>
        public static Guid GetTransportGuid(string linkName)
        {
            string[] parts = (linkName ?? string.Empty).Split('#');
            if (parts.Length > 2 && parts[1].StartsWith("{", StringComparison.Ordinal))
            {
                int end = parts[1].IndexOf('}');
                Guid guid;
                if (end > 0 && Guid.TryParse(parts[1].Substring(0, end + 1), out guid))
                {
                    return guid;
                }
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Opens a read/write handle: an overlapped one (DeviceHandleAsync) when async is true,
        /// else a blocking one (DeviceHandle). When either handle is open it is kept and no
        /// second one is opened: a WinUSB device takes one handle at a time.
        /// </summary>
        public virtual bool Open(bool async)
        {
            foreach (SafeFileHandle open in new[] { m_deviceHandleAsync, m_deviceHandle })
            {
                if (open != null && !open.IsInvalid && !open.IsClosed)
                {
                    return true;
                }
            }
            SafeFileHandle handle = CreateHandle(NativeMethods.Kernel32.GENERIC_READ | NativeMethods.Kernel32.GENERIC_WRITE, async);
            if (handle == null)
            {
                return false;
            }
            if (async)
            {
                m_deviceHandleAsync = handle;
            }
            else
            {
                m_deviceHandle = handle;
            }
            return true;
        }

        /// <summary>
        /// Closes both handles.
        /// </summary>
        public virtual void Close()
        {
            if (m_deviceHandleAsync != null)
            {
                m_deviceHandleAsync.Dispose();
                m_deviceHandleAsync = null;
            }
            if (m_deviceHandle != null)
            {
                m_deviceHandle.Dispose();
                m_deviceHandle = null;
            }
        }

        /// <summary>
        /// Reads one report. On the overlapped handle a timed read gives up after ReadTimeout ms
        /// (LastError = WAIT_TIMEOUT); on the blocking handle the call waits for the device.
        /// </summary>
        public virtual bool Read(byte[] data, out int bytesRead, bool useTimeout)
        {
            return Transfer(true, data, 0, data.Length, useTimeout ? ReadTimeout : Timeout.Infinite, out bytesRead);
        }

        /// <summary>
        /// Writes length bytes from data[index]. On the overlapped handle a timed write gives up
        /// after WriteTimeout ms.
        /// </summary>
        public virtual bool Write(byte[] data, int index, int length, bool useTimeout, out int bytesWritten)
        {
            return Transfer(false, data, index, length, useTimeout ? WriteTimeout : Timeout.Infinite, out bytesWritten);
        }

        /// <summary>
        /// Writes the whole buffer.
        /// </summary>
        public bool Write(byte[] data, bool useTimeout, out int bytesWritten)
        {
            return Write(data, 0, data.Length, useTimeout, out bytesWritten);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the handles once; later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            if (disposing)
            {
                Close();
            }
            IsDisposed = true;
        }

        /// <summary>
        /// Opens a new handle to the link name with the given access, or returns null and sets
        /// LastError.
        /// </summary>
        internal SafeFileHandle CreateHandle(uint access, bool async)
        {
            SafeFileHandle handle;
            try
            {
                handle = NativeMethods.Kernel32.CreateFile(m_linkName, access,
                    NativeMethods.Kernel32.FILE_SHARE_READ | NativeMethods.Kernel32.FILE_SHARE_WRITE, IntPtr.Zero,
                    NativeMethods.Kernel32.OPEN_EXISTING, async ? NativeMethods.Kernel32.FILE_FLAG_OVERLAPPED : 0, IntPtr.Zero);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // A host without kernel32 has no device to open.
                LastError = ERROR_CALL_NOT_IMPLEMENTED;
                return null;
            }
            if (handle.IsInvalid)
            {
                LastError = Marshal.GetLastWin32Error();
                PR("CreateHandle failed: ErrorNo: " + LastError);
                handle.Dispose();
                return null;
            }
            return handle;
        }

        /// <summary>
        /// Logging hook; subclasses prefix their name and hand on to PR(prefix, msg).
        /// </summary>
        internal virtual void PR(string msg)
        {
            PR("Device: ", msg);
        }

        internal static void PR(string prefix, string msg)
        {
            System.Diagnostics.Debug.WriteLine(prefix + msg);
        }

        #endregion

        #region Helpers

        private static int ParseHex(string linkName, string pattern, int absent)
        {
            Match match = Regex.Match(linkName ?? string.Empty, pattern, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return absent;
            }
            string digits = match.Groups[1].Value;
            // Bluetooth link names carry a source prefix (vid&0002046d): the id is the last 4 digits.
            if (digits.Length > 4)
            {
                digits = digits.Substring(digits.Length - 4);
            }
            return int.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// One ReadFile/WriteFile: overlapped with a wait of timeout ms on DeviceHandleAsync,
        /// else blocking on DeviceHandle.
        /// </summary>
        private unsafe bool Transfer(bool read, byte[] data, int index, int length, int timeout, out int transferred)
        {
            transferred = 0;
            uint count = 0;
            bool async = m_deviceHandleAsync != null && !m_deviceHandleAsync.IsClosed;
            SafeFileHandle handle = async ? m_deviceHandleAsync : m_deviceHandle;
            if (handle == null || handle.IsClosed)
            {
                LastError = 6; // ERROR_INVALID_HANDLE
                return false;
            }
            bool result;
            fixed (byte* buffer = data)
            {
                if (!async)
                {
                    result = read
                        ? NativeMethods.Kernel32.ReadFile(handle, buffer + index, (uint)length, out count, null)
                        : NativeMethods.Kernel32.WriteFile(handle, buffer + index, (uint)length, out count, null);
                    if (!result)
                    {
                        LastError = Marshal.GetLastWin32Error();
                    }
                    transferred = (int)count;
                    return result;
                }

                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    NativeOverlapped overlapped = new NativeOverlapped();
                    overlapped.EventHandle = done.SafeWaitHandle.DangerousGetHandle();
                    result = read
                        ? NativeMethods.Kernel32.ReadFile(handle, buffer + index, (uint)length, out count, &overlapped)
                        : NativeMethods.Kernel32.WriteFile(handle, buffer + index, (uint)length, out count, &overlapped);
                    if (!result)
                    {
                        LastError = Marshal.GetLastWin32Error();
                        if (LastError != NativeMethods.Kernel32.ERROR_IO_PENDING)
                        {
                            return false;
                        }
                        if (!done.WaitOne(timeout))
                        {
                            // The buffer stays pinned until the cancelled transfer has ended.
                            NativeMethods.Kernel32.CancelIo(handle);
                            NativeMethods.Kernel32.GetOverlappedResult(handle, ref overlapped, out count, true);
                            LastError = NativeMethods.Kernel32.WAIT_TIMEOUT;
                            return false;
                        }
                    }
                    result = NativeMethods.Kernel32.GetOverlappedResult(handle, ref overlapped, out count, true);
                    if (!result)
                    {
                        LastError = Marshal.GetLastWin32Error();
                    }
                    transferred = (int)count;
                    return result;
                }
            }
        }

        #endregion
    }
}
