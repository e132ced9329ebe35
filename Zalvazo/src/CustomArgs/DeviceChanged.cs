/*
 * Declares the handler signature for events that pass a sender and DeviceChangedArgs.
 */
namespace Zalvazo.CustomArgs
{
	public delegate void DeviceChangedEventHandler( object sender, DeviceChangedArgs e );
}
