using System;

namespace Zalvazo.Devices.BulkDevice
{
    /// <summary>
    /// Provides access to an OLED device through its bulk endpoint.
    /// </summary>
    public class OledBulkEndpointDevice : ZalvazoDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OledBulkEndpointDevice"/> class.
        /// </summary>
        /// <param name="linkName">Name of the link.</param>
        public OledBulkEndpointDevice(string linkName)
            : base(linkName)
        { 
        }

        /// <summary>
        /// Gets the interface GUID.
        /// </summary>
        /// <value>The interface GUID.</value>
        public static Guid InterfaceGuid { get { return new Guid("4F36A365-17A9-4845-9350-8510FFDA655A"); } }

        internal override void PR(string msg)
        {
            // Tags log output with this class name so OLED device messages are distinguishable.
            Device.PR("OledBulkEndpointDevice: ", msg);
        }
    }
}
