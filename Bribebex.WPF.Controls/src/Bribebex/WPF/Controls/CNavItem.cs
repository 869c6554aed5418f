/*
 * A WPF HeaderedItemsControl that serves as one node of a nested navigation tree inside a CNav.
 * Each node wraps its items in new CNavItem containers and stamps each child with its own level
 * plus one, so depth counts up from 0. The many brush and size properties are plain storage with
 * no callbacks, and no code in this class reads them. Changing IsSelected reports the item to the
 * enclosing CNav and then raises a bubbling Selected or UnSelected event. Expanding an item can
 * collapse its siblings, and the applied template must supply a ToggleButton named
 * PART_ExpandButton.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Windows.Media;

namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// 导航栏项
    /// </summary>
    public class CNavItem : HeaderedItemsControl
    {
        #region Define Dependency Property

        /// <summary>
        /// 当前导航项级别
        /// </summary>
        public static readonly DependencyPropertyKey ItemLevelProperty =
            DependencyProperty.RegisterReadOnly("ItemLevel", typeof(int), typeof(CNavItem),
                                                new FrameworkPropertyMetadata(0));

        /// <summary>
        /// 导航栏头部文字大小
        /// </summary>
        public static readonly DependencyProperty HeaderFontSizeProperty =
            DependencyProperty.Register("HeaderFontSize", typeof(double), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部高度
        /// </summary>
        public static readonly DependencyProperty HeaderHeightProperty =
            DependencyProperty.Register("HeaderHeight", typeof(double), typeof(CNavItem),
                                        new FrameworkPropertyMetadata(Double.NaN));

        /// <summary>
        /// 导航栏头部背景色
        /// </summary>
        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部前景色
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty HeaderMouseOverBackgroundProperty =
            DependencyProperty.Register("HeaderMouseOverBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部鼠标悬停前景色
        /// </summary>
        public static readonly DependencyProperty HeaderMouseOverForegroundProperty =
            DependencyProperty.Register("HeaderMouseOverForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部选中项背景色
        /// </summary>
        public static readonly DependencyProperty HeaderSelectedBackgroundProperty =
            DependencyProperty.Register("HeaderSelectedBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部选中项前景色
        /// </summary>
        public static readonly DependencyProperty HeaderSelectedForegroundProperty =
            DependencyProperty.Register("HeaderSelectedForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部展开项背景色
        /// </summary>
        public static readonly DependencyProperty HeaderExpandedBackgroundProperty =
            DependencyProperty.Register("HeaderExpandedBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏头部展开项前景色
        /// </summary>
        public static readonly DependencyProperty HeaderExpandedForegroundProperty =
            DependencyProperty.Register("HeaderExpandedForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点头部背景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderBackgroundProperty =
            DependencyProperty.Register("RootHeaderBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点头部前景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderForegroundProperty =
            DependencyProperty.Register("RootHeaderForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点鼠标悬停背景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderMouseOverBackgroundProperty =
            DependencyProperty.Register("RootHeaderMouseOverBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点鼠标悬停前景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderMouseOverForegroundProperty =
            DependencyProperty.Register("RootHeaderMouseOverForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点展开项背景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderExpandedBackgroundProperty =
            DependencyProperty.Register("RootHeaderExpandedBackground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 导航栏一级节点展开项前景色
        /// </summary>
        public static readonly DependencyProperty RootHeaderExpandedForegroundProperty =
            DependencyProperty.Register("RootHeaderExpandedForeground", typeof(Brush), typeof(CNavItem));

        /// <summary>
        /// 是否选中
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(CNavItem),
                                        new FrameworkPropertyMetadata(false, IsSelectedChanged));

        /// <summary>
        /// 是否展开子菜单
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(CNavItem),
                                        new FrameworkPropertyMetadata(IsExpandedChanged));

        /// <summary>
        /// 是否显示展开按钮
        /// </summary>
        public static readonly DependencyProperty ShowExpandButtonProperty =
            DependencyProperty.Register("ShowExpandButton", typeof(bool), typeof(CNavItem),
                                        new FrameworkPropertyMetadata(true));

        /// <summary>
        /// 当前导航项级别
        /// </summary>
        public int ItemLevel
        {
            // Reading goes through the key's DependencyProperty identifier, while writing must
            // pass the key itself. The value stays at its registered default of 0 unless a parent
            // CNavItem's PrepareContainerForItemOverride sets it.
            get { return (int)GetValue(ItemLevelProperty.DependencyProperty); }
            private set { SetValue(ItemLevelProperty, value); }
        }

        /// <summary>
        /// 导航栏头部文字大小
        /// </summary>
        public double HeaderFontSize
        {
            // Registered without metadata, so its default is default(double), which is 0.0, until
            // a style or local value sets it.
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }

        /// <summary>
        /// 导航栏头部高度
        /// </summary>
        public double HeaderHeight
        {
            // The default is Double.NaN, which WPF treats as automatic for
            // FrameworkElement.Height, so a template that binds a Height to this sizes to content
            // until a number is set.
            get { return (double)GetValue(HeaderHeightProperty); }
            set { SetValue(HeaderHeightProperty, value); }
        }

        /// <summary>
        /// 导航栏头部背景色
        /// </summary>
        public Brush HeaderBackground
        {
            get { return (Brush)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部前景色
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部鼠标悬停背景色
        /// </summary>
        public Brush HeaderMouseOverBackground
        {
            get { return (Brush)GetValue(HeaderMouseOverBackgroundProperty); }
            set { SetValue(HeaderMouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部鼠标悬停前景色
        /// </summary>
        public Brush HeaderMouseOverForeground
        {
            get { return (Brush)GetValue(HeaderMouseOverForegroundProperty); }
            set { SetValue(HeaderMouseOverForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部选中项背景色
        /// </summary>
        public Brush HeaderSelectedBackground
        {
            get { return (Brush)GetValue(HeaderSelectedBackgroundProperty); }
            set { SetValue(HeaderSelectedBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部选中项前景色
        /// </summary>
        public Brush HeaderSelectedForeground
        {
            get { return (Brush)GetValue(HeaderSelectedForegroundProperty); }
            set { SetValue(HeaderSelectedForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部展开项背景色
        /// </summary>
        public Brush HeaderExpandedBackground
        {
            get { return (Brush)GetValue(HeaderExpandedBackgroundProperty); }
            set { SetValue(HeaderExpandedBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏头部展开项前景色
        /// </summary>
        public Brush HeaderExpandedForeground
        {
            get { return (Brush)GetValue(HeaderExpandedForegroundProperty); }
            set { SetValue(HeaderExpandedForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点头部背景色
        /// </summary>
        public Brush RootHeaderBackground
        {
            get { return (Brush)GetValue(RootHeaderBackgroundProperty); }
            set { SetValue(RootHeaderBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点头部前景色
        /// </summary>
        public Brush RootHeaderForeground
        {
            get { return (Brush)GetValue(RootHeaderForegroundProperty); }
            set { SetValue(RootHeaderForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点鼠标悬停背景色
        /// </summary>
        public Brush RootHeaderMouseOverBackground
        {
            get { return (Brush)GetValue(RootHeaderMouseOverBackgroundProperty); }
            set { SetValue(RootHeaderMouseOverBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点鼠标悬停前景色
        /// </summary>
        public Brush RootHeaderMouseOverForeground
        {
            get { return (Brush)GetValue(RootHeaderMouseOverForegroundProperty); }
            set { SetValue(RootHeaderMouseOverForegroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点展开项背景色
        /// </summary>
        public Brush RootHeaderExpandedBackground
        {
            get { return (Brush)GetValue(RootHeaderExpandedBackgroundProperty); }
            set { SetValue(RootHeaderExpandedBackgroundProperty, value); }
        }

        /// <summary>
        /// 导航栏一级节点展开项前景色
        /// </summary>
        public Brush RootHeaderExpandedForeground
        {
            get { return (Brush)GetValue(RootHeaderExpandedForegroundProperty); }
            set { SetValue(RootHeaderExpandedForegroundProperty, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelected
        {
            // WPF invokes IsSelectedChanged only when the stored value actually changes, so
            // setting true on an item that is already selected reports nothing and raises no
            // event.
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// 是否展开子菜单
        /// </summary>
        public bool IsExpanded
        {
            // The registered metadata gives no default value, so this starts as false, and
            // IsExpandedChanged runs only on a real change.
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// 是否显示展开按钮
        /// </summary>
        public bool ShowExpandButton
        {
            // The default is true; no code here reads it or reacts when it changes.
            get { return (bool)GetValue(ShowExpandButtonProperty); }
            set { SetValue(ShowExpandButtonProperty, value); }
        }

        /// <summary>
        /// 是否选中值发生变化时调用
        /// </summary>
        /// <param name="e"></param>
        /// <param name="i"></param>
        private static void IsSelectedChanged(DependencyObject e, DependencyPropertyChangedEventArgs i)
        {
            // The CNav is informed first and the routed event is raised second. Selected and
            // UnSelected handlers therefore run only after SetSelectedNavItem has been called, or
            // skipped.
            CNavItem navItem = e as CNavItem;
            bool isSelected = (bool)i.NewValue;
            navItem.UpdateParentSelectionStatus(isSelected);
            if (isSelected)
            {
                // The args carry this item as Source. Because the routing is Bubble, handlers on
                // any ancestor element, such as a parent CNavItem or the CNav, can observe the
                // change.
                navItem.OnSelected(new RoutedEventArgs(SelectedEvent, navItem));
            }
            else
            {
                navItem.OnUnSelected(new RoutedEventArgs(UnSelectedEvent, navItem));
            }
        }

        /// <summary>
        /// 是否选中扩展面板值发生变化时调用
        /// </summary>
        /// <param name="e"></param>
        /// <param name="i"></param>
        private static void IsExpandedChanged(DependencyObject e, DependencyPropertyChangedEventArgs i)
        {
            // Both directions reach this callback, but only a change to true can affect siblings;
            // a change to false ends inside UpdateSiblingsItemExpandedStatus without doing
            // anything.
            CNavItem navItem = e as CNavItem;
            bool isExpanded = (bool)i.NewValue;
            navItem.UpdateSiblingsItemExpandedStatus(isExpanded);
        }

        #endregion

        #region Regist Routed Event

        /// <summary>
        /// The CLR wrapper stores handlers in the element's routed-event handler store rather than
        /// in a delegate field, so handlers attached from XAML and from code are both served by
        /// RaiseEvent.
        /// </summary>
        public event RoutedEventHandler Selected
        {
            add { this.AddHandler(SelectedEvent, value); }
            remove { this.RemoveHandler(SelectedEvent, value); }
        }

        /// <summary>
        /// 是否选择事件
        /// </summary>
        public static readonly RoutedEvent SelectedEvent =
            EventManager.RegisterRoutedEvent("Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(CNavItem));

        public event RoutedEventHandler UnSelected
        {
            add { this.AddHandler(UnSelectedEvent, value); }
            remove { this.RemoveHandler(UnSelectedEvent, value); }
        }
        /// <summary>
        /// 取消选择事件
        /// </summary>
        public static readonly RoutedEvent UnSelectedEvent =
            EventManager.RegisterRoutedEvent("UnSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                                             typeof(CNavItem));

        #endregion

        #region Override Method

        /// <summary>
        /// Overriding the default style key makes WPF look up the style keyed by the CNavItem type
        /// in the theme dictionaries. That style supplies the template, which must contain
        /// PART_ExpandButton.
        /// </summary>
        static CNavItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CNavItem), 
                                                     new FrameworkPropertyMetadata(typeof(CNavItem)));
        }

        #region Item Container Related

        /// <summary>
        /// 获取容器 为ItemsControl的Child
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Any item that is not already a CNavItem gets a fresh CNavItem as its container.
            // Because each container generates CNavItem containers for its own items, the
            // hierarchy recurses to any depth.
            return new CNavItem();
        }

        /// <summary>
        /// 当前item是否为可用容器
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override bool IsItemItsOwnContainerOverride(Object item)
        {
            // Items that are already CNavItem objects are placed directly into the panel without a
            // wrapper. They still pass through PrepareContainerForItemOverride and receive a
            // level.
            return (item is CNavItem);
        }

        /// <summary>
        /// 准备容器之前
        /// </summary>
        /// <param name="element"></param>
        /// <param name="item"></param>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The cast holds for every container produced by the two overrides above. The level is
            // set before the base call prepares the header and items from the data item. Example:
            // children of a level-0 item become level 1, and their children become level 2.
            CNavItem navItem = element as CNavItem;
            navItem.UpdateItemLevel(ItemLevel + 1);
            base.PrepareContainerForItemOverride(element, item);
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName searches the template instance applied to this control, so it works only
            // after base.OnApplyTemplate. A new handler is attached to whichever button the
            // current template supplies.
            ToggleButton expandButton = Template.FindName("PART_ExpandButton", this) as ToggleButton;
            expandButton.Click += HandleExpandButtonClick;
        }

        #endregion

        #region Protected Event Call Method

        /// <summary>
        /// The base implementation simply raises the prepared args from this element. A subclass
        /// can override it to act before, after or instead of raising Selected.
        /// </summary>
        protected virtual void OnSelected(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        /// <summary>
        /// Mirrors OnSelected for the UnSelected event, with the same override point.
        /// </summary>
        protected virtual void OnUnSelected(RoutedEventArgs e)
        {
            RaiseEvent(e);
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Returns the ItemsControl that owns this element as a container, either a parent CNavItem
        /// or the CNav, and null when no ItemsControl holds it.
        /// </summary>
        internal ItemsControl GetParentItemsControl()
        {
            return ItemsControl.ItemsControlFromItemContainer(this);
        }

        private object GetParentItemObject()
        {
            // Reflection calls ItemsControl's non-public ItemFromContainer on the parent, taking a
            // DependencyObject, to get the data item this container represents. That is the item
            // itself when this CNavItem was placed directly in Items.
            MethodInfo method = GetParentItemsControl().GetType().GetMethod("ItemFromContainer", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(DependencyObject) }, null);
            return method.Invoke(GetParentItemsControl(), new object[] { this });
        }

        internal CNav GetParentNavTree()
        {
            // Walks up the container chain one owner at a time until it meets a CNav, and returns
            // null when the chain ends first. Example: for CNav > A > B, B's owner A is not a
            // CNav, A's owner is the CNav, so that CNav is returned.
            ItemsControl parent = GetParentItemsControl();
            while(parent != null)
            {
                if (parent is CNav)
                    return parent as CNav;
                else
                    parent = ItemsControlFromItemContainer(parent);
            }
            return null;
        }

        private void UpdateParentSelectionStatus(bool isSelected)
        {
            // Does nothing for an item that sits outside a CNav hierarchy.
            if (GetParentNavTree() == null || GetParentItemsControl() == null) return;
            // While the CNav reports IsSelectionChanging as true, IsSelected changes are not sent
            // back to it. The routed event is still raised by the caller.
            if (!GetParentNavTree().IsSelectionChanging)
            {
                object parentItemObject = GetParentItemObject();
                // Hands the CNav the data item, this container and the new state together, so it
                // receives both the data view and the visual view of the same entry.
                GetParentNavTree().SetSelectedNavItem(parentItemObject, this, isSelected);
            }
        }

        /// <summary>
        /// The only writer of ItemLevel in this class; it is called from the parent's container
        /// preparation.
        /// </summary>
        private void UpdateItemLevel(int value)
        {
            ItemLevel = value;
        }

        private void UpdateSiblingsItemExpandedStatus(bool isExpanded)
        {
            if (GetParentNavTree() == null)
                return;
            // Sibling collapsing happens only when expanding and only when the CNav's
            // CanMultiExpand is false. Collapsing an item never touches its siblings.
            if (!GetParentNavTree().CanMultiExpand && isExpanded)
            {
                if (GetParentItemsControl() == null)
                    return;
                // Only items under the same parent are visited; items at other levels or under
                // other parents keep their state. ContainerFromItem returns null for items with no
                // generated container, and those are skipped.
                foreach(object item in GetParentItemsControl().Items)
                {
                    // Setting a sibling to false runs its IsExpandedChanged with false, which
                    // returns at once, so the collapse does not cascade. Example: with A expanded,
                    // expanding B sets A to false and nothing further happens.
                    CNavItem navItem = GetParentItemsControl().ItemContainerGenerator.ContainerFromItem(item) as CNavItem;
                    if (navItem != null && navItem != this)
                        navItem.IsExpanded = false;
                }
            }
        }

        #region Event Handle Method

        /// <summary>
        /// Only leaf items are changed here. A click selects the item, which runs
        /// IsSelectedChanged, reports to the CNav and raises Selected, and it forces IsExpanded to
        /// false. Clicks on items that have children leave both properties as they are in this
        /// handler.
        /// </summary>
        void HandleExpandButtonClick(object sender, RoutedEventArgs e)
        {
            if (!HasItems)
            {
                IsSelected = true;
                IsExpanded = false;
            }
        }

        #endregion

        #endregion

    }
}
