using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// A device whose settings are read and written as feature reports.
    /// </summary>
    public class ProfileDevice : ZalvazoDevice
    {
        public ProfileDevice(string linkName) : base(linkName)
        {
        }

        /// <summary>
        /// Reads the feature report with the given id: the whole report (byte 0 = id), or null
        /// when the device refuses it.
        /// </summary>
        public byte[] GetFeature(byte id)
        {
            byte[] report = new byte[Capabilities.FeatureReportByteLength];
            if (report.Length == 0)
            {
                return null;
            }
            report[0] = id;
            return GetFeature(ref report) == 0 ? report : null;
        }

        internal override void PR(string msg)
        {
            Device.PR("ProfileDevice: ", msg);
        }
    }
}
