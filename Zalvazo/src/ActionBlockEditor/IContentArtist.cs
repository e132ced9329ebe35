using System.Windows;
using System.Windows.Controls;
using BraveRia.Schema.SD;
namespace Zalvazo.ActionBlockEditor
{
	// Methods for the Receiver to change the Display values
	// in the Artist
	public interface IContentArtist
	{
		/// <summary>
		/// Untyped, so the receiver may hand over any object and the artist decides how to show it.
		/// </summary>
		object DisplayContent { get; set; }
		// Clone this Content Artist
		IContentArtist Clone();
	}
}
