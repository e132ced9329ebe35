/*
 * Event data holding an unsigned id, an int value and a HidControl, all fixed at construction and
 * exposed as Id, Value and Sender.
 */
using System;
using Zalvazo.Exceptions;

namespace Zalvazo.Devices 
{
	/// <summary>
	/// Provides event data for HidControl events.
	/// </summary>
	public class HidControlEventArgs : EventArgs
	{
		private uint m_id;
		private int m_value;
		private HidControl m_me;

		[CLSCompliant(false)] 
		public HidControlEventArgs(uint id, int value, HidControl me)
		{
			m_id = id;
			m_value = value;
			m_me = me;
		}

		[CLSCompliant(false)]
		public uint Id
		{
			get { return m_id;}
		}

		public int Value
		{
			get { return m_value;}
		}

		[CLSCompliant(false)]
		public HidControl Sender
		{
			get { return m_me;}
		}
	}
}
