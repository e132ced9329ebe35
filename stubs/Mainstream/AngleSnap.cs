// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// Angle snapping on or off; null while neither is chosen.
    /// </summary>
    public class AngleSnap : ChoiceControl
    {
        public AngleSnap()
        {
            AddChoice(true, delegate { return Strings.Get("On"); });
            AddChoice(false, delegate { return Strings.Get("Off"); });
            ApplyLocalizationStrings();
        }

        /// <summary>
        /// Gets or sets whether angle snapping is on; null checks neither choice.
        /// </summary>
        public bool? IsAngleSnapOn
        {
            get { return (bool?)SelectedValue; }
            set { SelectedValue = value; }
        }
    }
}
