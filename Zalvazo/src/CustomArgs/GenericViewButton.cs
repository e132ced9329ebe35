/*
 * Declares the generic view button handler signature, which carries a sender and
 * DeviceChangedArgs.
 */
namespace Zalvazo.CustomArgs
{
    public delegate void GenericViewButtonEventHandler( object sender, DeviceChangedArgs e );
}
