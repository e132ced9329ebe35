using System;

namespace BraveRia.Schema.SD
{
    /// <summary>
    /// A loaded profile: its display name and the Id that identifies it on a device slot.
    /// </summary>
    public class Profile
    {
        /// <summary>
        /// Name shown for the profile.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Identifies the profile; Guid.Empty means a default or empty profile.
        /// </summary>
        public Guid Id { get; set; }
    }

    /// <summary>
    /// The controller a profile is written for; carried by the profile events and views.
    /// </summary>
    public class Controller
    {
    }

    /// <summary>
    /// A shift state of a profile; carried by the shift state events.
    /// </summary>
    public class Shift
    {
    }

    /// <summary>
    /// The role a control section plays in a profile.
    /// </summary>
    public static class PersistRole
    {
        public enum EnumRoleType { RoleBands }
    }

    /// <summary>
    /// A directional control; its axis direction selects which half of the axis a command uses.
    /// </summary>
    public static class Directional
    {
        public enum AxisDirection { Positive }
    }
}
