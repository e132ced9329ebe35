/*
 * Declares one operation that hands a text message to an implementer.
 */
using System;

namespace Zalvazo.WPF_ControlLib.Interfaces
{
    public interface IMessage
    {
        void SendMessage(String message);
    }
}
