/*
 * Declares the handler signature for events that pass a sender and DownloadSoftwareArgs.
 */
namespace Zalvazo.CustomArgs
{
	public delegate void DownloadSoftwareEventHandler( object sender, DownloadSoftwareArgs e );
}
