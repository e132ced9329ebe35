using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Values no file of the device library gives. They are this project's choice, in the
    /// plainest form that fits GroupedDevice's feature reports: byte 0 the report id, then the
    /// value from byte 1 (a GUID in bytes 1–16, as GroupId; a string zero-padded in UTF-8).
    /// </summary>
    internal static class ProjectChoices
    {
        /// <summary>Device interface class of the programmable (profile) interface.</summary>
        internal static readonly Guid TorontoInterfaceGuid = new Guid("6C1E2A3F-0B6D-4B1E-9C0A-5E1F7A3D2C41");

        /// <summary>Feature report holding the alias GUID in bytes 1–16.</summary>
        internal const byte TorontoAliasReport = 1;

        /// <summary>Feature report holding the balias GUID in bytes 1–16.</summary>
        internal const byte TorontoBaliasReport = 2;

        /// <summary>Feature report holding the profile name from byte 1; all zero = no profile.</summary>
        internal const byte TorontoProfileReport = 3;

        /// <summary>GroupedDevice command number of the LED colour (3 data bytes: R, G, B), after Mode = 1 and LedBrightness = 2.</summary>
        internal const byte GroupRgbCommand = 3;
    }
}
