using System;
using System.Windows.Controls;

namespace Zalvazo.Interfaces
{
	//  This interface can be used to define a custom settings page.
	//  The default interface is fine for now.
	[System.CLSCompliant(false)]
	public interface IWPFSettingsPage
	{
		//	Method called from application when it requires the settings page to ensure all local strings are updated to the correct language.
		void ApplyLocalisationStrings();
		// Function called when the user extension has to close to give a chance to perform close operations, such as save settings.
		void Uninitialize();
		//	If this page is disabled, then it will not show up, and not accept messages.
		bool IsEnabled { get; set; }
	}
}
