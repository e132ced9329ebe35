/*
 * Setup takes a device, its name, a profile directory, unprofiled and profiled icons and a
 * user-interface string; Start, Stop and Close take no arguments.
 */
using System.Drawing;
using Zalvazo.Devices;
using Zalvazo.StoredProfiler;

namespace Zalvazo.StoredProfiler
{
	public interface IProfilerUi
	{
		void Setup(string deviceName, HidDevice device, string profileDirectory, Icon unprofiledIcon, Icon profiledIcon, string userInterface);
		void Start();
		void Stop();
		void Close();
		string LinkName { get; }
	}
}
