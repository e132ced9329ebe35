// A stand-in for the branded shell's control library (assembly Mainstream), which is not part of this project.
using Distance = Zalvazo.Devices.Sensors.PMW3360.LiftHeight.Distance;

namespace Zalvazo.Branding.Mainstream
{
    /// <summary>
    /// The PMW3360 lift height beside its picture: off, +2 mm or +3 mm.
    /// </summary>
    public class LiftHeight_PMW3360 : ChoiceControl<Distance>
    {
        public LiftHeight_PMW3360()
        {
            AddChoices(new[] { Distance.Off, Distance._2mm, Distance._3mm }, distance => Strings.Get("Distance_" + distance));
        }
    }
}
