/*
 * Sends a byte payload to a WinUSB device over its bulk out pipe on a background thread, splitting
 * it into PacketSize chunks and reporting start, per-chunk progress, failure or completion through
 * events. The constructor sets a 64-byte packet size and opens the device at once. Each UploadData
 * call starts its own thread, so handlers run on that thread rather than the caller's. Dispose
 * detaches every subscriber before the base class closes the device.
 */
using System;

using Zalvazo.Devices;
using Zalvazo.Devices.BulkDevice;
using System.IO;
using System.Threading;

namespace Zalvazo.Devices.WinUSB
{
    public class DataBulkEndpointDevice : WinUSBDevice
    {
        private const int DefaultPacketSize = 64;

        /// <summary>
        /// A single args object is reused for every progress event, so a handler that keeps it sees
        /// later counts overwrite earlier ones.
        /// </summary>
        private Zalvazo.Devices.BulkDevice.ProgressEventArgs m_downloadProgressEventArgs = new Zalvazo.Devices.BulkDevice.ProgressEventArgs();
        private Zalvazo.Devices.BulkDevice.ProgressEventArgs m_uploadProgressEventArgs = new Zalvazo.Devices.BulkDevice.ProgressEventArgs();

        public DataBulkEndpointDevice(string linkName) : base(linkName)
        {
            PacketSize = DefaultPacketSize;

            Open();
        }

        #region Events

        #region Upload Events

        public event System.EventHandler UploadStarted;
        public event System.EventHandler<Zalvazo.Devices.BulkDevice.ProgressEventArgs> UploadProgressUpdated;
        public event System.EventHandler<System.IO.ErrorEventArgs> UploadFailed;
        public event System.EventHandler UploadFinished;

        #endregion

        #endregion

        public static System.Guid InterfaceGuid
        {
            // Returns a fixed device interface GUID, built as a new Guid value on each call.
            get { return new System.Guid("{C418553E-0E0A-4D2F-AAB7-29C52D1163E4}"); }
        }

        public int PacketSize { get; set; }

        public void UploadData(string filename)
        {
            // The file is read fully into memory on the calling thread, so read errors surface
            // here rather than as UploadFailed.
            UploadData(System.IO.File.ReadAllBytes(filename));
        }

        public void UploadData(byte[] data)
        {
            // Starts a new thread per call and returns at once; the outcome is reported only
            // through the upload events.
            Thread UploadThread = new Thread(Thread_UploadData);
            UploadThread.Start(data);
        }

        /// <summary>
        /// Has an empty body, so the status messages passed to it go nowhere.
        /// </summary>
        static internal void PR(string message)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (UploadStarted != null)
                    {
                        // Removes every subscribed handler of each event so the device keeps no
                        // references to listeners once disposed.
                        Delegate[] delegateList = UploadStarted.GetInvocationList();
                        foreach (Delegate d in delegateList)
                        {
                            UploadStarted -= d as System.EventHandler;
                        }
                    }
                    if (UploadProgressUpdated != null)
                    {
                        Delegate[] delegateList = UploadProgressUpdated.GetInvocationList();
                        foreach (Delegate d in delegateList)
                        {
                            UploadProgressUpdated -= d as System.EventHandler<Zalvazo.Devices.BulkDevice.ProgressEventArgs>;
                        }
                    }
                    if (UploadFailed != null)
                    {
                        Delegate[] delegateList = UploadFailed.GetInvocationList();
                        foreach (Delegate d in delegateList)
                        {
                            UploadFailed -= d as System.EventHandler<System.IO.ErrorEventArgs>;
                        }
                    }
                    if (UploadFinished != null)
                    {
                        Delegate[] delegateList = UploadFinished.GetInvocationList();
                        foreach (Delegate d in delegateList)
                        {
                            UploadFinished -= d as System.EventHandler;
                        }
                    }
                }
            }

            base.Dispose(disposing);
        }

        private void Thread_UploadData(object param)
        {
            byte[] data = param as byte[];
            int bytesSent;

            int totalBytesSent = 0;
            FireUploadStartedEvent();

            while (totalBytesSent != data.Length)
            {
                //
                //  Calculate Payload Size
                //

                long leftOverPayload = data.Length - totalBytesSent;
                int payloadSize;

                // Each chunk is at most PacketSize bytes: 150 bytes with the default 64 go as 64,
                // 64 and 22. An empty array skips the loop and fires Started then Finished.
                if (leftOverPayload > PacketSize)
                {
                    payloadSize = PacketSize;
                }
                else
                {
                    payloadSize = (int)leftOverPayload;
                }

                // Uses the timed path of Write; a failure stops the upload after raising
                // UploadFailed, and no Finished event follows.
                if (!Write(data, totalBytesSent, payloadSize, true, out bytesSent))
                {
                    this.FireUploadFailedEvent("Write failed with error: " + base.LastError);
                    return;
                }

                // Advances by what the device accepted, so after a short write the rest is sent in
                // the next chunk.
                totalBytesSent += bytesSent;
                FireUploadProgressEvent(totalBytesSent, data.Length);
            }


            if (totalBytesSent == data.Length)
            {
                FireUploadFinishedEvent();
            }
            else
            {
                this.FireUploadFailedEvent("Write failed " + totalBytesSent + " of " + data.Length + " bytes sent.");
            }
        }

        private void FireUploadStartedEvent()
        {
            PR("Upload started.");
            if (UploadStarted != null)
            {
                // Passes null as the event args, so handlers must not rely on them; Finished does
                // the same.
                UploadStarted(this, null);
            }
        }

        private void FireUploadProgressEvent(int bytesSent, int totalBytes)
        {
            if (UploadProgressUpdated != null)
            {
                m_uploadProgressEventArgs.BytesSent = bytesSent;
                m_uploadProgressEventArgs.TotalBytes = totalBytes;
                UploadProgressUpdated(this, m_uploadProgressEventArgs);
            }
        }

        void FireUploadFailedEvent(string message)
        {
            FireUploadFailedEvent(new Exception(message));
        }

        void FireUploadFailedEvent(Exception exception)
        {
            PR(exception.Message);
            if (UploadFailed != null)
            {
                // The message is wrapped in an Exception inside ErrorEventArgs, where handlers
                // reach it through GetException.
                UploadFailed(this, new System.IO.ErrorEventArgs(exception));
            }
        }

        private void FireUploadFinishedEvent()
        {
            PR("Upload finished.");
            if (UploadFinished != null)
            {
                UploadFinished(this, null);
            }
        }
    }
}
