/*
 * Keeps one process-wide IProfileEvents, created once by the static initializer of EventsInstance.
 * Events is a set of Notify channels, one per kind of profile, device, editor or command event,
 * each typed by the argument it carries. Publishers and subscribers reach a channel through
 * EventsInstance.Events and the property named for the event.
 */
using System;
using Zalvazo.CustomArgs;
using Zalvazo.Devices;
using Zalvazo.Interfaces;

namespace Zalvazo.ProfileEvents
{
    /// <summary>
    /// The process-wide profile events, shared by every part of the editor and the profilers.
    /// </summary>
    public static class EventsInstance
    {
        /// <summary>
        /// A static readonly field, so every caller sees the same Events object for the life of the
        /// process. The runtime runs the initializer once, even when several threads reach the type
        /// at the same time.
        /// </summary>
        private static readonly IProfileEvents m_events = new Events();

        /// <summary>
        /// Exposed as the interface, so callers see only the IProfileEvents channels and not the
        /// concrete class.
        /// </summary>
        public static IProfileEvents Events
        {
            get { return m_events; }
        }
    }

    /// <summary>
    /// The profile event channels, one Notify per event.
    /// </summary>
    [CLSCompliant(false)]
    public class Events : IProfileEvents
    {
        /// <summary>
        /// Get-only auto-properties with initializers. Each channel is created along with the
        /// Events object and never replaced, so a subscription made early stays on the channel that
        /// is raised later.
        /// </summary>
        public INotify<NewProfileDataArgs> NewProfileData { get; } = new Notify<NewProfileDataArgs>();
        public INotify<ShiftStateAddedArgs> ShiftStateAdded { get; } = new Notify<ShiftStateAddedArgs>();
        public INotify<ShiftStateDeletedArgs> ShiftStateDeleted { get; } = new Notify<ShiftStateDeletedArgs>();
        public INotify<ShiftStateDataChangeArgs> ShiftStateDataChange { get; } = new Notify<ShiftStateDataChangeArgs>();
        public INotify<ShiftStateSelectionChangeArgs> ShiftStateSelectionChange { get; } = new Notify<ShiftStateSelectionChangeArgs>();
        public INotify<ControlDataChangeArgs> ControlDataChange { get; } = new Notify<ControlDataChangeArgs>();
        public INotify<ControlSelectionChangeArgs> ControlSelectionChange { get; } = new Notify<ControlSelectionChangeArgs>();
        public INotify<HidControlEventArgs> ControlValueChanged { get; } = new Notify<HidControlEventArgs>();
        public INotify<NoArgs> LanguageChanged { get; } = new Notify<NoArgs>();
        public INotify<HidDeviceOpenedArgs> HidDeviceOpened { get; } = new Notify<HidDeviceOpenedArgs>();
        public INotify<HidDeviceClosedArgs> HidDeviceClosed { get; } = new Notify<HidDeviceClosedArgs>();
        /// <summary>
        /// These two channels carry the same DeviceChangeEventArgs that DeviceList raises, so its
        /// OnDeviceAdded and OnDeviceRemoved arguments can be forwarded here without conversion.
        /// </summary>
        public INotify<DeviceChangeEventArgs> HidDevicePluggedIn { get; } = new Notify<DeviceChangeEventArgs>();
        public INotify<DeviceChangeEventArgs> HidDeviceRemoved { get; } = new Notify<DeviceChangeEventArgs>();
        public INotify<SeedChangedArgs> SeedChanged { get; } = new Notify<SeedChangedArgs>();
        /// <summary>
        /// The editor closing and focus channels carry plain EventArgs, with no data beyond the
        /// signal itself.
        /// </summary>
        public INotify<EventArgs> EditorClosing { get; } = new Notify<EventArgs>();
        public INotify<EventArgs> EditorGotFocus { get; } = new Notify<EventArgs>();
        public INotify<EventArgs> EditorLostFocus { get; } = new Notify<EventArgs>();
        public INotify<ToolStripVisibleArgs> ToolStripVisible { get; } = new Notify<ToolStripVisibleArgs>();
        /// <summary>
        /// Every Command_ channel carries NoArgs except Command_DeleteProfile, which carries
        /// DeleteProfileEventArgs.
        /// </summary>
        public INotify<NoArgs> Command_SaveProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_SaveasProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_OpenProfile { get; } = new Notify<NoArgs>();
        public INotify<DeleteProfileEventArgs> Command_DeleteProfile { get; } = new Notify<DeleteProfileEventArgs>();
        public INotify<NoArgs> Command_TestProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_NewProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_ActivateProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_ViewPressed { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_PrintProfile { get; } = new Notify<NoArgs>();
        public INotify<NoArgs> Command_ClearProfile { get; } = new Notify<NoArgs>();
        public INotify<ProfileButtonActivatedChanged> ProfileButtonActivatedChanged { get; } = new Notify<ProfileButtonActivatedChanged>();
        public INotify<ViewButtonActivatedChanged> ViewButtonActivatedChanged { get; } = new Notify<ViewButtonActivatedChanged>();
        public INotify<BrandingChanged> BrandingChanged { get; } = new Notify<BrandingChanged>();
        public INotify<SetViewByIdArgs> SetViewById { get; } = new Notify<SetViewByIdArgs>();
        public INotify<DeviceChangedArgs> DeviceChanged { get; } = new Notify<DeviceChangedArgs>();
        public INotify<GenericViewButtonEventArgs> GenericViewButton { get; } = new Notify<GenericViewButtonEventArgs>();
        public INotify<StartupProfileChangedEventArgs> StartupProfileChanged { get; } = new Notify<StartupProfileChangedEventArgs>();
        public INotify<ProfileRenamedEventArgs> ProfileRenamed { get; } = new Notify<ProfileRenamedEventArgs>();
        /// <summary>
        /// Signal-only like the commands: NoArgs carries no data.
        /// </summary>
        public INotify<NoArgs> ProfileModifiedExternally { get; } = new Notify<NoArgs>();
    }
}
