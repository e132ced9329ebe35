using System;
using System.Linq;
using System.Threading;
using System.IO;

namespace Zalvazo.Devices.BulkDevice
{
    /// <summary>
    /// Provides access to a Zalvazo device that uses the generic data bulk endpoint.
    /// </summary>
    public class DataBulkEndpointDevice : ZalvazoDevice
    {
        /// <summary>
        /// The default packet size.
        /// </summary>
        private const int DefaultPacketSize = 64;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBulkEndpointDevice"/> class.
        /// </summary>
        /// <param name="linkName">Name of the link.</param>
        public DataBulkEndpointDevice(string linkName)
            : base(linkName)
        {         
            // Transfers are split into packets of at most PacketSize bytes; 64 is used until a
            // caller sets another size before starting a transfer.
            this.PacketSize = DefaultPacketSize;
        }

        /// <summary>
        /// The finalizer passes false: the event-unhooking branch of Dispose runs only on Dispose().
        /// </summary>
        ~DataBulkEndpointDevice()
        {
            Dispose(false);
        }

        /// <summary>
        /// This event is fired when the host initializes an upload to a device.
        /// </summary>
        public event EventHandler UploadStarted;

        /// <summary>
        /// This event is fired periodically during an upload to a device and provides feedback to the client about the
        /// progress of the upload. It is useful to present a progress bar on calls to upload to device.
        /// </summary>
        public event EventHandler<ProgressEventArgs> UploadProgressUpdated;

        /// <summary>
        /// This event is fired if the upload to device fails to complete for whatever reason.
        /// </summary>
        public event EventHandler<ErrorEventArgs> UploadFailed;

        /// <summary>
        /// This event is fired when a host has completed uploading data to a device.
        /// </summary>
        public event EventHandler UploadFinished;

        /// <summary>
        /// This event is fired when the host initializes an download from a device.
        /// </summary>
        public event EventHandler DownloadStarted;

        /// <summary>
        /// This event is fired periodically during a download from a device and provides feedback to the client about
        /// the progress of the download. It is useful to present a progress bar on calls to download from device.
        /// </summary>
        public event EventHandler<ProgressEventArgs> DownloadProgressUpdated;

        /// <summary>
        /// This event is fired if the download from a device fails to complete for whatever reason.
        /// </summary>
        public event EventHandler<ErrorEventArgs> DownloadFailed;

        /// <summary>
        /// This event is fired when a host has completed a download from a device.
        /// </summary>
        public event EventHandler<DownloadFinishedEventArgs> DownloadFinished;

        /// <summary>
        /// Gets the interface GUID.
        /// </summary>
        /// <value>The interface GUID.</value>
        public static Guid InterfaceGuid { get { return new Guid("3FEF8418-FD73-485F-8769-DF6F48F14299"); } }

        /// <summary>
        /// Gets or sets the size of the packet used by the data bulk endpoint.
        /// </summary>
        /// <value>The size of the packet.</value>
        public int PacketSize { get; set; }

        /// <summary>
        /// Uploads the contents of a file to a device through the data bulk endpoint.
        /// </summary>
        /// <param name="filename">The filename of the file to upload to the device.</param>
        public void UploadData(string filename)
        {
            // The whole file is read into memory on the calling thread, so a missing or unreadable
            // file throws here and raises no upload event.
            UploadData(System.IO.File.ReadAllBytes(filename));
        }

        /// <summary>
        /// Uploads data to a device through the data bulk endpoint.
        /// </summary>
        /// <param name="data">The data to upload to the hardware.</param>
        public void UploadData(byte[] data)
        {
            // Returns at once; the outcome is reported only through the upload events, which are
            // raised on this new thread rather than the caller's.
            Thread thread = new Thread(Thread_UploadData);
            thread.Start(data);
        }

        /// <summary>
        /// Downloads data from a device through the data bulk endpoint.
        /// </summary>
        /// <param name="size">The size of the data in bytes to download to from the hardware.</param>
        public void DownloadData(int size)
        {
            // Returns at once; the data arrives only through DownloadFinished or a DownloadFailed
            // event, raised on the worker thread.
            Thread thread = new Thread(Thread_DownloadData);
            thread.Start(size);
        }

