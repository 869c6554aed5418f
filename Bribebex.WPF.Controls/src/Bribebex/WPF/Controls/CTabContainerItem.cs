/*
 * Lets a selected tab be dragged sideways to reorder it among its siblings in a CTabPanel, and
 * lets a double-click switch the tab into editing mode. A left press on a selected tab, when the
 * owning CTabContainer allows sorting, captures the mouse. Once the pointer moves more than 20 px,
 * the tab follows it through a RenderTransform. When the tab passes a neighbour's edge,
 * ItemsToSwap exchanges the two in the panel's index array, shifts both offsets and tells the
 * container to refresh its sorted items. On release or lost capture, AnimateTo eases the tab back
 * to its new slot.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Bribebex.WPF.Controls;


namespace Bribebex.WPF.Controls
{
    public class CTabContainerItem : TabItem
    {
        /// <summary>
        /// Static, so it is shared by every instance. While one tab holds a press, no other tab can
        /// begin one, which keeps drags to one tab at a time.
        /// </summary>
        private static bool mUpMouseButtonDown = false;
        private bool _mouseButtonDown = false;
        private bool _mouseDragging = false;
        /// <summary>
        /// Stored in owner-container coordinates, the same space as the positions read in
        /// OnMouseMove.
        /// </summary>
        private Point _draggingStartPoint;
        /// <summary>
        /// The shift offset when dragging began. The pointer delta is added to it so the transform
        /// starts from where the tab was already drawn.
        /// </summary>
        private double _draggingStartMargin = 0;
        public static readonly DependencyProperty IsEditingProperty =
           DependencyProperty.Register("IsEditing", typeof(bool), typeof(CTabContainerItem));

        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        CTabPanel _panel = null;
        /// <summary>
        /// The owner is looked up again on every call. The result is null when this container was
        /// not generated by a CTabContainer.
        /// </summary>
        internal CTabContainer GetOwnerContainer() => new Lazy<CTabContainer>(() => System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(this) as CTabContainer).Value;
        int _index = 0;

        double _left = 0;
        /// <summary>
        /// The shift offset built up by swaps. It is added to the base offset to give the tab's
        /// effective position.
        /// </summary>
        double _lefMarginOffset = 0;

        internal CTabPanel GetTabPanel() => _panel;
        internal void SetTabPanel(CTabPanel value) => _panel = value;

        internal int GetIndex() => _index;
        internal void SetIndex(int value) => _index = value;

        /// <summary>
        /// The distance a neighbour moves when it swaps with this tab, since margins take up slot
        /// space too.
        /// </summary>
        internal double GetTotalWidth() => ActualWidth + Margin.Left + Margin.Right;

        internal double GetBaseOffset() => _left;
        internal void SetBaseOffset(double value) => _left = value;

        internal double GetShiftOffset() => _lefMarginOffset;
        internal void SetShiftOffset(double value) => _lefMarginOffset = value;

        /// <summary>
        /// The effective edges, base plus shift. The drag compares the pointer against a
        /// neighbour's edges to decide when to swap.
        /// </summary>
        internal double Left { get => _left + _lefMarginOffset; }
        internal double Right { get => Left + ActualWidth; }


        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            if (GetOwnerContainer().EnableContextMenus || GetOwnerContainer().EnableQuantizationContextMenus)
            {
                GetOwnerContainer().CurrentItem = GetOwnerContainer().ItemContainerGenerator.ItemFromContainer(this);
                GetOwnerContainer().OpenContextMenu();
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only an already selected tab starts a sort drag. A press on any other tab just asks
            // the container for permission to select it.
            if (IsSelected)
            {
                if (GetOwnerContainer().EnableSort && !mUpMouseButtonDown && !_mouseButtonDown)
                {
                    _mouseButtonDown = true;
                    mUpMouseButtonDown = true;
                    var point = e.GetPosition(GetOwnerContainer());
                    _draggingStartPoint = point;

                    CaptureMouse();
                }
            }
            else
            {
                SelectIfAllowed();
            }

        }


        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (mUpMouseButtonDown && _mouseButtonDown)
            {
                var point = e.GetPosition(GetOwnerContainer());
                var offsetX = point.X - _draggingStartPoint.X;
                if (!_mouseDragging)
                {
                    // A 20 px dead zone keeps an ordinary click from turning into a reorder.
                    if (Math.Abs(offsetX) > 20)
                    {
                        _draggingStartMargin = _lefMarginOffset;
                        _mouseDragging = true;
                    }
                }
                if (_mouseDragging)
                {
                    //左侧
                    CTabContainerItem l = null;
                    if (_index > 0)
                    {
                        l = _panel.GetItemsByIndex()[_index - 1];
                    }
                    // The swap happens once the pointer is 20 px inside the left neighbour. For
                    // example, if l.Right is 200, the swap fires at X ≤ 180.
                    if (l != null && point.X <= l.Right - 20)
                    {
                        ItemsToSwap(l);
                    }

                    //右侧
                    CTabContainerItem r = null;

                    if (_index < _panel.GetItemsByIndex().Count - 1)
                    {
                        r = _panel.GetItemsByIndex()[_index + 1];
                    }
                    // For the right side, the pointer must pass 20 px beyond the neighbour's left
                    // edge.
                    if (r != null && point.X > r.Left + 20)
                    {
                        ItemsToSwap(r);
                    }
                    // The transform still follows the pointer after a swap, because ItemsToSwap
                    // has already moved _lefMarginOffset to the new slot.
                    RenderTransform = new TranslateTransform(_draggingStartMargin + offsetX, 0);
                }

            }
        }

        /// <summary>
        /// 鼠标按钮抬起
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();

            if (_mouseDragging)
            {
                // Animates from where the tab was dropped to its shift offset, so it glides into
                // its slot.
                var offset = RenderTransform.Value.OffsetX;
                AnimateTo(offset - 0, _lefMarginOffset);
            }

            _mouseButtonDown = false;
            _mouseDragging = false;
            mUpMouseButtonDown = false;

        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            // Capture can be lost without a button-up, for example when focus moves away. The same
            // reset runs here so the static flag cannot stay set.
            if (_mouseButtonDown)
            {
                if (_mouseDragging)
                {
                    AnimateTo(RenderTransform.Value.OffsetX, _lefMarginOffset);
                }

                _mouseButtonDown = false;
                _mouseDragging = false;
                mUpMouseButtonDown = false;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                IsEditing = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (IsEditing && e.Key == Key.Return)
            {
                IsEditing = false;
            }
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            // Editing ends as soon as keyboard focus leaves the tab and all of its descendants.
            if (!((bool)e.NewValue))
            {
                IsEditing = false;
            }
        }
        private void ItemsToSwap(CTabContainerItem item)
        {
            var offset = item._index - _index;
            // Only direct neighbours (offset ±1) can swap. Anything else is ignored.
            if (Math.Abs(offset) > 1 || offset == 0)
            {
                return;
            }
            // Example: this tab at index 2 swaps with an 80 px-wide item at index 1. Offset is −1,
            // so this shift drops by 80, the indices become 1 and 2, and the item's shift grows by
            // this tab's width.
            _lefMarginOffset = _lefMarginOffset + offset * item.GetTotalWidth();

            //交换
            var otherIndex = _index;
            _index = item._index;
            item._index = otherIndex;
            _panel.GetItemsByIndex()[_index] = this;
            _panel.GetItemsByIndex()[otherIndex] = item;
            var offset1 = item._lefMarginOffset;
            // offset1 is the item's old shift and offset2 its new one, so the neighbour animates
            // between the two slots.
            var offset2 = item._lefMarginOffset = item._lefMarginOffset - offset * GetTotalWidth();

            item.AnimateTo(offset1, offset2);

            GetOwnerContainer().RefreshSortedItems();
        }



        internal void AnimateTo(double form, double to)
        {
            var animation = new DoubleAnimation();
            animation.To = to;
            animation.Duration = new System.Windows.Duration(TimeSpan.FromMilliseconds(100));
            // With Stop, X returns to its base value when the animation ends. The Completed
            // handler then replaces the transform with a zero one, leaving the tab at its layout
            // position.
            animation.FillBehavior = FillBehavior.Stop;
            animation.EasingFunction = new PowerEase() { EasingMode = EasingMode.EaseInOut };
            animation.Completed += (s, e) =>
            {
                RenderTransform = new TranslateTransform(0, 0);
            };

            var transform = new TranslateTransform(form, 0);
            RenderTransform = transform;
            transform.BeginAnimation(TranslateTransform.XProperty, animation);

        }

        internal void SelectIfAllowed()
        {
            // CheckSelectedItemFunction receives the data item rather than the container and can
            // veto the selection.
            var item = GetOwnerContainer().ItemContainerGenerator.ItemFromContainer(this);
            if (GetOwnerContainer().CheckSelectedItemFunction(item))
            {
                IsSelected = true;
                Focus();
            }
        }
    }
}
