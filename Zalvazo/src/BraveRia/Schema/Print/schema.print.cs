/*
 * Defines the node types of the print schema and the singleton schema that creates them by tag.
 * Schema builds one QuickerSchema from a validator over the "schema_print.pr0" resource of this
 * assembly and a RegisterNodes callback that maps seven tags to CreateNode factories. Every node
 * derives from SchemaBase, whose Schema property returns that singleton. Each Persist override
 * hands its fields to an IPersistAttributes stream by attribute name. Positioned items chain to
 * PrintItem for position and size, and the two page kinds chain to Page for the shift limit.
 */
using System.Reflection;
using Zalvazo;
using BraveRia;
using BraveRia.Validator;

namespace BraveRia.Schema.Print {
  /// <summary>
  /// A positioned item with an unsigned id and a flow direction; its members and Persist sequence
  /// match FlowControl, and only its tag differs, which also changes the attribute name used for
  /// the id.
  /// </summary>
  public class FixedControl : PrintItem {
    public FixedControl(Base parent) : base(parent) { }
    public static FixedControl CreateNode(Base parent) { return new FixedControl(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    public uint Hid { get { return m_hid; } set { m_hid = value; } }
    /// <summary>
    /// m_flow is a uint, the type the validated Persist overload takes by ref; the cast does no
    /// range check, so any stored number reads back as an EnumFlow value, named or not.
    /// </summary>
    public FixedControl.EnumFlow Flow { get { return (FixedControl.EnumFlow)m_flow; } set { m_flow = (uint)value; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      // The id is persisted under the attribute named by Tag, here "fixedcontrol", rather than
      // under a separate id name.
      stream.Persist(this, Tag, ref m_hid);
      // s_flow supplies the allowed pairs for this attribute: 0 with "vertical" and 1 with
      // "horizontal".
      stream.Persist(this, "flow", s_flow, ref m_flow);
      // PrintItem adds x, y, width and height after the control's own attributes.
      base.Persist(stream, msgSink);
    }

    public enum EnumFlow { Vertical, Horizontal }

    private static string s_tag = "fixedcontrol";
    private uint m_hid;
    private uint m_flow;
    private static CFlowValues s_flow = new CFlowValues();
    /// <summary>
    /// The pairs are built from FlowControl.EnumFlow; both enums declare Vertical then Horizontal,
    /// so the numbers are 0 and 1 either way.
    /// </summary>
    private class CFlowValues : ValidUInt32StringPairs {
      public CFlowValues() {
        Add((uint)FlowControl.EnumFlow.Vertical, "vertical");
        Add((uint)FlowControl.EnumFlow.Horizontal, "horizontal");
      }
    }
  }

  /// <summary>
  /// Differs from Page only in its tag "fixedpage"; its Persist defers to Page, so it stores only
  /// maxshiftsperpage.
  /// </summary>
  public class FixedPage : Page {
    public FixedPage(Base parent) : base(parent) { }
    public static FixedPage CreateNode(Base parent) { return new FixedPage(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      base.Persist(stream, msgSink);
    }

    private static string s_tag = "fixedpage";
  }

  /// <summary>
  /// A positioned item with an id, persisted under the attribute "flowcontrol", and a flow stored
  /// as 0 or 1; its Persist order is id, flow, then the PrintItem geometry.
  /// </summary>
  public class FlowControl : PrintItem {
    public FlowControl(Base parent) : base(parent) { }
    public static FlowControl CreateNode(Base parent) { return new FlowControl(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    public uint Hid { get { return m_hid; } set { m_hid = value; } }
    public EnumFlow Flow { get { return (EnumFlow)m_flow; } set { m_flow = (uint)value; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      stream.Persist(this, Tag, ref m_hid);
      stream.Persist(this, "flow", s_flow, ref m_flow);
      base.Persist(stream, msgSink);
    }

    public enum EnumFlow { Vertical, Horizontal }

    private static string s_tag = "flowcontrol";
    private uint m_hid;
    private uint m_flow;
    private static CFlowValues s_flow = new CFlowValues();
    private class CFlowValues : ValidUInt32StringPairs {
      public CFlowValues() {
        Add((uint)FlowControl.EnumFlow.Vertical, "vertical");
        Add((uint)FlowControl.EnumFlow.Horizontal, "horizontal");
      }
    }
  }

  /// <summary>
  /// Same as FixedPage apart from its tag "flowpage".
  /// </summary>
  public class FlowPage : Page {
    public FlowPage(Base parent) : base(parent) { }
    public static FlowPage CreateNode(Base parent) { return new FlowPage(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      base.Persist(stream, msgSink);
    }

    private static string s_tag = "flowpage";
  }

  /// <summary>
  /// A positioned item with two font settings, DeviceFont with DeviceFontSize and ProfileFont with
  /// ProfileFontSize, each a face name and an unsigned size.
  /// </summary>
  public class Header : PrintItem {
    public Header(Base parent) : base(parent) { }
    public static Header CreateNode(Base parent) { return new Header(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    public string DeviceFont { get { return m_devicefont; } set { m_devicefont = value; } }
    public uint DeviceFontSize { get { return m_devicesize; } set { m_devicesize = value; } }
    public string ProfileFont { get { return m_profilefont; } set { m_profilefont = value; } }
    public uint ProfileFontSize { get { return m_profilesize; } set { m_profilesize = value; } }


    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      // Unlike the control and image classes, Header writes the PrintItem geometry first and its
      // font attributes after it.
      base.Persist(stream, msgSink);
      stream.Persist(this, "devicefont", ref m_devicefont);
      stream.Persist(this, "devicefontsize", ref m_devicesize);
      stream.Persist(this, "profilefont", ref m_profilefont);
      stream.Persist(this, "profilefontsize", ref m_profilesize);
    }

    private static string s_tag = "header";
    /// <summary>
    /// Field initializers set Arial at 18 and Arial at 14 before any Persist call; no unit or range
    /// is enforced on the sizes here.
    /// </summary>
    private string m_devicefont = "Arial";
    private uint m_devicesize = 18;
    private string m_profilefont = "Arial";
    private uint m_profilesize = 14;
  }

  /// <summary>
  /// A positioned item that refers to a resource by an unsigned number.
  /// </summary>
  public class Image : PrintItem {
    public Image(Base parent) : base(parent) { }
    public static Image CreateNode(Base parent) { return new Image(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    public uint ResourceId { get { return m_image; } set { m_image = value; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      // The resource number is persisted under "image", the class tag, before the geometry.
      stream.Persist(this, Tag, ref m_image);
      base.Persist(stream, msgSink);
    }

    private static string s_tag = "image";
    private uint m_image;
  }

  /// <summary>
  /// Base of the two page kinds; it has no CreateNode and is not registered, so the schema creates
  /// pages only through FixedPage and FlowPage.
  /// </summary>
  public class Page : SchemaBase {
    public Page(Base parent) : base(parent) { }

    public override string Tag { get { return s_tag; } }

    public uint MaxShiftsPerPage { get { return m_maxshifts; } set { m_maxshifts = value; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      // No base.Persist call follows, so for pages the chain ends with this one attribute, which
      // defaults to 0.
      stream.Persist(this, "maxshiftsperpage", ref m_maxshifts);
    }

    private static string s_tag = "page";
    private uint m_maxshifts = 0;
  }

  /// <summary>
  /// Root node, registered under "print"; its Persist writes no attributes.
  /// </summary>
  public class Print : SchemaBase {
    public Print(Base parent) : base(parent) { }
    public static Print CreateNode(Base parent) { return new Print(parent); }

    public static string StaticTag { get { return s_tag; } }
    public override string Tag { get { return s_tag; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
    }

    private static string s_tag = "print";
  }

  /// <summary>
  /// Base of the positioned items, holding unsigned left, top, width and height; like Page it has
  /// no CreateNode and is not registered.
  /// </summary>
  public class PrintItem : SchemaBase {
    public PrintItem(Base parent) : base(parent) { }

    public override string Tag { get { return s_tag; } }

    public uint Left { get { return m_left; } set { m_left = value; } }
    public uint Top { get { return m_top; } set { m_top = value; } }
    public uint Width { get { return m_width; } set { m_width = value; } }
    public uint Height { get { return m_height; } set { m_height = value; } }

    protected override void Persist(IPersistAttributes stream, IMsgSink msgSink) {
      // Attribute names differ from the property names: Left is written as "x" and Top as "y".
      stream.Persist(this, "x", ref m_left);
      stream.Persist(this, "y", ref m_top);
      stream.Persist(this, "width", ref m_width);
      stream.Persist(this, "height", ref m_height);
    }

    static string s_tag = "printitem";
    private uint m_left;
    private uint m_top;
    private uint m_width;
    private uint m_height;
  }

  public class PrintNode {
  }

  public abstract class SchemaBase : Base {
    protected SchemaBase(Base parent) : base(parent) { }
    /// <summary>
    /// Full qualification is needed because inside this class the simple name Schema binds to this
    /// property, not to the Schema class below.
    /// </summary>
    public override ISchema Schema { get { return BraveRia.Schema.Print.Schema.Instance; } }
  }

	/// <summary>
	/// Holds the print schema singleton; the private constructor blocks instances, so callers go
	/// through Instance.
	/// </summary>
	public sealed class Schema {
    private Schema() { }
    public static ISchema Instance { get { return schema; } }
    /// <summary>
    /// The static readonly initializer builds the QuickerSchema once, before Instance first returns
    /// it; RegisterNodes is passed in as a delegate.
    /// </summary>
    static readonly QuickerSchema schema = new QuickerSchema(
        new ValidatorInContext(Assembly.GetExecutingAssembly(), "schema_print.pr0"),
        new RegisterNodeHandler(RegisterNodes)
    );

    /// <summary>
    /// Registers the seven creatable tags, each with its class's CreateNode; PrintItem, Page and
    /// PrintNode have no entry.
    /// </summary>
    private static void RegisterNodes(QuickerSchema sc) {
      sc.Register(Print.StaticTag, new CreateHandler(Print.CreateNode));
      sc.Register(FixedPage.StaticTag, new CreateHandler(FixedPage.CreateNode));
      sc.Register(FlowPage.StaticTag, new CreateHandler(FlowPage.CreateNode));
      sc.Register(Header.StaticTag, new CreateHandler(Header.CreateNode));
      sc.Register(Image.StaticTag, new CreateHandler(Image.CreateNode));
      sc.Register(FixedControl.StaticTag, new CreateHandler(FixedControl.CreateNode));
      sc.Register(FlowControl.StaticTag, new CreateHandler(FlowControl.CreateNode));
    }
  }
}
