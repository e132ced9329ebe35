using System.Xml;

namespace Zalvazo.Helpers
{
    /// <summary>
    /// XML helpers for the profile-setting panels.
    /// </summary>
    public static class Xml
    {
        /// <summary>
        /// Returns the first child of parent with the given name, or null when there is none.
        /// </summary>
        public static XmlNode FindNode(XmlNode parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Name == name)
                {
                    return child;
                }
            }
            return null;
        }
    }
}
