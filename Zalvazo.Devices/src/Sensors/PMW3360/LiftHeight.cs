namespace Zalvazo.Devices.Sensors.PMW3360
{
    /// <summary>
    /// The PMW3360 lift height is the PMW3330's (Off, +2 mm, +3 mm in one byte).
    /// </summary>
    public class LiftHeight : PMW3330.LiftHeight
    {
    }
}
