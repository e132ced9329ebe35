using System.Linq;

namespace Zalvazo.RATPro
{
    /// <summary>
    /// A lightweight class for simplifying the description of a single control assignment action.
    /// </summary>
    public class ControlAssignment
    {
        /// <summary>
        /// Construct a ControlAssignment from all it's required prarameters.  This constructor
        /// takes in the direction to use for directional axies.
        /// </summary>
        /// <param name="id">The control ID.</param>
        /// <param name="band">The band that contains the control.</param>
        /// <param name="role">The control assignment role to use.</param>
        /// <param name="directionalAxis">The direction to use for directional axies.</param>
        public ControlAssignment(uint id, ushort band, BraveRia.Schema.SD.PersistRole.EnumRoleType role, BraveRia.Schema.SD.Directional.AxisDirection directionalAxis)
        {
            Band = band;
            Id = id;
            Role = role;
            DirectionalAxis = directionalAxis;
        }

        /// <summary>
        /// Construct a ControlAssignment from all it's required prarameters.  This constructor
        /// always uses the positive direction for directional axies.
        /// </summary>
        /// <param name="id">The control ID.</param>
        /// <param name="band">The band that contains the control.</param>
        /// <param name="role">The control assignment role to use.</param>
        public ControlAssignment(uint id, ushort band, BraveRia.Schema.SD.PersistRole.EnumRoleType role)
        {
            Band = band;
            Id = id;
            Role = role;
            // The two-argument form is the same as passing AxisDirection.Positive.
            DirectionalAxis = BraveRia.Schema.SD.Directional.AxisDirection.Positive;
        }

        /// <summary>
        /// Gets the band that contains the control.
        /// </summary>
        public ushort Band { get; private set; }

        /// <summary>
        /// Gets the control ID.
        /// </summary>
        public uint Id { get; private set; }

        /// <summary>
        /// Gets the control assignment role to use.
        /// </summary>
        public BraveRia.Schema.SD.PersistRole.EnumRoleType Role { get; private set; }

        /// <summary>
        /// Gets the direction to use for directional axies.
        /// </summary>
        public BraveRia.Schema.SD.Directional.AxisDirection DirectionalAxis { get; private set; }
    }
}
