namespace Zalvazo.DeviceSeeds
{
    /// <summary>
    /// A seed (a stock set of commands) that can be installed for a device; carried by the seed
    /// events and listed by the display seed button.
    /// </summary>
    public class Seed
    {
    }
}
