/*
 * Declares the handler signature for events that pass a sender and ContactUsArgs.
 */
namespace Zalvazo.CustomArgs
{
	public delegate void ContactUsEventHandler( object sender, ContactUsArgs e );
}
