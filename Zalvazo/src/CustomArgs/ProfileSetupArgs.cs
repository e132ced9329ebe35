/*
 * Defines event argument classes that carry view button indices, activation and visibility flags,
 * a branding value, a view id, manual, contact and download links, a device or button reference,
 * and startup, delete and rename details for profiles. Every class except NoArgs derives from
 * EventArgs, so they can be used with EventHandler<T>. Each value is set once in the constructor
 * and read back through a getter. Where a parameterless constructor exists, the string, device or
 * button it would carry stays null.
 */
using System;
using Zalvazo.Helpers;
using Zalvazo.Devices;
using BraveRia.Schema.SD;
using Zalvazo.DeviceSeeds;

namespace Zalvazo.CustomArgs
{
    #region Custom Objects for profile setup Event Handling
    /// <summary>
    /// The index is stored exactly as passed, with no range check.
    /// </summary>
    public class ViewButtonEventArgs : EventArgs
    {
        private int iIndex; // Control Context Index
        public int Index
        {
            get { return iIndex; }
        }

        public ViewButtonEventArgs(int index)
        {
            iIndex = index;
        }
    }

    public class ToolStripVisibleArgs : EventArgs
    {
        private bool bVisible;
        public bool Visible
        {
            get { return bVisible; }
        }

        public ToolStripVisibleArgs(bool visible)
        {
            bVisible = visible;
        }
    }

    /// <summary>
    /// Unlike the other classes here, NoArgs does not derive from EventArgs and holds nothing.
    /// </summary>
    public class NoArgs
    {
        public NoArgs()
        {
        }
    }

    /// <summary>
    /// Has the same shape as ViewButtonActivatedChanged. The two are separate types, so a handler
    /// typed for one cannot receive the other.
    /// </summary>
    public class ProfileButtonActivatedChanged : EventArgs
    {
        private bool bActivated;
        public bool Activated
        {
            get { return bActivated; }
        }

        public ProfileButtonActivatedChanged(bool activated)
        {
            bActivated = activated;
        }
    }

    public class ViewButtonActivatedChanged : EventArgs
    {
        private bool bActivated;
        public bool Activated
        {
            get { return bActivated; }
        }

        public ViewButtonActivatedChanged(bool activated)
        {
            bActivated = activated;
        }
    }

    public class BrandingChanged : EventArgs
    {
        /// <summary>
        /// NONE is the first member, so it is the enum's default value 0. CYBORG is 1.
        /// </summary>
        public enum brand { NONE, CYBORG, };
        private brand m_branding;

        public brand Branding
        {
            get { return m_branding; }
        }

        public BrandingChanged(brand branding)
        {
            m_branding = branding;
        }
    }

    /// <summary>
    /// The id string is stored as given, with no null or empty check.
    /// </summary>
    public class SetViewByIdArgs :  EventArgs
    {
        private string m_id;

        public string Id
        {
            get { return m_id; }
        }

        public SetViewByIdArgs(string id)
        {
            m_id = id;
        }
    }

    /// <summary>
    /// Carries two independent strings, a url and an html file name. Either can be null, and
    /// nothing checks that they agree.
    /// </summary>
    public class ViewManualArgs : EventArgs
    {
        private string m_url;
        private string m_htmlFile;

        public string url
        {
            get { return m_url; }
        }

        public string htmlFile
        {
            get { return m_htmlFile; }
        }

        public ViewManualArgs(string url, string htmlFile)
        {
            m_url = url;
            m_htmlFile = htmlFile;
        }
    }

    /// <summary>
    /// The parameterless constructor leaves url null. DownloadSoftwareArgs and DownloadProfilesArgs
    /// below follow the same pattern.
    /// </summary>
    public class ContactUsArgs : EventArgs
    {
        private string m_url;

        public string url
        {
            get { return m_url; }
        }

        public ContactUsArgs()
        {
        }
        public ContactUsArgs(string url)
        {
            m_url = url;
        }
    }
    public class DownloadSoftwareArgs : EventArgs
    {
        private string m_url;

        public string url
        {
            get { return m_url; }
        }

        public DownloadSoftwareArgs()
        {
        }
        public DownloadSoftwareArgs(string url)
        {
            m_url = url;
        }
    }

    public class DownloadProfilesArgs : EventArgs
    {
        private string m_url;

        public string url
        {
            get { return m_url; }
        }

        public DownloadProfilesArgs()
        {
        }
        public DownloadProfilesArgs(string url)
        {
            m_url = url;
        }
    }

    /// <summary>
    /// When built with the parameterless constructor, Device stays null.
    /// </summary>
    public class DeviceChangedArgs : EventArgs
    {
        private Device m_device;

        public Device Device
        {
            get { return m_device; }
        }

        public DeviceChangedArgs()
        {
        }
        public DeviceChangedArgs(Device device)
        {
            m_device = device;
        }
    }

    /// <summary>
    /// Holds a reference to the button itself, not a copy, so a handler sees and can change the
    /// live control.
    /// </summary>
    public class GenericViewButtonEventArgs : EventArgs
    {
        private Zalvazo.CustomButton.CustomButton m_button;

        public Zalvazo.CustomButton.CustomButton Button
        {
            get { return m_button; }
        }

        public GenericViewButtonEventArgs()
        {
        }
        public GenericViewButtonEventArgs(Zalvazo.CustomButton.CustomButton button)
        {
            m_button = button;
        }
    }
    /// <summary>
    /// Alias is a Guid value type and is therefore never null, while Profile can be null.
    /// </summary>
    public class StartupProfileChangedEventArgs : EventArgs
    {
        private Guid m_alias;
        public Guid Alias
        {
            get { return m_alias; }
        }

        private string m_profile;
        public string Profile
        {
            get { return m_profile; }
        }

        public StartupProfileChangedEventArgs(Guid alias, string profile)
        {
            m_alias = alias;
            m_profile = profile;
        }
    }
    /// <summary>
    /// The filename is passed through unchanged, with no check that it exists or is well formed.
    /// </summary>
    public class DeleteProfileEventArgs : EventArgs
    {
        private string m_filename;
        public string Filename
        {
            get { return m_filename; }
        }

        public DeleteProfileEventArgs(string filename)
        {
            m_filename = filename;
        }
    }

    /// <summary>
    /// The four auto-properties have private setters and are assigned only in the constructor, so
    /// other code can only read them.
    /// </summary>
    public class ProfileRenamedEventArgs : EventArgs
    {
        public ProfileRenamedEventArgs(string oldFilename, string newFilename, string oldName, string newName)
        {
            this.OldFilename = oldFilename;
            this.NewFilename = newFilename;
            this.OldName = oldName;
            this.NewName = newName;
        }

        public string OldFilename { get; private set; }
        public string NewFilename { get; private set; }
        public string OldName { get; private set; }
        public string NewName { get; private set; }
    }
    #endregion
}
