using System;

namespace Zalvazo.Devices.BulkDevice
{
    /// <summary>
    /// Provides arguments for a progress event.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
        /// </summary>
        public ProgressEventArgs() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressEventArgs"/> class.
        /// </summary>
        /// <param name="bytesSent">The bytes sent.</param>
        /// <param name="totalBytes">The total bytes.</param>
        public ProgressEventArgs(int bytesSent, int totalBytes)
        {
            // The parameterless constructor leaves both values at 0, and Percent is then 0/0,
            // which gives NaN.
            this.BytesSent = bytesSent;
            // TotalBytes is the divisor in Percent; 0 gives NaN or infinity rather than an
            // exception, since the division is done in double.
            this.TotalBytes = totalBytes;
        }

        /// <summary>
        /// Gets or sets the bytes sent.
        /// </summary>
        /// <value>The bytes sent.</value>
        public int BytesSent { get; set; }

        /// <summary>
        /// Gets or sets the total bytes.
        /// </summary>
        /// <value>The total bytes.</value>
        public int TotalBytes { get; set; }

        /// <summary>
        /// Gets the fraction of the transfer (upload or download) that has completed.
        /// </summary>
        /// <value>The fraction of the transfer that has completed.</value>
        public double Percent { get { return ((double)BytesSent) / ((double)TotalBytes); } }
    }
}
