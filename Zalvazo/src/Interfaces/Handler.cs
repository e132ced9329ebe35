/*
 * Declares a callback with no sender that takes a single argument of type TArgument.
 */
namespace Zalvazo.Interfaces
{
    public delegate void Handler<TArgument>( TArgument argument );
}
