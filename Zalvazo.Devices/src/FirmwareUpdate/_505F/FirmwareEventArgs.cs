/*
 * Event data that carries one string message, set only by the constructor and readable through
 * Message.
 */
namespace Zalvazo.Devices.FirmwareUpdate._505F
{
    using System;

    public class FirmwareEventArgs : EventArgs
    {
        private string message;

        public FirmwareEventArgs(string message)
        {
            Message = message;
        }

        public string Message
        {
            get => message;
            private set => message = value;
        }
    }
}
