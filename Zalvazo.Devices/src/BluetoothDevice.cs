/*
 * A HidDevice subclass that recognizes its transport by comparing a link's GUID with
 * TransportGuid.
 */
using System;

namespace Zalvazo.Devices
{
  public class BluetoothDevice : HidDevice
  {
    public static readonly Guid TransportGuid = new Guid("{00001124-0000-1000-8000-00805f9b34fb}");

    public BluetoothDevice(string linkName)
      : base(linkName)
    {
    }


    /// <summary>
    /// Works before any instance exists by checking the GUID that Device.GetTransportGuid derives
    /// from the link name.
    /// </summary>
    public static bool IsBluetoothDevice(string linkName)
    {
      return Device.GetTransportGuid(linkName) == TransportGuid;
    }

    public bool IsBluetoothDevice()
    {
      return this.LinkGuid == TransportGuid;
    }

    internal override void PR(string msg)
    {
      Device.PR("BluetoothDevice: ", msg);
    }
  }
}
