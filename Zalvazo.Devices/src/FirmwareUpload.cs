/*
 * Uploads firmware to a device and reports progress and outcome through events.
 * StartFirmwareUpload checks that the VID/PID in the firmware header matches the target. A
 * FirmwareFlammableDevice is asked to switch to burning mode, and the upload waits until a device
 * with the burning interface appears; a FirmwareBurningDevice is used at once. TryUpload then
 * checks the IDs read from the burning device's memory and starts a background thread that streams
 * the firmware. The fields hold the state of one upload, and the emit methods raise the events and
 * release the burning device when the upload ends.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Zalvazo.Helpers;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;
using Zalvazo.Devices.FirmwareUpdate._505F;

namespace Zalvazo.Devices
{
    public class FirmwareUpload
    {
        /// <summary>
        /// The device passed to StartFirmwareUpload; TryUpload compares its Vid and Pid when it is
        /// not itself the burning device.
        /// </summary>
        ZalvazoDevice m_device;
        /// <summary>
        /// Firmware text shared by every VID/PID check and by the upload thread; it is seekable
        /// once StartFirmwareUpload has stored it.
        /// </summary>
        StreamReader m_firmwareStream;
        Thread m_downloadThread;
        /// <summary>
        /// Device that receives the firmware: either the caller's burning device or one created
        /// when the burning interface appears. CloseBurnableDevice closes it and clears the field.
        /// </summary>
        FirmwareBurningDevice m_burningDevice;
        /// <summary>
        /// Watches for devices with the burning interface GUID; it is null on the direct
        /// burning-device path, so unregistering there does nothing.
        /// </summary>
        DeviceList m_burnableDevices;
        Threading m_threadHelper;

        public event EventHandler UploadComplete;
        public event EventHandler UploadFailed;
        public event EventHandler UploadStarted;
        public event EventHandler<ProgressInfoEventArgs> UploadProgress;

        public FirmwareUpload()
        {
            m_threadHelper = new Threading();
        }

        /// <summary>
        /// Wraps the stream in a StreamReader; the StreamReader overload copies a stream that
        /// cannot seek into memory.
        /// </summary>
        public bool StartFirmwareUpload(ZalvazoDevice device, Stream firmware)
        {
            return StartFirmwareUpload(device, new StreamReader(firmware));
        }

        public bool StartFirmwareUpload(ZalvazoDevice device, string firmwareFile)
        {
            return StartFirmwareUpload(device, new StreamReader(firmwareFile));
        }

        /// <summary>
        /// Returns false only for failures found before anything starts. On the flammable path,
        /// true means the switch was sent and the result arrives later through UploadComplete or
        /// UploadFailed. On the burning path, TryUpload may already have raised UploadFailed while
        /// true is still returned.
        /// </summary>
        public bool StartFirmwareUpload(ZalvazoDevice device, StreamReader firmware)
        {
            // A stream that cannot seek is read into memory, so each VID/PID check and the upload
            // start at the header line.
            if (!firmware.BaseStream.CanSeek)
                firmware = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(firmware.ReadToEnd())));

            m_device = device;
            m_firmwareStream = firmware;

            ////////////////////////////
            // do inital burn setup for firmware flammbale
            if (m_device is FirmwareFlammableDevice)
            {
                // The header is checked against the device's own Vid and Pid before it is asked to
                // switch.
                if(StreamValidForVidPid(firmware, m_device.Vid, m_device.Pid) == false)
                {
                    // this ain't good
                    PR("StartFirmwareUpload: tream not valid for vid: " + m_device.Vid.ToString("x", CultureInfo.InvariantCulture) + " pid: " + m_device.Pid.ToString("x", CultureInfo.InvariantCulture));
                    return false;
                }

                FirmwareFlammableDevice flam = m_device as FirmwareFlammableDevice;

                // Registering before the switch request means a burning device that appears while
                // the switch is in progress still raises OnDeviceAdded.
                m_burnableDevices = new DeviceList(FirmwareBurningDevice.InterfaceGuid);

                RegisterForBurnableDeviceEvents();

                // If the switch cannot be sent, the listener is detached so that no later arrival
                // starts an upload.
                if (flam.SwitchToFirmwareBurningDevice() == false)
                {
                    PR("StartFirmwareUpload: Sent SwitchToFirmwareBurnifngDevice: Fail");
                    UnregisterForBurnableDeviceEvents();
                    return false;
                }
                else
                    PR("StartFirmwareUpload: Sent SwitchToFirmwareBurningDevice: Success");
            }

            ////////////////////////////
            // do inital burn setup for burning device
            if (m_device is FirmwareBurningDevice)
            {

                // For a burning device the IDs are read from its memory, not taken from its Vid
                // and Pid properties.
                ushort burningDeviceVid = m_device.GetVidFromDeviceMemory();
                ushort burningDevicePid = m_device.GetPidFromDeviceMemory();

                if (StreamValidForVidPid(firmware, burningDeviceVid, burningDevicePid) == false)
                {
                    // this ain't good
                    PR("StartFirmwareUpload: File not valid for vid: " + m_device.Vid.ToString("x", CultureInfo.InvariantCulture) + " pid: " + m_device.Pid.ToString("x", CultureInfo.InvariantCulture));
                    return false;
                }

                // No device list is used on this path, so the unregister calls in the emit methods
                // do nothing.
                m_burnableDevices = null;

                // The caller's device becomes the burning device, so CloseBurnableDevice closes it
                // when the upload ends.
                m_burningDevice = (m_device as FirmwareBurningDevice);

                TryUpload();
            }

            return true;
        }

        /// <summary>
        /// Raised by m_burnableDevices. The first arrival starts the upload. An arrival while a
        /// burning device is already held raises UploadFailed, which also closes the device already
        /// held.
        /// </summary>
        void Event_BurnableDevices_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            try
            {
                if (m_burningDevice == null)
                {
                    PR("Event_BurnableDevices_OnDeviceAdded: Burnable device found: " + e.Device.LinkName);
                    m_burningDevice = new FirmwareBurningDevice(e.Device.LinkName);
                    TryUpload();
                }
                else
                {
                    PR("Event_BurnableDevices_OnDeviceAdded: Device already added?");
                    EmitUploadFailed();
                }
            }
            catch(Exception ex)
            {
                PR("Event_burnableDevices_OnDeviceAdded: " + ex.Message);
                EmitUploadFailed();
            }
        }

        void RegisterForBurnableDeviceEvents()
        {
            if (m_burnableDevices != null)
            {
                m_burnableDevices.OnDeviceAdded += new EventHandler<DeviceChangeEventArgs>(Event_BurnableDevices_OnDeviceAdded);
                m_burnableDevices.StartListen();
            }
        }

        void UnregisterForBurnableDeviceEvents()
        {
            if (m_burnableDevices != null)
            {
                m_burnableDevices.OnDeviceAdded -= new EventHandler<DeviceChangeEventArgs>(Event_BurnableDevices_OnDeviceAdded);
            }
        }

        /// <summary>
        /// Does nothing when no burning device is held; otherwise it closes the device and clears
        /// the field so a later upload can set a new one.
        /// </summary>
        void CloseBurnableDevice()
        {
            if (m_burningDevice == null)
                return;

            m_burningDevice.Close();
            m_burningDevice = null;
        }

        void Event_OnProgressUpdated(object sender, ProgressInfoEventArgs e)
        {
            EmitUploadProgress(e);
        }

        /// <summary>
        /// Checks run in order: the IDs from device memory must be nonzero, must equal the original
        /// device's Vid/Pid when that device is not a burning device, and must match the firmware
        /// header; any failure raises UploadFailed. Only when all pass is the listener detached and
        /// the upload thread started.
        /// </summary>
        void TryUpload()
        {
            if (m_burningDevice != null)
            {
                ushort vid = m_burningDevice.GetVidFromDeviceMemory();
                ushort pid = m_burningDevice.GetPidFromDeviceMemory();

                if (vid == 0 || pid == 0)
                {
                    PR("TryUpload: Vid or pid == 0 , vid = " + vid.ToString("x") + " , pid = " + pid.ToString("x"));
                    EmitUploadFailed();
                }
                else
                {
                    PR("TryUpload: Device VIP/PID detected");

                    // if we're doing an upload with a burning device, we already know it matches the vid/pid, if we're using an
                    // actual flammable device, we need to check it
                    if (!(m_device is FirmwareBurningDevice))
                    {
                        if (m_device.Vid != vid || m_device.Pid != pid)
                        {
                            PR("TryUpload: Vid or pid do not match flammable device , vid = " + vid.ToString("x") + " , pid = " + pid.ToString("x"));
                            EmitUploadFailed();
                            return;
                        }
                        else
                        {
                            PR("TryUpload: Device VIP/PID match firmware flammable device");
                        }
                    }

                    // On the flammable path these IDs come from the newly appeared burning device,
                    // so the header is checked against the hardware that will receive it.
                    if (StreamValidForVidPid(m_firmwareStream, vid,pid) == false)
                    {
                        PR("TryUpload: The download file is not for this device or currupt");
                        EmitUploadFailed();
                    }
                    else
                    {
                        PR("TryUpload: Device VIP/PID match upload file VID/PID");

                        UnregisterForBurnableDeviceEvents();

                        PR("TryUpload: Starting burning thread");
                        m_downloadThread = new Thread(UploadDldFile_Thread);
                        // As a background thread it does not keep the process alive if the
                        // application exits during an upload.
                        m_downloadThread.IsBackground = true;
                        m_downloadThread.Start();
                    }
                }
            }
            else
            {
                PR("TryUpload: m_burningDevice == null");
                EmitUploadFailed();
            }
        }

        bool FileValidForVidPid(string filename, ushort vid, ushort pid)
        {
            return StreamValidForVidPid(new StreamReader(filename), vid, pid);
        }





        /// <summary>
        /// Compares the parsed values and ignores the parse result. After a failed parse the out
        /// values stay as set before the failure, starting from 0.
        /// </summary>
        bool StreamValidForVidPid(StreamReader stream, ushort vid, ushort pid)
        {
            bool retValid = false;
            ushort fileVid;
            ushort filePid;

            FirmwareStreamVidPid(stream, out fileVid, out filePid);

            if (fileVid == vid && filePid == pid)
                retValid = true;

            return retValid;
        }

        public static bool FirmwareStreamVidPid(Stream stream, out ushort vid, out ushort pid)
        {
            return FirmwareStreamVidPid(new StreamReader(stream), out vid, out pid);
        }

        public static bool FirmwareFileVidPid(string filename, out ushort vid, out ushort pid)
        {
            bool retval = false;
            vid = 0;
            pid = 0;

            if (String.IsNullOrEmpty(filename))
            {
                return retval;
            }

            return FirmwareStreamVidPid(new StreamReader(filename), out vid, out pid);
        }

        /// <summary>
        /// Reads the first line, from the start of the stream when it can seek. The VID is the four
        /// hex characters at index 4 to 7 and the PID the four at 8 to 11; for example "1A2B" at
        /// index 4 and "3C4D" at index 8 give vid 0x1A2B and pid 0x3C4D. Returns true only when
        /// both are nonzero; a missing or short line or bad hex is caught and returns false.
        /// </summary>
        public static bool FirmwareStreamVidPid(StreamReader stream, out ushort vid, out ushort pid)
        {
            bool retval = false;
            vid = pid = 0;

            try
            {
                string strVid;
                string strPid;
                string header;

                if (stream.BaseStream.CanSeek)
                {
                    stream.BaseStream.Seek(0, SeekOrigin.Begin);
                    // A new reader is made after the seek because the old reader may still hold
                    // buffered text from an earlier read.
                    stream = new StreamReader(stream.BaseStream);
                }

                header = stream.ReadLine();

                strVid = header.Substring(4, 4);
                strPid = header.Substring(8, 4);

                vid = ushort.Parse(strVid, NumberStyles.HexNumber);
                pid = ushort.Parse(strPid, NumberStyles.HexNumber);

                if (vid > 0 && pid > 0)
                    retval = true;
            }
            catch (Exception)
            {
            }

            return retval;
        }

        /// <summary>
        /// Runs on the upload thread and raises each event through m_threadHelper.MakeThreadSafe.
        /// Progress is forwarded only while UploadDldStream runs. An exception from it raises
        /// UploadFailed instead of UploadComplete.
        /// </summary>
        void UploadDldFile_Thread()
        {
            m_threadHelper.MakeThreadSafe(new Threading.ThreadSafeDelegateNoArgs(EmitUploadStarted));

            try
            {
                m_burningDevice.OnProgressUpdated += new EventHandler<ProgressInfoEventArgs>(Event_OnProgressUpdated);

                m_burningDevice.UploadDldStream(m_firmwareStream);

                m_burningDevice.OnProgressUpdated -= new EventHandler<ProgressInfoEventArgs>(Event_OnProgressUpdated);

                m_threadHelper.MakeThreadSafe(new Threading.ThreadSafeDelegateNoArgs(EmitUploadComplete));
            }
            catch (Exception ex)
            {
                m_threadHelper.MakeThreadSafe(new Threading.ThreadSafeDelegateNoArgs(EmitUploadFailed));

                PR("LoadDldFile: " + ex.Message);
            }
        }

        void EmitUploadComplete()
        {
            // Cleanup runs with or without a subscriber, so the burning device is closed.
            UnregisterForBurnableDeviceEvents();
            UploadComplete?.Invoke(this, new EventArgs());
            CloseBurnableDevice();
        }

        /// <summary>
        /// Also used for failures found before the thread starts, so it may run on the caller's
        /// thread or the device-list event's thread instead of through m_threadHelper.
        /// </summary>
        void EmitUploadFailed()
        {
            UnregisterForBurnableDeviceEvents();
            UploadFailed?.Invoke(this, new EventArgs());
            CloseBurnableDevice();
        }

        void EmitUploadStarted()
        {
            if (UploadStarted != null)
            {
                UploadStarted(this, new EventArgs());
            }
        }

        /// <summary>
        /// Called from the burning device's progress event on the upload thread. The args are
        /// packed into an array for the object[] overload, which raises UploadProgress.
        /// </summary>
        void EmitUploadProgress(ProgressInfoEventArgs args)
        {
            m_threadHelper.MakeThreadSafe(new Threading.ThreadSafeDelegate(EmitUploadProgress), new object[] { args });
        }

        void EmitUploadProgress(object[] args)
        {
            ProgressInfoEventArgs progArgs = args[0] as ProgressInfoEventArgs;

            if (UploadProgress != null)
            {
                UploadProgress(this, progArgs);
            }
        }

        /// <summary>
        /// Debug.WriteLine calls are compiled only when DEBUG is defined, so these messages are
        /// absent from release builds.
        /// </summary>
        void PR(string msg)
        {
            Debug.WriteLine(msg);
        }

    }
}
