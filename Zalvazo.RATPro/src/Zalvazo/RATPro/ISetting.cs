/*
 * Declares the two operations every setting exposes: applying localization strings and resetting.
 */
namespace Zalvazo.RATPro
{
    public interface ISetting
    {
        void ApplyLocalizationStrings();
        void Reset();
    }
}
