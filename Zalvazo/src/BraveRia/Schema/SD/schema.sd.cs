/*
 * Builds the singleton schema for the SD node types: one QuickerSchema over the "schema_sd.pr0"
 * resource of this assembly, whose RegisterNodes callback binds thirty-five tags, each to the
 * CreateNode factory of the class that defines it. The node classes appear here only through their
 * StaticTag and CreateNode members, and callers reach the schema only through Instance.
 */
using System;
using System.Reflection;
using Zalvazo;
using BraveRia;
using BraveRia.Validator;

namespace BraveRia.Schema.SD {
  public sealed class Schema {
    /// <summary>
    /// The static readonly initializer runs once, before Instance first returns, so every caller
    /// shares this one QuickerSchema.
    /// </summary>
    static readonly QuickerSchema schema = new QuickerSchema(
        new ValidatorInContext(Assembly.GetExecutingAssembly(), "schema_sd.pr0"),
        new RegisterNodeHandler(RegisterNodes)
    );

    /// <summary>
    /// Returns the same object on every call.
    /// </summary>
    public static ISchema Instance { get { return schema; } }
    /// <summary>
    /// Every class named here must expose a static StaticTag and a static CreateNode whose
    /// signature matches CreateHandler, as the print classes' CreateNode(Base) does, because each
    /// delegate is built from that method group; adding a node type means adding a line with that
    /// pair.
    /// </summary>
    private static void RegisterNodes(QuickerSchema sc) {
      sc.Register(Profile.StaticTag, new CreateHandler(Profile.CreateNode));
      sc.Register(ControllerList.StaticTag, new CreateHandler(ControllerList.CreateNode));
      sc.Register(Controller.StaticTag, new CreateHandler(Controller.CreateNode));
      sc.Register(Member.StaticTag, new CreateHandler(Member.CreateNode));
      sc.Register(ControlList.StaticTag, new CreateHandler(ControlList.CreateNode));
      sc.Register(ControlSlider.StaticTag, new CreateHandler(ControlSlider.CreateNode));
      sc.Register(ControlMiniStick.StaticTag, new CreateHandler(ControlMiniStick.CreateNode));
      sc.Register(ControlAxis.StaticTag, new CreateHandler(ControlAxis.CreateNode));
      sc.Register(ControlButton.StaticTag, new CreateHandler(ControlButton.CreateNode));
      sc.Register(ControlHat.StaticTag, new CreateHandler(ControlHat.CreateNode));
      sc.Register(ControlMousePointer.StaticTag, new CreateHandler(ControlMousePointer.CreateNode));
      sc.Register(ControlMouseAxis.StaticTag, new CreateHandler(ControlMouseAxis.CreateNode));
      sc.Register(Bands.StaticTag, new CreateHandler(Bands.CreateNode));
      sc.Register(Mouse.StaticTag, new CreateHandler(Mouse.CreateNode));
      sc.Register(MouseX.StaticTag, new CreateHandler(MouseX.CreateNode));
      sc.Register(MouseY.StaticTag, new CreateHandler(MouseY.CreateNode));
      sc.Register(Directional.StaticTag, new CreateHandler(Directional.CreateNode));
      sc.Register(Band.StaticTag, new CreateHandler(Band.CreateNode));
      sc.Register(ShiftList.StaticTag, new CreateHandler(ShiftList.CreateNode));
      sc.Register(Shift.StaticTag, new CreateHandler(Shift.CreateNode));
      sc.Register(ShiftCommand.StaticTag, new CreateHandler(ShiftCommand.CreateNode));
      sc.Register(SelectionSet.StaticTag, new CreateHandler(SelectionSet.CreateNode));
      sc.Register(ButtonCombo.StaticTag, new CreateHandler(ButtonCombo.CreateNode));
      sc.Register(AssignmentList.StaticTag, new CreateHandler(AssignmentList.CreateNode));
      sc.Register(CommandList.StaticTag, new CreateHandler(CommandList.CreateNode));
      sc.Register(CommandAction.StaticTag, new CreateHandler(CommandAction.CreateNode));
      sc.Register(CommandString.StaticTag, new CreateHandler(CommandString.CreateNode));
      sc.Register(ActionBlock.StaticTag, new CreateHandler(ActionBlock.CreateNode));
      sc.Register(Action.StaticTag, new CreateHandler(Action.CreateNode));
      sc.Register(StringAction.StaticTag, new CreateHandler(StringAction.CreateNode));
      sc.Register(ButtonHid.StaticTag, new CreateHandler(ButtonHid.CreateNode));
      sc.Register(EnvelopeSensitivity.StaticTag, new CreateHandler(EnvelopeSensitivity.CreateNode));
      sc.Register(ReportAs.StaticTag, new CreateHandler(ReportAs.CreateNode));
      sc.Register(BlastList.StaticTag, new CreateHandler(BlastList.CreateNode));
      sc.Register(Blast.StaticTag, new CreateHandler(Blast.CreateNode));
    }
  }
}
