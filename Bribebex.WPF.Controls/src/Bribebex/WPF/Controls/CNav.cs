/*
 * A TreeView subclass whose containers are CNavItem, exposing selection through a two-way
 * CurrentItem property and optionally auto-selecting the first leaf when a new ItemsSource
 * arrives. Selection requests go through SetSelectedNavItem, which remembers the selected
 * container in mFocusedItem and pushes data and container into TreeView's non-public selection
 * methods by reflection. It then raises OnSelectedItemChanged, which writes the result back to
 * CurrentItem. A CurrentItem change from a binding finds the matching container recursively and
 * calls the same method; the IsSelectionChanging flag and same-container checks stop the resulting
 * loop. Auto-selection waits on ItemContainerGenerator status events, expanding the first
 * generated item at each level down to a leaf.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Bribebex.WPF.Controls
{
    public class CNav : TreeView
    {
        #region 字段或属性
        /// <summary>
        /// The container currently treated as selected; it is deselected before another container
        /// takes its place and cleared only when that same container is deselected.
        /// </summary>
        CNavItem mFocusedItem;
        public static readonly DependencyProperty IsAutoSelectProperty =
           DependencyProperty.Register("IsAutoSelect", typeof(bool), typeof(CNav), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Two-way by default; writing it from outside drives selection through
        /// OnCurrentItemChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentItemProperty =
          DependencyProperty.Register("CurrentItem", typeof(object), typeof(CNav), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentItemChanged));

        public static readonly DependencyProperty CanMultiExpandProperty =
            DependencyProperty.Register("CanMultiExpand", typeof(bool), typeof(CNav), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// 指示是否正在执行选中操作, 没有执行选中操作时为FALSE
        /// </summary>
        internal bool IsSelectionChanging { get; private set; }

        public bool IsAutoSelect
        {
            get => (bool)GetValue(IsAutoSelectProperty);
            set => SetValue(IsAutoSelectProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public bool CanMultiExpand
        {
            get => (bool)GetValue(CanMultiExpandProperty);
            set => SetValue(CanMultiExpandProperty, value);
        }
        #endregion

        #region 重写基类方法
        /// <summary>
        /// Data items are wrapped in CNavItem, while items that already are CNavItem are used as
        /// their own containers.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CNavItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CNavItem;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            //! 如果AutoSelect为TRUE时, 从第一个单元开始逐级展开, 并选中找到的第一个末级单元
            if (IsAutoSelect && newValue != null)
            {
                // Declared before assignment so the delegate can refer to itself when
                // unsubscribing.
                EventHandler handler = null;
                handler = delegate
                {
                    // If ItemsSource was replaced before generation finished, this stale handler
                    // removes itself and does nothing.
                    if (!ReferenceEquals(ItemsSource, newValue))
                    {
                        ItemContainerGenerator.StatusChanged -= handler;
                        return;
                    }
                    if (ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) return;
                    // Only the first item that already has a container starts the descent; the
                    // handler unsubscribes first so later generator events do not start it again.
                    foreach (var item in newValue)
                    {
                        // Containers exist only once generated; if none are ready yet (for example
                        // before layout), the selection waits for the generator.
                        var container = (CNavItem)ItemContainerGenerator.ContainerFromItem(item);
                        if (container != null)
                        {
                            ItemContainerGenerator.StatusChanged -= handler;
                            CycleShell(container);
                            break;
                        }
                    }
                };
                ItemContainerGenerator.StatusChanged += handler;
                // Called once at once because containers may already be generated, in which case
                // no further status change would arrive to trigger it.
                handler(ItemContainerGenerator, EventArgs.Empty);
            }
        }


        #endregion

        #region 公共方法

        /// <summary>
        /// Compared by reference. Setting CurrentItem here re-enters SetSelectedNavItem with the
        /// same container, which finds no change and raises no second event, ending the round trip.
        /// </summary>
        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            //! 仅当双向绑定的CurretItem不等于当前选中项的时, 将选中项赋值于CurrentItem
            if (CurrentItem != SelectedItem) CurrentItem = SelectedItem;
            //! 执行默认事件
            base.OnSelectedItemChanged(e);
        }


        /// <summary>
        /// 开放的选中事件接口
        /// 1.IsSelectionChanging用于防止在代码层面修改选中项时陷入死循环:
        /// /  当IsSelectionChanging = TRUE时, 表示选中操作正在进行, 再次进入时直接返回
        /// 2.同步TreeView内部的选中项, 并处理容器自身的选中状态
        /// 3.选中状态发生改变时, 触发OnSelectedItemChanged
        /// </summary>
        /// <param name="data">界面选中的资源项</param>
        /// <param name="item">资源项对应的容器</param>
        /// <param name="isSelected">TRUE为选中, FALSE为取消选中</param>
        internal void SetSelectedNavItem(object data, CNavItem item, bool isSelected)
        {
            // Nested calls made while the flag is set, such as any triggered by the IsSelected
            // assignments below, return at once without changing state.
            if (IsSelectionChanging) return;
            object snapOldItem = null;
            object snapNewItem = null;
            bool selectionJustChanged = false;
            IsSelectionChanging = true;
            try
            {
                if (isSelected)
                {
                    // Selecting the container that is already focused records nothing and raises
                    // no event.
                    if (item != mFocusedItem)
                    {
                        snapOldItem = SelectedItem;
                        snapNewItem = data;
                        if (mFocusedItem != null)
                        {
                            mFocusedItem.IsSelected = false;
                        }
                        mFocusedItem = item;
                        Changed_SelectedItem(data);
                        Changed_SetSelected(item);
                        selectionJustChanged = true;
                    }
                }
                else
                {
                    // Deselecting a container other than the focused one changes no selection
                    // state; only its IsSelected is synced below.
                    if (item == mFocusedItem)
                    {
                        mFocusedItem = null;
                        Changed_SelectedItem(null);
                        Changed_SetSelected(null);
                        snapOldItem = data;
                        selectionJustChanged = true;
                    }
                }
                // Keeps the container's own IsSelected in step with the request, even when no
                // selection change was recorded.
                if (item != null && item.IsSelected != isSelected)
                {
                    item.IsSelected = isSelected;
                }
            }
            finally
            {
                IsSelectionChanging = false;//! 无论成功与否, 结束前将锁撤销
            }
            // Raised after the flag is cleared, so selection changes made by handlers of this
            // event are processed normally; on deselection the new value in the event is null.
            if (selectionJustChanged)
            {
                RoutedPropertyChangedEventArgs<object> args = new RoutedPropertyChangedEventArgs<object>(snapOldItem, snapNewItem, TreeView.SelectedItemChangedEvent);
                this.OnSelectedItemChanged(args);
            }
        }

        void Changed_SelectedItem(object data)
        {
            // Looks up TreeView's non-public ChangeSelectedItem by name on every call and passes
            // the data as its single argument.
            typeof(TreeView).GetMethod("ChangeSelectedItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { data });
        }
        void Changed_SetSelected(object data)
        {
            // Same reflection approach for TreeView's non-public SetSelectedContainer, which is
            // given the container or null.
            typeof(TreeView).GetMethod("SetSelectedContainer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, new object[] { data });
        }

        /// <summary>
        /// 遍历导航组件, 逐级展开第一个可展开项, 直到找到第一个可选中项, 设置它为选中状态
        /// </summary>
        /// <param name="nav">起始的导航项容器</param>
        void CycleShell(CNavItem nav)
        {
            // Items with children are expanded and the descent continues once their containers
            // exist; a leaf is selected directly.
            if (nav.HasItems)
            {
                nav.IsExpanded = true;
                // The handler removes itself once the descent has continued, so later generator
                // status changes on this item do not re-run it.
                EventHandler handler = null;
                handler = delegate
                {
                    // Ignores intermediate generator states; after generation, the first child
                    // that has a container continues the descent.
                    if (nav.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        foreach (var item in nav.Items)
                        {
                            CNavItem itemContainer = (CNavItem)nav.ItemContainerGenerator.ContainerFromItem(item);
                            if (itemContainer != null)
                            {
                                nav.ItemContainerGenerator.StatusChanged -= handler;
                                CycleShell(itemContainer);
                                break;
                            }
                        }
                    }
                };
                nav.ItemContainerGenerator.StatusChanged += handler;
            }
            else
            {
                nav.IsSelected = true;
            }
        }

        #endregion


        #region 私有方法

        /// <summary>
        /// 依赖属性CurrentItem改变时, 设置选中效果
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Reference comparison, so an equal but distinct object still counts as a change.
            if (d is CNav nav && e.NewValue != e.OldValue)
            {
                //! 获取数据对应的容器后, 设置选中状态
                CNavItem newSelect = GetContainerItem(e.NewValue, nav);
                // If no container is found, the data still becomes TreeView's selected item, the
                // previously focused container is deselected and mFocusedItem is left null.
                nav.SetSelectedNavItem(e.NewValue, newSelect, true);
            }
        }

        static CNav()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CNav), new FrameworkPropertyMetadata(typeof(CNav)));
        }

        /// <summary>
        /// 获取传入参数对应的容器对象, TreeView中嵌套使用, 因此通过递归方法获取内层容器
        /// </summary>
        /// <param name="data"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        static CNavItem GetContainerItem(object data, ItemsControl item)
        {
            // Depth-first search that checks each child's data by reference before descending into
            // its container; ContainerFromItem returns null for items not yet generated, so data
            // below never-generated branches is not found.
            foreach (var subdata in item.Items)
            {
                //! 调用通用方法,获取子容器对象
                var container = (CNavItem)item.ItemContainerGenerator.ContainerFromItem(subdata);

                //! 如果子数据与传入数据相同, 直接返回子容器, 如果不相同不返回
                if (subdata == data)
                    return container;

                //! 再递归获得子数据的容器
                if (container != null)
                {
                    var ret = GetContainerItem(data, container);
                    if (ret != null) return ret;
                }
            }
            return null;
        }
        #endregion
    }
}
