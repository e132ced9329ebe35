/*
 * Holds a byte count and a byte array, both set once by the constructor and exposed through
 * read-only properties.
 */
using System;

namespace Zalvazo.Devices
{
  public class AsyncEventArgs : EventArgs
  {
    public AsyncEventArgs(int bytesReceived, byte[] data)
    {
      m_bytesReceived = bytesReceived;
      m_data = data;
    }

    public int BytesReceived
    {
      get { return m_bytesReceived; }
    }

    public byte[] Data
    {
      get { return m_data; }
    }

    private int m_bytesReceived;

    private byte[] m_data;
  }
}
