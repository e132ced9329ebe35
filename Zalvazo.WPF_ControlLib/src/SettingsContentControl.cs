/*
 * Wraps its content with Apply, Reset and factory-reset elements taken from its template, plus a
 * description string. Each element's visibility follows its command property. Setting a command
 * fires a static change callback, which forwards to an instance method that shows or collapses the
 * matching cached part. Parts are cached only in OnApplyTemplate, so command changes made earlier
 * only store the value. OnApplyTemplate then collapses each part whose command is still null. The
 * content properties carry what each part displays and have no change handling of their own.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zalvazo.WPF_ControlLib
{
    /// <summary>
    /// The template must supply all three named parts; OnApplyTemplate throws when any one is
    /// missing.
    /// </summary>
    [TemplatePart(Name = "PART_Apply", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_Reset", Type = typeof(UIElement))]
    [TemplatePart(Name = "PART_ResetToFactoryDefaults", Type = typeof(UIElement))]
    public class SettingsContentControl : ContentControl
    {
        # region Constructors
        /// <summary>
        /// Runs once for the type before any of its static members are used, so every dependency
        /// property field is assigned before an instance or XAML can read it.
        /// </summary>
        static SettingsContentControl()
        {
            // Button contents default to the literal text "Apply" and "Reset", while the
            // factory-reset content defaults to null.
            ApplyContentProperty = DependencyProperty.Register("ApplyContent", typeof(object), typeof(SettingsContentControl), new FrameworkPropertyMetadata("Apply"));
            // The change callback keeps the Apply part's visibility in step with whether a command
            // is set.
            ApplyCommandProperty = DependencyProperty.Register("ApplyCommand", typeof(ICommand), typeof(SettingsContentControl), new FrameworkPropertyMetadata(null, Event_ApplyCommandChanged));
            ResetContentProperty = DependencyProperty.Register("ResetContent", typeof(object), typeof(SettingsContentControl), new FrameworkPropertyMetadata("Reset"));
            // Follows the Apply pattern: its change callback collapses PART_Reset for a null
            // command and shows it otherwise.
            ResetCommandProperty = DependencyProperty.Register("ResetCommand", typeof(ICommand), typeof(SettingsContentControl), new FrameworkPropertyMetadata(null, Event_ResetCommandChanged));
            ResetToFactoryDefaultsContentProperty = DependencyProperty.Register("ResetToFactoryDefaultsContent", typeof(object), typeof(SettingsContentControl), new FrameworkPropertyMetadata(null));
            // Because the matching content defaults to null, a caller who sets only this command
            // gets a visible part with no content supplied by this property.
            ResetToFactoryDefaultsCommandProperty = DependencyProperty.Register("ResetToFactoryDefaultsCommand", typeof(ICommand), typeof(SettingsContentControl), new FrameworkPropertyMetadata(null, Event_ResetToFactoryDefaultsCommandChanged));
            // Has no change callback, so the placeholder text stays until a caller replaces it.
            SettingDescriptionProperty = DependencyProperty.Register("SettingDescription", typeof(string), typeof(SettingsContentControl), new UIPropertyMetadata("Description goes here"));

            // Makes WPF look up this control's default style under its own type key. That style
            // must supply a template with all three named parts unless a caller provides its own
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SettingsContentControl), new FrameworkPropertyMetadata(typeof(SettingsContentControl)));
        }
        # endregion  // Constructors

        # region Properties
        # region Apply
        [Category("Settings Content"), DisplayName("Apply Content")]
        public object ApplyContent
        {
            get { return GetValue(ApplyContentProperty); }
            set { SetValue(ApplyContentProperty, value); }
        }
        public static readonly DependencyProperty ApplyContentProperty;

        [Category("Settings Content"), DisplayName("Apply Command")]
        public ICommand ApplyCommand
        {
            get { return (ICommand)GetValue(ApplyCommandProperty);}
            set { SetValue(ApplyCommandProperty, value); }
        }
        public static readonly DependencyProperty ApplyCommandProperty;
        # endregion Apply

        # region Reset
        [Category("Settings Content"), DisplayName("Reset Content")]
        public object ResetContent
        {
            get { return GetValue(ResetContentProperty); }
            set { SetValue(ResetContentProperty, value); }
        }
        public static readonly DependencyProperty ResetContentProperty;

        [Category("Settings Content"), DisplayName("Reset Command")]
        public ICommand ResetCommand
        {
            get { return (ICommand)GetValue(ResetCommandProperty); }
            set { SetValue(ResetCommandProperty, value); }
        }
        public static readonly DependencyProperty ResetCommandProperty;
        # endregion Reset

        # region Description
        [Category("Settings Content"), DisplayName("Description of Setting")]
        public string SettingDescription
        {
            get { return (string)GetValue(SettingDescriptionProperty); }
            set { SetValue(SettingDescriptionProperty, value); }
        }
        public static readonly DependencyProperty SettingDescriptionProperty;
        # endregion Description

        # region Reset To Factory Defaults
        [Category("Settings Content"), DisplayName("Reset to Factory Defaults content")]
        public object ResetToFactoryDefaultsContent
        {
            get { return GetValue(ResetToFactoryDefaultsContentProperty); }
            set { SetValue(ResetToFactoryDefaultsContentProperty, value); }
        }
        public static readonly DependencyProperty ResetToFactoryDefaultsContentProperty;
        
        
        [Category("Settings Content"), DisplayName("Command that is run upon running Reset to Factory Defaults")]
        public ICommand ResetToFactoryDefaultsCommand
        {
            get { return (ICommand)GetValue(ResetToFactoryDefaultsCommandProperty); }
            set { SetValue(ResetToFactoryDefaultsCommandProperty, value); }
        }
        public static readonly DependencyProperty ResetToFactoryDefaultsCommandProperty;
        # endregion Reset To Factory Defaults

        # endregion Properties

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are looked up by name on every template application, so the cached references
            // always follow the current template.
            m_applyContent = Template.FindName(ApplyContentName, this) as UIElement;
            // The as cast turns a named element that is not a UIElement into null, the same result
            // as a missing name, so both cases reach the checks below.
            m_resetContent = Template.FindName(ResetContentName, this) as UIElement;

            m_resetToFactoryContent = Template.FindName(ResetToFactoryDefaultsName, this) as UIElement;

            // The checks run only after all three lookups, so earlier fields may already hold
            // found parts when a later check throws.
            if (m_applyContent == null) { throw new Exception("Unable to find part: PART_Apply"); }
            if (m_resetContent == null) { throw new Exception("Unable to find part: PART_Reset"); }
            if (m_resetToFactoryContent == null) { throw new Exception("Unable to find part: PART_ResetToFactoryDefaults"); }

            // Commands set before the template existed found no parts to update, so visibility is
            // settled here from their current values.
            if (ApplyCommand == null) { m_applyContent.Visibility = System.Windows.Visibility.Collapsed; }
            // Only the null case is handled here. With a non-null command, the part keeps whatever
            // visibility the template gave it.
            if (ResetCommand == null) { m_resetContent.Visibility = System.Windows.Visibility.Collapsed; }
            if (ResetToFactoryDefaultsCommand == null) { m_resetToFactoryContent.Visibility = System.Windows.Visibility.Collapsed; }
        }

        /// <summary>
        /// Static callback required by dependency property metadata; it forwards to the instance
        /// when the sender is this control type.
        /// </summary>
        private static void Event_ApplyCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsContentControl settings = d as SettingsContentControl;
            // The cast yields null for any other DependencyObject, and the change is then ignored.
            if (settings != null)
            {
                // When the property is cleared, NewValue is null, and the as cast passes that null
                // on; the instance method treats it as a collapse.
                settings.OnApplyCommandChanged(e.NewValue as ICommand);
            }
        }

        /// <summary>
        /// Forwards Reset command changes to the instance in the same way as the Apply callback.
        /// </summary>
        private static void Event_ResetCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsContentControl settings = d as SettingsContentControl;
            if (settings != null)
            {
                settings.OnResetCommandChanged(e.NewValue as ICommand);
            }
        }

        /// <summary>
        /// Forwards factory-reset command changes to the instance in the same way as the Apply
        /// callback.
        /// </summary>
        private static void Event_ResetToFactoryDefaultsCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SettingsContentControl settings = d as SettingsContentControl;
            if (settings != null)
            {
                settings.OnResetFactoryDefaultsCommandChanged(e.NewValue as ICommand);
            }
        }
        
        private void OnApplyCommandChanged(ICommand newValue)
        {
            // Before the template is applied the part is null and nothing happens; OnApplyTemplate
            // applies the state later.
            if (m_applyContent != null)
            {
                // A null command collapses the button so no unusable button is shown; setting a
                // command shows it again.
                m_applyContent.Visibility = (newValue == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Mirrors the Apply handler for PART_Reset. A change made before the template is applied
        /// is skipped here and settled later by OnApplyTemplate.
        /// </summary>
        private void OnResetCommandChanged(ICommand newValue)
        {
            if (m_resetContent != null)
            {
                m_resetContent.Visibility = (newValue == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        
        /// <summary>
        /// Mirrors the Apply handler for the factory-reset part, with the same skip before the
        /// template exists.
        /// </summary>
        private void OnResetFactoryDefaultsCommandChanged(ICommand newValue)
        {
            if (m_resetToFactoryContent != null)
            {
                m_resetToFactoryContent.Visibility = (newValue == null) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        # region Members
        /// <summary>
        /// These strings must match the x:Name values in the template and the names in the class's
        /// TemplatePart attributes. The error messages in OnApplyTemplate repeat them as literals,
        /// so a rename has to change all of these places.
        /// </summary>
        private const string ApplyContentName = "PART_Apply";
        private const string ResetContentName = "PART_Reset";
        private const string ResetToFactoryDefaultsName = "PART_ResetToFactoryDefaults";

        /// <summary>
        /// These fields stay null until OnApplyTemplate finds the parts. The change handlers read
        /// null as "no template yet".
        /// </summary>
        private UIElement m_applyContent;
        private UIElement m_resetContent;
        private UIElement m_resetToFactoryContent;
        # endregion Members
    }
}
