/*
 * Represents a device opened by link name that has OLED and bulk endpoints, and exposes the
 * interface GUID for finding such devices.
 */
using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Device with Oled & Bulk endpoints
    /// </summary>
    public class OledBulkEndpointDevice : ZalvazoDevice
    {
        /// <summary>
        /// 4F36A365-17A9-4845-9350-8510FFDA655A
        /// </summary>
        public static Guid InterfaceGuid
        {
            get
            {
                return new System.Guid("4F36A365-17A9-4845-9350-8510FFDA655A");
            }
        }

        public OledBulkEndpointDevice(string linkName)
            : base(linkName)
        { }


        /// <summary>
        /// Log messages go to the console with the class name as prefix, not to debug output.
        /// </summary>
        internal override void PR(string msg)
        {
            Console.WriteLine("OledBulkEndpointDevice: " + msg);
        }
    }
}
