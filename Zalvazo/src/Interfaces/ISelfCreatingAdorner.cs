/*
 * Declares a factory contract whose implementer builds and returns a new WPF Adorner for the given
 * adorned UIElement.
 */
using System.Windows;
using System.Windows.Documents;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;
using ActionBlockEditor = Zalvazo.ActionBlockEditor;

namespace Zalvazo.Interfaces
{
    public interface ISelfCreatingAdorner
    {
        Adorner CreateNewAdorner( UIElement adornedElement
        );
    }
}
