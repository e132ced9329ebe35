using System;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using Zalvazo.Interfaces;
using BraveRia.Schema.SD;

namespace Zalvazo.Interfaces
{
	// This interface can be used to gain access to events that are raised
	// from within the profile (also comparable to the profile class on the
	// backend).
	[ System.CLSCompliant( false ) ]
	public interface IProfileEvents
	{
		// profile new was called, a new profile has been created.
		INotify<NewProfileDataArgs>      NewProfileData     { get; }

		// Raised when profile code has added a shiftstate.
		INotify<ShiftStateAddedArgs>     ShiftStateAdded    { get; }

		// Raised when profile code has deleted a shiftstate.
		INotify<ShiftStateDeletedArgs>   ShiftStateDeleted  { get; }

		// Raised when the shiftstate data has changed
		INotify<ShiftStateDataChangeArgs> ShiftStateDataChange { get; }

		// Raised when the user has changed the shift state selection.
		INotify<ShiftStateSelectionChangeArgs> ShiftStateSelectionChange { get; }

		// Raised when profile code has modified control data.
		INotify<ControlDataChangeArgs>   ControlDataChange { get; }

		// Raised when the user has changed the control selection.
		INotify<ControlSelectionChangeArgs> ControlSelectionChange { get; }

		// Raised when the selected control of the mfd has changed
		INotify<HidControlEventArgs>	 ControlValueChanged { get; }

		// Raised when the user has changed the language through the settings page. 
		// modifies profile object selection.
		INotify<NoArgs> LanguageChanged { get; }

		// Raised when a hid device has been opened.
		INotify<HidDeviceOpenedArgs> HidDeviceOpened { get; }

		/// <summary>
		/// Counterpart of HidDeviceOpened, raised when a HID device has been closed.
		/// </summary>
		INotify<HidDeviceClosedArgs> HidDeviceClosed { get; }

		// If a new Pro or Mfd device gets plugged in, the it should be added.
		INotify<DeviceChangeEventArgs> HidDevicePluggedIn { get; }

		// If a new Pro or Mfd device has been removed, it should be removed.
		INotify<DeviceChangeEventArgs> HidDeviceRemoved { get; }

		// Raised when the seed settings have changed, new seeds available.
		INotify<SeedChangedArgs>      SeedChanged     { get; }

		/// <summary>
		/// Editor lifecycle and focus notifications carrying plain EventArgs.
		/// </summary>
		INotify<System.EventArgs> EditorClosing { get; }

		INotify<System.EventArgs> EditorGotFocus { get; }
		INotify<System.EventArgs> EditorLostFocus { get; }
		
		/// <summary>
		/// Carries whether the tool strip should be visible.
		/// </summary>
		INotify<ToolStripVisibleArgs> ToolStripVisible { get; }

		/// <summary>
		/// Menu and toolbar commands sent through the same channels; only delete carries arguments,
		/// naming the profile to delete.
		/// </summary>
		INotify<NoArgs> Command_SaveProfile { get; }
		INotify<NoArgs> Command_SaveasProfile { get; }
		INotify<NoArgs> Command_OpenProfile { get; }
		INotify<DeleteProfileEventArgs> Command_DeleteProfile { get; }
		INotify<NoArgs> Command_TestProfile { get; }
		INotify<NoArgs> Command_NewProfile { get; }
		INotify<NoArgs> Command_ActivateProfile { get; }
		INotify<NoArgs> Command_ViewPressed { get; }
		INotify<NoArgs> Command_PrintProfile { get; }
		INotify<NoArgs> Command_ClearProfile { get; }

		/// <summary>
		/// Tell listeners that the activated state of the profile and view buttons has changed.
		/// </summary>
		INotify<ProfileButtonActivatedChanged> ProfileButtonActivatedChanged { get; }
		INotify<ViewButtonActivatedChanged> ViewButtonActivatedChanged { get; }

		INotify<BrandingChanged> BrandingChanged { get; }

		/// <summary>
		/// Asks listeners to switch to the view whose id the arguments give.
		/// </summary>
		INotify<SetViewByIdArgs> SetViewById { get; }
		INotify<DeviceChangedArgs> DeviceChanged { get; }
		INotify<GenericViewButtonEventArgs> GenericViewButton { get; }
		INotify<StartupProfileChangedEventArgs> StartupProfileChanged { get; }

		INotify<ProfileRenamedEventArgs> ProfileRenamed { get; }

        /// <summary>
        /// Raised when the profile has been modified outside the editor; it carries no arguments.
        /// </summary>
        INotify<NoArgs> ProfileModifiedExternally { get; }
	}
}
