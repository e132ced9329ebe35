/*
 * Passes a received Windows Forms Message to event handlers; it is set once at construction and
 * exposed read-only.
 */
using System;
using System.Windows.Forms;

namespace Zalvazo.Devices
{
   public class MessageReceivedEventArgs : EventArgs
   {
      private Message m_message; 
      public MessageReceivedEventArgs(Message message) 
      {
         m_message = message;
      }
      public Message Message
      {
         get {
            return m_message;
         }
      }
    }
}
