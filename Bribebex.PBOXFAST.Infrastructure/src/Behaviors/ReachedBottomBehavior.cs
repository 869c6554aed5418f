/*
 * Executes a bound command with a null parameter whenever the attached TableView's inner
 * ScrollViewer is scrolled to its bottom or within one unit of it. The viewer is looked up only
 * once the view has loaded. Attaching waits for Loaded, then finds the ScrollViewer by type and
 * name and watches its VerticalOffset through a property descriptor. Detaching removes that watch.
 */
using DevExpress.Xpf.Grid;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Bribebex.WPF.Controls;

namespace Bribebex.PBOXFAST.Infrastructure.Behaviors
{
    /// <summary>
    /// 滑动到最下方的行为
    /// </summary>
    public class ReachedBottomBehavior : Behavior<TableView>
    {
        /// <summary>
        /// 滑块控件
        /// </summary>
        ScrollViewer viewer;

        public static readonly DependencyProperty CommandProperty =
         DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(ReachedBottomBehavior));

        /// <summary>
        /// 命令
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, EventArgs e)
        {
            // If no ScrollViewer is found, the field stays null and no scroll tracking is set up.
            // The Loaded handler still removes itself, so the lookup runs only once.
            viewer = VisualHelper.FindVisualChild<ScrollViewer>(this.AssociatedObject, TypeHelper.Type2Name(typeof(ScrollViewer), false));

            if (viewer != null) DependencyPropertyDescriptor.FromProperty(ScrollViewer.VerticalOffsetProperty, viewer.GetType()).AddValueChanged(viewer, ViewerVerticalOffsetChanged);

            this.AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            if (viewer != null) DependencyPropertyDescriptor.FromProperty(ScrollViewer.VerticalOffsetProperty, viewer.GetType()).RemoveValueChanged(viewer, ViewerVerticalOffsetChanged);
            base.OnDetaching();
        }

        /// <summary>
        /// 垂直偏移量改变时触发
        /// </summary>
        private void OnViewerValueChanged()
        {
            // The one-unit tolerance covers fractional offsets: with ScrollableHeight 500, an
            // offset of 499.2 counts as the bottom, while 498 does not.
            if (viewer.VerticalOffset >= viewer.ScrollableHeight - 1)
            {
                if (Command != null)
                {
                    Command.Execute(null);
                }
            }
        }

        /// <summary>
        /// 垂直偏移鼠标改变后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewerVerticalOffsetChanged(object sender, EventArgs e)
        {
            OnViewerValueChanged();
        }
    }
}
