
/*
 * Holds four GUID strings as public compile-time constants, one for each X55 and X56 stick and
 * throttle entry. The class has no other members and no state.
 */
namespace Zalvazo.Balias
{
    public class Baliases
    {
        // X55 Stick // CE42E445-968C-4A74-BC30-1B3A6B461AE5
        public const string X55Rhino_Stick = "CE42E445-968C-4A74-BC30-1B3A6B461AE5";

        // X55 Throttle // 8CC2AA25-2B7A-47B9-A9FE-78C1E06E6904
        public const string X55Rhino_Throttle = "8CC2AA25-2B7A-47B9-A9FE-78C1E06E6904";

        // X56 Stick // A878DE15-5A3E-44B3-8128-6CCBBE905BD2
        public const string X56Rhino_Stick = "A878DE15-5A3E-44B3-8128-6CCBBE905BD2";

        // X56 Throttle // F10E3B85-8822-4CD5-9A18-D6BD299C26D8
        public const string X56Rhino_Throttle = "F10E3B85-8822-4CD5-9A18-D6BD299C26D8";
    }
}
