/*
 * A PictureBox-derived button that renders its whole face into one cached bitmap, as a text, icon
 * or image button. The kind is fixed by whichever content setter runs first. The text, icon and
 * image setters store the content, reset the logical state to Default, resize the control to fit
 * and flag a redraw. OnPaint then rebuilds the face through UpdateButton, which calls the text,
 * icon or image drawing routine. Mouse and enable handlers track a logical state and a drawn state
 * separately, mapping the drawn state through protected draw-state properties. For image buttons,
 * hover, press and click count only where the hover image has a non-transparent pixel under the
 * pointer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Windows.Forms.VisualStyles;
using Zalvazo.Helpers;
using SaiPaint;

namespace Zalvazo.CustomButton
{
    public class CustomButton : PictureBox
    {
        /// <summary>
        /// Casing is applied to the stored string itself whenever text or casing is set. NONE
        /// leaves the string as given.
        /// </summary>
        public enum TextCasing
        {
            NONE = 0x00,
            UPPER = 0x01,
            LOWER = 0x02,
        }

        /// <summary>
        /// NONE means no content yet. The first of textOnButton, icon or an image setter picks the
        /// kind, and later content setters leave it alone; only the type property changes it
        /// afterwards.
        /// </summary>
        public enum ButtonType
        {
            NONE = 0x00,
            TEXT = 0x01,
            ICON = 0x02,
            IMAGE = 0x03,
        }

        #region Members Variables

        private string m_text;
        private Icon m_icon;
        /// <summary>
        /// The size of m_text in the font current when the text was last set. SetSize uses it for
        /// TEXT buttons.
        /// </summary>
        private Size m_textSize;

        /// <summary>
        /// The cached rendering of the whole control, rebuilt by UpdateButton and drawn by OnPaint.
        /// </summary>
        private Bitmap m_buttonFace;

        /// <summary>
        /// Tells OnPaint to rebuild the face before drawing it.
        /// </summary>
        private bool m_needsRedraw;
        /// <summary>
        /// Set while the pointer is on a hit pixel. It gates OnClick and decides between Hot and
        /// Default on mouse release.
        /// </summary>
        protected bool m_mouseOver = false;

        private Font m_font;
        /// <summary>
        /// The state actually passed to the drawing routines. It can differ from m_buttonState when
        /// a subclass remaps states through the draw-state properties.
        /// </summary>
        protected PushButtonState m_buttonDrawState = PushButtonState.Normal;
        /// <summary>
        /// Stays null until ToolTipText is first called.
        /// </summary>
        private ToolTip m_toolTip = null;

        /// <summary>
        /// These map the logical Normal, Default and Hot states to the state that gets drawn. By
        /// default each maps to itself.
        /// </summary>
        private PushButtonState m_drawStateNormal = PushButtonState.Normal;
        private PushButtonState m_drawStateDefault = PushButtonState.Default;
        private PushButtonState m_drawStateHot = PushButtonState.Hot;

        /// <summary>
        /// One bitmap per drawn state. Any of them may be null, and the control takes the size of
        /// the largest one present.
        /// </summary>
        private Bitmap m_image_default;
        private Bitmap m_image_disabled;
        private Bitmap m_image_pressed;
        private Bitmap m_image_over;

        /// <summary>
        /// The logical state produced by mouse and enable events. It decides which draw-state
        /// mapping applies.
        /// </summary>
        protected PushButtonState m_buttonState;

        private ButtonType m_type;
        private TextCasing m_textCasing;

        private Color m_fontColor;
        private FontStyle m_fontStyle;

        #endregion

        #region Accessors

        /// <summary>
        /// Setting a mapping changes the drawn state immediately only if the button is currently in
        /// that logical state. It always flags a redraw.
        /// </summary>
        protected PushButtonState drawStateNormal
        {
            set
            {
                m_drawStateNormal = value;

                if (m_buttonState == PushButtonState.Normal)
                {
                    m_buttonDrawState = m_drawStateNormal;
                }
                m_needsRedraw = true;
            }
            get
            {
                return m_drawStateNormal;
            }
        }

        /// <summary>
        /// OnMouseLeave, OnMouseUp and OnEnabledChanged read this mapping when the button returns
        /// to its resting state.
        /// </summary>
        protected PushButtonState drawStateDefault
        {
            set
            {
                m_drawStateDefault = value;

                if (m_buttonState == PushButtonState.Default)
                {
                    m_buttonDrawState = m_drawStateDefault;
                }
                m_needsRedraw = true;
            }
            get
            {
                return m_drawStateDefault;
            }
        }
        
        /// <summary>
        /// OnMouseMove and OnMouseUp read this mapping each time the pointer makes the button Hot.
        /// </summary>
        protected PushButtonState drawStateHot
        {
            set
            {
                m_drawStateHot = value;

                if (m_buttonState == PushButtonState.Hot)
                {
                    m_buttonDrawState = m_drawStateHot;
                }
                m_needsRedraw = true;
            }
            get
            {
                return m_drawStateHot;
            }
        }

        /// <summary>
        /// Setting this directly neither resizes the control nor flags a redraw. Only the content
        /// setters do that.
        /// </summary>
        public ButtonType type
        {
            set { m_type = value; }
            get { return m_type; }
        }

        public TextCasing buttonTextCasing
        {
            set 
            { 
                m_textCasing = value; 
                // Recases the stored text in place. Switching back to NONE cannot restore the
                // original casing, because the original string is gone.
                ApplyTextCasing(); 
            }
            get { return m_textCasing; }
        }

        public Color fontColor
        {
            set { m_fontColor = value; }
            get { return m_fontColor; }
        }

        public FontStyle fontStyle
        {
            set 
            { 
                m_fontStyle = value;
                if (m_font != null)
                {
                    // Builds a new Font from the current one in this style, so the change reaches
                    // the text without setting textFont again.
                    ApplyFontStyle();
                }
            }
            get { return m_fontStyle; }
        }

        public string textOnButton
        {
            set
            {
                m_text = value;
                // Casing is applied before measuring, so the measured size matches the string that
                // will be drawn.
                ApplyTextCasing(); 
                // Measures with the font current at this moment. Set textFont before the text if
                // the size should match that font.
                m_textSize = TextRenderer.MeasureText(m_text, m_font);

                // Only a button with no kind yet becomes a text button. An image button given text
                // stays IMAGE and draws the text over its image.
                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.TEXT;
                }

                SetButtonFaceDefault(); 
            }
            get { return m_text; }
        }

        public Icon icon
        {
            set 
            {
                m_icon = value;

                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.ICON;
                }

                SetButtonFaceDefault();
            }
            get { return m_icon; }
        }

        public Bitmap imageDefault
        {
            set 
            {
                m_image_default = value;

                // With a fully transparent back color, pixels of that color in the bitmap are made
                // transparent. The caller's bitmap is changed in place, not copied.
                if (this.BackColor.A == 0)
                {
                    m_image_default.MakeTransparent(BackColor);
                }

                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.IMAGE;
                }

                SetButtonFaceDefault();
            }
            get { return m_image_default; }
        }

        public Bitmap imageOver
        {
            set 
            { 
                m_image_over = value;
                // Null is accepted here. A null over image, though, makes IsMouseOver return false
                // everywhere, so an image button then never reacts to hover, press or click.
                if (this.BackColor.A == 0 && m_image_over != null)
                {
                    m_image_over.MakeTransparent(BackColor);
                }

                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.IMAGE;
                }

                SetButtonFaceDefault();
            }
            get { return m_image_over; }
        }

        public Bitmap imagePressed
        {
            set 
            { 
                m_image_pressed = value;
                if (this.BackColor.A == 0 && m_image_pressed != null)
                {
                    m_image_pressed.MakeTransparent(BackColor);
                }

                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.IMAGE;
                }

                SetButtonFaceDefault();
            }
            get { return m_image_pressed; }
        }

        public Bitmap imageDisabled
        {
            set 
            {
                m_image_disabled = value;
                if (this.BackColor.A == 0)
                {
                    m_image_disabled.MakeTransparent(BackColor);
                }

                if (type == ButtonType.NONE)
                {
                    m_type = ButtonType.IMAGE;
                }

                SetButtonFaceDefault();
            }
            get { return m_image_disabled; }
        }


        public Font textFont
        {
            set 
            {
                m_font = value;

                // A Regular stored style leaves the given font untouched. Any other stored style
                // is rebuilt onto the new font.
                if (m_fontStyle != FontStyle.Regular)
                {
                    ApplyFontStyle();
                }

                m_needsRedraw = true; 
                SetSize();  // This will also redraw the button face.
            }
            get { return m_font; }
        }

        /// <summary>
        /// The shared tail of the content setters. It flags a rebuild, resets the logical state,
        /// but not the drawn state, to Default, and resizes the control.
        /// </summary>
        private void SetButtonFaceDefault()
        {
            m_needsRedraw = true;
            m_buttonState = PushButtonState.Default;
            SetSize();  // This will also redraw the button face.
        }

        public ToolTip toolTip
        {
            get { return m_toolTip; }
        }

        /// <summary>
        /// Each call disposes any previous ToolTip and creates a new one. OnMouseMove and
        /// OnMouseLeave toggle its Active flag.
        /// </summary>
        public void ToolTipText(string text)
        {
            if (m_toolTip != null)
            {
                m_toolTip.Dispose();
            }

            m_toolTip = new ToolTip();
            m_toolTip.SetToolTip(this, text);    // sets the toolTip for a button
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Starts with no kind, the system default font, 3-pixel padding, black text and a
        /// transparent background. Double buffering lets the face repaint without flicker.
        /// </summary>
        public CustomButton()
        {
            m_textSize = new Size(0, 0);
            m_type = ButtonType.NONE;
            m_font = SystemFonts.DefaultFont;

            this.Padding = new Padding(3);
            this.DoubleBuffered = true;
            m_fontColor = Color.Black;
            this.BackColor = Color.Transparent;

            this.Cursor = Cursors.Default;
        }

        #endregion

        #region Overloaded Functions

        protected override void OnPaint(PaintEventArgs pe)
        {
            // A button given no text, icon or image yet has no face, and nothing is drawn.
            if (m_type == ButtonType.NONE && m_buttonFace == null)
            {
                return;
            }
            // When a redraw is flagged, the face is rebuilt and drawn at the origin. Otherwise the
            // existing face is drawn into the clip rectangle.
            if (m_needsRedraw)
            {
                UpdateButton();
                pe.Graphics.DrawImage(m_buttonFace, 0, 0);
            }
            else
            {
                pe.Graphics.DrawImage(m_buttonFace, pe.ClipRectangle);
            }
        }

        /// <summary>
        /// Tests for a hit on every move, so an image button switches between hover and leave as
        /// the pointer crosses transparent pixels.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (this.Enabled == false)
            {
                return;
            }

            if (IsMouseOver(e.X, e.Y))
            {
                if (toolTip != null)
                {
                    m_toolTip.Active = true;
                }

                // With the left button held, only the logical state becomes Pressed. The drawn
                // state stays as OnMouseDown or OnMouseLeave last set it.
                if (e.Button == MouseButtons.Left)
                {
                    m_buttonState = PushButtonState.Pressed;
                }
                else
                {
                    m_buttonDrawState = m_drawStateHot;
                    m_buttonState = PushButtonState.Hot;
                }
                m_needsRedraw = true;
                m_mouseOver = true;

                this.Cursor = Cursors.Hand;

                Invalidate();
            }
            else
            {
                // Moving onto a miss is treated as leaving. That clears m_mouseOver and so
                // suppresses a following click.
                OnMouseLeave(new EventArgs());
            }
        }

        /// <summary>
        /// Runs both when Windows Forms reports the pointer leaving and when OnMouseMove finds a
        /// miss. Either way it restores the Default mapping and the normal cursor.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            if (this.Enabled == false)
            {
                return;
            }
            m_buttonDrawState = m_drawStateDefault;
            m_buttonState = PushButtonState.Default;
            m_needsRedraw = true;
            m_mouseOver = false;

            if (toolTip != null)
            {
                m_toolTip.Active = false;
            }

            this.Cursor = Cursors.Default;

            Invalidate();
        }

        /// <summary>
        /// base is called only on a hit, so the MouseDown event is not raised for presses on
        /// transparent image pixels.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.Enabled == false)
            {
                return;
            }

            if (IsMouseOver(e.X, e.Y))
            {
                base.OnMouseDown(e);
                m_buttonDrawState = PushButtonState.Pressed;
                m_buttonState = PushButtonState.Pressed;
                m_needsRedraw = true;

                Invalidate();
            }
        }

        /// <summary>
        /// base runs on any release while the button is enabled. The state goes back to Hot if the
        /// pointer is still over the button, otherwise to Default.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (this.Enabled == false)
            {
                return;
            }
            base.OnMouseUp(e);
            m_buttonDrawState = (m_mouseOver ? m_drawStateHot : m_drawStateDefault);
            m_buttonState = (m_mouseOver ? PushButtonState.Hot : PushButtonState.Default);
            m_needsRedraw = true;

            Invalidate();
        }

        /// <summary>
        /// Click is forwarded only while m_mouseOver is set. For example, after pressing, dragging
        /// onto a miss and releasing, OnMouseMove has already cleared the flag, so no Click is
        /// raised.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (m_mouseOver)
            {
                base.OnClick(e);
            }
        }

        /// <summary>
        /// Text and icon buttons treat their whole area as a hit. Image buttons test the alpha of
        /// the hover image at the pointer. With a 24x24 over image in a 32x32 control, the point
        /// (30, 5) lies outside the bitmap, so GetPixel throws and the result is false.
        /// </summary>
        private bool IsMouseOver(int X, int Y)
        {
            if (m_type != ButtonType.IMAGE)
            {
                return true;
            }

            try
            {
                if (m_image_over != null)
                {
                    if (m_image_over.GetPixel(X, Y).A > 0)
                    {
                        return true;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Fail silently
            }
            return false;
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);

            // Flags a rebuild so the next paint uses the new padding for the text area.
            m_needsRedraw = true;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            // Enabling puts both states back to the Default mapping. Disabling sets both to
            // Disabled, and the mouse handlers ignore events until the button is enabled again.
            m_buttonState = (Enabled == true) ? m_drawStateDefault : PushButtonState.Disabled;
            m_buttonDrawState = m_buttonState;
            m_needsRedraw = true;
            Invalidate();
        }

        #endregion

        #region Functions 
        private void ApplyFontStyle()
        {
            if (m_font == null)
            {
                return;
            }

            // m_fontStyle takes the style the helper returns, which is not necessarily the one
            // that was set.
            m_fontStyle = GeneralHelpers.CheckAndSetSupportedFontStyle(m_font, m_fontStyle);
            m_font = new Font(m_font, m_fontStyle);
        }

        /// <summary>
        /// Each rebuild allocates a new face bitmap sized to the control and disposes the one it
        /// replaces. NONE leaves the old face in place.
        /// </summary>
        private void UpdateButton()
        {
            Bitmap oldFace = m_buttonFace;
            switch(m_type )
            {
                case ButtonType.ICON:
                    m_buttonFace = new Bitmap(this.Size.Width, this.Size.Height);
                    using (Graphics graphics = Graphics.FromImage(m_buttonFace))
                    using (Pen background = new Pen(this.BackColor))
                    {
                        DrawButton(graphics, new Rectangle(0, 0, this.Size.Width, this.Size.Height), m_icon, m_buttonDrawState, background);
                    }
                    break;

                case ButtonType.TEXT:
                    m_buttonFace = new Bitmap(this.Size.Width, this.Size.Height);
                    using (Graphics graphics = Graphics.FromImage(m_buttonFace))
                    {
                        DrawButton(graphics, new Rectangle(0, 0, this.Size.Width, this.Size.Height), m_text, m_font, m_buttonDrawState);
                    }
                    break;

                case ButtonType.IMAGE:
                    m_buttonFace = new Bitmap(this.Size.Width, this.Size.Height);
                    using (Graphics graphics = Graphics.FromImage(m_buttonFace))
                    {
                        DrawImageButton(graphics, new Rectangle(0, 0, this.Size.Width, this.Size.Height), m_buttonDrawState);
                    }
                    break;
            }
            // The identity check matters on the NONE path. There m_buttonFace is still the old
            // bitmap, and disposing it would leave nothing to draw.
            if (oldFace != null && oldFace != m_buttonFace)
            {
                oldFace.Dispose();
            }
        }

        /// <summary>
        /// Resizes the control to its content. For an icon or text, that is its size plus padding.
        /// For images, it is the largest width and the largest height across the four bitmaps,
        /// without padding.
        /// </summary>
        private void SetSize()
        {
            switch (type)
            {
                case ButtonType.ICON:
                    this.Size = new Size(icon.Width + this.Padding.Left + this.Padding.Right, icon.Height + this.Padding.Top + this.Padding.Bottom);
                    break;

                case ButtonType.TEXT:
                    // For example, text measured at 40x15 with the default 3-pixel padding gives a
                    // 46x21 button.
                    this.Size = new Size(m_textSize.Width + this.Padding.Left + this.Padding.Right, m_textSize.Height + this.Padding.Top + this.Padding.Bottom);
                    break;

                case ButtonType.IMAGE:
                    // Width and height are maximised separately, so a 32x20 default image and a
                    // 28x24 over image give 32x24. With no images the size stays empty.
                    Size maxSize = Size.Empty;
                    if (m_image_default != null)
                    {
                        maxSize = SetBiggestSize(m_image_default.Size, maxSize);
                    }
                    if (m_image_disabled != null)
                    {
                        maxSize = SetBiggestSize(m_image_disabled.Size, maxSize);
                    }
                    if (m_image_over != null)
                    {
                        maxSize = SetBiggestSize(m_image_over.Size, maxSize);
                    }
                    if (m_image_pressed != null)
                    {
                        maxSize = SetBiggestSize(m_image_pressed.Size, maxSize);
                    }

                    this.Size = maxSize;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns currentSize grown in each dimension to at least newSize. It never shrinks either
        /// dimension.
        /// </summary>
        Size SetBiggestSize(Size newSize, Size currentSize)
        {
            if (newSize.Height > currentSize.Height)
            {
                currentSize.Height = newSize.Height;
            }
            if (newSize.Width > currentSize.Width)
            {
                currentSize.Width = newSize.Width;
            }

            return currentSize;
        }

        /// <summary>
        /// Chooses a vertical gradient by state. Pressed ends darker and Disabled uses the light
        /// pair. Normal, Default and Hot share one gradient and differ only in the edge pass at the
        /// end.
        /// </summary>
        public void DrawButton(Graphics graphics, Rectangle rectangle, string text, Font font, PushButtonState state)
        {
            Brush background = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonLight,
                    270f,
                    false);

            switch(state)
            {
                case PushButtonState.Normal:
                    background = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonDark,
                        UIColors.ButtonLight,
                        270f,
                        false);
                    break;

                case PushButtonState.Pressed:
                    background = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonDark,
                        UIColors.ButtonDarkDark,
                        270f,
                        false);
                    break;

                case PushButtonState.Default:
                    background = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonDark,
                        UIColors.ButtonLight,
                        270f,
                        false);
                    break;

                case PushButtonState.Hot:
                    background = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonDark,
                        UIColors.ButtonLight,
                        270f,
                        false);
                    break;

                case PushButtonState.Disabled:
                    background = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonLight,
                        UIColors.ButtonLightLight,
                        270f,
                        false);

                    break;
            }

            Rectangle fullRect = rectangle;
   
            rectangle.Inflate(-1, -1);      // This is to be able to draw the border of the button, So we use rectangle to fill the button.
            graphics.FillRectangle(background, rectangle);

            // Calculate the position where the text is centered on the button and draw the text.
            Size textSize = TextRenderer.MeasureText(text, font);
            // Shifts the origin by half the slack, using >>1 to halve. A 44-pixel-wide area with
            // 40-pixel-wide text moves X by 2.
            rectangle.X += ((rectangle.Width - textSize.Width) >> 1);
            rectangle.Y += ((rectangle.Height - textSize.Height) >> 1);
            
            DrawString(graphics, rectangle, text, font);

            // Check if the button is selected and if so draw the different button edges
            switch(state)
            {
                case PushButtonState.Normal:
                case PushButtonState.Disabled:
                case PushButtonState.Default:

                    // In the resting states, a blend brush is laid over the full rectangle, border
                    // pixels included.
                    graphics.FillRectangle(UIColors.CellLightBlendBrushLess, fullRect);
                    break;

                case PushButtonState.Hot:
                case PushButtonState.Pressed:
                    Pen border = new Pen(SystemBrushes.WindowFrame);
                    // Width-1 and Height-1 keep the 1-pixel frame inside the bitmap, because
                    // DrawRectangle covers one pixel beyond the given size.
                    graphics.DrawRectangle(border, 0, 0, fullRect.Width - 1, fullRect.Height - 1);
                    break;
            }
        }

        /// <summary>
        /// A static counterpart for icons. It uses the same gradient choice and edge pass, with the
        /// icon drawn at its own size in the middle.
        /// </summary>
        public static void DrawButton(Graphics graphics, Rectangle rectangle, Icon icon, PushButtonState state, Pen background)
        {
            Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                rectangle, 
                UIColors.ButtonDark, 
                UIColors.ButtonLight, 
                270f,
                false);

            switch (state)
            {
                case PushButtonState.Normal:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonLight,
                    270f,
                    false);
                    break;

                case PushButtonState.Pressed:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonDarkDark,
                    270f,
                    false);

                    break;

                case PushButtonState.Default:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonLight,
                    270f,
                    false);
                    break;

                case PushButtonState.Hot:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonLight,
                    270f,
                    false);
                    break;

                case PushButtonState.Disabled:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonLight,
                        UIColors.ButtonLightLight,
                        270f,
                        false);

                    break;
            }

            Rectangle fullRect = rectangle;
   
            rectangle.Inflate(-1, -1);      // This is to be able to draw the border of the button, So we use rectangle to fill the button.
            Rectangle outerEdge = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            // Centres the icon inside the inset area. In a 40-pixel-wide button with a 32-pixel
            // icon, X = 1 + 38 - ((38 + 32) >> 1) = 4, leaving 3 pixels on each side.
            Rectangle iconLocator = new Rectangle(rectangle.X + rectangle.Width - ((rectangle.Width + icon.Width) >> 1), rectangle.Y + rectangle.Height - ((rectangle.Height + icon.Height) >> 1), icon.Width, icon.Height);

            graphics.FillRectangle(brush, outerEdge);
            graphics.DrawIconUnstretched(icon, iconLocator);

            // Check if the button is selected and if so draw the different button edges
            switch (state)
            {
                case PushButtonState.Normal:
                case PushButtonState.Disabled:
                case PushButtonState.Default:

                    graphics.FillRectangle(UIColors.CellLightBlendBrushLess, fullRect);
                    break;

                case PushButtonState.Hot:
                case PushButtonState.Pressed:
                    Pen border = new Pen(SystemBrushes.WindowFrame);
                    graphics.DrawRectangle(border, 0, 0, fullRect.Width - 1, fullRect.Height - 1);
                    break;
            }
        }

        /// <summary>
        /// Draws the skin bitmap at its own pixel size, centred with the same formula used for the
        /// icon.
        /// </summary>
        public static void DrawSkinButton(Graphics graphics, Rectangle rectangle, Bitmap skin, PushButtonState state)
        {
            Brush brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                rectangle,
                UIColors.ButtonDark,
                UIColors.ButtonLight,
                270f,
                false);

            switch (state)
            {
                case PushButtonState.Normal:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonLight,
                    270f,
                    false);

                    break;

                case PushButtonState.Pressed:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                    rectangle,
                    UIColors.ButtonDark,
                    UIColors.ButtonDarkDark,
                    270f,
                    false);

                    break;

                case PushButtonState.Disabled:
                    brush = new System.Drawing.Drawing2D.LinearGradientBrush(
                        rectangle,
                        UIColors.ButtonLight,
                        UIColors.ButtonLightLight,
                        270f,
                        false);
                    break;
            }

            rectangle.Inflate(-1, -1);      // This is to be able to draw the border of the button, So we use rectangle to fill the button.
            Rectangle outerEdge = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            Rectangle skinLocator = new Rectangle(rectangle.X + rectangle.Width - ((rectangle.Width + skin.Width) >> 1), rectangle.Y + rectangle.Height - ((rectangle.Height + skin.Height) >> 1), skin.Width, skin.Height);
            graphics.DrawImage(skin, skinLocator);
        }

        /// <summary>
        /// Draws the text on one line (NoWrap), centred both ways in the given rectangle, in
        /// m_fontColor.
        /// </summary>
        private void DrawString(Graphics graphics, Rectangle rectangle, string text, Font font )
        {
            StringFormat format = new StringFormat();
            format.Trimming = StringTrimming.None;
            format.LineAlignment = StringAlignment.Center;
            format.Alignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.DisplayFormatControl | StringFormatFlags.NoWrap;
            SolidBrush brush = new SolidBrush(m_fontColor);
            graphics.DrawString(text, font, brush, rectangle, format);
        }

        /// <summary>
        /// Picks the bitmap for the drawn state and stretches it over the whole rectangle. Normal
        /// and Default share the default image. If there is no bitmap for the state, that part of
        /// the face stays blank.
        /// </summary>
        public void DrawImageButton(Graphics graphics, Rectangle rectangle, PushButtonState state)
        {
            // Check if the button is pressed, disabled or over.
            switch (state)
            {
                case PushButtonState.Disabled:
                    if (m_image_disabled != null)
                    {
                        graphics.DrawImage(m_image_disabled, rectangle);
                    }
                    break;

                case PushButtonState.Normal:
                case PushButtonState.Default:
                    if (m_image_default != null)
                    {
                        graphics.DrawImage(m_image_default, rectangle);
                    }
                    break;

                case PushButtonState.Pressed:
                    if (m_image_pressed != null)
                    {
                        graphics.DrawImage(m_image_pressed, rectangle);
                    }
                    break;

                case PushButtonState.Hot:
                    if (m_image_over != null)
                    {
                        graphics.DrawImage(m_image_over, rectangle);
                    }
                    break;
            }

            // If a string is available, center it on the image and display it.
            if (!String.IsNullOrEmpty(m_text))
            {
                // The text area is the image rectangle less the padding. A 32x24 face with 3-pixel
                // padding gives a 26x18 area starting at (3, 3).
                DrawString(graphics, new Rectangle(rectangle.X + this.Padding.Left, rectangle.Y + this.Padding.Top, rectangle.Width - (this.Padding.Left + this.Padding.Right), rectangle.Height - (this.Padding.Top + this.Padding.Bottom)), m_text, m_font);
            }
        }

        private void ApplyTextCasing()
        {
            if (m_text == null)
            {
                return;
            }

            switch (m_textCasing)
            {
                case TextCasing.UPPER:
                    // ToUpper and ToLower use the current culture's casing rules.
                    m_text = m_text.ToUpper();
                    break;

                case TextCasing.LOWER:
                    m_text = m_text.ToLower();
                    break;
            }
        }
       
        #endregion

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // CustomButton
            // 
            this.BackColor = System.Drawing.Color.Transparent;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);

            // Make all the images transparent using the back color from the form.
            if (BackColor.A == 0)
            {
                if (m_image_default != null)
                {
                    m_image_default.MakeTransparent(BackColor);
                }
                if (m_image_disabled != null)
                {
                    m_image_disabled.MakeTransparent(BackColor);
                }
                if (m_image_over != null)
                {
                    m_image_over.MakeTransparent(BackColor);
                }
                if (m_image_pressed != null)
                {
                    m_image_pressed.MakeTransparent(BackColor);
                }
            }
        }
    }

    
}
