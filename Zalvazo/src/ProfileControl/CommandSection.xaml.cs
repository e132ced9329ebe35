/*
 * Displays one section of a larger image or vector graphic, together with a command icon, a name
 * label and a command receiver. Most properties forward straight to named child elements: the
 * static and active images, the vector path, the icon and its grid, the label and the receiver.
 * The Active dependency property follows whether the mouse is over the drawn shape; it swaps which
 * image shows and raises ActiveChanged. When the mouse leaves the control while the shape still
 * reports a hit, a global low-level mouse hook keeps calling UpdateActiveState until Active turns
 * false. Re-entering the control removes that hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using Zalvazo.WPF;
using BraveRia.Schema.SD;

using Zalvazo.WindowsHook;
using System.Windows.Media.Effects;

namespace Zalvazo.ProfileControl
{
	/// <summary>
	/// Interaction logic for CommandSection.xaml
	/// </summary>
	public partial class CommandSection : UserControl
	{
		/// <summary>
		/// Sets the role to bands and the band to 1, and gives the receiver a back-reference to
		/// this section.
		/// </summary>
		public CommandSection()
		{
			this.InitializeComponent();
			// false is Active's default, so no change callback runs here; the VectorGFX setter shows
			// the image of Active's state.
			this.Active = false;
			this.Role = PersistRole.EnumRoleType.RoleBands;
			this.Band = 1;

			this.w_commandReceiver.CommandSection = this;

			// Centres the icon within its grid; the ComamandIcon_Content alignment properties can
			// change this later.
			this.w_commandIcon.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			this.w_commandIcon.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
		}




		#region Inner properties


		/// <summary>
		/// Plain stored values; nothing in this class reads Role, Id, Band or DirectionalAxis.
		/// </summary>
		[Category("CommandSection")]
		[DisplayName("Role")]
		[Description("Sets the role of the control. Not all controls support all roles.")]
		public PersistRole.EnumRoleType Role { get; set; }

		[Category("CommandSection")]
		[DisplayName("Id")]
		[Description("The identifier for this control. This is usually the HID usage.")]
		public uint Id { get; set; }

		[Category("CommandSection")]
		[DisplayName("Band")]
		[Description("The band to assign the command to within the control.")]
		public uint Band { get; set; }

		[Category("CommandSection")]
		[DisplayName("Directional Axis")]
		[Description("The direction to assign the command to within the control.")]
		public Directional.AxisDirection DirectionalAxis { get; set; }

		/// <summary>
		/// Images for the non-hovered and hovered states. For both, the getter returns null and the
		/// setter does nothing while the element field is unassigned.
		/// </summary>
		[Category("CommandSection")]
		[DisplayName("Static Section")]
		[Description("This is the default state for the section. i.e. the mouse is not over it.")]
		public System.Windows.Media.ImageSource StaticSection
		{
			get
			{
                if (w_staticSection == null)
                    return null;
				return w_staticSection.Source;
			}
			set
			{
                if (w_staticSection == null)
                    return;
				w_staticSection.Source = value;
			}
		}

		[Category("CommandSection")]
		[DisplayName("Active Section")]
		[Description("This is the active state for the section. i.e. the mouse is  over it.")]
		public System.Windows.Media.ImageSource ActiveSection
		{
			get
			{
                if (w_activeSection == null)
                    return null;
				return w_activeSection.Source;
			}
			set
			{
                if ( w_activeSection == null)
                    return;
				w_activeSection.Source = value;
			}
		}

		/// <summary>
		/// Has no backing field; the path's visibility is the stored state. Turning it off shows
		/// whichever image matches Active and hides the other with Hidden, which keeps its layout
		/// space. Turning it on collapses both images and shows the path.
		/// </summary>
		[Category("CommandSection")]
		[DisplayName("Use Vector GFX")]
		[Description("Use Vector base graphics over image based items")]
		public bool VectorGFX
		{
			get
			{
				return w_path.Visibility == System.Windows.Visibility.Visible;
			}
			set
			{
				if( value == false )
				{
					this.w_path.Visibility = System.Windows.Visibility.Collapsed;
					this.w_staticSection.Visibility = Active ? System.Windows.Visibility.Hidden : System.Windows.Visibility.Visible;
					this.w_activeSection.Visibility = Active ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
					
				}
				else
				{
					this.w_path.Visibility = System.Windows.Visibility.Visible;
					this.w_staticSection.Visibility = System.Windows.Visibility.Collapsed;
					this.w_activeSection.Visibility = System.Windows.Visibility.Collapsed;
				}
			}
		}

		[Category("CommandSection")]
		[DisplayName("Vector Data")]
		[Description("Data to draw the path on screen")]
		public System.Windows.Media.Geometry VectorPathData
		{
			get
			{
				return this.w_path.Data;
			}
			set
			{
				this.w_path.Data = value;
			}
		}

		#endregion //Inner properties
		
		#region Active

		/// <summary>
		/// In image mode, swaps the two images to match the new state; in vector mode no element
		/// changes here. ActiveChanged is raised in both modes.
		/// </summary>
		private void ActivePropertyChanged(bool active)
		{
			if (active)
			{
				if (VectorGFX == false)
				{
                    w_activeSection.Visibility = System.Windows.Visibility.Visible;
                    w_staticSection.Visibility = System.Windows.Visibility.Hidden;
				}
			}
			else
			{
				if (VectorGFX == false)
				{
                    w_activeSection.Visibility = System.Windows.Visibility.Hidden;
                    w_staticSection.Visibility = System.Windows.Visibility.Visible;
				}
			}

			FireActiveChanged();
		}

        /// <summary>
        /// Defaults to false. WPF calls the change callback only when the value actually changes,
        /// so setting Active to its current value raises no ActiveChanged.
        /// </summary>
        public static readonly DependencyProperty ActiveProperty = DependencyProperty.Register("Active", typeof(bool), typeof(CommandSection), new UIPropertyMetadata(false, ActivePropertyChanged));
		[Category("CommandSection")]
		public bool Active
		{
			get { return (bool)GetValue(ActiveProperty); }
			set { SetValue(ActiveProperty, value); }
		}

		#endregion // Active
		
		#region Image

		[Category("CommandIcon")]
		public System.Windows.Media.ImageSource CommandIcon
		{
			get
			{
                if (w_commandIcon == null)
                    return null;
                return this.w_commandIcon.Source;
			}
			set
			{
                if (w_commandIcon == null)
                    return;
				w_commandIcon.Source = value;
			}
		}

        [Category("CommandIcon")]
        [DisplayName("Visible")]
        public Visibility IconVisibility
        {
            get
            {
                return this.w_commandIcon.Visibility;
            }
            set
            {
                w_commandIcon.Visibility = value;
            }
        }

		/// <summary>
		/// Size, margin, placement and background of the icon apply to its surrounding grid, while
		/// the two content alignment properties place the image inside that grid.
		/// </summary>
		[Category("CommandIcon")]
		[DisplayName("Width")]
		public double CommandIconWidth
		{
			get
			{
                return this.w_commandIconGrid.Width;
			}
			set
			{
                w_commandIconGrid.Width = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Height")]
		public double CommandIconHeight
		{
			get
			{
                return this.w_commandIconGrid.Height;
			}
			set
			{
                w_commandIconGrid.Height = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Margin")]
		public Thickness CommandIconMargin
		{
			get
			{
                return this.w_commandIconGrid.Margin;
			}
			set
			{
                w_commandIconGrid.Margin = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Horizontal Content Alignment")]
		public HorizontalAlignment ComamandIcon_ContentHorizontalAlignment
		{
			get
			{
                return w_commandIcon.HorizontalAlignment;
			}
			set
			{
                w_commandIcon.HorizontalAlignment = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Vertical Content Alignment")]
		public VerticalAlignment ComamandIcon_ContentVerticalAlignment
		{
			get
			{
                return w_commandIcon.VerticalAlignment;
			}
			set
			{
                w_commandIcon.VerticalAlignment = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Horizontal Alignment")]
		public HorizontalAlignment ComamandIcon_HorizontalAlignment
		{
			get
			{
                return w_commandIconGrid.HorizontalAlignment;
			}
			set
			{
                w_commandIconGrid.HorizontalAlignment = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Vertical Alignment")]
		public VerticalAlignment ComamandIcon_VerticalAlignment
		{
			get
			{
                return w_commandIconGrid.VerticalAlignment;
			}
			set
			{
                w_commandIconGrid.VerticalAlignment = value;
			}
		}

		[Category("CommandIcon")]
		[DisplayName("Background")]
		public Brush ComamandIcon_Background
		{
			get
			{
                return w_commandIconGrid.Background;
			}
			set
			{
                w_commandIconGrid.Background = value;
			}
		}

		#endregion // Image
		#region Name

		/// <summary>
		/// Kept apart from the label so the text can be re-rendered when CommandName_ToUpper
		/// changes. Both setters and OnApplyTemplate call UpdateName, so the order in which the two
		/// are set does not matter.
		/// </summary>
		[Category("CommandName")]
		[DisplayName("Text")]
		public String CommandName
		{
			get
			{
				return m_commandName;
			}
			set
			{
				m_commandName = value;
				UpdateName();
			}
		}

		[Category("CommandName")]
		[DisplayName("Visibility")]
		public Visibility NameVisibility
		{
			get
			{
				return w_commandName.Visibility;
			}
			set
			{
				w_commandName.Visibility = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Width")]
		public double CommandName_Width
		{
			get
			{
				return this.w_commandName.Width;
			}
			set
			{
				this.w_commandName.Width = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Height")]
		public double ComamandName_Height
		{
			get
			{
				return this.w_commandName.Height;
			}
			set
			{
				this.w_commandName.Height = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Margin")]
		public Thickness ComamandName_Border
		{
			get
			{
				return this.w_commandName.Margin;
			}
			set
			{
				this.w_commandName.Margin = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Horizontal Alignment")]
		public HorizontalAlignment ComamandName_AlignmentHorizontal
		{
			get
			{
				return this.w_commandName.HorizontalAlignment;
			}
			set
			{
				this.w_commandName.HorizontalAlignment = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Vertical Alignment")]
		public VerticalAlignment ComamandName_AlignmentVertical
		{
			get
			{
				return this.w_commandName.VerticalAlignment;
			}
			set
			{
				this.w_commandName.VerticalAlignment = value;
			}
		}

		[Category("CommandName")]
		[DisplayName("Force uppercase")]
		public bool CommandName_ToUpper
		{
			get
			{
				return m_commandNameToUpper;
			}
			set
			{
				m_commandNameToUpper = value;
				UpdateName();
			}
		}

		#endregion // Name

		#region Receiver

		/// <summary>
		/// Exposes the receiver element itself, which Initialize, Uninitialize and Setup also work
		/// through.
		/// </summary>
		public CommandReceiver Receiver
		{
			get
			{
                return this.w_commandReceiver;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Width")]
		public double CommandReceiver_Width
		{
			get
			{
                return w_commandReceiver.Width;
			}
			set
			{
                w_commandReceiver.Width = value;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Height")]
		public double CommandReceiver_Height
		{
			get
			{
                return w_commandReceiver.Height;
			}
			set
			{
                w_commandReceiver.Height = value;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Margin")]
		public Thickness CommandReceiver_Margin
		{
			get
			{
                return w_commandReceiver.Margin;
			}
			set
			{
                w_commandReceiver.Margin = value;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Horizontal Alignment")]
		public HorizontalAlignment CommandReceiver_AlignmentHorizontal
		{
			get
			{
                return w_commandReceiver.HorizontalAlignment;
			}
			set
			{
                w_commandReceiver.HorizontalAlignment = value;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Vertical Alignment")]
		public VerticalAlignment CommandReceiver_AlignmentVertical
		{
			get
			{
                return w_commandReceiver.VerticalAlignment;
			}
			set
			{
                w_commandReceiver.VerticalAlignment = value;
			}
		}

		[Category("CommandReceiver")]
		[DisplayName("Background")]
		public Brush CommandReceiver_Background
		{
			get
			{
                return w_commandReceiver.Background;
			}
			set
			{
                w_commandReceiver.Background = value;
			}
		}

		#endregion // Receiver

		#region Control logic

		/// <summary>
		/// Raised from FireActiveChanged with null event data, so handlers must not read the
		/// arguments.
		/// </summary>
		public event EventHandler ActiveChanged;

		public override void OnApplyTemplate()
		{
			UpdateName();
		}


        /// <summary>
        /// Hit-tests the current mouse position against the visible shape and stores the result in
        /// Active. It runs on mouse move, on mouse leave and from the global hook, so Active can
        /// turn false even after the mouse has left the control.
        /// </summary>
        public void UpdateActiveState()
        {
            Point mousePos = System.Windows.Input.Mouse.GetPosition(this);

            if (VectorGFX == false)
            {
                // The image may sit offset within this control, so the point is taken in its own
                // coordinates.
                Point imagePoint = this.TranslatePoint(mousePos, w_activeSection);
                // The point is truncated to whole pixels; for example, (10.7, 3.2) is tested as
                // (10, 3).
                Active = this.w_activeSection.HitAtPoint((int)imagePoint.X, (int)imagePoint.Y);
            }
            else
            {
                // The mouse position is relative to this control; the path may sit offset within
                // it (margin, alignment), so the point is translated into the path's coordinates.
                Point hitPoint = this.TranslatePoint(mousePos, w_path);
                Active = this.w_path.HitAtPoint(hitPoint.X, hitPoint.Y);
            }
        }

		/// <summary>
		/// Runs once until Uninitialize: it resets Active and initializes the receiver, and
		/// repeated calls return early.
		/// </summary>
		public void Initialize()
		{
			if (m_initialized)
				return;
			Active = false;
			Receiver.Initialize();
			m_initialized = true;
		}

		/// <summary>
		/// Clears the flag so the next Initialize runs again.
		/// </summary>
		public void Uninitialize()
		{
			Receiver.Uninitialize();
			m_initialized = false;
		}

		public void Setup(CommandReceiverSetup setup)
		{
            w_commandReceiver.Setup( setup );
		}

		#endregion // Control logic

		#region Event handlers

		/// <summary>
		/// Inside the control, WPF mouse events keep Active current, so any hook left over from an
		/// earlier leave is removed.
		/// </summary>
		protected override void OnMouseEnter(MouseEventArgs e)
		{
			base.OnMouseEnter(e);
			UninstallMouseHook();
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			UpdateActiveState();
		}

		/// <summary>
		/// If the hit test still reports the shape at the moment of leaving, no further WPF mouse
		/// events would arrive to clear Active, so the global hook takes over tracking.
		/// </summary>
		protected override void OnMouseLeave(MouseEventArgs e)
		{
			base.OnMouseLeave(e);
			
			UpdateActiveState();

			if (Active)
			{
				InstallMouseHook();
			}
		}

		#endregion // Event handlers

		#region Dependency property callbacks

		private static void ActivePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CommandSection commandSection = (CommandSection)d;
			commandSection.ActivePropertyChanged((bool)e.NewValue);
		}

		#endregion // Dependency property callbacks

		#region Private methods and properties

		/// <summary>
		/// Any existing hook is removed first, so this section holds at most one hook and attaches
		/// its handler once.
		/// </summary>
		private void InstallMouseHook()
		{
			if (m_mouseHook != null)
				UninstallMouseHook();

			m_mouseHook = new Hook(HookType.MouseLowLevel, HookScope.Global);
			m_mouseHook.HookInvoked += Event_MouseHook_HookInvoked;
			m_mouseHook.Install();
		}

		/// <summary>
		/// Does nothing when no hook is installed. Otherwise it uninstalls the hook, detaches the
		/// handler and drops the reference so InstallMouseHook starts fresh.
		/// </summary>
		private void UninstallMouseHook()
		{
			if (m_mouseHook == null)
				return;
			m_mouseHook.Uninstall();
			m_mouseHook.HookInvoked -= Event_MouseHook_HookInvoked;
			m_mouseHook = null;
		}

		/// <summary>
		/// Null or empty names show as an empty label. ToUpper without arguments follows the
		/// current culture's casing rules.
		/// </summary>
		private void UpdateName()
		{
			if (String.IsNullOrEmpty(m_commandName))
			{
                w_commandName.Content = String.Empty;
			}
			else
			{
				if (CommandName_ToUpper)
				{
                    w_commandName.Content = m_commandName.ToUpper();
				}
				else
				{
                    w_commandName.Content = m_commandName;
				}
			}
		}

		private void FireActiveChanged()
		{
			if (ActiveChanged != null)
				ActiveChanged(this, null);
		}

		/// <summary>
		/// Each hook event re-runs the hit test. Once the mouse is off the shape, Active is false
		/// and the hook removes itself, so it lasts only while the shape stays active outside the
		/// control.
		/// </summary>
		private void Event_MouseHook_HookInvoked(object sender, HookEventArgs e)
		{
			UpdateActiveState();

			if (!Active)
			{
				UninstallMouseHook();
			}
		}

		private String m_commandName;
		private bool m_commandNameToUpper;
		private bool m_initialized;
		/// <summary>
		/// Holds the installed hook; null when none is installed.
		/// </summary>
		private Hook m_mouseHook;


		#endregion // Private methods and properties
	}
}
