/*
 * Wraps a device opened through the base Device class in a WinUSB interface handle, finds its bulk
 * and interrupt pipes, and reads or writes them either synchronously or as overlapped transfers
 * bounded by a timeout. Open must succeed before Read or Write, since both use the WinUSB handle
 * and the pipe ids that InitializeDevice stores. Timed transfers wait on a completion event
 * together with an abort event and cancel on abort or timeout, waiting for the transfer to end
 * before the pinned buffer is released. Close frees the WinUSB handle after letting any pending
 * read finish, and Dispose calls Close once.
 */
using System;

using Microsoft.Win32.SafeHandles;
using System.Threading;

namespace Zalvazo.Devices.WinUSB
{
    public class WinUSBDevice : Zalvazo.Devices.Device, IDisposable
    {
        public static readonly Guid UsbDeviceGuid = new Guid("{A5DCBF10-6530-11D2-901F-00C04FB951ED}");
        /// <summary>
        /// Default for PipeTimeout, in milliseconds: it becomes each pipe's transfer timeout and
        /// bounds how long Close waits for a pending read.
        /// </summary>
        private const uint DEFAULT_PIPE_TIMEOUT = 4000;

        /// <summary>
        /// WinUSB interface handle; zero means not open, which IsOpen tests and Close restores
        /// after freeing.
        /// </summary>
        private IntPtr m_handle = System.IntPtr.Zero;
        /// <summary>
        /// Receives the bulk and interrupt pipe ids found by InitializeDevice; Read and Write pick
        /// their pipe from here.
        /// </summary>
        private DeviceInfo m_deviceInfo = new DeviceInfo();

        /// <summary>
        /// Signalling either event ends a timed Read or Write wait early and cancels that transfer;
        /// being auto-reset, each signal releases one wait.
        /// </summary>
        private AutoResetEvent m_abortRead = new AutoResetEvent(false);
        private AutoResetEvent m_abortWrite = new AutoResetEvent(false);

        // Indicates if a read is pending
        private ManualResetEvent m_pendingRead = new ManualResetEvent(false);
        /// <summary>
        /// Set while Read runs; Close checks it to decide whether to cancel I/O and wait on
        /// m_pendingRead, which Read resets on entry and sets on exit.
        /// </summary>
        private bool m_isReadPending = false;

        public WinUSBDevice(string linkName) : base(linkName)
        {
            PipeTimeout = DEFAULT_PIPE_TIMEOUT;
        }

        #region Public

        public uint PipeTimeout { get; set; }
        public bool IsOpen
        {
            get { return m_handle != System.IntPtr.Zero; }
        }

        protected bool IsDisposed { get; set; }

        /// <summary>
        /// Releases the handle via Dispose(true) and suppresses finalization; after the first call
        /// IsDisposed makes later calls do nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        #region Functions

        /// <summary>
        /// Opens device and gets the WinUSB handle of the device specified by the FileHandle.
        /// </summary>
        public virtual bool Open()
        {
            bool bResult = false;

            // The base device is opened in asynchronous mode because the overlapped transfers in
            // Read and Write go through DeviceHandleAsync; only then is the WinUSB handle created
            // on it.
            if (base.Open(true))
            {
                // Fills m_handle and m_deviceInfo; a false result leaves the base device open, and
                // m_handle may already be set if WinUsb_Initialize succeeded before a later step
                // failed.
                bResult = InitializeDevice(DeviceHandleAsync, ref m_handle, ref m_deviceInfo, PipeTimeout);
            }

            return bResult;
        }

        // WinUSB device must be opened ASYNC
        public override bool Open(bool async)
        {
            // Only asynchronous opening is allowed; Open(true) simply forwards to Open().
            if (async == false)
            {
                throw new System.InvalidOperationException("WinUSB devices can only be opened asyncronusly. Please used the Open() function.");
            }
            return Open();
        }

