/*
 * Provides a template-driven selector that exposes a set of modes, the chosen item and a caption
 * as dependency properties. The static constructor registers them and points the default style at
 * this type. The template is expected to bind a list to ModeItemSource and write the choice back
 * to SelectedItem. The Category attributes group the properties in a designer's property grid.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;


namespace Zalvazo.WPF_ControlLib
{
   public class ModeSelectionComponent : Control
   {
      static ModeSelectionComponent()
      {
         ModeItemSourceProperty = DependencyProperty.Register("ModeItemSource", typeof(IEnumerable), typeof(ModeSelectionComponent), new UIPropertyMetadata(null));
         // Plain FrameworkPropertyMetadata without flags, so SelectedItem is not two-way by
         // default; a view model binding needs Mode=TwoWay to receive the user's choice. Label
         // alone gets a non-empty default text.
         SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(ModeSelectionComponent), new FrameworkPropertyMetadata(null));
         LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(ModeSelectionComponent), new UIPropertyMetadata("Label"));
         DefaultStyleKeyProperty.OverrideMetadata(typeof(ModeSelectionComponent), new FrameworkPropertyMetadata(typeof(ModeSelectionComponent)));
      }
      # region Properties
      [Category("Mode Selection")]
      public IEnumerable ModeItemSource
      {
         get { return (IEnumerable)GetValue(ModeItemSourceProperty); }
         set { SetValue(ModeItemSourceProperty, value); }
      }
      public static readonly DependencyProperty ModeItemSourceProperty;

      [Category("Mode Selection")]
      public object SelectedItem
      {
         get { return GetValue(SelectedItemProperty); }
         set{SetValue(SelectedItemProperty, value);}
      }
      public static readonly DependencyProperty SelectedItemProperty;

      [Category("Mode Selection")]
      public string Label
      {
         get { return (string)GetValue(LabelProperty); }
         set { SetValue(LabelProperty, value); }
      }
      public static readonly DependencyProperty LabelProperty;
      # endregion Properties
   }
}
