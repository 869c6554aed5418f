/*
 * Draws a translucent copy of a dragged element under the mouse cursor, at the same offset from
 * the cursor as the point where the drag began. Each render pass reads the cursor position from
 * Win32, so the copy only moves when the owner forces a re-render, which DraggableElementBehavior
 * does by updating the adorner layer during the drag.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace Bribebex.WPF.Controls.Adorners
{
    /// <summary>
    /// 显示可拖动拖动的元素，拖动光标开始时的位置，光标位置留有一定的距离
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        FrameworkElement child = null;
        Point offset;
        public DragDropAdorner(UIElement adornedElement, Point point) : base(adornedElement)
        {
            // Turning off hit testing stops the floating copy from taking mouse input meant for
            // the elements beneath the cursor.
            this.IsHitTestVisible = false;

            child = adornedElement as FrameworkElement;
            offset = point;
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);


            if (child != null)
            {
                global::Bribebex.WPF.Core.POINT p = new global::Bribebex.WPF.Core.POINT();
                if (global::Bribebex.WPF.Core.Win32.GetCursorPos(ref p))
                {
                    var mousePos = this.PointFromScreen(new Point(p.X, p.Y));

                    // The grab offset is subtracted so the grabbed point stays under the cursor:
                    // with the cursor at (120,80) and offset (20,10), the copy's top-left is drawn
                    // at (100,70).
                    Rect rect = new Rect(mousePos.X - offset.X, mousePos.Y - offset.Y, child.ActualWidth, child.ActualHeight);

                    drawingContext.PushOpacity(0.8);

                    drawingContext.DrawRectangle(new VisualBrush(child), new Pen(Brushes.Transparent, 0), rect);
                    drawingContext.Pop();
                }
            }
        }
    }
}
