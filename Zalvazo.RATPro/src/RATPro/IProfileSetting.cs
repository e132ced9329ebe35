using System.Linq;

namespace RATPro
{
    /// <summary>
    /// Any Configuration that implement the IZalvazoConfiguration has to inherit from IProfileSetting.
    /// Use this interface to tell IZalvazoConfiguration if this class applies localization strings to the UI control
    /// fields.
    /// </summary>
    public interface IProfileSetting
    {
        /// <summary>
        /// Called to put translated strings on the implementing screen's controls.
        /// </summary>
        void ApplyLocalizationStrings();
    }
}
