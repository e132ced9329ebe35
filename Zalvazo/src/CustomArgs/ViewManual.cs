/*
 * Declares the handler signature for events that pass a sender and ViewManualArgs.
 */
namespace Zalvazo.CustomArgs
{
	public delegate void ViewManualEventHandler( object sender, ViewManualArgs e );
}
