/*
 * Declares the P/Invoke signatures, constants and structures that the device classes use, in one
 * nested class per DLL: kernel32 for opening handles and overlapped file I/O, hid.dll for HID
 * queries and feature reports, setupapi for enumeration, user32 for change notifications, and
 * winusb for pipe and control transfers. Every import sets SetLastError, so
 * Marshal.GetLastWin32Error gives the failure code right after a false or zero return. The
 * structures use sequential layout, so their fields marshal in declaration order. The unsafe read
 * and write overloads take raw buffer and NativeOverlapped pointers, so callers must keep both
 * fixed and alive until the operation completes.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Zalvazo.Devices
{
    /// <summary>
    /// The Windows API calls of the device classes, grouped by the DLL that exports them.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// kernel32.dll: device handles and (overlapped) file I/O.
        /// </summary>
        internal static class Kernel32
        {
            /// <summary>
            /// Access rights for CreateFile's desiredAccess. Combine them with | for read/write
            /// access.
            /// </summary>
            internal const uint GENERIC_READ = 0x80000000;
            internal const uint GENERIC_WRITE = 0x40000000;
            /// <summary>
            /// Share flags let other handles open the same device while this one is open.
            /// </summary>
            internal const uint FILE_SHARE_READ = 0x00000001;
            internal const uint FILE_SHARE_WRITE = 0x00000002;
            /// <summary>
            /// OPEN_EXISTING makes CreateFile fail unless the path already exists, so a device path
            /// is only ever opened, never created.
            /// </summary>
            internal const uint OPEN_EXISTING = 3;
            /// <summary>
            /// On a handle opened with this flag, ReadFile and WriteFile can return at once while
            /// the transfer continues. The value equals GENERIC_WRITE, but it belongs in
            /// flagsAndAttributes, not desiredAccess.
            /// </summary>
            internal const uint FILE_FLAG_OVERLAPPED = 0x40000000;
            /// <summary>
            /// The last error after a false return from an overlapped read or write. It means the
            /// I/O was queued, not that it failed.
            /// </summary>
            internal const int ERROR_IO_PENDING = 997;
            /// <summary>
            /// A wait result meaning the timeout elapsed before the object was signalled.
            /// </summary>
            internal const int WAIT_TIMEOUT = 258;

            /// <summary>
            /// On failure the returned SafeFileHandle reports IsInvalid. CharSet.Unicode binds
            /// CreateFileW, so device link names pass as UTF-16.
            /// </summary>
            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
                IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

            /// <summary>
            /// For overlapped I/O, numberOfBytesRead is not the final count. Take the count from
            /// GetOverlappedResult.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern unsafe bool ReadFile(SafeFileHandle file, byte* buffer, uint numberOfBytesToRead,
                out uint numberOfBytesRead, NativeOverlapped* overlapped);

            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern unsafe bool WriteFile(SafeFileHandle file, byte* buffer, uint numberOfBytesToWrite,
                out uint numberOfBytesWritten, NativeOverlapped* overlapped);

            /// <summary>
            /// Cancels the pending I/O that the calling thread issued on the handle.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool CancelIo(SafeFileHandle file);

            /// <summary>
            /// With wait set to true the call blocks until the operation ends. With false it
            /// returns at once and fails with ERROR_IO_INCOMPLETE while the operation is still
            /// pending.
            /// </summary>
            [DllImport("kernel32.dll", SetLastError = true)]
            internal static extern bool GetOverlappedResult(SafeFileHandle file, ref NativeOverlapped overlapped,
                out uint numberOfBytesTransferred, bool wait);
        }

        /// <summary>
        /// hid.dll: attributes, capabilities, strings and feature reports of HID collections.
        /// </summary>
        internal static class Hid
        {
            /// <summary>
            /// HidP_ functions return a status code rather than a bool. Only this value means
            /// success.
            /// </summary>
            internal const int HIDP_STATUS_SUCCESS = 0x00110000;

            /// <summary>
            /// The first byte of reportBuffer is the report ID and must be set before the call.
            /// reportBufferLength counts that byte.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_GetFeature(SafeFileHandle device, byte[] reportBuffer, int reportBufferLength);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_SetFeature(SafeFileHandle device, byte[] reportBuffer, int reportBufferLength);

            /// <summary>
            /// Fills buffer with a null-terminated UTF-16 string. bufferLength is in bytes.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_GetProductString(SafeFileHandle device, byte[] buffer, int bufferLength);

            /// <summary>
            /// The preparsed data is allocated by hid.dll. Release it with HidD_FreePreparsedData
            /// after HidP_GetCaps has read it.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_GetPreparsedData(SafeFileHandle device, out IntPtr preparsedData);

            [DllImport("hid.dll", SetLastError = true)]
            internal static extern bool HidD_FreePreparsedData(IntPtr preparsedData);

            /// <summary>
            /// Compare the return value with HIDP_STATUS_SUCCESS. Only then does capabilities hold
            /// valid data, such as the report lengths.
            /// </summary>
            [DllImport("hid.dll", SetLastError = true)]
            internal static extern int HidP_GetCaps(IntPtr preparsedData, out HidCapabilities capabilities);
        }

        /// <summary>
        /// setupapi.dll: enumeration of the device interfaces of a class.
        /// </summary>
        internal static class SetupApi
        {
            /// <summary>
            /// DIGCF_PRESENT limits the set to connected devices. DIGCF_DEVICEINTERFACE makes the
            /// GUID an interface class rather than a setup class.
            /// </summary>
            internal const uint DIGCF_PRESENT = 0x02;
            internal const uint DIGCF_DEVICEINTERFACE = 0x10;
            /// <summary>
            /// The last error when SetupDiEnumDeviceInterfaces is asked for an index past the last
            /// member.
            /// </summary>
            internal const int ERROR_NO_MORE_ITEMS = 259;

            /// <summary>
            /// Set cbSize to Marshal.SizeOf of this struct before the first enumeration call.
            /// Reserved is pointer-sized, so the size differs between 32-bit and 64-bit processes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct SP_DEVICE_INTERFACE_DATA
            {
                internal int cbSize;
                internal Guid InterfaceClassGuid;
                internal int Flags;
                internal IntPtr Reserved;
            }

            /// <summary>
            /// Returns -1 (INVALID_HANDLE_VALUE) on failure. A valid info set must be released with
            /// SetupDiDestroyDeviceInfoList.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr SetupDiGetClassDevs(ref Guid classGuid, IntPtr enumerator, IntPtr parent, uint flags);

            [DllImport("setupapi.dll", SetLastError = true)]
            internal static extern bool SetupDiEnumDeviceInterfaces(IntPtr deviceInfoSet, IntPtr deviceInfoData,
                ref Guid interfaceClassGuid, int memberIndex, ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData);

            /// <summary>
            /// Called twice. The first call passes a null buffer to learn requiredSize. The second
            /// passes a buffer of that size whose first field, the detail struct's cbSize, the
            /// caller has already written.
            /// </summary>
            [DllImport("setupapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr deviceInfoSet,
                ref SP_DEVICE_INTERFACE_DATA deviceInterfaceData, IntPtr deviceInterfaceDetailData,
                int deviceInterfaceDetailDataSize, out int requiredSize, IntPtr deviceInfoData);

            [DllImport("setupapi.dll", SetLastError = true)]
            internal static extern bool SetupDiDestroyDeviceInfoList(IntPtr deviceInfoSet);
        }

        /// <summary>
        /// user32.dll: arrival and removal notifications for a device interface class.
        /// </summary>
        internal static class User32
        {
            /// <summary>
            /// In this message, wParam carries the DBT_ event code and lParam points to a broadcast
            /// header.
            /// </summary>
            internal const int WM_DEVICECHANGE = 0x0219;
            /// <summary>
            /// DBT_DEVICEARRIVAL and DBT_DEVICEREMOVECOMPLETE are the two codes that DeviceList
            /// turns into added and removed events.
            /// </summary>
            internal const int DBT_DEVICEARRIVAL = 0x8000;
            internal const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
            /// <summary>
            /// The dbcc_devicetype value for device interface broadcasts. It is written into the
            /// filter and also checked in incoming headers.
            /// </summary>
            internal const int DBT_DEVTYP_DEVICEINTERFACE = 5;
            /// <summary>
            /// Tells RegisterDeviceNotification that the recipient is a window handle.
            /// </summary>
            internal const int DEVICE_NOTIFY_WINDOW_HANDLE = 0;
            /// <summary>Offset of dbcc_name: the 12-byte header and the 16-byte class GUID.</summary>
            internal const int DBCC_NAME_OFFSET = 28;

            /// <summary>
            /// dbcc_name is a single short, the first character of a name of variable length, so
            /// incoming names are read at DBCC_NAME_OFFSET rather than through this struct. As a
            /// filter, the struct only needs its size, type and GUID.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct DEV_BROADCAST_DEVICEINTERFACE
            {
                internal int dbcc_size;
                internal int dbcc_devicetype;
                internal int dbcc_reserved;
                internal Guid dbcc_classguid;
                internal short dbcc_name;
            }

            /// <summary>
            /// Returns IntPtr.Zero on failure. A non-zero handle must later be passed to
            /// UnregisterDeviceNotification.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            internal static extern IntPtr RegisterDeviceNotification(IntPtr recipient,
                ref DEV_BROADCAST_DEVICEINTERFACE notificationFilter, int flags);

            [DllImport("user32.dll", SetLastError = true)]
            internal static extern bool UnregisterDeviceNotification(IntPtr handle);
        }

        /// <summary>
        /// winusb.dll: pipes and control transfers of devices bound to WinUSB.
        /// </summary>
        internal static class WinUSB
        {
            /// <summary>
            /// The values count up from 0 in the native order: Control 0, Isochronous 1, Bulk 2,
            /// Interrupt 3.
            /// </summary>
            internal enum USBD_PIPE_TYPE
            {
                UsbdPipeTypeControl,
                UsbdPipeTypeIsochronous,
                UsbdPipeTypeBulk,
                UsbdPipeTypeInterrupt,
            }

            /// <summary>
            /// Policy codes for WinUsb_SetPipePolicy. Each policy takes either a one-byte bool or a
            /// 4-byte uint, which is why there are two overloads below.
            /// </summary>
            internal enum POLICY_TYPE : uint
            {
                SHORT_PACKET_TERMINATE = 1,
                AUTO_CLEAR_STALL = 2,
                PIPE_TRANSFER_TIMEOUT = 3,
                IGNORE_SHORT_PACKETS = 4,
                ALLOW_PARTIAL_READS = 5,
                AUTO_FLUSH = 6,
                RAW_IO = 7,
            }

            /// <summary>
            /// Nine one-byte fields, the standard USB interface descriptor in wire order.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct USB_INTERFACE_DESCRIPTOR
            {
                internal byte Length;
                internal byte DescriptorType;
                internal byte InterfaceNumber;
                internal byte AlternateSetting;
                internal byte NumEndpoints;
                internal byte InterfaceClass;
                internal byte InterfaceSubClass;
                internal byte InterfaceProtocol;
                internal byte Interface;
            }

            /// <summary>
            /// Filled by WinUsb_QueryPipe. The high bit of PipeId gives the endpoint direction:
            /// 0x80 set means IN.
            /// </summary>
            [StructLayout(LayoutKind.Sequential)]
            internal struct WINUSB_PIPE_INFORMATION
            {
                internal USBD_PIPE_TYPE PipeType;
                internal byte PipeId;
                internal ushort MaximumPacketSize;
                internal byte Interval;
            }

            /// <summary>
            /// Pack = 1 keeps the 8-byte setup packet free of padding: 1 + 1 + 2 + 2 + 2 bytes.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, Pack = 1)]
            internal struct WINUSB_SETUP_PACKET
            {
                internal byte RequestType;
                internal byte Request;
                internal ushort Value;
                internal ushort Index;
                internal ushort Length;
            }

            /// <summary>
            /// interfaceHandle receives the WinUSB handle for the device's first interface. Release
            /// it with WinUsb_Free.
            /// </summary>
            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_Initialize(SafeFileHandle deviceHandle, ref IntPtr interfaceHandle);

            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_Free(IntPtr interfaceHandle);

            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_QueryInterfaceSettings(IntPtr interfaceHandle, byte alternateInterfaceNumber,
                ref USB_INTERFACE_DESCRIPTOR usbAltInterfaceDescriptor);

            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_QueryPipe(IntPtr interfaceHandle, byte alternateInterfaceNumber,
                byte pipeIndex, ref WINUSB_PIPE_INFORMATION pipeInformation);

            /// <summary>
            /// The overload for on/off policies. U1 marshals the bool as one byte, so valueLength
            /// should be 1.
            /// </summary>
            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_SetPipePolicy(IntPtr interfaceHandle, byte pipeId, POLICY_TYPE policyType,
                uint valueLength, [MarshalAs(UnmanagedType.U1)] ref bool value);

            /// <summary>
            /// The overload for numeric policies such as PIPE_TRANSFER_TIMEOUT, whose value is in
            /// milliseconds. valueLength is 4.
            /// </summary>
            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_SetPipePolicy(IntPtr interfaceHandle, byte pipeId, POLICY_TYPE policyType,
                uint valueLength, ref uint value);

            /// <summary>
            /// With an overlapped pointer the call can return false with last error
            /// ERROR_IO_PENDING. Finish the transfer with WinUsb_GetOverlappedResult.
            /// </summary>
            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern unsafe bool WinUsb_ReadPipe(IntPtr interfaceHandle, byte pipeId, byte* buffer,
                uint bufferLength, out uint lengthTransferred, NativeOverlapped* overlapped);

            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern unsafe bool WinUsb_WritePipe(IntPtr interfaceHandle, byte pipeId, byte* buffer,
                uint bufferLength, out uint lengthTransferred, NativeOverlapped* overlapped);

            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_GetOverlappedResult(IntPtr interfaceHandle, ref NativeOverlapped overlapped,
                out uint numberOfBytesTransferred, bool wait);

            /// <summary>
            /// The setup packet is passed by value, as the native function takes it. With
            /// IntPtr.Zero as overlapped, the call blocks until the transfer ends.
            /// </summary>
            [DllImport("winusb.dll", SetLastError = true)]
            internal static extern bool WinUsb_ControlTransfer(IntPtr interfaceHandle, WINUSB_SETUP_PACKET setupPacket,
                byte[] buffer, uint bufferLength, out uint lengthTransferred, IntPtr overlapped);
        }
    }
}
