/*
 * Wraps one Pr0file behind the IFile interface and forwards each call to it. Both Open overloads
 * also run SetCommandReferences over the loaded root, but only when the load reports success.
 */
namespace Zalvazo.File
{
    using RalroRo;
    using BraveRia;
    using System.IO;
    using System.Windows.Forms;

    public class SDFile : IFile
    {
        /// <summary>
        /// This single Pr0file lives as long as the wrapper. Close, New and Open act on it in place
        /// rather than replacing it, so Root always reflects the latest operation.
        /// </summary>
        private Pr0file m_profile = new Pr0file();

        public Base Root
        {
            get
            {
                return this.m_profile.Root;
            }
            set
            {
                this.m_profile.Root = value;
            }
        }

        public void Close()
        {
            this.m_profile.Close();
        }

        public bool New()
        {
            return this.m_profile.New();
        }

        public bool Open(string path)
        {
            bool ret = this.m_profile.Open(path);
            // On a failed open the root is not processed, and false is returned unchanged.
            if (ret)
            {
                BraveRia.Schema.SD.Profile.SetCommandReferences(this.m_profile.Root);
            }
            return ret;
        }

        public bool Open(Stream data)
        {
            bool ret = this.m_profile.Open(data);
            if (ret)
            {
                BraveRia.Schema.SD.Profile.SetCommandReferences(this.m_profile.Root);
            }
            return ret;
        }

        public void Print(Control control)
        {
            this.m_profile.Print(control);
        }

        public bool Save(string path)
        {
            return this.m_profile.Save(path);
        }
    }
}
