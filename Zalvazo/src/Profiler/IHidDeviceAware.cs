/*
 * Declares an internal contract with AddDevice and RemoveDevice, each taking a HidDevice.
 */
using Zalvazo.Devices;

namespace Zalvazo.Profiler
{
	internal interface IHidDeviceAware
	{
	    void AddDevice ( HidDevice device );
	    void RemoveDevice ( HidDevice device );
	}
}
