/*
 * Stand-in for the mouse helper of C1.WPF: turns the mouse events of an element into drag moves
 * (with the left button held) and double clicks.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    public class MouseDragEventArgs : EventArgs
    {
        public MouseDragEventArgs(MouseEventArgs mouseEventArgs)
        {
            MouseEventArgs = mouseEventArgs;
        }

        public MouseEventArgs MouseEventArgs { get; private set; }
    }

    public class C1MouseHelper
    {
        public event EventHandler<MouseDragEventArgs> MouseDragMove;
        public event MouseButtonEventHandler MouseDoubleClick;

        public C1MouseHelper(FrameworkElement element)
        {
            element.MouseMove += (s, e) =>
            {
                if (e.LeftButton == MouseButtonState.Pressed && MouseDragMove != null)
                {
                    MouseDragMove(element, new MouseDragEventArgs(e));
                }
            };
            element.MouseLeftButtonDown += (s, e) =>
            {
                if (e.ClickCount == 2 && MouseDoubleClick != null)
                {
                    MouseDoubleClick(element, e);
                }
            };
        }
    }
}
