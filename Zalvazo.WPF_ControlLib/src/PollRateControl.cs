/*
 * Defines a template-driven control that carries four image sources, an on text, an off text and a
 * ushort selection value, all as dependency properties with no behaviour of their own. The static
 * constructor registers every property and overrides the default style key, so the look and any
 * selection handling come entirely from the style found for this type. Images default to null and
 * texts to empty strings. CurrentlySelected starts at 0. Nothing here ties CurrentlySelected to a
 * particular image; that mapping has to live in the template or the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace Zalvazo.WPF_ControlLib
{
   public class PollRateControl : Control
   {
      #region Constructors

      static PollRateControl()
      {
         // The registered names keep their leading underscore and must match the wrapper names
         // exactly, so XAML attributes and binding paths refer to them as _125ImageSource and so
         // on.
         _125ImageSourceProperty = DependencyProperty.Register("_125ImageSource", typeof(ImageSource), typeof(PollRateControl), new UIPropertyMetadata(null));
         _250ImageSourceProperty = DependencyProperty.Register("_250ImageSource", typeof(ImageSource), typeof(PollRateControl), new UIPropertyMetadata(null));
         _500ImageSourceProperty = DependencyProperty.Register("_500ImageSource", typeof(ImageSource), typeof(PollRateControl), new UIPropertyMetadata(null));
         _1000ImageSourceProperty = DependencyProperty.Register("_1000ImageSource", typeof(ImageSource), typeof(PollRateControl), new UIPropertyMetadata(null));
         OnStringProperty = DependencyProperty.Register("OnString", typeof(string), typeof(PollRateControl), new UIPropertyMetadata(string.Empty));
         OffStringProperty = DependencyProperty.Register("OffString", typeof(string), typeof(PollRateControl), new UIPropertyMetadata(string.Empty));
         // The default is cast to ushort because the registered type and the default value's type
         // must match, or registration throws.
         CurrentlySelectedProperty  = DependencyProperty.Register("CurrentlySelected", typeof(ushort), typeof(PollRateControl), new UIPropertyMetadata((ushort)0));

         DefaultStyleKeyProperty.OverrideMetadata(typeof(PollRateControl), new FrameworkPropertyMetadata(typeof(PollRateControl)));
      }

      #endregion
      #region Properties
      public ImageSource _125ImageSource
      {
         get { return (ImageSource)GetValue(_125ImageSourceProperty); }
         set { SetValue(_125ImageSourceProperty, value); }
      }
      public static readonly DependencyProperty _125ImageSourceProperty;

      public ImageSource _250ImageSource
      {
         get { return (ImageSource)GetValue(_250ImageSourceProperty); }
         set { SetValue(_250ImageSourceProperty, value); }
      }
      public static readonly DependencyProperty _250ImageSourceProperty;

      public ImageSource _500ImageSource
      {
         get { return (ImageSource)GetValue(_500ImageSourceProperty); }
         set { SetValue(_500ImageSourceProperty, value); }
      }
      public static readonly DependencyProperty _500ImageSourceProperty;

      public ImageSource _1000ImageSource
      {
         get { return (ImageSource)GetValue(_1000ImageSourceProperty); }
         set { SetValue(_1000ImageSourceProperty, value); }
      }
      public static readonly DependencyProperty _1000ImageSourceProperty;

      public string OnString
      {
         get { return (string)GetValue(OnStringProperty); }
         set { SetValue(OnStringProperty, value); }
      }
      public static readonly DependencyProperty OnStringProperty;

      public string OffString
      {
         get { return (string)GetValue(OffStringProperty); }
         set { SetValue(OffStringProperty, value); }
      }
      public static readonly DependencyProperty OffStringProperty;

      /// <summary>
      /// No change callback or coercion is registered, so any ushort value is stored as given, and
      /// setting it triggers nothing beyond normal binding and template updates.
      /// </summary>
      public ushort CurrentlySelected
      {
         get { return (ushort)GetValue(CurrentlySelectedProperty); }
         set { SetValue(CurrentlySelectedProperty, value); }
      }
      public static readonly DependencyProperty CurrentlySelectedProperty;

      #endregion //Properties
   }
}
