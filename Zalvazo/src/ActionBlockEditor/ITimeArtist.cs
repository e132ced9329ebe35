using System;
using System.Windows;
using System.Windows.Controls;
using BraveRia.Schema.SD;
namespace Zalvazo.ActionBlockEditor
{
	// Methods for the Receiver to change the Display and Time values
	// in the Artist
	public interface ITimeArtist
	{
		/// <summary>
		/// Unsigned milliseconds, so the time value can never be negative.
		/// </summary>
		uint Milliseconds { get; set; }
		/// <summary>
		/// The action whose time this artist shows and edits.
		/// </summary>
		BraveRia.Schema.SD.Action Action { get; set; }
		// Clone this Time Artist
		ITimeArtist Clone();
	}
}
