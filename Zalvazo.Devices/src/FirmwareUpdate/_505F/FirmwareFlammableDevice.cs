/*
 * Wraps a device opened by link name and sends it one vendor command out with request 0x91, value
 * 0x505F and code 95, then returns whether that call succeeded.
 */
namespace Zalvazo.Devices.FirmwareUpdate._505F
{
    using System;

    public class FirmwareFlammableDevice : ZalvazoDevice, IDisposable
    {
        private const int SwitchToBurningDeviceCode = 95;
        private const byte SwitchRequest = 0x91;
        private const ushort SwitchValue = 0x505F;

        public FirmwareFlammableDevice(string linkName)
            : base(linkName)
        {
            // An unsupported interface is only logged, and the object is still built and usable.
            if (!SupportsInterface(InterfaceGuid))
            {
                PR("FirmwareFlammableDevice: " + linkName + " - Not a bootloader Device");
            }
        }

        public static Guid InterfaceGuid
        {
            get => new Guid("49DEEB98-4F0F-41BA-B61D-05CB75A278DE");
        }

        public bool SwitchToFirmwareBurningDevice()
        {
            return VendorCommandOut(SwitchRequest, SwitchValue, SwitchToBurningDeviceCode);
        }
    }
}
