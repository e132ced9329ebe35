using System;
using System.Collections.Generic;
using System.Windows.Forms.Integration;
using System.Globalization;
using Zalvazo.CustomArgs;
using Zalvazo.DeviceSeeds;
using BraveRia.Schema.SD;

namespace Zalvazo.Interfaces
{
	// This interface can be used to gain access to various properties 
	// and events for a brand (comparable to the Brand IOwner interface on the backend).
	[System.CLSCompliant( false )]
	public interface IApplicationView : IShowSeedList
	{
        // Methods
		//  Initialize this Application
		void Initialize( Controller Controller, Profile Profile );
		//  Close and user extensions that are handling frontEd stuff.
		void Uninitialize();

		// Properties
		//		A string that can be displayed in user interfaces to indicate the driver 
		//		version that is installed for the devices controlled by this brand.
		//		This value is optional and only set when requested by a brand.
		String DriverVersionString { get; set; }
        //		A string that can be displayed in user interfaces to indicate the software 
        //		version that is installed.
		//		This value is optional and only set when requested by a brand.
		String SoftwareVersionString { get; set; }
        //		The list of languages suppported by the profile editor.
		//		<b>NOTE</b>: This value is optional and only set when requested by a brand.
		List<CultureInfo> LanguageList { get; set; }
		//	  The host for the profile editor. To access the profile
		//	  editor of the active device this property can be accessed.
		//    <b>NOTE</b>: This property needs to be explicitly set by a user 
		//    extension when the user extension is handling the buttons in the 
		//    menu bar.
		WindowsFormsHost ProfileEditor { get; }
		//		Indicates whether or not the user is allowed to resize the main window. Although 
		//		this setting can also be set via the ControllerDefinition this is not the preffered 
		//		method, because the main window needs to be created before calling the 
		//		GetControllerDefiniton method.
		bool WindowResizeable { get; }
		//		The resolution the window should get at startup. If the MaxResolution X value is 
		//		lower then 800 then this value will take precedence and the window size will be 
		//		lower then the standard window size (default) of 800 x 569 (height x width). Although 
		//		this setting can also be set via the ControllerDefinition this is not the preffered 
		//		method, because the main window needs to be created before calling the 
		//		GetControllerDefiniton method.
		int WindowWidth  { get; }
		/// <summary>
		/// Read-only here; IBrand hides WindowResizeable, WindowWidth and WindowHeight with
		/// settable versions, so only code holding an IBrand can change them.
		/// </summary>
		int WindowHeight { get; }

		// Events
		event EventHandler                Close_Clicked;
		/// <summary>
		/// Window-chrome button events, raised so the brand or an extension can react instead of
		/// the view acting on its own.
		/// </summary>
		event EventHandler                Maximize_Clicked;
		event EventHandler                Minimize_Clicked;
		event EventHandler                ShowTips_Clicked;
		/// <summary>
		/// These four carry their own argument types, so a handler must match the delegate declared
		/// for each click.
		/// </summary>
		event DownloadProfilesEventHandler DownloadProfiles_Clicked;
		event DownloadSoftwareEventHandler DownloadSoftware_Clicked;
		event ViewManualEventHandler       ViewManual_Clicked;
		event ContactUsEventHandler        ContactUs_Clicked;
		// Raised when the programming pane should be made visible.
		event EventHandler ProgrammingVisible_Changed;
	}
}
