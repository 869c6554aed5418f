/*
 * Provides a tab with an optional close button and drag-out support, taking its look from a
 * default style that must hold a Border named "bd" and a Button named "CloseButton". A press on
 * the border records a start point. Moving past the system drag distance while the button is still
 * held asks the ancestor CTab to show a drag preview for this tab's data item, once per press.
 * Releasing the button or leaving the border cancels a pending drag. The close button finds the
 * ancestor CTab and removes the item at this container's index.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;

namespace Bribebex.WPF.Controls
{
    public class CTabItem : System.Windows.Controls.TabItem
    {
        static CTabItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CTabItem), new FrameworkPropertyMetadata(typeof(CTabItem)));
        }

        public static readonly DependencyProperty CanCloseProperty =
        DependencyProperty.Register("CanClose", typeof(bool), typeof(CTabItem), new FrameworkPropertyMetadata(false));

        public bool CanClose
        {
            get { return (bool)GetValue(CanCloseProperty); }
            set { SetValue(CanCloseProperty, value); }
        }

        System.Windows.Controls.Border _bd;
        System.Windows.Controls.Button _btn;
        System.Windows.Point _startPoint;
        /// <summary>
        /// Set by a press on the border and cleared by release, leave or a started drag, so the
        /// preview opens at most once per press.
        /// </summary>
        bool _mouseMove = false;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The handlers below are hooked to the template parts, so the template must supply
            // both named elements.
            _bd = Template.FindName("bd", this) as System.Windows.Controls.Border;

            _bd.MouseLeftButtonDown += _bd_MouseLeftButtonDown;
            _bd.MouseMove += _bd_MouseMove;
            _bd.MouseLeftButtonUp += _bd_MouseLeftButtonUp;
            _bd.MouseLeave += _bd_MouseLeave;
            _btn = Template.FindName("CloseButton", this) as System.Windows.Controls.Button;
            _btn.Click += _btn_Click;
        }

        private void _bd_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseMove && e.LeftButton == MouseButtonState.Pressed)
            {
                var tabPanel = GetParent<CTab>(this);
                var p = e.GetPosition(_bd);
                // Either axis passing its system threshold starts the drag. For example, a pure
                // vertical move is enough.
                if (Math.Abs(p.X - _startPoint.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(p.Y - _startPoint.Y) >= SystemParameters.MinimumVerticalDragDistance)
                {
                    var item = tabPanel.ItemContainerGenerator.ItemFromContainer(this);

                    tabPanel.ShowDragPreview(_bd, item);
                    _mouseMove = false;
                }
            }
        }

        private void _bd_MouseLeave(object sender, MouseEventArgs e)
        {
            _mouseMove = false;
        }

        private void _bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _startPoint = e.GetPosition(_bd);
            _mouseMove = true;
        }

        private void _bd_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseMove = false;
        }

        /// <summary>
        /// Walks the visual tree upward recursively and returns the first ancestor of type TResult,
        /// or null once the root is passed.
        /// </summary>
        private TResult GetParent<TResult>(DependencyObject d) where TResult : DependencyObject
        {
            var p = System.Windows.Media.VisualTreeHelper.GetParent(d);
            if (p is null)
            {
                return default;
            }
            if (p is TResult bb1)
            {
                return p as TResult;
            }

            return GetParent<TResult>(p);
        }

        private void _btn_Click(object sender, RoutedEventArgs e)
        {
            var tabPanel = GetParent<CTab>(this);
            // Uses the container's index in the CTab, not the data item, as the removal position.
            var index = tabPanel.ItemContainerGenerator.IndexFromContainer(this);
            tabPanel.RemoveAt(index);
        }

    }
}
