namespace Zalvazo.WPF_ControlLib
{
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>  This class defines image usage within a RadioButton.</summary>
public class ImageRadioButton : RadioButton
{
    /// <summary>
    /// Unlike ImageCheckBox there is no checked hover image, so checked shows the same picture with
    /// or without the mouse.
    /// </summary>
    public static readonly DependencyProperty CheckedImageProperty;
    public static readonly DependencyProperty UncheckedImageProperty;
    public static readonly DependencyProperty UncheckedMouseOverImageProperty;

    /// <summary>
    /// DefaultStyleKey points WPF at a style keyed to this type; without one the button has no
    /// template using these images.
    /// </summary>
    static ImageRadioButton()
    {
        // CheckedImageProperty
        CheckedImageProperty = DependencyProperty.Register(
                "CheckedImage", typeof(ImageSource), typeof(ImageRadioButton), new PropertyMetadata());

        // UncheckedImage
        UncheckedImageProperty = DependencyProperty.Register(
                "UncheckedImage", typeof(ImageSource), typeof(ImageRadioButton), new PropertyMetadata());

        // UncheckedMouseOverImage
        UncheckedMouseOverImageProperty = DependencyProperty.Register(
                "UncheckedMouseOverImage", typeof(ImageSource), typeof(ImageRadioButton), new PropertyMetadata());

        // Look up template for this control type instead of generic.
        DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageRadioButton),
                new FrameworkPropertyMetadata(typeof(ImageRadioButton)));
    }

    /// <summary> Image to use when checked.</summary>
    /// <value> The checked image.</value>
    [Category("ImageRadioButton")]
    public ImageSource CheckedImage
    {
        get
        {
            return (ImageSource)GetValue(CheckedImageProperty);
        }
        set
        {
            SetValue(CheckedImageProperty, value);
        }
    }

    /// <summary> Image to use when unchecked.</summary>
    /// <value> The unchecked image.</value>
    [Category("ImageRadioButton")]
    public ImageSource UncheckedImage
    {
        get
        {
            return (ImageSource)GetValue(UncheckedImageProperty);
        }
        set
        {
            SetValue(UncheckedImageProperty, value);
        }
    }

    /// <summary> Image to use when unchecked and mouse is over radio button.</summary>
    /// <value> The unchecked mouse over image.</value>
    [Category("ImageRadioButton")]
    public ImageSource UncheckedMouseOverImage
    {
        get
        {
            return (ImageSource)GetValue(UncheckedMouseOverImageProperty);
        }
        set
        {
            SetValue(UncheckedMouseOverImageProperty, value);
        }
    }
}
}
