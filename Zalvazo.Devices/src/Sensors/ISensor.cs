namespace Zalvazo.Devices.Sensors
{
    /// <summary>
    /// Marks a sensor model; each sensor class implements it alongside SensorBase.
    /// </summary>
    public interface ISensor
    {
    }
}
