using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using Zalvazo.DeviceSeeds;

namespace Zalvazo.Interfaces
{
	//  IBrand interface to be accessed by user extensions.
	//  This interface can be used to gain access to various properties 
	//  and events for a brand (comparable to the Brand IOwner interface 
	//  on the backend).
    [System.CLSCompliant(false)]
	public interface IBrand : IApplicationView, IShowSeedList
    {
        // Properties
        //	Host Product Image 1.
        Image ProductImage1 { get; set; }
        //	Host Product Image 2.
        Image ProductImage2 { get; set; }
        //	Product Name as defined by brand.
        Label ProductTitle { get; set; }
        //	The settings page of this brand. This settings page will be used in the 
        //	settings dialog.
        //	<b>NOTE</b>: This page needs to be explicitly set by a user extension when the brand 
        //	implements a custom settings page.
        IWPFSettingsPage SettingsPage { get; set; }
        //	The product name of the current profile
        UserControl ProductName { get; set; }
		//		Indicates whether or not the user is allowed to resize the main window. Although 
		//		this setting can also be set via the ControllerDefinition this is not the preffered 
		//		method, because the main window needs to be created before calling the 
		//		GetControllerDefiniton method.
		new bool WindowResizeable { get; set; }
		//		The resolution the window should get at startup. If the MaxResolution X value is 
		//		lower then 800 then this value will take precedence and the window size will be 
		//		lower then the standard window size (default) of 800 x 569 (height x width). Although 
		//		this setting can also be set via the ControllerDefinition this is not the preffered 
		//		method, because the main window needs to be created before calling the 
		//		GetControllerDefiniton method.
		new int WindowWidth { get; set; }
		/// <summary>
		/// These "new" members hide the read-only ones in IApplicationView; a caller typed as
		/// IApplicationView gets the getter only, and the implementation has to keep both views
		/// returning the same value.
		/// </summary>
		new int WindowHeight { get; set; }
	}
}
