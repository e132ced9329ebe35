/*
 * Drag-and-drop event data: constructing with an image marks it running, while constructing with a
 * flag leaves Image null.
 */
using System;
using System.Windows.Media;

namespace Zalvazo.ProfileControl {
	public class DragDropEventArgs : EventArgs
	{

		public DragDropEventArgs(ImageSource image)
		{
			Image = image;
			Running = true;
		}

		public DragDropEventArgs(bool running)
		{
			Running = running;
		}

		public ImageSource Image { get; private set; }

		public bool Running { get; private set; }
	}
}
