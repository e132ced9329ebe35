/*
 * Event data exposing the byte array given to its constructor, without copying it.
 */
using System;

namespace Zalvazo.Devices {
	public class HidDataEventArgs : EventArgs {

		private byte[] m_data;

		public HidDataEventArgs(byte[] data) {
			m_data = data;
		}

		public byte[] Data {
			get {return m_data;}
		}
	}
}
