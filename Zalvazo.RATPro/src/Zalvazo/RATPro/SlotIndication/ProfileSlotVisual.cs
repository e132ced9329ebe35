/*
 * Builds a small WPF badge in code: a rounded dim-gray Border with a horizontal row of two
 * TextBlocks on top. The first TextBlock shows the slot's name followed by a colon, and the second
 * shows free text. The public properties pass straight through to those children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zalvazo.RATPro.SlotIndication
{
    /// <summary>
    /// Slot indicator for ProfileUpload: the slot's label and the name of the profile in it, over
    /// a coloured background.
    /// </summary>
    public class ProfileSlotVisual : Grid, IProfileSlotVisual
    {
        private readonly Border m_background = new Border();
        private readonly TextBlock m_label = new TextBlock();
        private readonly TextBlock m_text = new TextBlock();
        private byte m_slot;

        public ProfileSlotVisual()
        {
            m_background.Background = Brushes.DimGray;
            m_background.CornerRadius = new CornerRadius(2);
            StackPanel texts = new StackPanel();
            texts.Orientation = Orientation.Horizontal;
            texts.Margin = new Thickness(4, 1, 4, 1);
            m_label.Margin = new Thickness(0, 0, 6, 0);
            texts.Children.Add(m_label);
            texts.Children.Add(m_text);
            // The background is added first, so it is drawn beneath the texts. Both fill the
            // grid's single cell.
            Children.Add(m_background);
            Children.Add(texts);
            // Going through the setter fills the label at once, so it is never blank.
            Slot = 0;
        }

        public byte Slot
        {
            get { return m_slot; }
            set
            {
                m_slot = value;
                // Only the label is refreshed. Text keeps its old value, so the caller must update
                // the profile name for the new slot.
                m_label.Text = RatProInterface.ProfileSlotText(value) + ":";
            }
        }

        public string Text
        {
            get { return m_text.Text; }
            set { m_text.Text = value; }
        }

        public Visibility TextVisibility
        {
            get { return m_text.Visibility; }
            set { m_text.Visibility = value; }
        }

        public Visibility BackgroundVisibility
        {
            get { return m_background.Visibility; }
            set { m_background.Visibility = value; }
        }
    }
}
