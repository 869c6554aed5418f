/*
 * Content control whose height is changed by dragging a top thumb in its template: dragging up
 * grows it, and dragging down shrinks it to no less than the thumb's own height. The template must
 * contain a Thumb named PART_Thumb_Top.
 */
using TORREBEX.WPF.Core;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Bribebex.WPF.Controls
{
    public class CResizableControl : ContentControl
    {

        static CResizableControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CResizableControl), new FrameworkPropertyMetadata(typeof(CResizableControl)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Thumb top = Template.FindName("PART_Thumb_Top", this) as Thumb;
            top.DragDelta += (s, e) =>
            {
                // Example: an ActualHeight of 200 and a VerticalChange of -30 give 230, and a
                // result below an 8-high thumb is raised to 8.
                var vChange = this.ActualHeight - e.VerticalChange;
                if (vChange < top.Height)
                {
                    this.Height = top.Height;
                }
                else
                {
                    this.Height = vChange;
                }
            };
        }
    }
}
