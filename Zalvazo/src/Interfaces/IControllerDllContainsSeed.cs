namespace Zalvazo.Interfaces
{
	// Intended for Controllers that contain seeds to check to see if these
	// seeds can be installed on the machine. This way we don't have to 
	// hardcode lists for brand / device matching
	public interface IControllerDllContainsSeed
	{
		/// <summary>
		/// Installs the seeds this controller carries, so no fixed brand-to-device list is needed.
		/// </summary>
		void InstallSeed();
	}
}
