namespace Zalvazo.Devices.Sensors.PMW3310
{
    /// <summary>
    /// The PMW3310 Rotax is the PMW3389's (-30..30 degrees in one two's-complement byte).
    /// </summary>
    public class Rotax : PMW3389.Rotax
    {
    }
}
