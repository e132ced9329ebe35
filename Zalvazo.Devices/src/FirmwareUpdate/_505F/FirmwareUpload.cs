/*
 * Drives a firmware update from a text image whose first line holds the target VID and PID in hex.
 * A caller hooks the events and calls StartFirmwareUpload. A FirmwareFlammableDevice is checked
 * against the image and told to switch to its burning form, and the upload resumes when a device
 * appears on the FirmwareBurningDevice interface. A FirmwareBurningDevice goes straight to
 * TryUpload. TryUpload checks the IDs again and starts a background thread that streams the image
 * and reports through the events. Every UploadComplete or UploadFailed raise also unhooks the
 * arrival handler and closes the burning device.
 */
namespace Zalvazo.Devices.FirmwareUpdate._505F 
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Globalization;
	using System.Text;
	using Zalvazo.Exceptions;

    public class FirmwareUpload
    {
        /// <summary>
        /// The device passed to StartFirmwareUpload; TryUpload compares its Vid/Pid with the
        /// burning device's IDs when it is not itself a FirmwareBurningDevice.
        /// </summary>
        private ZalvazoDevice m_device = null;
        /// <summary>
        /// The image reader used by the checks in TryUpload and by the upload thread;
        /// StartFirmwareUpload makes sure its base stream can seek, so each check can rewind it.
        /// </summary>
        private StreamReader m_firmwareStream = null;
        private Thread m_downloadThread = null;
        /// <summary>
        /// Null until a burning device is known: either the device given to StartFirmwareUpload or
        /// one built from the arrival event. CloseBurnableDevice closes it and sets it back to
        /// null, which lets a later arrival be accepted.
        /// </summary>
        private FirmwareBurningDevice m_burningDevice = null;
        /// <summary>
        /// Listener on the burning interface, created only on the FirmwareFlammableDevice path;
        /// while null, registering and unregistering do nothing.
        /// </summary>
        private DeviceList m_burnableDevices = null;

        public FirmwareUpload() 
        {
        }

        /// <summary>
        /// UploadStarted and UploadComplete are raised on the background upload thread, and
        /// UploadComplete passes null as event data.
        /// </summary>
        public event EventHandler UploadComplete;
        public event EventHandler<FirmwareEventArgs> UploadFailed;
        public event EventHandler UploadStarted;
        public event EventHandler<ProgressInfoEventArgs> UploadProgress;

        public static bool FirmwareStreamVidPid( Stream stream, out ushort vid, out ushort pid )
        {
            return FirmwareStreamVidPid(new StreamReader(stream), out vid, out pid);
        }


        /// <summary>
        /// Returns false with both outputs zero for a null or empty name; a missing file throws
        /// from the StreamReader constructor, outside any catch.
        /// </summary>
        public static bool FirmwareFileVidPid( string filename, out ushort vid, out ushort pid )
        {
            bool retval = false;

            vid = 0;
            pid = 0;
			
            if (string.IsNullOrEmpty(filename))
                return retval;

            return FirmwareStreamVidPid(new StreamReader(filename), out vid, out pid);
        }

        /// <summary>
        /// Reads the first line and parses characters 4–7 as the VID and 8–11 as the PID, both in
        /// hex: if characters 4–11 are "1A2B0C3D", the result is vid 0x1A2B, pid 0x0C3D and true.
        /// An empty stream, a line under 12 characters or non-hex text is caught and gives false,
        /// as does a zero VID or PID; a VID parsed before a failing PID stays in its output.
        /// </summary>
        public static bool FirmwareStreamVidPid( StreamReader stream, out ushort vid, out ushort pid )
        {
            bool retval = false;

            vid = 0;
            pid = 0;

            try
            {
                // A seekable stream is rewound and read through a fresh reader, so text the
                // caller's reader has already buffered or consumed doesn't shift the header. A
                // stream that cannot seek is read from its current position.
                if (stream.BaseStream.CanSeek)
                {
                    stream.BaseStream.Seek(0, SeekOrigin.Begin);
                    stream = new StreamReader(stream.BaseStream);
                }

                string header = stream.ReadLine();
                string vidstr = header.Substring(4, 4);
                string pidstr = header.Substring(8, 4);

                vid = UInt16.Parse(vidstr, NumberStyles.HexNumber);
                pid = UInt16.Parse(pidstr, NumberStyles.HexNumber);

                if ((vid > 0) && (pid > 0))
                    retval = true;
            }
            catch (Exception)
            {
            }

            return retval;
        }

        public void StartFirmwareUpload(ZalvazoDevice device, Stream firmware)
        {
            this.StartFirmwareUpload(device, new StreamReader(firmware));
        }

        public void StartFirmwareUpload(ZalvazoDevice device, string firmwareFile)
        {
            this.StartFirmwareUpload(device, new StreamReader(firmwareFile));
        }

        /// <summary>
        /// The two type checks run in that order. A device of neither type only sets the fields and
        /// returns, raising no event. Failures found here throw DeviceException instead of raising
        /// UploadFailed.
        /// </summary>
        public void StartFirmwareUpload(ZalvazoDevice device, StreamReader firmware)
        {
            // A stream that cannot seek is read into memory, so each VID/PID check and the upload
            // start at the header line.
            if (!firmware.BaseStream.CanSeek)
                firmware = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(firmware.ReadToEnd())));

            m_device = device;
            m_firmwareStream = firmware;
            string msg;

            if (m_device is FirmwareFlammableDevice)
            {
                // The check runs first, so a mismatched image throws before the device is asked to
                // switch.
                if (!StreamValidForVidPid(firmware, m_device.Vid, m_device.Pid))
                {
                    msg = "StartFirmwareUpload: stream not valid for vid: 0x" + m_device.Vid.ToString("x", CultureInfo.InvariantCulture) + " pid: 0x" + m_device.Pid.ToString("x", CultureInfo.InvariantCulture);
                    PR(msg);
                    throw new DeviceException(msg);
                }

                FirmwareFlammableDevice ff = m_device as FirmwareFlammableDevice;

                // The listener is hooked before the switch command goes out, so a burning device
                // that appears in response is caught.
                m_burnableDevices = new DeviceList( FirmwareBurningDevice.InterfaceGuid );
                this.RegisterForBurnableDeviceEvents();
                
                // On success the method returns, and the upload continues in
                // Event_BurnableDevices_OnDeviceAdded once the burning device shows up.
                if (ff.SwitchToFirmwareBurningDevice())
                {
                    PR("StartFirmwareUpload: Sent SwitchToFirmwareBurningDevice: Success");
                }
                else
                {
                    msg = "StartFirmwareUpload: Sent SwitchToFirmwareBurningDevice: Failed";
                    PR(msg);
                    UnregisterForBurnableDeviceEvents();
                    throw new DeviceException(msg);
                }
            }

            if (m_device is FirmwareBurningDevice)
            {
                // On this path the expected IDs come from the device's memory, not from its
                // Vid/Pid properties.
                if (!StreamValidForVidPid(firmware, m_device.GetVidFromDeviceMemory(), m_device.GetPidFromDeviceMemory()))
                {
                    msg = "StartFirmwareUpload: File not valid for vid: 0x" + m_device.Vid.ToString("x", CultureInfo.InvariantCulture) + " pid: 0x" + m_device.Pid.ToString("x", CultureInfo.InvariantCulture);
                    PR(msg);
                    throw new DeviceException(msg);
                }
                m_burnableDevices = null;
                m_burningDevice = m_device as FirmwareBurningDevice;
                this.TryUpload();
            }
        }

        /// <summary>
        /// The first arrival becomes m_burningDevice and runs TryUpload. An arrival while one is
        /// held raises UploadFailed, which also closes the held device. Any exception from building
        /// the device or from TryUpload becomes UploadFailed.
        /// </summary>
        private void Event_BurnableDevices_OnDeviceAdded(object sender, DeviceChangeEventArgs e)
        {
            try
            {
                if (m_burningDevice == null)
                {
                    PR( "Event_BurnableDevices_OnDeviceAdded: Burnable device found: " + e.Device.LinkName );
                    m_burningDevice = new FirmwareBurningDevice(e.Device.LinkName);
                    TryUpload();
                }
                else
                {
                    EmitUploadFailed( "Event_BurnableDevices_OnDeviceAdded: Device already added?");
                }
            }
            catch (Exception exception)
            {
                EmitUploadFailed("Event_burnableDevices_OnDeviceAdded: " + exception.Message);
            }
        }

        private void RegisterForBurnableDeviceEvents()
        {
            if (m_burnableDevices != null)
            {
                m_burnableDevices.OnDeviceAdded += this.Event_BurnableDevices_OnDeviceAdded;
                m_burnableDevices.StartListen();
            }
        }

        private void UnregisterForBurnableDeviceEvents()
        {
            if (m_burnableDevices != null)
            {
                m_burnableDevices.OnDeviceAdded -= this.Event_BurnableDevices_OnDeviceAdded;
            }
        }

        private void CloseBurnableDevice()
        {
            if (m_burningDevice != null)
            {
                m_burningDevice.Close();
                m_burningDevice = null;
            }
        }

        private void Event_OnProgressUpdated(object sender, ProgressInfoEventArgs e)
        {
            EmitUploadProgress(e);
        }

        /// <summary>
        /// The checks run in order. The IDs read from device memory must be nonzero. When the
        /// upload began from a FirmwareFlammableDevice, they must equal that device's Vid/Pid. They
        /// must then match the image header. Only after all three pass is the arrival handler
        /// unhooked and the worker started; any failed check raises UploadFailed instead of
        /// throwing.
        /// </summary>
        private void TryUpload()
        {
            if (m_burningDevice != null)
            {
                ushort vid = m_burningDevice.GetVidFromDeviceMemory();
                ushort pid = m_burningDevice.GetPidFromDeviceMemory();

                if (vid == 0 || pid == 0)
                {
                    EmitUploadFailed("TryUpload: Vid or pid == 0 , vid = 0x" + vid.ToString("x") + " , pid = 0x" + pid.ToString("x"));
                                
                }
                else
                {
                    PR("TryUpload: Device VIP/PID detected");

                    if (!(m_device is FirmwareBurningDevice))
                    {
                        if ((m_device.Vid != vid) || (m_device.Pid != pid))
                        {
                            PR("TryUpload: Vid or pid do not match flammable device , vid = 0x" + vid.ToString("x") + " , pid = 0x" + pid.ToString("x"));
                            EmitUploadFailed("TryUpload: Vid or pid do not match flammable device , vid = 0x" + vid.ToString("x") + " , pid = 0x" + pid.ToString("x"));
                            return;
                        }
                        PR("TryUpload: Device VIP/PID match firmware flammable device");
                    }

                    if (!StreamValidForVidPid(m_firmwareStream, vid, pid))
                    {
                        EmitUploadFailed("TryUpload: The download file is not for this device or currupt");
                    }
                    else
                    {
                        PR("TryUpload: Device VIP/PID match upload file VID/PID");
                        this.UnregisterForBurnableDeviceEvents();
                        PR("TryUpload: Starting burning thread");
                        m_downloadThread = new Thread(new ThreadStart(this.Thread_UploadDldFile));
                        // A background thread does not keep the process alive if the application
                        // exits during an upload.
                        m_downloadThread.IsBackground = true;
                        m_downloadThread.Start();
                    }
                }
            }
            else
            {
                EmitUploadFailed("TryUpload: m_burningDevice == null");
            }
        }

        private bool FileValidForVidPid(string filename, ushort vid, ushort pid)
        {
            return StreamValidForVidPid(new StreamReader(filename), vid, pid);
        }

        private bool StreamValidForVidPid(StreamReader stream, ushort vid, ushort pid)
        {

            bool retval = false;

            ushort vidFile;
            ushort pidFile;

            FirmwareStreamVidPid(stream, out vidFile, out pidFile);

            if ((vidFile == vid) && (pidFile == pid))
                retval = true;

            return retval;
        }

        /// <summary>
        /// Opens the burning device for asynchronous I/O and forwards its progress only while
        /// UploadDldStream runs, then raises UploadComplete. A failed open reports the device's
        /// LastError, and any exception reports its message, both through UploadFailed.
        /// </summary>
        private void Thread_UploadDldFile()
        {
            EmitUploadStarted();
            try
            {
                if (!m_burningDevice.Open(true)) // yes , open async
                {
                    EmitUploadFailed("LoadDldFile: Unable to open an async device handle. ErrorNo: " + m_burningDevice.LastError );
                    return;
                }

                m_burningDevice.OnProgressUpdated += Event_OnProgressUpdated;

                m_burningDevice.UploadDldStream(m_firmwareStream);

                m_burningDevice.OnProgressUpdated -= Event_OnProgressUpdated;
                
                EmitUploadComplete();
            }
            catch (Exception exception)
            {
                EmitUploadFailed("LoadDldFile: " + exception.Message);
            }
        }

        private void EmitUploadComplete()
        {
            // Unhooking and closing the device happen whether or not a handler is attached.
            UnregisterForBurnableDeviceEvents();
            UploadComplete?.Invoke(this, null);
            CloseBurnableDevice();
        }

        private void EmitUploadFailed(string message)
        {
            // As with completion, cleanup happens whether or not a handler is attached.
            UnregisterForBurnableDeviceEvents();
            UploadFailed?.Invoke(this, new FirmwareEventArgs(message));
            CloseBurnableDevice();
        }

        private void EmitUploadStarted()
        {
            if (UploadStarted != null)
            {
                UploadStarted(this, new EventArgs());
            }
        }

        private void EmitUploadProgress(ProgressInfoEventArgs progressArgs)
        {
            if (UploadProgress != null)
            {
                UploadProgress(this, progressArgs);
            }
        }

        /// <summary>
        /// Logs through Device.PR with the prefix "FirmwareUpload: ".
        /// </summary>
        private void PR(string msg)
        {
            Device.PR("FirmwareUpload: ", msg);
        }

    }

}
