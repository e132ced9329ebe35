/*
 * Represents a device opened by link name that has data and bulk endpoints, and exposes the
 * interface GUID for finding such devices.
 */
using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Device with Data & Bulk endpoints
    /// </summary>
    public class DataBulkEndpointDevice : ZalvazoDevice
    {
        /// <summary>
        /// 3FEF8418-FD73-485F-8769-DF6F48F14299
        /// </summary>
        public static Guid InterfaceGuid
        {
            get
            {
                return new System.Guid("3FEF8418-FD73-485F-8769-DF6F48F14299");
            }
        }

        public DataBulkEndpointDevice(string linkName) : base(linkName) { }

        /// <summary>
        /// Log messages go to the console, not to the debug output that FirmwareUpload uses.
        /// </summary>
        internal override void PR(string msg)
        {
            Console.WriteLine("DataBulkEndpointDevice: " + msg);
        }
    }
}
