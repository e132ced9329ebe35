// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System.Globalization;
using System.Resources;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// The controls' texts, read from Strings.resx (and its satellite cultures) for the current UI culture.
    /// </summary>
    internal static class Strings
    {
        private static readonly ResourceManager m_resources = new ResourceManager("Zalvazo.Branding.Mainstream.Strings", typeof(Strings).Assembly);

        /// <summary>
        /// Returns the text stored under <paramref name="name"/>, or the name when there is none.
        /// </summary>
        public static string Get(string name)
        {
            return m_resources.GetString(name, CultureInfo.CurrentUICulture) ?? name;
        }
    }
}
