namespace Zalvazo.ProfileLinking
{
    /// <summary>
    /// One entry of the links file: while Program runs, the devices use the profile file Profile.
    /// </summary>
    public class ProfileLink
    {
        public ProfileLink(string program, string profile)
        {
            Program = program;
            Profile = profile;
        }

        /// <summary>Path (or file name) of the program's executable.</summary>
        public string Program { get; private set; }

        /// <summary>Path of the profile file.</summary>
        public string Profile { get; private set; }
    }
}
