using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    /// <summary>
    /// The report lengths and usage of a HID collection (HIDP_CAPS).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct HidCapabilities
    {
        public ushort Usage;
        public ushort UsagePage;
        public ushort InputReportByteLength;
        public ushort OutputReportByteLength;
        public ushort FeatureReportByteLength;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
        public ushort[] Reserved;
        public ushort NumberLinkCollectionNodes;
        public ushort NumberInputButtonCaps;
        public ushort NumberInputValueCaps;
        public ushort NumberInputDataIndices;
        public ushort NumberOutputButtonCaps;
        public ushort NumberOutputValueCaps;
        public ushort NumberOutputDataIndices;
        public ushort NumberFeatureButtonCaps;
        public ushort NumberFeatureValueCaps;
        public ushort NumberFeatureDataIndices;
    }

    /// <summary>
    /// A HID collection: product string, report lengths and feature reports. The feature-report
    /// members open their own short-lived handle, so they work without Open.
    /// </summary>
    public class HidDevice : Device
    {
        private HidCapabilities? m_capabilities;
        private string m_friendlyName;

        public HidDevice(string linkName) : base(linkName)
        {
        }

        /// <summary>
        /// The HID device interface class (GUID_DEVINTERFACE_HID); callers filter by Vid/Pid.
        /// </summary>
        public static Guid InterfaceGuid
        {
            get { return new Guid("4D1E55B2-F16F-11CF-88CB-001111000030"); }
        }

        /// <summary>
        /// The product string, or the link name when the device gives none.
        /// </summary>
        public virtual string FriendlyName
        {
            get
            {
                if (m_friendlyName == null)
                {
                    // Access 0 is enough for the strings, even when another program holds the device.
                    using (SafeFileHandle handle = CreateHandle(0, false))
                    {
                        byte[] buffer = new byte[256];
                        if (handle != null && NativeMethods.Hid.HidD_GetProductString(handle, buffer, buffer.Length))
                        {
                            m_friendlyName = Helpers.RemoveNulls(Encoding.Unicode.GetString(buffer));
                        }
                    }
                    if (string.IsNullOrEmpty(m_friendlyName))
                    {
                        m_friendlyName = LinkName;
                    }
                }
                return m_friendlyName;
            }
        }

        /// <summary>
        /// The report lengths (HidP_GetCaps); all zero when the device can't be read.
        /// </summary>
        public virtual HidCapabilities Capabilities
        {
            get
            {
                if (!m_capabilities.HasValue)
                {
                    HidCapabilities caps = new HidCapabilities();
                    using (SafeFileHandle handle = CreateHandle(0, false))
                    {
                        IntPtr preparsed;
                        if (handle != null && NativeMethods.Hid.HidD_GetPreparsedData(handle, out preparsed))
                        {
                            if (NativeMethods.Hid.HidP_GetCaps(preparsed, out caps) != NativeMethods.Hid.HIDP_STATUS_SUCCESS)
                            {
                                caps = new HidCapabilities();
                            }
                            NativeMethods.Hid.HidD_FreePreparsedData(preparsed);
                            m_capabilities = caps;
                        }
                    }
                    return caps;
                }
                return m_capabilities.Value;
            }
        }

        /// <summary>
        /// Sends a feature report (byte 0 = report id); a shorter array is zero-padded to the
        /// report length, as hid.dll wants. Returns 0 on success, else the Win32 error.
        /// </summary>
        public virtual int SetFeature(byte[] data)
        {
            int length = Capabilities.FeatureReportByteLength;
            if (data.Length < length)
            {
                byte[] report = new byte[length];
                Array.Copy(data, report, data.Length);
                data = report;
            }
            return FeatureTransfer(data, false);
        }

        /// <summary>
        /// Fills data with the feature report named by data[0]. Returns 0 on success, else the
        /// Win32 error.
        /// </summary>
        public virtual int GetFeature(ref byte[] data)
        {
            return FeatureTransfer(data, true);
        }

        internal override void PR(string msg)
        {
            Device.PR("HidDevice: ", msg);
        }

        private int FeatureTransfer(byte[] data, bool get)
        {
            using (SafeFileHandle handle = CreateHandle(NativeMethods.Kernel32.GENERIC_READ | NativeMethods.Kernel32.GENERIC_WRITE, false))
            {
                if (handle == null)
                {
                    return LastError != 0 ? LastError : -1;
                }
                bool ok = get
                    ? NativeMethods.Hid.HidD_GetFeature(handle, data, data.Length)
                    : NativeMethods.Hid.HidD_SetFeature(handle, data, data.Length);
                if (ok)
                {
                    return 0;
                }
                LastError = Marshal.GetLastWin32Error();
                return LastError != 0 ? LastError : -1;
            }
        }
    }
}
