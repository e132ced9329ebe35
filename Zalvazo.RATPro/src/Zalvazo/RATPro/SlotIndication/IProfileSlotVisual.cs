/*
 * Declares the settable WPF state of a profile slot visual: its slot byte, text, text and
 * background visibility, and margin.
 */
using System.Windows;

namespace Zalvazo.RATPro.SlotIndication
{
    public interface IProfileSlotVisual
    {
        byte Slot { get; set; }
        string Text { get; set; }
        Visibility TextVisibility { get; set; }
        Visibility BackgroundVisibility { get; set; }
        Thickness Margin { get; set; }
    }
}