        /// <summary>
        /// Releases WinUSB handle and closes the device and pipes.
        /// </summary>
        public override void Close()
        {
            if (m_handle != System.IntPtr.Zero)
            {
                // A read in progress is cancelled and given up to PipeTimeout milliseconds to
                // signal m_pendingRead, so the handle is not freed under an active transfer.
                if (m_isReadPending)
                {
                    if (DeviceHandleAsync.IsClosed == false)
                    {
                        NativeMethods.Kernel32.CancelIo(DeviceHandleAsync);
                    }
                    m_pendingRead.WaitOne((int)PipeTimeout);
                }

                // A failed WinUsb_Free is only logged; the handle is cleared and the base device
                // closed regardless.
                if (!NativeMethods.WinUSB.WinUsb_Free(m_handle))
                {
                    PR("Close: WinUsb_Free failed: ErrorNo: " + base.LastError);
                }
                m_handle = System.IntPtr.Zero;
            }

            base.Close();
        }

        public override bool Read(byte[] data, out int bytesRecieved, bool useTimeout)
        {
            // Reads that name no pipe type use the bulk in pipe.
            return Read(data, out bytesRecieved, useTimeout, PipeType.Bulk);
        }

        public bool Read(byte[] data, out int bytesRecieved, bool useTimeout, PipeType type)
        {
            bool bResult = false;
            bytesRecieved = 0;

            uint recievedBytes = 0;
            unsafe
            {
                // The buffer stays pinned for the whole transfer, including any cancellation wait,
                // because the driver writes into it by address.
                fixed (byte* lpBuffer = data)
                {
                    m_pendingRead.Reset();
                    m_isReadPending = true;

                    byte inPipeID = m_deviceInfo.BulkInPipe;
                    // Interrupt selects the interrupt in pipe; any other value reads from the bulk
                    // in pipe.
                    if (type == PipeType.Interrupt)
                    {
                        inPipeID = m_deviceInfo.InterruptInPipe;
                    }

                    // Timed reads are issued as overlapped I/O that signals a local event, then
                    // waited on for ReadTimeout together with m_abortRead.
                    if (useTimeout)
                    {
                        uint ignored;
                        NativeOverlapped lpOverlapped = new NativeOverlapped();
                        {
                            lpOverlapped = new NativeOverlapped();
                            ManualResetEvent done = new ManualResetEvent(false);
                            lpOverlapped.EventHandle = done.SafeWaitHandle.DangerousGetHandle();

                            // The immediate result is not checked; success, failure or
                            // cancellation is learnt from the wait and the overlapped result
                            // below.
                            NativeMethods.WinUSB.WinUsb_ReadPipe(m_handle, inPipeID, lpBuffer, (UInt32)(data.Length), out ignored, &lpOverlapped);

                            switch (WaitHandle.WaitAny(new WaitHandle[] { done, m_abortRead }, ReadTimeout))
                            {
                                case 0:
                                    // The done event is already signalled, so this returns at once
                                    // with the number of bytes read.
                                    if (NativeMethods.WinUSB.WinUsb_GetOverlappedResult(m_handle, ref lpOverlapped, out recievedBytes, true) == true)
                                    {
                                        bResult = true;
                                    }
                                    else
                                    {
                                        PR("Read: Failed NativeMethods.GetOverlappedResult: ErrorNo: " + base.LastError);
                                    }
                                    break;
                                case 1:
                                    if (DeviceHandleAsync != null && !DeviceHandleAsync.IsClosed)
                                    {
                                        // CancelIo cancels only I/O issued by the calling thread
                                        // on this handle. The wait lets the cancelled transfer
                                        // end before the buffer and OVERLAPPED go away.
                                        NativeMethods.Kernel32.CancelIo(DeviceHandleAsync);
                                        NativeMethods.WinUSB.WinUsb_GetOverlappedResult(m_handle, ref lpOverlapped, out recievedBytes, true);
                                    }
                                    // Abort and timeout both report failure with zero bytes,
                                    // whatever the cancelled transfer had already moved.
                                    bResult = false;
                                    recievedBytes = 0;
                                    break;
                                case WaitHandle.WaitTimeout:
                                    if (DeviceHandleAsync != null && !DeviceHandleAsync.IsClosed)
                                    {
                                        NativeMethods.Kernel32.CancelIo(DeviceHandleAsync);
                                        NativeMethods.WinUSB.WinUsb_GetOverlappedResult(m_handle, ref lpOverlapped, out recievedBytes, true);
                                    }
                                    bResult = false;
                                    recievedBytes = 0;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Without a timeout the read is issued with a null OVERLAPPED and its
                        // return value alone decides success.
                        if (NativeMethods.WinUSB.WinUsb_ReadPipe(m_handle, inPipeID, lpBuffer, (UInt32)(data.Length), out recievedBytes, null) == true)
                        {
                            bResult = true;
                        }
                    }
                }
            }

            // Runs on every path, so Close does not wait out the full timeout once a read has
            // ended.
            bytesRecieved = (int)recievedBytes;
            m_pendingRead.Set();
            m_isReadPending = false;

            return bResult;
        }

        public override bool Write(byte[] data, int index, int length, bool useTimeout, out int bytesWritten)
        {
            // Writes that name no pipe type use the bulk out pipe.
            return Write(data, index, length, useTimeout, out bytesWritten, PipeType.Bulk);
        }

        public bool Write(byte[] data, int index, int length, bool useTimeout, out int bytesWritten, PipeType type)
        {
            bool bResult = false;
            bytesWritten = 0;

            uint ignored;
            uint writtenBytes = 0;

            byte outPipeID = m_deviceInfo.BulkOutPipe;
            if (type == PipeType.Interrupt)
            {
                outPipeID = m_deviceInfo.InterruptOutPipe;
            }

            // Timed writes pin from data[index], so index must lie inside the array even when
            // length is zero; the wait lasts up to WriteTimeout and m_abortWrite ends it early.
            if (useTimeout)
            {
                ManualResetEvent done = new ManualResetEvent(false);
                NativeOverlapped lpOverlapped = new NativeOverlapped();
                lpOverlapped.EventHandle = done.SafeWaitHandle.DangerousGetHandle();

                int waitResult;
                unsafe
                {
                    fixed (byte* ptrBuffer = &data[index])
                    {
                        // The call's own result is ignored; the outcome comes from the wait and
                        // GetOverlappedResult.
                        NativeMethods.WinUSB.WinUsb_WritePipe(m_handle, outPipeID, ptrBuffer, (uint)length, out ignored, &lpOverlapped);
                        waitResult = WaitHandle.WaitAny(new WaitHandle[] { done, m_abortWrite }, WriteTimeout);

                        // An abort or timeout cancels the transfer and waits for it to end here,
                        // before the buffer is unpinned and the OVERLAPPED goes away.
                        if (waitResult != 0)
                        {
                            NativeMethods.Kernel32.CancelIo(DeviceHandleAsync);
                            NativeMethods.Kernel32.GetOverlappedResult(DeviceHandleAsync, ref lpOverlapped, out writtenBytes, true);
                        }
                    }
                }

                // After a signalled completion the overlapped result gives the byte count; abort
                // and timeout fall through with false and bytesWritten 0.
                switch (waitResult)
                {
                    case 0:
                        {
                            if (NativeMethods.Kernel32.GetOverlappedResult(DeviceHandleAsync, ref lpOverlapped, out writtenBytes, true) == false)
                            {
                                PR("Write: Failed NativeMethods.GetOverlappedResult: ErrorNo: " + base.LastError);
                            }
                            else
                            {
                                bytesWritten = (int)writtenBytes;
                                bResult = true;
                            }
                            break;
                        }

                    case 1:
                        break;
                    case WaitHandle.WaitTimeout:
                        break;
                }
            }
            else
            {
                unsafe
                {
                    fixed (byte* ptrBuffer = data)
                    {
                        // The untimed path offsets the pointer by index, treating a negative index
                        // as zero, and issues the write with a null OVERLAPPED.
                        if (NativeMethods.WinUSB.WinUsb_WritePipe(m_handle, outPipeID, ptrBuffer + (index > 0 ? index : 0), (uint)length, out writtenBytes, null) == false)
                        {
                            PR("Write Failed: ErrorNo: " + base.LastError + "\n");
                        }
                        else
                        {
                            bytesWritten = (int)writtenBytes;
                            bResult = true;
                        }
                    }
                }
            }
            return bResult;
        }

        /// <summary>
        /// Initializes the device for WinUSB access.
        /// </summary>
        /// <returns>
        /// success = True. Failed = False.
        /// </returns>
        public virtual bool InitializeDevice(SafeFileHandle deviceHandle, ref IntPtr winUsbHandle, ref DeviceInfo myDeviceInfo, uint pipeTimeout)
        {
            try
            {
                // Descriptor and pipe fields start at zero; the native queries fill them in.
                NativeMethods.WinUSB.USB_INTERFACE_DESCRIPTOR interfaceDescriptor = new NativeMethods.WinUSB.USB_INTERFACE_DESCRIPTOR();
                interfaceDescriptor.Length = new byte();
                interfaceDescriptor.DescriptorType = new byte();
                interfaceDescriptor.InterfaceNumber = new byte();
                interfaceDescriptor.AlternateSetting = new byte();
                interfaceDescriptor.NumEndpoints = new byte();
                interfaceDescriptor.InterfaceClass = new byte();
                interfaceDescriptor.InterfaceSubClass = new byte();
                interfaceDescriptor.InterfaceProtocol = new byte();
                interfaceDescriptor.Interface = new byte();

                NativeMethods.WinUSB.WINUSB_PIPE_INFORMATION pipeInformation = new NativeMethods.WinUSB.WINUSB_PIPE_INFORMATION();
                pipeInformation.PipeType = NativeMethods.WinUSB.USBD_PIPE_TYPE.UsbdPipeTypeControl;
                pipeInformation.PipeId = new byte();
                pipeInformation.MaximumPacketSize = new ushort();
                pipeInformation.Interval = new byte();

                // Creates the WinUSB handle on the asynchronous file handle, writing it straight
                // into the caller's reference.
                bool bResult = NativeMethods.WinUSB.WinUsb_Initialize(deviceHandle, ref winUsbHandle);
                if (bResult == true)
                {
                    // Queries alternate setting 0 of the interface to learn how many endpoints to
                    // walk.
                    bResult = NativeMethods.WinUSB.WinUsb_QueryInterfaceSettings(winUsbHandle, 0, ref interfaceDescriptor);
                    if (bResult == true)
                    {
                        // Visits indexes 0 to NumEndpoints-1; with zero endpoints the bound is -1
                        // as an int, so the loop body never runs.
                        for (int i = 0; i <= (interfaceDescriptor.NumEndpoints - 1); i++)
                        {
                            // Fills the shared pipeInformation for endpoint index i; the switch
                            // then files its id by type and direction.
                            NativeMethods.WinUSB.WinUsb_QueryPipe(winUsbHandle, 0, Convert.ToByte(i), ref pipeInformation);
                            // Pipe types other than bulk and interrupt match no case and are left
                            // unrecorded.
                            switch (pipeInformation.PipeType)
                            {
                                case NativeMethods.WinUSB.USBD_PIPE_TYPE.UsbdPipeTypeBulk:
                                    {
                                        // Bulk pipes are split by direction into BulkInPipe or
                                        // BulkOutPipe, then each gets short-packet ignoring turned
                                        // off and the given transfer timeout, which is set only if
                                        // the first policy call succeeded.
                                        if (UsbEndpointDirectionIn(pipeInformation.PipeId))
                                        {
                                            myDeviceInfo.BulkInPipe = pipeInformation.PipeId;

                                            bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.BulkInPipe, NativeMethods.WinUSB.POLICY_TYPE.IGNORE_SHORT_PACKETS, false);
                                            if (bResult)
                                            {
                                                bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.BulkInPipe, NativeMethods.WinUSB.POLICY_TYPE.PIPE_TRANSFER_TIMEOUT, pipeTimeout);
                                            }
                                        }
                                        else
                                        {
                                            myDeviceInfo.BulkOutPipe = pipeInformation.PipeId;
                                            bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.BulkOutPipe, NativeMethods.WinUSB.POLICY_TYPE.IGNORE_SHORT_PACKETS, false);
                                            if (bResult)
                                            {
                                                bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.BulkOutPipe, NativeMethods.WinUSB.POLICY_TYPE.PIPE_TRANSFER_TIMEOUT, pipeTimeout);
                                            }
                                        }

                                        break;
                                    }

                                case NativeMethods.WinUSB.USBD_PIPE_TYPE.UsbdPipeTypeInterrupt:
                                    {
                                        if (UsbEndpointDirectionIn(pipeInformation.PipeId))
                                        {
                                            // Interrupt pipes follow the same pattern, filling
                                            // InterruptInPipe or InterruptOutPipe.
                                            myDeviceInfo.InterruptInPipe = pipeInformation.PipeId;
                                            bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.InterruptInPipe, NativeMethods.WinUSB.POLICY_TYPE.IGNORE_SHORT_PACKETS, false);
                                            if (bResult)
                                            {
                                                bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.InterruptInPipe, NativeMethods.WinUSB.POLICY_TYPE.PIPE_TRANSFER_TIMEOUT, pipeTimeout);
                                            }
                                        }
                                        else
                                        {
                                            myDeviceInfo.InterruptOutPipe = pipeInformation.PipeId;
                                            bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.InterruptOutPipe, NativeMethods.WinUSB.POLICY_TYPE.IGNORE_SHORT_PACKETS, false);
                                            if (bResult)
                                            {
                                                bResult = SetPipePolicy(winUsbHandle, myDeviceInfo.InterruptOutPipe, NativeMethods.WinUSB.POLICY_TYPE.PIPE_TRANSFER_TIMEOUT, pipeTimeout);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
                // False as soon as WinUsb_Initialize or the interface query fails; otherwise the
                // value left by the pipe policy calls.
                return bResult;
            }
            catch (Exception ex)
            {
                // Logs through the empty PR and rethrows the original exception unchanged.
                PR("InitializeDevice: " + ex);
                throw;
            }
        }
        #endregion
        #endregion

        #region Protected

        /// <summary>
        /// Closes the device only on an explicit Dispose; either way the object is marked disposed
        /// so later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;

            if (disposing)
            {
                Close();
            }
            IsDisposed = true;
        }

        #endregion

        #region Functions

        /// <summary>
        /// Empty body, so messages passed here are discarded.
        /// </summary>
        static internal void PR(string message)
        {
        }

        /// <summary>
        /// The bool overload passes a 1-byte value and the uint overload a 4-byte value, the size
        /// WinUsb_SetPipePolicy needs for the value passed by reference.
        /// </summary>
        static bool SetPipePolicy(IntPtr winUsbHandle, byte pipeId, NativeMethods.WinUSB.POLICY_TYPE policyType, bool value)
        {
            try
            {
                return NativeMethods.WinUSB.WinUsb_SetPipePolicy(winUsbHandle, pipeId, policyType, 1, ref value);
            }
            catch (System.AccessViolationException)
            {
                // An access violation from the native call is reported as false instead of
                // propagating.
                return false;
            }
            catch (Exception ex)
            {
                PR("SetPipePolicy: " + ex);
                throw;
            }
        }

        static bool SetPipePolicy(IntPtr winUsbHandle, byte pipeId, NativeMethods.WinUSB.POLICY_TYPE policyType, uint value)
        {
            try
            {
                return NativeMethods.WinUSB.WinUsb_SetPipePolicy(winUsbHandle, pipeId, policyType, 4, ref value);

            }
            catch (System.AccessViolationException)
            {
                return false;
            }
            catch (Exception ex)
            {
                PR("SetPipePolicy: " + ex);
                throw;
            }

        }

        static bool UsbEndpointDirectionIn(int endpointAddress)
        {
            try
            {
                bool result = false;

                // Bit 7 of a USB endpoint address marks an IN endpoint: 0x81 is IN, 0x02 is OUT.
                if ((endpointAddress & 0X80) == 0X80)
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                PR("UsbEndpointDirectionIn: " + ex);
                throw;
            }
        }

        #endregion

        /// <summary>
        /// Chooses between the bulk and interrupt pipes recorded at initialization for Read and
        /// Write.
        /// </summary>
        public enum PipeType
        {
            Bulk,
            Interrupt,
        }
    }
}
