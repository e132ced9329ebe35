using System;
using System.Drawing;
using Zalvazo.Interfaces;

namespace Zalvazo.Interfaces
{
	//  This interface can be used in the GetController method of a controller.
	//  These interfaces have been implemented by the default view and can also 
	//  be used in a custom view to define if the profile editor, mfd, graphical 
	//  keycal etc should be displayed.
	//  Comment: The idea is that if a dx apllication is started, we can use this 
	//  interface to determine which views are available. For example, the Pro 
	//  profile needs to check wether or not the keycal is enabled when setting up 
	//  the keyboard handling.
	[ System.CLSCompliant( false ) ]
	public interface IProfileView
	{
        //  Initialises the profile view. The properties and functions of this 
        //  interface can only be used after calling initialise.
		void InitData( BraveRia.Schema.SD.Profile profile, BraveRia.Schema.SD.Controller controller );

        //  The name of the view. Can be used for example, in a menu to select all the 
        //  available views.
		String        ViewName { get; set; }
        //  The icon of the view. Can be used for displaying in a user interface.
		Icon          ViewIcon { get; set; }
        //  The size of the view.
		Size          Size { get; set; }
		//  The background colour of the view..
		Color         BackColor { get; set; }
        //	Redraw the caption area and border.

        void Invalidate();
        //  Hide the view and close the object..
		void Close();
        //  Show / hide the view.
		bool Visible { get; set; }
        //  Id the view.
		string Id { get; }
	}
}
