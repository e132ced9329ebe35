/*
 * Declares a typed notification channel: Handler<TArgument> callbacks are registered or
 * unregistered, and Broadcast takes a single TArgument.
 */
using Zalvazo.Interfaces;
using Zalvazo;

namespace Zalvazo.Interfaces
{
    public interface INotify<TArgument>
	{
		void Register( Handler<TArgument> handler );
		void Unregister( Handler<TArgument> handler );
		void Broadcast( TArgument argument );
	}
}
