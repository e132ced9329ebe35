/*
 * Declares the handler signature for events that pass a sender and DownloadProfilesArgs.
 */
namespace Zalvazo.CustomArgs
{
	public delegate void DownloadProfilesEventHandler( object sender, DownloadProfilesArgs e );
}
