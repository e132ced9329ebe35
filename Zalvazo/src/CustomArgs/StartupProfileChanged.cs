/*
 * Declares the handler signature for events that pass a sender and StartupProfileChangedEventArgs.
 */
using Zalvazo.Devices;
using BraveRia.Schema.SD;

namespace Zalvazo.CustomArgs
{
    public delegate void StartupProfileChangedEventHandler(object sender, StartupProfileChangedEventArgs e);
}
