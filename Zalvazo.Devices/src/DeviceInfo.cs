namespace Zalvazo.Devices
{
    /// <summary>
    /// The pipe ids WinUSBDevice found on interface 0.
    /// </summary>
    public class DeviceInfo
    {
        public byte BulkInPipe { get; set; }
        public byte BulkOutPipe { get; set; }
        public byte InterruptInPipe { get; set; }
        public byte InterruptOutPipe { get; set; }
    }
}
