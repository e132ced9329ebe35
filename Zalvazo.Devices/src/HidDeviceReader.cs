using System;
using System.Threading;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Reads the input reports of a HID device on a background thread and raises
    /// HidDataReceived (on that thread) for each.
    /// </summary>
    public class HidDeviceReader : IDisposable
    {
        private readonly HidDevice m_device;
        private Thread m_thread;
        private volatile bool m_running;

        public HidDeviceReader(string linkName)
        {
            m_device = new HidDevice(linkName);
        }

        public event EventHandler<HidDataEventArgs> HidDataReceived;

        /// <summary>
        /// Opens the device and starts the read thread; false when the device can't be opened.
        /// </summary>
        public bool StartReadThread()
        {
            if (m_running)
            {
                return true;
            }
            if (!m_device.Open(true))
            {
                return false;
            }
            m_running = true;
            m_thread = new Thread(ReadLoop);
            m_thread.IsBackground = true;
            m_thread.Name = "HidDeviceReader";
            m_thread.Start();
            return true;
        }

        /// <summary>
        /// Stops the read thread (within one read timeout) and closes the device.
        /// </summary>
        public void StopReadThread()
        {
            m_running = false;
            if (m_thread != null && m_thread != Thread.CurrentThread)
            {
                m_thread.Join(m_device.ReadTimeout * 2);
            }
            m_thread = null;
            m_device.Close();
        }

        public void Dispose()
        {
            StopReadThread();
            m_device.Dispose();
        }

        private void ReadLoop()
        {
            byte[] buffer = new byte[m_device.Capabilities.InputReportByteLength];
            while (m_running && buffer.Length > 0)
            {
                int bytesRead;
                bool read;
                try
                {
                    read = m_device.Read(buffer, out bytesRead, true);
                }
                catch (ObjectDisposedException)
                {
                    // StopReadThread closed the handle while a read was waiting.
                    break;
                }
                if (read)
                {
                    EventHandler<HidDataEventArgs> handler = HidDataReceived;
                    if (bytesRead > 0 && handler != null)
                    {
                        byte[] data = new byte[bytesRead];
                        Array.Copy(buffer, data, bytesRead);
                        handler(this, new HidDataEventArgs(data));
                    }
                }
                else if (m_device.LastError != NativeMethods.Kernel32.WAIT_TIMEOUT)
                {
                    // The device is gone or the handle was closed.
                    break;
                }
            }
            m_running = false;
        }
    }
}
