/*
 * A TabControl subclass whose template splits a content grid vertically into a second selector
 * (PART_TabsHolder) and a resizable placeholder border, separated by a draggable thumb.
 * OnApplyTemplate looks up the named template parts and attaches size and drag handlers. These
 * handlers give the tabs holder and the placeholder the grid height that the thumb band leaves
 * free, and _oldPlaceHolderHeight remembers the placeholder height to restore after hiding or
 * collapsing. Selecting an item adds it to Contents, which is bound one way into the tabs holder.
 * Removing an item from Items drops it from Contents. A popup context menu acts on CurrentItem, or
 * on SelectedItem when that is null, and raises direct routed events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Data;

namespace Bribebex.WPF.Controls
{
    /// <summary>
    /// Containers are CTabContainerItem, and the default style key is this type. The theme style
    /// for CTabContainer must therefore supply every PART_ element that OnApplyTemplate looks up.
    /// </summary>
    public class CTabContainer : TabControl
    {
        /// <summary>
        /// Its ActualHeight is the total shared by the tabs holder, the thumb with its top and
        /// bottom margins, and the placeholder.
        /// </summary>
        private Grid _contentgrid;
        private Selector _tabsHolder;
        private Border _placeHolder;
        private Thumb _gridSplitter;
        /// <summary>
        /// Stays null until the template is applied, and OnItemsChanged returns early while it is
        /// null.
        /// </summary>
        private CTabPanel _headerpanel = null;
        /// <summary>
        /// Placeholder height saved before it is hidden or collapsed, and reapplied by
        /// ExpandToolbar and RestorePlaceHolder. It is refreshed at drag start, on grid resize
        /// while the placeholder is shown, and in CollapseToolbar and HidePlaceHolder.
        /// </summary>
        private double _oldPlaceHolderHeight;
        /// <summary>
        /// True only while DragCompleted sets ShowPlaceHolder. This makes RestorePlaceHolder keep
        /// the heights the drag produced instead of resetting them to the saved height.
        /// </summary>
        private bool _isPlaceHolderChange = false;

        public static readonly DependencyProperty LeftToolbarTemplateProperty = DependencyProperty.Register("LeftToolbarTemplate"
            , typeof(DataTemplate)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(null)
            );
        public static readonly DependencyProperty ToolbarTemplateProperty = DependencyProperty.Register("ToolbarTemplate"
            , typeof(DataTemplate)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(null)
            );
        public static readonly DependencyProperty ContentContainerStyleProperty = DependencyProperty.Register("ContentContainerStyle"
            , typeof(Style)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// Defaults to false. The change callback applies ExpandToolbar or CollapseToolbar only
        /// once the control is loaded, so a value set earlier changes only the property.
        /// </summary>
        public static readonly DependencyProperty EnablePlaceHolderProperty = DependencyProperty.Register("EnablePlaceHolder"
            , typeof(bool)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(false, OnEnablePlaceHolderChanged)
            );
        /// <summary>
        /// Defaults to true. Dragging also writes it: false when the placeholder is dragged below
        /// zero, and true after a drag that leaves it a positive height.
        /// </summary>
        public static readonly DependencyProperty ShowPlaceHolderProperty = DependencyProperty.Register("ShowPlaceHolder"
            , typeof(bool)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(true, OnShowPlaceHolderChanged)
            );
        /// <summary>
        /// Has no metadata, so it starts at 0.0. The placeholder's SizeChanged handler keeps it
        /// equal to the rendered height, and setting it from outside resizes nothing in this code.
        /// </summary>
        public static readonly DependencyProperty PlaceHolderHeightProperty = DependencyProperty.Register("PlaceHolderHeight"
            , typeof(double)
            , typeof(CTabContainer)
            );
        public static readonly DependencyProperty PlaceHolderTunerStyleProperty = DependencyProperty.Register("PlaceHolderTunerStyle"
            , typeof(Style)
            , typeof(CTabContainer)
            , new FrameworkPropertyMetadata(null)
            );
        public static readonly DependencyProperty PlaceHolderSwitchStyleProperty = DependencyProperty.Register("PlaceHolderSwitchStyle",
            typeof(Style),
            typeof(CTabContainer),
            new FrameworkPropertyMetadata(null)
            );
        /// <summary>
        /// The default delegate accepts every item, and that one instance is shared by all controls
        /// through the metadata.
        /// </summary>
        public static readonly DependencyProperty CheckSelectedItemFunctionProperty = DependencyProperty.Register("CheckSelectedItemFunction",
            typeof(Func<object, bool>),
            typeof(CTabContainer),
            new FrameworkPropertyMetadata(new Func<object, bool>(obj => true))
            );

        public static readonly DependencyProperty EnableMenusProperty = DependencyProperty.Register("EnableMenus",
            typeof(bool),
            typeof(CTabContainer),
            new FrameworkPropertyMetadata(false)
            );

        public static readonly DependencyProperty MenusSourceProperty = DependencyProperty.Register("MenusSource",
            typeof(IEnumerable),
            typeof(CTabContainer),
            new FrameworkPropertyMetadata()
            );

        public static readonly DependencyProperty EnableContextMenusProperty = DependencyProperty.Register("EnableContextMenus",
           typeof(bool),
           typeof(CTabContainer),
           new FrameworkPropertyMetadata(false)
           );

        /// <summary>
        /// A non-null value asks that item's container to select itself through SelectIfAllowed,
        /// and null is ignored. The callback fires only when the value changes, so attempting the
        /// same item again needs a different value in between.
        /// </summary>
        public static readonly DependencyProperty AttemptSelectedItemProperty = DependencyProperty.Register("AttemptSelectedItem",
            typeof(object),
            typeof(CTabContainer),
            new FrameworkPropertyMetadata(null, OnAttemptSelectedItemChanged)
            );
        /// <summary>
        /// Replaced by RefreshSortedItems with a new list of data items in header panel order.
        /// </summary>
        public static readonly DependencyProperty SortedItemsProperty = DependencyProperty.Register("SortedItems",
            typeof(IEnumerable),
            typeof(CTabContainer)
            );
        /// <summary>
        /// Has no default. While it is null, InitContextMenu leaves EnableCopy as it was.
        /// </summary>
        public static readonly DependencyProperty CanCopyProperty = DependencyProperty.Register("CanCopy",
            typeof(Func<object, bool>),
            typeof(CTabContainer)
            );
        public static readonly DependencyProperty EnableSortProperty = DependencyProperty.Register("EnableSort",
          typeof(bool),
          typeof(CTabContainer),
          new FrameworkPropertyMetadata(false)
          );

        public static readonly DependencyProperty EnableQuantizationContextMenusProperty = DependencyProperty.Register("EnableQuantizationContextMenus",
          typeof(bool),
          typeof(CTabContainer),
          new FrameworkPropertyMetadata(false)
          );

        #region Routed Event
        /// <summary>
        /// Direct routing, so handlers must be attached to this control. The clicked menu's data
        /// item is passed as the event source.
        /// </summary>
        public static readonly RoutedEvent MenuClickEvent = EventManager.RegisterRoutedEvent("MenuClick"
            , RoutingStrategy.Direct
            , typeof(RoutedEventHandler)
            , typeof(CTabContainer)
            );
        /// <summary>
        /// Raised with a TabItemEventArgs whose Item is the context menu target. ItemCopy and
        /// ItemFloat carry the same kind of arguments.
        /// </summary>
        public static readonly RoutedEvent ItemCloseEvent = EventManager.RegisterRoutedEvent("ItemClose"
            , RoutingStrategy.Direct
            , typeof(RoutedEventHandler)
            , typeof(CTabContainer)
            );
        public static readonly RoutedEvent ItemCopyEvent = EventManager.RegisterRoutedEvent("ItemCopy"
            , RoutingStrategy.Direct
            , typeof(RoutedEventHandler)
            , typeof(CTabContainer)
            );
        public static readonly RoutedEvent ItemFloatEvent = EventManager.RegisterRoutedEvent("ItemFloat"
            , RoutingStrategy.Direct
            , typeof(RoutedEventHandler)
            , typeof(CTabContainer)
        );
        #endregion Routed Event

        static CTabContainer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CTabContainer), new FrameworkPropertyMetadata(typeof(CTabContainer)));
        }
        public CTabContainer()
        {
            // Created here so the binding made in OnApplyTemplate always has a source. Items enter
            // it only through selection.
            Contents = new ObservableCollection<object>();
        }
        private static void OnEnablePlaceHolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                CTabContainer obj = d as CTabContainer;
                if (obj != null)
                {
                    if (obj.IsLoaded)
                    {
                        if ((bool)e.NewValue)
                        {
                            obj.ExpandToolbar();
                        }
                        else
                        {
                            obj.CollapseToolbar();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Acts only after the template has been applied (the thumb is found), whether or not the
        /// control is loaded.
        /// </summary>
        private static void OnShowPlaceHolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != e.NewValue)
            {
                CTabContainer obj = d as CTabContainer;
                if (obj != null && obj._gridSplitter != null)
                {
                    if ((bool)e.NewValue)
                    {
                        obj.RestorePlaceHolder();
                    }
                    else
                    {
                        obj.HidePlaceHolder();
                    }
                }
            }
        }
        /// <summary>
        /// ContainerFromItem returns null when the item is not in Items or its container is not
        /// generated yet, and then nothing is selected.
        /// </summary>
        private static void OnAttemptSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                CTabContainer obj = d as CTabContainer;
                if (obj != null)
                {
                    var tabItem = (CTabContainerItem)obj.ItemContainerGenerator.ContainerFromItem(e.NewValue);
                    tabItem?.SelectIfAllowed();
                }
            }
        }

        /// <summary>
        /// A single view model whose EnableClose and EnableCopy drive the visibility of the close
        /// and display buttons. InitContextMenu updates it before each opening.
        /// </summary>
        private TabMenus.TabMenuViewModel _blurContent = new TabMenus.TabMenuViewModel();
        internal TabMenus.TabMenuViewModel GetContextMenuState()
        {
            return _blurContent;
        }
        /// <summary>
        /// The context menu target. CloseContextMenu clears it, and each action falls back to
        /// SelectedItem while it is null.
        /// </summary>
        internal object CurrentItem { get; set; }
        /// <summary>
        /// Holds items that were selected at least once and are still in Items, in the order they
        /// were first selected.
        /// </summary>
        public ObservableCollection<object> Contents { get; private set; }
        public DataTemplate LeftToolbarTemplate
        {
            get { return (DataTemplate)GetValue(LeftToolbarTemplateProperty); }
            set { SetValue(LeftToolbarTemplateProperty, value); }
        }
        public DataTemplate ToolbarTemplate
        {
            get { return (DataTemplate)GetValue(ToolbarTemplateProperty); }
            set { SetValue(ToolbarTemplateProperty, value); }
        }
        public Style ContentContainerStyle
        {
            get { return (Style)GetValue(ContentContainerStyleProperty); }
            set { SetValue(ContentContainerStyleProperty, value); }
        }
        public bool EnablePlaceHolder
        {
            get { return (bool)GetValue(EnablePlaceHolderProperty); }
            set { SetValue(EnablePlaceHolderProperty, value); }
        }
        public bool ShowPlaceHolder
        {
            get { return (bool)GetValue(ShowPlaceHolderProperty); }
            set { SetValue(ShowPlaceHolderProperty, value); }
        }
        public double PlaceHolderHeight
        {
            get { return (double)GetValue(PlaceHolderHeightProperty); }
            set { SetValue(PlaceHolderHeightProperty, value); }
        }
        public Style PlaceHolderTunerStyle
        {
            get { return (Style)GetValue(PlaceHolderTunerStyleProperty); }
            set { SetValue(PlaceHolderTunerStyleProperty, value); }
        }
        public Style PlaceHolderSwitchStyle
        {
            get { return (Style)GetValue(PlaceHolderSwitchStyleProperty); }
            set { SetValue(PlaceHolderSwitchStyleProperty, value); }
        }
        public Func<object, bool> CheckSelectedItemFunction
        {
            get
            {
                return (Func<object, bool>)GetValue(CheckSelectedItemFunctionProperty);
            }
            set
            {
                SetValue(CheckSelectedItemFunctionProperty, value);
            }
        }
        public bool EnableMenus
        {
            get
            {
                return (bool)GetValue(EnableMenusProperty);
            }
            set
            {
                SetValue(EnableMenusProperty, value);
            }
        }
        public IEnumerable MenusSource
        {
            get
            {
                return (IEnumerable)GetValue(MenusSourceProperty);
            }
            set
            {
                SetValue(MenusSourceProperty, value);
            }
        }
        public bool EnableContextMenus
        {
            get
            {
                return (bool)GetValue(EnableContextMenusProperty);
            }
            set
            {
                SetValue(EnableContextMenusProperty, value);
            }
        }
        public bool EnableQuantizationContextMenus
        {
            get
            {
                return (bool)GetValue(EnableQuantizationContextMenusProperty);
            }
            set
            {
                SetValue(EnableQuantizationContextMenusProperty, value);
            }
        }
        public object AttemptSelectedItem
        {
            get { return GetValue(AttemptSelectedItemProperty); }
            set { SetValue(AttemptSelectedItemProperty, value); }
        }
        public IEnumerable SortedItems
        {
            get
            {
                return (IEnumerable)GetValue(SortedItemsProperty);
            }
            set
            {
                SetValue(SortedItemsProperty, value);
            }
        }
        public Func<object, bool> CanCopy
        {
            get
            {
                return (Func<object, bool>)GetValue(CanCopyProperty);
            }
            set
            {
                SetValue(CanCopyProperty, value);
            }
        }
        public bool EnableSort
        {
            get
            {
                return (bool)GetValue(EnableSortProperty);
            }
            set
            {
                SetValue(EnableSortProperty, value);
            }
        }
        public event RoutedEventHandler MenuClick
        {
            add { AddHandler(MenuClickEvent, value); }
            remove { RemoveHandler(MenuClickEvent, value); }
        }
        public event RoutedEventHandler ItemClose
        {
            add { AddHandler(ItemCloseEvent, value); }
            remove { RemoveHandler(ItemCloseEvent, value); }
        }
        public event RoutedEventHandler ItemCopy
        {
            add { AddHandler(ItemCopyEvent, value); }
            remove { RemoveHandler(ItemCopyEvent, value); }
        }
        public event RoutedEventHandler ItemFloat
        {
            add { AddHandler(ItemFloatEvent, value); }
            remove { RemoveHandler(ItemFloatEvent, value); }
        }

        ItemsControl menu;
        /// <summary>
        /// Every part is cast with "as" and then dereferenced, so the template must supply each
        /// named part with the expected type. Each template application attaches a fresh set of
        /// handlers.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            #region headerpanel adaptative
            _contentgrid = this.Template.FindName("PART_ContentGrid", this) as Grid;
            // Runs only after load, by which time the handlers below have assigned the other part
            // fields. Example with the placeholder shown: grid 500, thumb 6, margins 2 and 2, tabs
            // holder 120 gives the placeholder 500 − (6+2+2+120) = 370. Math.Max keeps the result
            // at zero or above.
            _contentgrid.SizeChanged += (sender, e) =>
            {
                if (!this.IsLoaded)
                    return;
                if (EnablePlaceHolder == false)
                {
                    // With the placeholder disabled, the thumb band gets no space and the tabs
                    // holder takes the whole grid height.
                    _tabsHolder.Height = _contentgrid.ActualHeight;
                }
                else if (ShowPlaceHolder)
                {
                    _placeHolder.Height = Math.Max(0, _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom + _tabsHolder.ActualHeight));
                }
                else
                {
                    // Placeholder hidden: the tabs holder takes everything except the thumb band.
                    _tabsHolder.Height = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom);
                }
                // While the placeholder is shown, its current height becomes the one to restore
                // later.
                if (EnablePlaceHolder && ShowPlaceHolder)
                    _oldPlaceHolderHeight = _placeHolder.ActualHeight;
            };
            #endregion
            #region _tabsHolder adaptative
            _tabsHolder = this.Template.FindName("PART_TabsHolder", this) as Selector;
            // Gives the placeholder whatever the tabs holder leaves free. Example: grid 500, thumb
            // band 10, tabs 200 gives 290. When the remainder is zero or below, the placeholder
            // keeps its height.
            _tabsHolder.SizeChanged += (sender, e) =>
                {
                    if (ShowPlaceHolder)
                    {
                        var afterheight = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom) - _tabsHolder.ActualHeight;
                        if (afterheight > 0)
                            _placeHolder.Height = afterheight;
                    }
                };
            _tabsHolder.SetBinding(TabControl.ItemsSourceProperty, new Binding() { Source = this.Contents, Mode = BindingMode.OneWay });
            // OnSelectionChanged skips the tabs holder while it is null, so any selection made
            // before the template existed is copied over here.
            _tabsHolder.SelectedItem = this.SelectedItem;
            #endregion _tabsHolder
            #region _placeHolder adaptative
            _placeHolder = this.Template.FindName("PART_PlaceHolder", this) as Border;
            _placeHolder.SizeChanged += (sender, e) =>
            {
                PlaceHolderHeight = _placeHolder.ActualHeight;
            };
            #endregion Placeholder
            #region _gridSplitter
            _gridSplitter = this.Template.FindName("PART_TabsToConentSplitter", this) as Thumb;
            // Saving the height at drag start lets a drag that collapses the placeholder still
            // restore the height it had before. HidePlaceHolder does not overwrite it while
            // IsDragging.
            _gridSplitter.DragStarted += (sender, e) =>
            {
                _oldPlaceHolderHeight = _placeHolder.ActualHeight;
            };
            // Each delta moves height from one area to the other. Example: placeholder 100, tabs
            // 200, delta −30 gives 70 and 230. A delta of −120 gives −20, so the placeholder pins
            // to 0, the tabs holder fills the grid, and ShowPlaceHolder becomes false.
            _gridSplitter.DragDelta += (sender, e) =>
            {
                var checkHerHeight = _placeHolder.ActualHeight + e.VerticalChange;
                var checkitemHolderHeight = _tabsHolder.ActualHeight - e.VerticalChange;
                if (checkHerHeight < 0)
                {
                    _placeHolder.Height = 0;
                    _tabsHolder.Height = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom);
                    ShowPlaceHolder = false;
                }
                else if (checkitemHolderHeight < 0)
                {
                    // The tabs holder would go negative, so it pins to 0 and the placeholder takes
                    // the rest. ShowPlaceHolder stays unchanged.
                    _tabsHolder.Height = 0;
                    _placeHolder.Height = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom);
                }
                else
                {
                    _placeHolder.Height = checkHerHeight;
                    _tabsHolder.Height = checkitemHolderHeight;
                }
            };
            // If the placeholder ends the drag with some height, it is marked as shown again. The
            // flag stops RestorePlaceHolder from replacing the dragged heights with the saved
            // height. If ShowPlaceHolder is already true, no callback runs.
            _gridSplitter.DragCompleted += (sender, e) =>
            {
                if (_placeHolder.ActualHeight > 0)
                {
                    _isPlaceHolderChange = true;
                    ShowPlaceHolder = true;
                    _isPlaceHolderChange = false;
                }
            };
            #endregion _gridSplitter
            #region _headerpanel and _tabi adaptative
            _headerpanel = this.Template.FindName("PART_HeaderPanel", this) as CTabPanel;

            // Once the panel is loaded and has its children, SortedItems is built to match the
            // panel order.
            _headerpanel.Loaded += (sender, e) =>
                {
                    RefreshSortedItems();
                };
            #endregion
            #region Menus
            menu = this.Template.FindName("PART_Menus", this) as ItemsControl;
            // Handlers are attached each time containers finish generating; any handler already
            // on a container is removed first, so each click raises MenuClick once.
            menu.ItemContainerGenerator.StatusChanged += (sender, e) =>
            {
                // Reacts only when generation completes. Items whose containers are not realised
                // return null and get no handler.
                if (menu.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    foreach (var item in menu.Items)
                    {
                        var ctrl = menu.ItemContainerGenerator.ContainerFromItem(item) as FrameworkElement;
                        if (ctrl != null)
                        {
                            ctrl.MouseLeftButtonUp -= OnMenuItemMouseLeftButtonUp;
                            ctrl.MouseLeftButtonUp += OnMenuItemMouseLeftButtonUp;
                        }
                    }
                };
            #endregion
            #region Context Menu
            System.Windows.Controls.Button closeButton = this.Template.FindName("PART_CloseContextMenuButton", this) as System.Windows.Controls.Button;
            // BooleanToVisibilityConverter maps false to Collapsed, so the button disappears
            // whenever the view model's EnableClose is false.
            closeButton.SetBinding(System.Windows.Controls.Button.VisibilityProperty, new Binding()
            {
                Path = new PropertyPath("EnableClose"),
                Source = this.GetContextMenuState(),
                Mode = BindingMode.OneWay,
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter(),
            });
            // The event is raised before the menu closes, because CloseContextMenu clears
            // CurrentItem. In the reverse order, the event would carry SelectedItem instead.
            closeButton.Click += (sender, e) =>
            {
                RaiseItemClose();
                CloseContextMenu();
            };
            System.Windows.Controls.Button diaplyButton = this.Template.FindName("PART_DisplayButton", this) as System.Windows.Controls.Button;
            // Shown only when the view model's EnableCopy is true, which InitContextMenu sets from
            // CanCopy.
            diaplyButton.SetBinding(System.Windows.Controls.Button.VisibilityProperty, new Binding()
            {
                Path = new PropertyPath("EnableCopy"),
                Source = this.GetContextMenuState(),
                Mode = BindingMode.OneWay,
                Converter = new System.Windows.Controls.BooleanToVisibilityConverter(),
            });
            diaplyButton.Click += (sender, e) =>
            {
                RaiseItemCopy();
                CloseContextMenu();
            };
            (this.Template.FindName("PART_FloatContextMenuButton", this) as System.Windows.Controls.Button).Click += (sender, e) =>
            {
                RaiseItemFloat();
                CloseContextMenu();
            };
            (this.Template.FindName("PART_FloatContextMenuButton", this) as System.Windows.Controls.Button).Click += (sender, e) =>
            {
                BeginItemEdit();
                CloseContextMenu();
            };
            #endregion
        }
        private void OnMenuItemMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The sender is a generated container, and ItemFromContainer maps it back to the data
            // item that becomes the event source.
            RaiseEvent(new RoutedEventArgs(MenuClickEvent, menu.ItemContainerGenerator.ItemFromContainer((DependencyObject)sender)));
        }
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CTabContainerItem();
        }
        /// <summary>
        /// Items that are already CTabContainerItem are used as their own containers, and other
        /// items get a container from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is CTabContainerItem;
        }

        /// <summary>
        /// Update and RefreshSortedItems run after every action. Add and Remove also do the work
        /// below first, while other actions only refresh the panel and SortedItems.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (_headerpanel == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    var tabItem = item as CTabContainerItem;
                    if (tabItem == null)
                    {
                        tabItem = this.ItemContainerGenerator.ContainerFromItem(item) as CTabContainerItem;
                    }
                    // Measuring at infinite size computes the container's DesiredSize before it is
                    // handed to the header panel.
                    tabItem.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    tabItem.SetTabPanel(_headerpanel);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in e.OldItems)
                {
                    // Removed items also leave Contents, so the tabs holder stops showing them.
                    Contents.Remove(item);
                }
            }
            _headerpanel.Update();
            RefreshSortedItems();
        }
        /// <summary>
        /// Contains keeps Contents free of duplicates. When several items are added at once, the
        /// tabs holder ends on the last one.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var item in e.AddedItems)
            {
                if (Contents.Contains(item) == false)
                    Contents.Add(item);
                if (_tabsHolder != null)
                    _tabsHolder.SelectedItem = item;
            }
        }
        #region PlaceHolder相关
        /// <summary>
        /// The height is saved only while the placeholder is shown, so a height saved earlier is
        /// not replaced with the 0 of a hidden placeholder. The tabs holder then fills the grid and
        /// the thumb is collapsed.
        /// </summary>
        internal void CollapseToolbar()
        {
            if (ShowPlaceHolder == true)
            {
                _oldPlaceHolderHeight = _placeHolder.ActualHeight;
            }
            _placeHolder.Height = 0;
            _tabsHolder.Height = _contentgrid.ActualHeight;
            _gridSplitter.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Example with the placeholder shown: grid 500, thumb 6, margins 2 and 2, saved height 150
        /// restores the placeholder to 150 and gives the tabs holder 500−6−2−2−150 = 340.
        /// </summary>
        internal void ExpandToolbar()
        {
            _gridSplitter.Visibility = Visibility.Visible;
            if (ShowPlaceHolder)
            {
                _placeHolder.Height = _oldPlaceHolderHeight;
                _tabsHolder.Height = _contentgrid.ActualHeight - _gridSplitter.ActualHeight - _gridSplitter.Margin.Top - _gridSplitter.Margin.Bottom - _oldPlaceHolderHeight;
            }
            else
            {
                _tabsHolder.Height = _contentgrid.ActualHeight - _gridSplitter.ActualHeight
                    - _gridSplitter.Margin.Top - _gridSplitter.Margin.Bottom
                    - _placeHolder.ActualHeight;
            }
        }
        /// <summary>
        /// During a drag, the height saved at DragStarted is kept, because the live height is
        /// already shrinking. The tabs holder then takes everything except the thumb band.
        /// </summary>
        internal void HidePlaceHolder()
        {
            if (_gridSplitter.IsDragging == false)
            {
                _oldPlaceHolderHeight = _placeHolder.ActualHeight;
            }
            _placeHolder.Height = 0;
            _tabsHolder.Height = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom);
        }
        /// <summary>
        /// Skipped while DragCompleted sets ShowPlaceHolder, so the sizes the user dragged to stay.
        /// </summary>
        internal void RestorePlaceHolder()
        {
            if (_isPlaceHolderChange == false)
            {
                _placeHolder.Height = _oldPlaceHolderHeight;
                _tabsHolder.Height = _contentgrid.ActualHeight - (_gridSplitter.ActualHeight + _gridSplitter.Margin.Top + _gridSplitter.Margin.Bottom + _oldPlaceHolderHeight);
            }
        }
        #endregion PlaceHolder相关
        #region Context相关
        /// <summary>
        /// InitContextMenu runs before the popup opens, so the button visibility matches the
        /// current target. Without a PART_ContextMenu popup, nothing happens.
        /// </summary>
        internal void OpenContextMenu()
        {
            if (this.Template.FindName("PART_ContextMenu", this) is Popup contextMenu)
            {
                InitContextMenu();
                contextMenu.IsOpen = true;
            }
        }
        /// <summary>
        /// CurrentItem is cleared only when the popup is found, so later actions fall back to
        /// SelectedItem.
        /// </summary>
        internal void CloseContextMenu()
        {
            if (this.Template.FindName("PART_ContextMenu", this) is Popup contextMenu)
            {
                CurrentItem = null;
                contextMenu.IsOpen = false;
            }
        }

        internal void RaiseItemClose()
        {
            TabItemEventArgs args = new TabItemEventArgs(ItemCloseEvent)
                { Item = CurrentItem ?? this.SelectedItem};
            this.RaiseEvent(args);
        }

        internal void RaiseItemCopy()
        {
            TabItemEventArgs args = new TabItemEventArgs(ItemCopyEvent)
                       { Item = CurrentItem ?? this.SelectedItem };
            this.RaiseEvent(args);
        }

        internal void RaiseItemFloat()
        {
            TabItemEventArgs args = new TabItemEventArgs(ItemFloatEvent)
                       { Item = CurrentItem ?? this.SelectedItem };
            this.RaiseEvent(args);
        }

        internal void BeginItemEdit()
        {
            // The target is CurrentItem or SelectedItem, and IsEditing is set on its generated
            // container.
            var ctritem = (CTabContainerItem)this.ItemContainerGenerator.ContainerFromItem(CurrentItem ?? this.SelectedItem);
            ctritem.IsEditing = true;
        }
        /// <summary>
        /// 修改SortedItems，使其顺序等于CTabPanel的子元素顺序
        /// </summary>
        internal void RefreshSortedItems()
        {
            var questionResults = new List<object>();
            // GetItemsByIndex is called on each pass. Each element it returns is mapped from
            // container to data item, so the list follows the panel's child order.
            for (int i = 0; i < _headerpanel.GetItemsByIndex().Count; ++i)
            {
                var questionResult = _headerpanel.GetItemsByIndex()[i];
                object obj = this.ItemContainerGenerator.ItemFromContainer(questionResult);
                questionResults.Add(obj);
            }
            // A new list is assigned each time, so anything bound to SortedItems sees a new
            // reference and updates.
            SortedItems = questionResults;
        }

        /// <summary>
        /// inits the context menu.
        /// </summary>
        internal void InitContextMenu()
        {
            if (this.CanCopy != null)
            {
                // Copy is enabled when CanCopy accepts the target, which is CurrentItem or else
                // SelectedItem.
                GetContextMenuState().EnableCopy = this.CanCopy((this.CurrentItem ?? this.SelectedItem));
            }
            // The close button is hidden whenever EnableQuantizationContextMenus is true.
            GetContextMenuState().EnableClose = !EnableQuantizationContextMenus;
        }
        #endregion
    }
}
