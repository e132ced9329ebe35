using System;
using System.Windows.Forms.Integration;
using BraveRia.Schema.SD;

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
	[System.CLSCompliant( false )]
	public interface IDeviceView : IProfileView
	{
		//  Initialises the profile view. The properties and functions of this 
		//  interface can only be used after calling initialise.
		void Initialize( IGetStreamData resources );
        //  Sets the id of a view.
        void SetId( String id );
	}
}
