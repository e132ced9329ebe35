namespace Zalvazo.WPF_ControlLib
{
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>  ImageCheckBox. </summary>
public class ImageCheckBox : CheckBox
{
    /// <summary>
    /// Four images cover the checked and unchecked states, each with and without mouse hover, for
    /// the control template to pick from.
    /// </summary>
    public static readonly DependencyProperty CheckedImageProperty;
    public static readonly DependencyProperty CheckedMouseOverImageProperty;
    public static readonly DependencyProperty UncheckedImageProperty;
    public static readonly DependencyProperty UncheckedMouseOverImageProperty;

    /// <summary>
    /// Default metadata leaves every image null until it is set from XAML or code.
    /// </summary>
    static ImageCheckBox()
    {
        // CheckedImageProperty
        CheckedImageProperty = DependencyProperty.Register(
                "CheckedImage", typeof(ImageSource), typeof(ImageCheckBox), new PropertyMetadata());


        // CheckedMouseOverImageProperty
        CheckedMouseOverImageProperty = DependencyProperty.Register(
                "CheckedMouseOverImage", typeof(ImageSource), typeof(ImageCheckBox), new PropertyMetadata());


        // UncheckedImage
        UncheckedImageProperty = DependencyProperty.Register(
                "UncheckedImage", typeof(ImageSource), typeof(ImageCheckBox), new PropertyMetadata());

        // UncheckedMouseOverImage
        UncheckedMouseOverImageProperty = DependencyProperty.Register(
                "UncheckedMouseOverImage", typeof(ImageSource), typeof(ImageCheckBox), new PropertyMetadata());

        // Look up template for this control type instead of generic.
        DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ImageCheckBox),
                new FrameworkPropertyMetadata(typeof(ImageCheckBox)));
    }

    /// <summary> Image to use when checked.</summary>
    /// <value> The checked image.</value>
    [Category("ImageCheckBox")]
    public ImageSource CheckedImage
    {
        get
        {
            // The value is read through the dependency property so styles, bindings and template
            // triggers can supply it.
            return (ImageSource)GetValue(CheckedImageProperty);
        }
        set
        {
            SetValue(CheckedImageProperty, value);
        }
    }

    /// <summary> Image to use when checked and mouse is over the checkbox.</summary>
    /// <value> The checked mouse over image.</value>
    [Category("ImageCheckBox")]
    public ImageSource CheckedMouseOverImage
    {
        get
        {
            return (ImageSource)GetValue(CheckedMouseOverImageProperty);
        }
        set
        {
            SetValue(CheckedMouseOverImageProperty, value);
        }
    }

    /// <summary> Image to use when unchecked.</summary>
    /// <value> The unchecked image.</value>
    [Category("ImageCheckBox")]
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


    /// <summary> Image to use when unchecked and mouse is over checkbox.</summary>
    /// <value> The unchecked mouse over image.</value>
    [Category("ImageCheckBox")]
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
