// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using System;
using System.Linq;
using DampingLevel = Zalvazo.Devices.Sensors.SensorDamping.DampingLevel;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// A sensor damping level picker under a picture, one choice per level.
    /// </summary>
    public class SensorDamping : ChoiceControl<DampingLevel>
    {
        public SensorDamping()
        {
            AddChoices(Enum.GetValues(typeof(DampingLevel)).Cast<DampingLevel>(), level => string.Format(Strings.Get("Level"), (byte)level));
        }
    }
}
