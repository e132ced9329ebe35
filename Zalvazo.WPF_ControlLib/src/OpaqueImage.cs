namespace Zalvazo.WPF_ControlLib
{
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary> An image with mouse hit regions defined by the image's alpha channel  </summary>
/// <remarks>  Developed from http://stackoverflow.com/questions/717034/most-elegant-way-to-hittest-shapes-having-transparent-regions-in-wpf. </remarks>
public class OpaqueImage : Image
{
    /// <summary> Gets or sets the source.</summary>
    /// <value> The source image.</value>
    public new ImageSource Source
    {
        get
        {
            return base.Source;
        }
        set
        {
            base.Source = value;
        }
    }

    /// <summary> Rebuilds the mask however Source is set (code, XAML, binding or style).</summary>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.Property == SourceProperty) UpdateMask();
    }

    /// <summary> Updates the mask based on the source image.</summary>
    /// <remarks> Called when the source property changes. </remarks>
    private void UpdateMask()
    {
        // Only a BitmapSource has pixels to read; with no source, or a drawing-based one, there is
        // no mask and nothing hits. Pbgra32 puts alpha at byte 3 of each pixel.
        m_mask = null;
        if (!(Source is BitmapSource)) return;
        BitmapSource bitmapSource = new FormatConvertedBitmap((BitmapSource)Source, PixelFormats.Pbgra32, null, 0);
        Int32Rect cropRect = new Int32Rect(0, 0, bitmapSource.PixelWidth, bitmapSource.PixelHeight);
        CroppedBitmap croppedBitmap = new CroppedBitmap(bitmapSource, cropRect);


        m_width = bitmapSource.PixelWidth;
        // One bit per pixel, rounded up by one byte: a 10x10 image needs 100 bits and gets 13
        // bytes.
        m_mask = new byte[m_width * bitmapSource.PixelHeight / 8 + 1];
        int numBytes = bitmapSource.PixelWidth * bitmapSource.PixelHeight * 4;
        byte[] pixels = new byte[numBytes];

        croppedBitmap.CopyPixels(pixels, bitmapSource.PixelWidth * 4, 0);
        int i = 0;
        // x starts at 3 and steps by 4, so it visits only the alpha bytes. Any nonzero alpha
        // counts as a hit.
        for (int x = 3; x < numBytes; i++)
        {
            m_mask[i] = 0;
            for (int j = 0; j < 8; j++)
            {
                // Bits fill from the most significant end; past the last pixel, zeros pad the
                // final byte.
                m_mask[i] <<= 1;
                if (x < numBytes)
                {
                    m_mask[i] |= (byte)(pixels[x] == 0 ? 0 : 1);
                    x += 4;
                }
            }
        }
    }
    protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
    {
        // Coordinates are in element space and match image pixels only when the image is shown at
        // its native size without stretching.
        return (HitAtPoint((int)hitTestParameters.HitPoint.X, (int)hitTestParameters.HitPoint.Y) ? new PointHitTestResult(this, hitTestParameters.HitPoint) : null);
    }

    /// <summary> Registers the hit point based on the image's alpha mask. </summary>
    /// <param name="x"> The x coordinate.</param>
    /// <param name="y"> The y coordinate.</param>
    public bool HitAtPoint(int x, int y)
    {
        // s is the linear pixel index: byte s / 8, bit 7 - s % 8. Pixel (3,1) in a 10-wide image
        // is s = 13, byte 1, mask 0x80 >> 5.
        int s = x + y * m_width;
        int p = s % 8;
        int i = s >> 3;
        // No mask, or an index past the end or below zero, counts as a miss rather than throwing.
        if (m_mask == null || i >= m_mask.Length)
        {
            return false;
        }
        if (i < 0)
        {
            return false;
        }
        byte value = m_mask[i];
        // Shifting left by p brings the wanted bit to 0x80; the byte local drops the higher bits.
        value <<= p;
        return (value & 0x80) > 0;
    }

    ///<summary> The mask based on the source image.</summary>
    private byte[] m_mask;

    ///<summary> Width in pixels.</summary>
    private int m_width;
}
}