        internal override void PR(string msg)
        {
            // Prefixes every log line with the class name so output from different device types
            // can be told apart.
            Device.PR("DataBulkEndpointDevice: ", msg);
        }

        protected override void Dispose(bool disposing)
        {
            // The unhooking runs only once per instance, but the base Dispose is still called on
            // every call.
            if (!IsDisposed)
            {
                if (disposing)
                {
                    if (UploadStarted != null)
                    {
                        // GetInvocationList returns a snapshot, so removing handlers while looping
                        // over it is allowed.
                        foreach (Delegate d in UploadStarted.GetInvocationList())
                            UploadStarted -= d as EventHandler;
                    }

                    if (UploadProgressUpdated != null)
                    {
                        foreach (Delegate d in UploadProgressUpdated.GetInvocationList())
                            UploadProgressUpdated -= d as EventHandler<ProgressEventArgs>;
                    }

                    if (UploadFailed != null)
                    {
                        foreach (Delegate d in UploadFailed.GetInvocationList())
                            UploadFailed -= d as EventHandler<ErrorEventArgs>;
                    }

                    if (UploadFinished != null)
                    {
                        foreach (Delegate d in UploadFinished.GetInvocationList())
                            UploadFinished -= d as EventHandler;
                    }

                    if (DownloadStarted != null)
                    {
                        foreach (Delegate d in DownloadStarted.GetInvocationList())
                            DownloadStarted -= d as EventHandler;
                    }

                    if (DownloadProgressUpdated != null)
                    {
                        foreach (Delegate d in DownloadProgressUpdated.GetInvocationList())
                            DownloadProgressUpdated -= d as EventHandler<ProgressEventArgs>;
                    }

                    if (DownloadFailed != null)
                    {
                        foreach (Delegate d in DownloadFailed.GetInvocationList())
                            DownloadFailed -= d as EventHandler<ErrorEventArgs>;
                    }

                    if (DownloadFinished != null)
                    {
                        foreach (Delegate d in DownloadFinished.GetInvocationList())
                            DownloadFinished -= d as EventHandler<DownloadFinishedEventArgs>;
                    }
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on its own thread; exactly one of UploadFinished or UploadFailed is raised at the
        /// end of a transfer that gets that far.
        /// </summary>
        private void Thread_UploadData(object param)
        {
            byte[] data = param as byte[];
            int bytesWritten;

            int bytesSent = 0;
            FireUploadStartedEvent();
            // An empty array skips the loop and goes straight to UploadFinished.
            while (bytesSent != data.Length)
            {
                int remainingBytes = (data.Length - bytesSent);
                // The last packet is shortened to what is left, e.g. 150 bytes at 64 per packet go
                // as 64, 64 and 22.
                int packetSize = (remainingBytes <= PacketSize) ? remainingBytes : PacketSize;
                bool success = Write(data, bytesSent, packetSize, true, out bytesWritten);
                if (success == false)
                {
                    FireUploadFailedEvent("Write failed with error: " + LastError);
                    return;
                }

                // Advances by the count the device accepted, not by packetSize, so a short write
                // resends the rest in the next pass.
                bytesSent += bytesWritten;
                FireUploadProgressEvent(bytesSent, data.Length);
            }

            if (bytesSent == data.Length)
                FireUploadFinishedEvent();
            else
                FireUploadFailedEvent("Write failed " + bytesSent + " of " + data.Length + " bytes sent.");
        }

        /// <summary>
        /// The outer catch turns any exception, including a bad param cast or an allocation
        /// failure, into DownloadFailed instead of ending the thread with it unhandled.
        /// </summary>
        private void Thread_DownloadData(object param)
        {
            try
            {
                int size = (int)param;
                byte[] data = new byte[size];
                // Each read fills at most one packet-sized buffer, which is then copied into the
                // result array.
                byte[] buffer = new byte[PacketSize];
                int bytesRead = 0;
                int bytesReadTotal = 0;
                FireDownloadStartedEvent();
                // A size of 0 skips the loop and reports DownloadFinished with an empty array.
                while (bytesReadTotal < data.Length)
                {
                    try
                    {
                        bool readSuccess = Read(buffer, out bytesRead, true);
                        if (readSuccess)
                        {
                            // Array.Copy throws if the device returns more bytes than remain in
                            // data; the inner catch reports that as DownloadFailed.
                            Array.Copy(buffer, 0, data, bytesReadTotal, bytesRead);
                            bytesReadTotal += bytesRead;
                            FireDownloadProgressEvent(bytesReadTotal, data.Length);
                        }
                        else
                        {
                            FireDownloadFailedEvent("Firmware download fail. Read error code: " + LastError);
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        FireDownloadFailedEvent("Firmware download fail. Exception thrown: " + ex.Message);
                        return;
                    }
                }

                // Finished is raised only when the exact requested size has been received.
                if (bytesReadTotal == data.Length)
                    FireDownloadFinishedEvent(data);
                else
                    FireDownloadFailedEvent("Download failed. Not all bytes received: " + bytesReadTotal + " bytes of " + data.Length + " bytes read.");
            }
            catch (Exception ex)
            {
                FireDownloadFailedEvent(ex);
            }
        }

        private void FireUploadStartedEvent()
        {
            PR("Upload started.");
            if (UploadStarted != null)
                UploadStarted(this, null);
        }

        private void FireUploadProgressEvent(int bytesSent, int totalBytes)
        {
            if (UploadProgressUpdated != null) {
                // One args object is reused for every progress event, so handlers must copy the
                // values rather than keep the object.
                m_uploadProgressEventArgs.BytesSent = bytesSent;
                m_uploadProgressEventArgs.TotalBytes = totalBytes;
                UploadProgressUpdated(this, m_uploadProgressEventArgs);
            }
        }

        private void FireUploadFailedEvent(string message)
        {
            FireUploadFailedEvent(new Exception(message));
        }

        private void FireUploadFailedEvent(Exception exception)
        {
            PR(exception.Message);
            if (UploadFailed != null) 
                UploadFailed(this, new ErrorEventArgs(exception));
        }

        private void FireUploadFinishedEvent()
        {
            PR("Upload finished.");
            if (UploadFinished != null) 
                UploadFinished(this, null);
        }

        private void FireDownloadStartedEvent()
        {
            PR("Download started.");
            if (DownloadStarted != null) 
                DownloadStarted(this, null);
        }

        private void FireDownloadProgressEvent(int bytesReadTotal, int totalBytes)
        {
            if (DownloadProgressUpdated != null) 
            {
                // BytesSent holds the bytes received so far for downloads, so one args class
                // serves both directions.
                m_downloadProgressEventArgs.BytesSent = bytesReadTotal;
                m_downloadProgressEventArgs.TotalBytes = totalBytes;
                DownloadProgressUpdated(this, m_downloadProgressEventArgs);
            }
        }

        private void FireDownloadFailedEvent(string message)
        {
            FireDownloadFailedEvent(new Exception(message));
        }

        private void FireDownloadFailedEvent(Exception exception)
        {
            PR(exception.Message);
            if (DownloadFailed != null)
                DownloadFailed(this, new ErrorEventArgs(exception));
        }

        private void FireDownloadFinishedEvent(byte[] data)
        {
            PR("Download finished.");
            if (DownloadFinished != null)
                DownloadFinished(this, new DownloadFinishedEventArgs(data));
        }

        /// <summary>
        /// Shared across all progress events of this instance; two transfers running at once would
        /// overwrite each other's values.
        /// </summary>
        ProgressEventArgs m_downloadProgressEventArgs = new ProgressEventArgs();
        ProgressEventArgs m_uploadProgressEventArgs = new ProgressEventArgs();
    }

    public class DownloadFinishedEventArgs : EventArgs
    {
        public DownloadFinishedEventArgs(byte[] data)
        {
            Data = data;
        }

        /// <summary>
        /// Holds the array filled by the download thread, exactly the requested size.
        /// </summary>
        public byte[] Data { get; set; }
    }
	
}
