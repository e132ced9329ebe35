// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System;
using System.Linq;
using PowerLevel = Zalvazo.Devices.Sensors.PowerConsumption.PowerLevel;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// A sensor power level picker, one choice per level.
    /// </summary>
    public class PowerConsumption : ChoiceControl<PowerLevel>
    {
        public PowerConsumption()
        {
            AddChoices(Enum.GetValues(typeof(PowerLevel)).Cast<PowerLevel>(), level => string.Format(Strings.Get("Watts"), (byte)level));
        }
    }
}
