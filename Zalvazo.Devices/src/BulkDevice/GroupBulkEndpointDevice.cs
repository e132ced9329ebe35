using System;

namespace Zalvazo.Devices.BulkDevice
{
    /// <summary>
    /// Provides access to a Zalvazo device that uses the group bulk endpoint.
    /// </summary>
    public class GroupBulkEndpointDevice : DataBulkEndpointDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupBulkEndpointDevice"/> class.
        /// </summary>
        /// <param name="linkName">Name of the link.</param>
        public GroupBulkEndpointDevice(string linkName)
            : base(linkName)
        { 
        }

        /// <summary>
        /// Gets the X55 Rhino interface GUID.
        /// </summary>
        /// <value>The X55 Rhino interface GUID.</value>
        public static Guid X55RhinoInterfaceGuid { get { return new Guid("826DEB61-89E1-4cbd-94A7-02460B85772F"); } }
    }
}
