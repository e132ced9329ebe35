/*
 * Declares a WPF editor element that exposes a device type, an Action array and child elements;
 * AddAction returns a bool, and the hover properties return a UserControl or ITimeArtist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BraveRia.Schema.SD;
namespace Zalvazo.ActionBlockEditor
{
  public interface IActionArtist
	{
		BraveRia.Schema.SD.Event.EnumDeviceType DeviceType { get; }
    bool IsMultiAction { get; set; }
		BraveRia.Schema.SD.Action[] Actions { get; }
		UserControl ElementUnderMouse { get; }
		ITimeArtist TimeArtistUnderMouse { get; }
		// Add a new action
		bool AddAction( BraveRia.Schema.SD.Action action );
		// Clone this Action Artist
		IActionArtist Clone();
		void SetActionTime( uint time );
		UIElementCollection Children { get; }
	}
}
