/*
 * Mirrors BluetoothDevice with a different TransportGuid: a HidDevice subclass whose static and
 * instance checks compare a link's GUID against it.
 */
using System;

namespace Zalvazo.Devices
{
  public class BtleDevice : HidDevice
  {
    public static readonly Guid TransportGuid = new Guid("{00001812-0000-1000-8000-00805f9b34fb}");

    public BtleDevice(string link)
      : base(link)
    {
    }

    public static bool IsBtleDevice(string linkName)
    {
      return Device.GetTransportGuid(linkName) == TransportGuid;
    }

    public bool IsBtleDevice()
    {
      return this.LinkGuid == TransportGuid;
    }


    /// <summary>
    /// Tags diagnostic output with this class's prefix before passing it to Device.PR.
    /// </summary>
    internal override void PR(string msg)
    {
      Device.PR("BtleDevice: ", msg);
    }
  }
}
