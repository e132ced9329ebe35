using System.IO;

namespace Zalvazo.Interfaces
{
	// This interface will be used internally by the frontend to retrieve
	// Resource Streams - either from Resource file (when RelesaseBuild)
	// or from File (when debugging/ development)
	// In either instance a Handle to the appropriate resource is returned
	// Controller DLLS when calling LoadResources will be passed an instance of this interface

	public interface IGetStreamData
	{
		/// <summary>
		/// Opens the named resource as a stream, read either from resources or from a file; the
		/// caller should dispose the returned stream.
		/// </summary>
		Stream OpenStream( string fileName );
	}
}
