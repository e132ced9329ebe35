/*
 * Declares the same add and remove pair as the HidDevice contract, but each method takes a
 * TorontoDevice.
 */
using System.Runtime.CompilerServices;
using Zalvazo.Devices;

namespace Zalvazo.Profiler.Plugins
{
  internal interface ITorontoDeviceAware
  {
    void AddDevice( TorontoDevice device );
    void RemoveDevice( TorontoDevice device );
  }
}
