using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    /// <summary>
    /// A device of this maker: USB vendor requests on the control pipe (through WinUSB), the IDs
    /// from the device descriptor, and the question which interfaces the same device offers.
    /// </summary>
    public class ZalvazoDevice : HidDevice
    {
        /// <summary>bmRequestType of a vendor request to the device (host to device).</summary>
        private const byte RequestTypeVendorOut = 0x40;
        /// <summary>bmRequestType of a vendor request from the device (device to host).</summary>
        private const byte RequestTypeVendorIn = 0xC0;
        /// <summary>bmRequestType and bRequest of the standard GET_DESCRIPTOR request.</summary>
        private const byte RequestTypeStandardIn = 0x80;
        private const byte GetDescriptorRequest = 6;
        /// <summary>wValue of the device descriptor: type 1, index 0; 18 bytes, idVendor at 8, idProduct at 10.</summary>
        private const ushort DeviceDescriptorValue = 0x0100;
        private const int DeviceDescriptorLength = 18;

        public ZalvazoDevice(string linkName) : base(linkName)
        {
        }

        /// <summary>
        /// The vendor id the device reports in its device descriptor, or 0.
        /// </summary>
        public virtual ushort GetVidFromDeviceMemory()
        {
            byte[] descriptor = new byte[DeviceDescriptorLength];
            if (!ControlTransfer(RequestTypeStandardIn, GetDescriptorRequest, DeviceDescriptorValue, 0, descriptor))
            {
                return 0;
            }
            return (ushort)(descriptor[8] | (descriptor[9] << 8));
        }

        /// <summary>
        /// The product id the device reports in its device descriptor, or 0.
        /// </summary>
        public virtual ushort GetPidFromDeviceMemory()
        {
            byte[] descriptor = new byte[DeviceDescriptorLength];
            if (!ControlTransfer(RequestTypeStandardIn, GetDescriptorRequest, DeviceDescriptorValue, 0, descriptor))
            {
                return 0;
            }
            return (ushort)(descriptor[10] | (descriptor[11] << 8));
        }

        /// <summary>
        /// True when the same physical device (the part of the link name between the bus name
        /// and the class GUID) also offers the given interface class.
        /// </summary>
        public virtual bool SupportsInterface(Guid interfaceGuid)
        {
            string me = InstancePart(LinkName);
            foreach (string link in DeviceList.GetDeviceLinks(interfaceGuid))
            {
                if (string.Compare(InstancePart(link), me, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends a vendor request without data.
        /// </summary>
        protected virtual bool VendorCommandOut(byte request, ushort value, ushort index)
        {
            return ControlTransfer(RequestTypeVendorOut, request, value, index, new byte[0]);
        }

        /// <summary>
        /// Sends a vendor request and reads response.Length bytes into response.
        /// </summary>
        protected virtual bool VendorCommandIn(byte request, ushort value, ushort index, byte[] response)
        {
            return ControlTransfer(RequestTypeVendorIn, request, value, index, response);
        }

        internal override void PR(string msg)
        {
            Device.PR("ZalvazoDevice: ", msg);
        }

        /// <summary>
        /// One control transfer on a WinUSB handle of its own.
        /// </summary>
        private bool ControlTransfer(byte requestType, byte request, ushort value, ushort index, byte[] buffer)
        {
            using (SafeFileHandle handle = CreateHandle(NativeMethods.Kernel32.GENERIC_READ | NativeMethods.Kernel32.GENERIC_WRITE, true))
            {
                if (handle == null)
                {
                    return false;
                }
                IntPtr winUsb = IntPtr.Zero;
                if (!NativeMethods.WinUSB.WinUsb_Initialize(handle, ref winUsb))
                {
                    LastError = Marshal.GetLastWin32Error();
                    PR("ControlTransfer: WinUsb_Initialize failed: ErrorNo: " + LastError);
                    return false;
                }
                try
                {
                    NativeMethods.WinUSB.WINUSB_SETUP_PACKET setup = new NativeMethods.WinUSB.WINUSB_SETUP_PACKET();
                    setup.RequestType = requestType;
                    setup.Request = request;
                    setup.Value = value;
                    setup.Index = index;
                    setup.Length = (ushort)buffer.Length;
                    uint transferred;
                    if (!NativeMethods.WinUSB.WinUsb_ControlTransfer(winUsb, setup, buffer, (uint)buffer.Length, out transferred, IntPtr.Zero))
                    {
                        LastError = Marshal.GetLastWin32Error();
                        PR("ControlTransfer: failed: ErrorNo: " + LastError);
                        return false;
                    }
                    return true;
                }
                finally
                {
                    NativeMethods.WinUSB.WinUsb_Free(winUsb);
                }
            }
        }

        /// <summary>
        /// <c>\\?\usb#vid_0738&amp;pid_8250#5&amp;1a2b#{guid}</c> → <c>usb#vid_0738&amp;pid_8250#5&amp;1a2b</c>.
        /// </summary>
        private static string InstancePart(string linkName)
        {
            string link = linkName ?? string.Empty;
            if (link.StartsWith(@"\\?\", StringComparison.Ordinal))
            {
                link = link.Substring(4);
            }
            int guidStart = link.LastIndexOf("#{", StringComparison.Ordinal);
            return guidStart >= 0 ? link.Substring(0, guidStart) : link;
        }
    }
}
