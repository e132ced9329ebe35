namespace Zalvazo.WPF_ControlLib
{
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

///<summary> A dynamically editable 32-bit ARGB bitmap control</summary>
public sealed class EditableBitmap
{
    //Default 32-bpp pixel format
    private static readonly PixelFormat PIXEL_FORMAT = PixelFormats.Bgra32;
    /// <summary>
    /// Bgra32 stores each pixel as four bytes in blue, green, red, alpha order, so every write
    /// below emits bytes in that order.
    /// </summary>
    private const int BYTES_PER_PIXEL = 4;
    private BitmapSource m_bitmapSource;
    private WriteableBitmap m_bitmap;
    /// <summary>
    /// Holds width * 4 bytes per row with no padding, so the pixel at (x, y) starts at y * m_stride
    /// + x * 4.
    /// </summary>
    private int m_stride; // computed as (m_width * 32) / 8
    private IntPtr m_backBuffer;
    private int m_backBufferSize;

    //Changing area of the image
    int m_dirtyRect_x1;
    /// <summary>
    /// All four bounds are -1 after Lock until a pixel is drawn, and Unlock only sends a dirty
    /// region when they have been set.
    /// </summary>
    int m_dirtyRect_x2;
    int m_dirtyRect_y1;
    int m_dirtyRect_y2;

    /// <summary> Constructor.</summary>
    /// <param name="width">  width of the bitmap.</param>
    /// <param name="height"> height of the bitmap.</param>
    public EditableBitmap(int width, int height)
    {
        // The back buffer is captured once here and reused by every draw call, so the bitmap is
        // never reallocated after construction.
        InitializeBitmap(width, height);
    }

    ///<summary> Bitmap source of the editable bitmap.</summary>
    ///<value> The source.</value>
    public BitmapSource Source { get { return m_bitmap; } }

    ///<summary> Gets the width of the souce bitmap.</summary>
    ///<value> The width.</value>
    public int Width { get; private set; }

    ///<summary> Gets the height of the souce bitmap.</summary>
    ///<value> The height.</value>
    public int Height { get; private set; }

    ///<summary> Gets the updated rectangle of the temporary variables.</summary>
    ///<value> The updated rect.</value>
    public Int32Rect UpdatedRect { get; private set; }

    ///<summary> Clears the image to a single solid colour.</summary>
    ///<param name="colour"> The colour to clear the bitmap to.</param>
    public void Clear(uint colour)
    {
        // Marks the whole surface dirty; for a 640x480 bitmap the rectangle is (0, 0, 640, 480).
        Clear(colour, new Int32Rect(0,0,Width,Height));
    }

    ///<summary> Fills the bitmap with the specified colour and marks the supplied region as dirty.</summary>
    ///<param name="colour">  The colour to clear the bitmap to.</param>
    ///<param name="updateRect"> A region of pixels.</param>
    public unsafe void Clear(uint colour, Int32Rect updateRect)
    {
        // Without this guard the loop would write through a null back-buffer pointer.
        if (m_bitmap == null)
        {
            return;
        }

        byte red, green, blue, alpha;
        UintColourAsBytes(colour, out red, out green, out blue, out alpha);
        // Clear takes and releases its own lock, so it must not be called between Lock and Unlock.
        m_bitmap.Lock();
        byte* backBuffer = (byte*)m_backBuffer;
        // The loop fills the entire buffer whatever updateRect says; only the region reported to
        // WPF depends on updateRect.
        for (int i = 0; i < m_backBufferSize; )
        {
            backBuffer[i++] = blue;
            backBuffer[i++] = green;
            backBuffer[i++] = red;
            backBuffer[i++] = alpha;
        }
        // The dirty rectangle has to be added while the bitmap is still locked.
        m_bitmap.AddDirtyRect(updateRect);

        m_bitmap.Unlock();
    }

    ///<summary> Draws a pixel at the specified position using the specified colour.</summary>
    ///<param name="x">      The x coordinate of the pixel to draw. left edge is 0.</param>
    ///<param name="y">      The y coordinate of the pixel to draw. top edge is 0.</param>
    ///<param name="colour"> The colour to set the pixel to.</param>
    public unsafe void DrawPixel(int x, int y, uint colour)
    {
        // No bounds check is made: x and y must lie inside the bitmap, or the write lands outside
        // the back buffer.
        int index = y * m_stride + x * BYTES_PER_PIXEL;
        byte red, green, blue, alpha;
        UintColourAsBytes(colour, out red, out green, out blue, out alpha);

        // DrawPixel does not lock; callers wrap drawing in Lock and Unlock so the change is
        // tracked and shown.
        byte* backBuffer = (byte*)m_backBuffer;
        backBuffer[index++] = blue;
        backBuffer[index++] = green;
        backBuffer[index++] = red;
        backBuffer[index] = alpha;

        // The dirty bounds only grow, so several pixels drawn between Lock and Unlock end in one
        // bounding rectangle.
        UpdateDirtyRectValues(x, y);
    }

    private void UpdateDirtyRectValues(int x, int y)
    {
        // A value of -1 means nothing has been drawn since Lock, so the first pixel sets both
        // bounds.
        if (m_dirtyRect_x1 == -1)
        {
            m_dirtyRect_x1 = x;
            m_dirtyRect_x2 = x;
        }
        else
        {
            // else-if is enough because x1 <= x2 always holds, so x cannot lie beyond both bounds.
            if (x < m_dirtyRect_x1)
            {
                m_dirtyRect_x1 = x;
            }
            else if (x > m_dirtyRect_x2)
            {
                m_dirtyRect_x2 = x;
            }
        }

        if (m_dirtyRect_y1 == -1)
        {
            m_dirtyRect_y1 = y;
            m_dirtyRect_y2 = y;
        }
        else
        {
            if (y < m_dirtyRect_y1)
            {
                m_dirtyRect_y1 = y;
            }
            else if (y > m_dirtyRect_y2)
            {
                m_dirtyRect_y2 = y;
            }
        }
    }

    ///<summary> Draws a line between the two points.</summary>
    /// <remarks>
    /// Based upon http://en.wikipedia.org/wiki/Bresenham%27s_line_algorithm.
    /// </remarks>
    /// <param name="from">   Start point of the line.</param>
    /// <param name="to">     End point of the line.</param>
    /// <param name="colour"> The colour to draw the line on the bitmap.</param>
    public void DrawLine(Point from, Point to, uint colour)
    {
        //Code below based upon
        //http://en.wikipedia.org/wiki/Bresenham%27s_line_algorithm
        int x0 = (int)from.X;
        int y0 = (int)from.Y;
        int x1 = (int)to.X;
        int y1 = (int)to.Y;

        // Both endpoints are drawn first, so a zero-length line still sets one pixel and then
        // returns.
        DrawPixel(x0, y0, colour);
        DrawPixel(x1, y1, colour);

        if (x0 == x1 && y0 == y1)
        {
            return;
        }
        int yStep;
        double gradient;
        double yPosition;
        int xNext;
        int yNext;
        int yi;

        // Swapping makes x always increase, so one loop covers lines drawn in either direction.
        if (x0 > x1)
        {
            int tempX = x0;
            int tempY = y0;
            x0 = x1;
            y0 = y1;
            x1 = tempX;
            y1 = tempY;
        }

        // yStep decides which way the inner loop walks to fill the vertical gaps on steep lines.
        yStep = (y0 <= y1) ? 1 : -1;

        yPosition = y0;

        xNext = x0;
        yNext = y0;

        // With equal x the whole vertical run comes from one step of the inner loop; from (5,2) to
        // (5,7) the gradient is 5.
        if (x0 == x1)
        {
            gradient = y1 - y0;
        }
        else
        {
            // For (0,0) to (4,2) the gradient is 0.5, so y moves down one row every two columns.
            gradient = (double)(y1 - y0) / (double)(x1 - x0);
        }
        do
        {
            yi = yNext;

            yPosition += gradient;

            DrawPixel(xNext, yi, colour);

            // The cast truncates toward zero, so for negative gradients yNext rounds up rather
            // than down.
            yNext = (int)yPosition;

            //Line down(ish) (+1 / -1)
            if (yNext != yi)
            {
                // Fills every row between the previous and next y in this column, so steep lines
                // have no gaps.
                for (int i = yi; i != yNext; i += yStep)
                {
                    DrawPixel(xNext, i, colour);
                }
            }
        }
        while (xNext != x1 && ++xNext != (x1));
    }

    ///<summary> Locks the of the writable source for editing.</summary>
    public void Lock()
    {
        if (m_bitmap == null)
        {
            return;
        }

        m_bitmap.Lock();

        // Resets the dirty bounds so only pixels drawn during this lock are reported at Unlock.
        m_dirtyRect_x1 = -1;
        m_dirtyRect_x2 = -1;
        m_dirtyRect_y1 = -1;
        m_dirtyRect_y2 = -1;
    }

    ///<summary> Unlocks the bitmap.</summary>
    public void Unlock()
    {
        // Must be paired with an earlier Lock; dirty bounds set by DrawPixel are only turned into
        // a region here.
        if (m_bitmap == null)
        {
            return;
        }
        //Check the dirty area of the image has been changed, If so then update this region of the texture
        if (m_dirtyRect_x1 != -1 && m_dirtyRect_y1 != -1)
        {
            //Check it is within valid range
            if (m_dirtyRect_y2 >= Height)
            {
                // Only the upper bounds are clamped; lower bounds come from drawn coordinates and
                // are assumed to be 0 or more.
                m_dirtyRect_y2 = Height - 1;
            }
            if (m_dirtyRect_x2 >= Width)
            {
                m_dirtyRect_x2 = Width - 1;
            }
            // Bounds are inclusive, hence the +1: pixels 3 through 7 give a width of 5.
            int w = m_dirtyRect_x2 - m_dirtyRect_x1 + 1;
            int h = m_dirtyRect_y2 - m_dirtyRect_y1 + 1;

            UpdatedRect = new Int32Rect(m_dirtyRect_x1, m_dirtyRect_y1, w, h);
            // UpdatedRect keeps the last region reported, so it stays unchanged when nothing was
            // drawn.
            Invalidate(UpdatedRect);
        }

        m_bitmap.Unlock();
    }

    ///<summary> Marks the specified region of the image source to be dirty.</summary>
    /// <remarks>
    /// This allows it to be updated during the next 'render' operation.
    /// </remarks>
    /// <param name="rect"> The rectangle to mark as dirty.</param>
    public void Invalidate(Int32Rect rect)
    {
        if (m_bitmap == null)
        {
            return;
        }

        m_bitmap.AddDirtyRect(rect);
    }

    //Initializes the underling bitmap and sets the size, m_bitmapSource etc.
    private void InitializeBitmap(int width, int height)
    {
        Width = width;
        Height = height;
        //Stride is 32-bits (4 bytes)
        m_stride = width * BYTES_PER_PIXEL;
        m_backBufferSize = m_stride * height;
        // A blank and transparent bitmap
        m_bitmapSource = BitmapSource.Create(width, height, 96, 96, PIXEL_FORMAT, null, new byte[m_backBufferSize], m_stride);

        m_bitmap = new WriteableBitmap(m_bitmapSource);
        m_backBuffer = m_bitmap.BackBuffer;
    }

    ///<summary> Returns the colour stored in the uint as 4 seperate bytes (for ARGB).</summary>
    /// <remarks>
    /// Colour storage format is 32-bits, 8-bits per RGBA channel. The format is 0xRRGGBBAA.
    /// </remarks>
    /// <param name="red">   Receives the red component of the pixel.</param>
    /// <param name="green"> Receives the green component of the pixel.</param>
    /// <param name="blue">  Receives the blue component of the pixel.</param>
    /// <param name="alpha"> Receives the alpha component of the pixel.</param>
    private void UintColourAsBytes(uint colour, out byte red, out byte green, out byte blue, out byte alpha)
    {
        // The uint is read as 0xRRGGBBAA, so 0xFF000080 gives red 255, green 0, blue 0 and alpha
        // 128.
        alpha = (byte)((colour) & 0xff);
        colour >>= 8;
        blue = (byte)((colour) & 0xff);
        colour >>= 8;
        green = (byte)((colour) & 0xff);
        colour >>= 8;
        red = (byte)((colour) & 0xff);
    }
}
}
