/*
 * Implements a tab-style dock target that holds DockItems and accepts a dragged DockItem, either
 * adding it as a tab or splitting its space with a new panel. The template supplies five drop
 * images and a Border used as the preview. Entering an image sizes and shows the preview, and
 * leaving or dropping hides it. A split drop takes this panel out of its parent Grid, puts it and
 * a new DockPanel in a fresh three-cell Grid with a splitter in the middle, and puts that Grid
 * back in the same cell. When the last item is removed, Destroy takes the panel out and repairs
 * the surrounding Grid by removing the adjacent splitter and letting a neighbour take the freed
 * space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using Bribebex.WPF.Core.Converters;
using System.Windows.Data;
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace Bribebex.WPF.Controls
{
    public class DockPanel : CTab
    {
        /// <summary>
        /// Border shown as the drop preview. Image_DragEnter resizes and aligns it to outline where
        /// the dragged item would land, and it is collapsed on leave and on drop.
        /// </summary>
        private Border ComponentHolder;
        
        /// <summary>
        /// Drop target images read from the template. In the handlers below, PART_TopLeft previews
        /// the whole panel and adds a tab. PART_TopLeftTop previews the left half, PART_TopRight
        /// the right half, PART_BottomRight the top half and PART_BottomRightBottom the bottom
        /// half, and each of these four places a new panel on that side.
        /// </summary>
        private System.Windows.Controls.Image TopLeft;
        private System.Windows.Controls.Image TopLeftTop;
        private System.Windows.Controls.Image TopRight;
        private System.Windows.Controls.Image BottomRight;
        private System.Windows.Controls.Image BottomRightBottom;

        /// <summary>
        /// True while a drag is over this panel. OnDragEnter sets it, and OnDragLeave and OnDrop
        /// clear it.
        /// </summary>
        public static readonly DependencyProperty IsDockingProperty =
            DependencyProperty.Register("IsDocking",
                typeof(bool), typeof(DockPanel), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Style for the drop preview, copied from the manager in the constructor.
        /// </summary>
        public static readonly DependencyProperty DropPreviewStyleProperty =
            DependencyProperty.Register("DropPreviewStyle",
                typeof(Style), typeof(DockPanel));

        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader",
                typeof(bool), typeof(CTab),
                new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Owning manager. Preview sizes, splitters and the Id-keyed cache all come from it through
        /// GetManager.
        /// </summary>
        private DockManager dockManager;
        /// <summary>
        /// Backing list for the tabs, set as ItemsSource so that adding or removing here changes
        /// the displayed tabs. Removals also drop the matching entries from the manager's cache.
        /// </summary>
        private ObservableCollection<DockItem> dockItems;

        static DockPanel()
        {
            // AllowDrop defaults to true so the panel receives the drag events handled below
            // without callers having to enable it.
            AllowDropProperty.OverrideMetadata(typeof(DockPanel), new FrameworkPropertyMetadata(true));
            FocusableProperty.OverrideMetadata(typeof(DockPanel), new FrameworkPropertyMetadata(false));
            // Points the default style key at this type, so WPF looks up a style for DockPanel
            // whose template must supply the PART_ elements read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockPanel), new FrameworkPropertyMetadata(typeof(DockPanel)));
        }

        /// <summary>
        /// The styles are copied once from the manager as plain values, not bound, so later changes
        /// to the manager's styles do not reach panels already built.
        /// </summary>
        internal DockPanel(DockManager manager)
        {
            dockManager = manager;
            DropPreviewStyle = manager.DropPreviewStyle;
            ItemContainerStyle = manager.DockItemContainerStyle;
            dockItems = new ObservableCollection<DockItem>();
            // The handler acts only on removals, keeping the manager's cache free of the Ids of
            // items no longer held here.
            GetDockItems().CollectionChanged += Items_CollectionChanged;

            SetValue(ItemsControl.ItemsSourceProperty, GetDockItems());
            // Tabs can only be removed while the manager is not docking content, because the
            // binding passes the manager's IsDocking through a BooleanInverseConverter.
            SetBinding(CTab.CanRemoveItemProperty, new Binding()
            {
                Source = manager,
                Path = new PropertyPath("IsDocking"),
                Converter = new BooleanInverseConverter()
            });
        }

        /// <summary>
        /// Builds a panel that already holds one item; Image_Drop uses it for the new side of a
        /// split. The change handler acts only on removals, so adding the item here does not touch
        /// the manager's cache.
        /// </summary>
        internal DockPanel(DockManager manager, DockItem item) 
            : this(manager)
        {
            GetDockItems().Add(item);
        }

        internal DockManager GetManager()
        {
            return dockManager;
        }

        internal ObservableCollection<DockItem> GetDockItems()
        {
            return dockItems;
        }

        public bool IsDocking
        {
            get { return (bool)GetValue(IsDockingProperty); }
            set { SetValue(IsDockingProperty, value); }
        }

        public bool ShowHeader
        {
            get { return (bool)GetValue(ShowHeaderProperty); }
            set { SetValue(ShowHeaderProperty, value); }
        }

        public Style DropPreviewStyle
        {
            get { return (Style)GetValue(DropPreviewStyleProperty); }
            set { SetValue(DropPreviewStyleProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must provide the Border and all five Images under these names and
            // types. A missing part leaves null here, and the event wiring below then throws.
            ComponentHolder = Template.FindName("PART_ComponentHolder", this) as Border;

            // All five images share the same three handlers, which tell them apart by Name, so
            // these part names and the case labels in the handlers must stay in step.
            TopLeft = Template.FindName("PART_TopLeft", this) as System.Windows.Controls.Image;
            TopLeft.DragEnter += Image_DragEnter;
            TopLeft.DragLeave += Image_DragLeave;
            TopLeft.Drop += Image_Drop;

            TopLeftTop = Template.FindName("PART_TopLeftTop", this) as System.Windows.Controls.Image;
            TopLeftTop.DragEnter += Image_DragEnter;
            TopLeftTop.DragLeave += Image_DragLeave;
            TopLeftTop.Drop += Image_Drop;

            TopRight = Template.FindName("PART_TopRight", this) as System.Windows.Controls.Image;
            TopRight.DragEnter += Image_DragEnter;
            TopRight.DragLeave += Image_DragLeave;
            TopRight.Drop += Image_Drop;

            BottomRight = Template.FindName("PART_BottomRight", this) as System.Windows.Controls.Image;
            BottomRight.DragEnter += Image_DragEnter;
            BottomRight.DragLeave += Image_DragLeave;
            BottomRight.Drop += Image_Drop;

            BottomRightBottom = Template.FindName("PART_BottomRightBottom", this) as System.Windows.Controls.Image;
            BottomRightBottom.DragEnter += Image_DragEnter;
            BottomRightBottom.DragLeave += Image_DragLeave;
            BottomRightBottom.Drop += Image_Drop;
        }

        /// <summary>
        /// These two overrides do not call the base method, unlike OnDrop; they only track whether
        /// a drag is over the panel.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs e)
        {
            IsDocking = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            IsDocking = false;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // Base handling runs first, then the flag is cleared so that it is false after any
            // drop on the panel.
            base.OnDrop(e);
            IsDocking = false;
        }

        /// <summary>
        /// Removes a tab. When the last tab goes, the panel takes itself out of the layout through
        /// Destroy. ObservableCollection raises CollectionChanged during RemoveAt, so the item's
        /// cache entry is already gone when Destroy runs.
        /// </summary>
        internal override void RemoveAt(int index)
        {
            GetDockItems().RemoveAt(index);
            if (GetDockItems().Count == 0)
            {
                Destroy();
            }
        }

        private void Image_DragEnter(object sender, DragEventArgs e)
        {
            // Senders other than an Image are ignored. A name that matches no case still shows the
            // preview, at the size it last had.
            var image = sender as System.Windows.Controls.Image;
            if (image != null)
            {
                switch (image.Name)
                {
                    case "PART_TopLeft":
                        DropPreview_FillAll();
                        break;
                    case "PART_TopLeftTop":
                        DropPreview_SplitTopLeftTop();
                        break;
                    case "PART_TopRight":
                        DropPreview_SplitTopLeftRight();
                        break;
                    case "PART_BottomRight":
                        DropPreview_SplitTopLeftLeft();
                        break;
                    case "PART_BottomRightBottom":
                        DropPreview_SplitTopLeftBottom();
                        break;
                }
                ComponentHolder.Visibility = Visibility.Visible;
            }
        }

        private void Image_DragLeave(object sender, DragEventArgs e)
        {
            // Leaving any image hides the preview, whichever image it was shown for.
            ComponentHolder.Visibility = Visibility.Collapsed;
        }

        private void Image_Drop(object sender, DragEventArgs e)
        {
            // The preview is hidden before the payload is checked, so a rejected drop also clears
            // it.
            ComponentHolder.Visibility = Visibility.Collapsed;
            var image = sender as System.Windows.Controls.Image;
            if (image != null)
            {
                // The drag payload must be a DockItem under the "DOCKITEM" format, as DockManager
                // reads it. Any other data is ignored and the layout stays as it is.
                var item = e.Data.GetData("DOCKITEM") as DockItem;
                if (item == null)
                {
                    return;
                }

                // PART_TopLeft adds the item to this panel's tabs and registers it in the
                // manager's cache by Id. Every other image creates a new panel holding the item
                // and splits this panel's cell with it.
                if (image.Name == "PART_TopLeft")
                {
                    GetManager().Cache.Add(item.Id, item);
                    GetDockItems().Add(item);
                }
                else
                {
                    var panel = new DockPanel(GetManager(), item);
                    switch (image.Name)
                    {
                        case "PART_TopLeftTop":
                            ReplaceFillAllSplitTopLeftTop(panel);
                            break;
                        case "PART_TopRight":
                            ReplaceFillAllSplitTopLeftRight(panel);
                            break;
                        case "PART_BottomRight":
                            ReplaceFillAllSplitTopLeftLeft(panel);
                            break;
                        case "PART_BottomRightBottom":
                            ReplaceFillAllSplitTopLeftBottom(panel);
                            break;
                    }
                }
            }
        }

        private void DropPreview_FillAll()
        {
            // Covers the whole panel, matching a drop that adds a tab here.
            ComponentHolder.Width = ActualWidth;
            ComponentHolder.Height = ActualHeight;
            ComponentHolder.HorizontalAlignment = HorizontalAlignment.Stretch;
            ComponentHolder.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void DropPreview_SplitTopLeftTop()
        {
            // Takes half of the width left after the splitter, rounded up, matching the two star
            // columns that ReplaceFillAllSplitTopLeftTop places around a fixed splitter column.
            // For example, ActualWidth 400 and SplitterWidth 5 give ceil(395 * 0.5) = 198. Aligned
            // Left, this previews the new panel taking the left side.
            ComponentHolder.Width = Math.Ceiling((ActualWidth - GetManager().SplitterWidth) * 0.5);
            ComponentHolder.Height = ActualHeight;
            ComponentHolder.HorizontalAlignment = HorizontalAlignment.Left;
            ComponentHolder.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void DropPreview_SplitTopLeftRight()
        {
            // Same width as the left preview, aligned Right, for the drop that puts the new panel
            // in column 2.
            ComponentHolder.Width = Math.Ceiling((ActualWidth - GetManager().SplitterWidth) * 0.5);
            ComponentHolder.Height = ActualHeight;
            ComponentHolder.HorizontalAlignment = HorizontalAlignment.Right;
            ComponentHolder.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void DropPreview_SplitTopLeftLeft()
        {
            ComponentHolder.Width = ActualWidth;
            // Row version of the same half calculation, aligned Top, matching
            // ReplaceFillAllSplitTopLeftLeft, which puts the new panel in row 0. ActualHeight 300
            // and SplitterWidth 5 give ceil(147.5) = 148.
            ComponentHolder.Height = Math.Ceiling((ActualHeight - GetManager().SplitterWidth) * 0.5);
            ComponentHolder.HorizontalAlignment = HorizontalAlignment.Stretch;
            ComponentHolder.VerticalAlignment = VerticalAlignment.Top;
        }

        private void DropPreview_SplitTopLeftBottom()
        {
            ComponentHolder.Width = ActualWidth;
            // Aligned Bottom, matching the split that puts the new panel in row 2.
            ComponentHolder.Height = Math.Ceiling((ActualHeight - GetManager().SplitterWidth) * 0.5);
            ComponentHolder.HorizontalAlignment = HorizontalAlignment.Stretch;
            ComponentHolder.VerticalAlignment = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Puts the new panel on the left. The result is a Grid whose columns 0 and 2 are
        /// star-sized (the ColumnDefinition default is 1*) with a SplitterWidth pixel column
        /// between them. It holds the new panel, a splitter and this panel, in that order.
        /// </summary>
        private void ReplaceFillAllSplitTopLeftTop(DockPanel panel)
        {
            var parent = Parent as Grid;
            if (parent != null)
            {
                // This panel must leave its parent before it is added to the new Grid, because a
                // WPF element can have only one parent. The new Grid then takes over its cell.
                parent.Children.Remove(this);
                var grid = NewGridFromSelf();

                var ccZero = new ColumnDefinition();
                ccZero.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(ccZero);

                var cc = new ColumnDefinition();
                cc.Width = new GridLength(GetManager().SplitterWidth, GridUnitType.Pixel);
                // With one column present, inserting at index 1 appends, so the splitter column
                // becomes column 1 and the next column becomes column 2.
                grid.ColumnDefinitions.Insert(1, cc);

                var cc1 = new ColumnDefinition();
                ccZero.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(cc1);

                panel.SetValue(Grid.RowProperty, 0);
                panel.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(panel);

                var split = GetManager().CreateSplitter();
                split.SetValue(Grid.RowProperty, 0);
                split.SetValue(Grid.ColumnProperty, 1);
                grid.Children.Add(split);

                // This panel moves to column 2 with its spans reset to 1, so any span it had in
                // the old parent does not carry into the three-column Grid. Its old placement now
                // lives on the Grid from NewGridFromSelf.
                SetValue(Grid.RowProperty, 0);
                SetValue(Grid.RowSpanProperty, 1);
                SetValue(Grid.ColumnProperty, 2);
                SetValue(Grid.ColumnSpanProperty, 1);
                grid.Children.Add(this);

                // The Grid's attached Row and Column values, not its position among the parent's
                // children, decide where it sits.
                parent.Children.Add(grid);
            }
        }

        /// <summary>
        /// Mirror of the left split: this panel keeps column 0, the splitter takes column 1 and the
        /// new panel goes to column 2.
        /// </summary>
        private void ReplaceFillAllSplitTopLeftRight(DockPanel panel)
        {
            var parent = Parent as Grid;
            if (parent != null)
            {
                parent.Children.Remove(this);
                var grid = NewGridFromSelf();

                var ccZero = new ColumnDefinition();
                ccZero.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(ccZero);

                var cc = new ColumnDefinition();
                cc.Width = new GridLength(GetManager().SplitterWidth, GridUnitType.Pixel);
                grid.ColumnDefinitions.Insert(1, cc);

                var cc1 = new ColumnDefinition();
                ccZero.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(cc1);

                SetValue(Grid.RowProperty, 0);
                SetValue(Grid.RowSpanProperty, 1);
                SetValue(Grid.ColumnProperty, 0);
                SetValue(Grid.ColumnSpanProperty, 1);
                grid.Children.Add(this);

                var split = GetManager().CreateSplitter();
                split.SetValue(Grid.RowProperty, 0);
                split.SetValue(Grid.ColumnProperty, 1);
                grid.Children.Add(split);

                panel.SetValue(Grid.RowProperty, 0);
                panel.SetValue(Grid.ColumnProperty, 2);
                grid.Children.Add(panel);

                parent.Children.Add(grid);
            }
        }

        /// <summary>
        /// Row version of the split: the new panel takes row 0 above a SplitterWidth pixel row, and
        /// this panel moves to row 2.
        /// </summary>
        private void ReplaceFillAllSplitTopLeftLeft(DockPanel panel)
        {
            var parent = Parent as Grid;
            if (parent != null)
            {
                parent.Children.Remove(this);

                var grid = NewGridFromSelf();

                var ccZero = new RowDefinition();
                ccZero.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(ccZero);

                var cc = new RowDefinition();
                cc.Height = new GridLength(GetManager().SplitterWidth, GridUnitType.Pixel);
                grid.RowDefinitions.Insert(1, cc);

                var cc1 = new RowDefinition();
                ccZero.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(cc1);

                panel.SetValue(Grid.RowProperty, 0);
                panel.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(panel);

                var split = GetManager().CreateSplitter();
                split.SetValue(Grid.RowProperty, 1);
                split.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(split);

                SetValue(Grid.RowProperty, 2);
                SetValue(Grid.RowSpanProperty, 1);
                SetValue(Grid.ColumnProperty, 0);
                SetValue(Grid.ColumnSpanProperty, 1);
                grid.Children.Add(this);

                parent.Children.Add(grid);
            }
        }

        /// <summary>
        /// This panel keeps row 0, and the new panel goes below the splitter in row 2.
        /// </summary>
        private void ReplaceFillAllSplitTopLeftBottom(DockPanel panel)
        {
            var parent = Parent as Grid;
            if (parent != null)
            {
                parent.Children.Remove(this);

                var grid = NewGridFromSelf();

                var ccZero = new RowDefinition();
                ccZero.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(ccZero);

                var cc = new RowDefinition();
                cc.Height = new GridLength(GetManager().SplitterWidth, GridUnitType.Pixel);
                grid.RowDefinitions.Insert(1, cc);

                var cc1 = new RowDefinition();
                ccZero.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(cc1);

                SetValue(Grid.RowProperty, 0);
                SetValue(Grid.RowSpanProperty, 1);
                SetValue(Grid.ColumnProperty, 0);
                SetValue(Grid.ColumnSpanProperty, 1);
                grid.Children.Add(this);

                var split = GetManager().CreateSplitter();
                split.SetValue(Grid.RowProperty, 1);
                split.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(split);

                panel.SetValue(Grid.RowProperty, 2);
                panel.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(panel);

                parent.Children.Add(grid);
            }
        }

        /// <summary>
        /// Removes this panel from its parent Grid and repairs the layout around the gap. The
        /// panel's own cell is read before removal. The cases are tried in order: an empty Grid, a
        /// Grid left with two children, a panel on an outer edge spanning the whole other axis, and
        /// otherwise a panel inside a larger Grid.
        /// </summary>
        private void Destroy()
        {
            var parentRow = (int)GetValue(Grid.RowProperty);
            var parentColumn = (int)GetValue(Grid.ColumnProperty);
            var parentRowSpan = (int)GetValue(Grid.RowSpanProperty);
            var parentColumnSpan = (int)GetValue(Grid.ColumnSpanProperty);
            // If Parent is not a Grid, grid is null and the next line throws, so Destroy needs the
            // panel to sit directly in a Grid.
            var grid = Parent as Grid;
            grid.Children.Remove(this);
            if (grid.Children.Count == 0)
            {
                // With nothing left, the Grid's definitions are cleared and no further repair is
                // attempted.
                grid.RowDefinitions.Clear();
                grid.ColumnDefinitions.Clear();
                return;
            }
            // With two children left, such as a split Grid holding one panel and its splitter, the
            // non-splitter child is lifted into the grandparent at the split Grid's cell and the
            // split Grid is dropped. A Grid named FillAll is not collapsed this way, and a Grid
            // without a Grid parent falls through to the cases below.
            if (grid.Children.Count == 2 && grid.Name != "FillAll")
            {
                var parentGrid = grid.Parent as Grid;
                if (parentGrid != null)
                {
                    parentGrid.Children.Remove(grid);
                    foreach (UIElement element in grid.Children)
                    {
                        if (!(element is GridSplitter))
                        {
                            element.SetValue(Grid.RowProperty, grid.GetValue(Grid.RowProperty));
                            element.SetValue(Grid.ColumnProperty, grid.GetValue(Grid.ColumnProperty));
                            element.SetValue(Grid.RowSpanProperty, grid.GetValue(Grid.RowSpanProperty));
                            element.SetValue(Grid.ColumnSpanProperty, grid.GetValue(Grid.ColumnSpanProperty));
                            // Breaking right after changing grid.Children stops the foreach from
                            // going on over the changed collection, so only the first non-splitter
                            // child is moved.
                            grid.Children.Remove(element);
                            parentGrid.Children.Add(element);
                            break;
                        }
                    }
                    return;
                }
            }
            // The panel starts at column 0 and spans all rows, so its columns and the splitter
            // column after it are removed and the remaining children shift left. For example, with
            // [panel | splitter | other] and span 1, two columns go, the splitter at column 1 is
            // set aside, and other moves from column 2 to 2 - 1 - 1 = 0.
            if (parentColumn == 0 && parentRowSpan == grid.RowDefinitions.Count)
            {
                UIElement split = null;
                grid.ColumnDefinitions.RemoveRange(0, parentColumnSpan + 1);
                foreach (UIElement element in grid.Children)
                {
                    var column = (int)element.GetValue(Grid.ColumnProperty);
                    var rowSpan = (int)element.GetValue(Grid.RowSpanProperty);
                    if (element is GridSplitter && column == parentColumnSpan && rowSpan == grid.RowDefinitions.Count)
                    {
                        split = element;
                    }
                    else
                    {
                        element.SetValue(Grid.ColumnProperty, column - parentColumnSpan - 1);
                    }
                }
                // The splitter is set aside during the loop and removed after it, since removing
                // it inside the foreach would change the collection being enumerated.
                grid.Children.Remove(split);
            }
            else if (parentColumn + parentColumnSpan == grid.ColumnDefinitions.Count && parentRowSpan == grid.RowDefinitions.Count)
            {
                // The panel ends at the last column and spans all rows, so the splitter column
                // before it and its own columns are removed. No child lies to the right, so none
                // needs reindexing. For example, three columns with the panel at column 2 span 1
                // give RemoveRange(1, 2), which leaves column 0.
                grid.ColumnDefinitions.RemoveRange(parentColumn - 1, parentColumnSpan + 1);
                foreach (UIElement element in grid.Children)
                {
                    var column = (int)element.GetValue(Grid.ColumnProperty);
                    var rowSpan = (int)element.GetValue(Grid.RowSpanProperty);
                    if (element is GridSplitter && column == parentColumn - 1 && rowSpan == grid.RowDefinitions.Count)
                    {
                        grid.Children.Remove(element);
                        break;
                    }
                }
            }
            else if (parentRow == 0 && parentColumnSpan == grid.ColumnDefinitions.Count)
            {
                // Row version of the first edge case: the panel is in row 0 and spans all columns,
                // so its rows and the splitter row below are removed and the other children shift
                // up by parentRowSpan + 1.
                UIElement split = null;
                grid.RowDefinitions.RemoveRange(0, parentRowSpan + 1);
                foreach (UIElement element in grid.Children)
                {
                    var row = (int)element.GetValue(Grid.RowProperty);
                    var columnSpan = (int)element.GetValue(Grid.ColumnSpanProperty);
                    if (element is GridSplitter && row == parentRowSpan && columnSpan == grid.ColumnDefinitions.Count)
                    {
                        split = element;
                    }
                    else
                    {
                        element.SetValue(Grid.RowProperty, row - parentRowSpan - 1);
                    }
                }
                grid.Children.Remove(split);
            }
            else if (parentRow + parentRowSpan == grid.RowDefinitions.Count && parentColumnSpan == grid.ColumnDefinitions.Count)
            {
                // The panel is in the last rows and spans all columns, so the splitter row above
                // it and its own rows are removed. For example, rows 0 to 2 with the panel at row
                // 2 give RemoveRange(1, 2).
                grid.RowDefinitions.RemoveRange(parentRow - 1, parentRowSpan + 1);
                foreach (UIElement element in grid.Children)
                {
                    var row = (int)element.GetValue(Grid.RowProperty);
                    var columnSpan = (int)element.GetValue(Grid.ColumnSpanProperty);
                    if (element is GridSplitter && row == parentRow - 1 && columnSpan == grid.ColumnDefinitions.Count)
                    {
                        grid.Children.Remove(element);
                        break;
                    }
                }
            }
            else
            {
                // Interior panel: find the splitter that touches it, either sharing its row band
                // and sitting just left or right, or sharing its column band and sitting just
                // above or below. seg records which side that was, and the Grid's row and column
                // definitions stay as they are.
                var seg = string.Empty;
                foreach (UIElement element in grid.Children)
                {
                    if (element is GridSplitter)
                    {
                        var splitRow = (int)element.GetValue(Grid.RowProperty);
                        var splitColumn = (int)element.GetValue(Grid.ColumnProperty);
                        var splitRowSpan = (int)element.GetValue(Grid.RowSpanProperty);
                        var splitColumnSpan = (int)element.GetValue(Grid.ColumnSpanProperty);
                        if (parentRow == splitRow && parentRowSpan == splitRowSpan)
                        {
                            if (parentColumn == splitColumn + 1)
                            {
                                seg = "Left";
                                grid.Children.Remove(element);
                                break;
                            }
                            else if (parentColumn + parentColumnSpan == splitColumn)
                            {
                                seg = "Right";
                                grid.Children.Remove(element);
                                break;
                            }
                        }
                        if (parentColumn == splitColumn && parentColumnSpan == splitColumnSpan)
                        {
                            if (parentRow == splitRow + 1)
                            {
                                seg = "Top";
                                grid.Children.Remove(element);
                                break;
                            }
                            else if (parentRow + parentRowSpan == splitRow)
                            {
                                seg = "Bottom";
                                grid.Children.Remove(element);
                                break;
                            }
                        }
                    }
                }

                if (seg == "Left")
                {
                    foreach (UIElement element in grid.Children)
                    {
                        var y = (int)element.GetValue(Grid.RowProperty);
                        var x = (int)element.GetValue(Grid.ColumnProperty);
                        var height = (int)element.GetValue(Grid.RowSpanProperty);
                        var width = (int)element.GetValue(Grid.ColumnSpanProperty);
                        // A child within the panel's row band whose end column x + width equals
                        // the splitter column parentColumn - 1 grows rightward over the splitter
                        // and the panel's columns. For example, a child at column 0 span 2, next
                        // to a splitter at column 2 and a panel at column 3 span 1, matches 0 + 2
                        // == 2, so its span becomes 2 + 1 + 1 = 4.
                        if (y >= parentRow && y + height <= parentRow + parentRowSpan)
                        {
                            if (x + width == parentColumn - 1)
                            {
                                element.SetValue(Grid.ColumnSpanProperty, width + parentColumnSpan + 1);
                            }
                        }
                    }
                }
                else if (seg == "Right")
                {
                    foreach (UIElement element in grid.Children)
                    {
                        var y = (int)element.GetValue(Grid.RowProperty);
                        var x = (int)element.GetValue(Grid.ColumnProperty);
                        var height = (int)element.GetValue(Grid.RowSpanProperty);
                        var width = (int)element.GetValue(Grid.ColumnSpanProperty);
                        if (y >= parentRow && y + height <= parentRow + parentRowSpan)
                        {
                            // A child starting just past the splitter, at parentColumn +
                            // parentColumnSpan + 1, moves to the panel's column and takes its span
                            // plus the splitter's. With the panel at column 0 span 1 and the
                            // splitter at column 1, a child at column 2 span 1 becomes column 0
                            // span 3.
                            if (x == parentColumn + parentColumnSpan + 1)
                            {
                                element.SetValue(Grid.ColumnProperty, parentColumn);
                                element.SetValue(Grid.ColumnSpanProperty, parentColumnSpan + width + 1);
                            }
                        }
                    }
                }
                else if (seg == "Top")
                {
                    foreach (UIElement element in grid.Children)
                    {
                        var y = (int)element.GetValue(Grid.RowProperty);
                        var x = (int)element.GetValue(Grid.ColumnProperty);
                        var height = (int)element.GetValue(Grid.RowSpanProperty);
                        var width = (int)element.GetValue(Grid.ColumnSpanProperty);
                        // Same as the left case along rows: children in the panel's column band
                        // that end at the splitter row parentRow - 1 grow down over it and over
                        // the panel's rows.
                        if (x >= parentColumn && x + width <= parentColumn + parentColumnSpan)
                        {
                            if (y + height == parentRow - 1)
                            {
                                element.SetValue(Grid.RowSpanProperty, height + parentRowSpan + 1);
                            }
                        }
                    }
                }
                else if (seg == "Bottom")
                {
                    foreach (UIElement element in grid.Children)
                    {
                        var y = (int)element.GetValue(Grid.RowProperty);
                        var x = (int)element.GetValue(Grid.ColumnProperty);
                        var height = (int)element.GetValue(Grid.RowSpanProperty);
                        var width = (int)element.GetValue(Grid.ColumnSpanProperty);
                        if (x >= parentColumn && x + width <= parentColumn + parentColumnSpan)
                        {
                            // Children starting just below the splitter move up to the panel's row
                            // and take over its rows and the splitter row.
                            if (y == parentRow + parentRowSpan + 1)
                            {
                                element.SetValue(Grid.RowProperty, parentRow);
                                element.SetValue(Grid.RowSpanProperty, parentRowSpan + height + 1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies this panel's cell placement to a new Grid so the Grid can stand in for the panel
        /// in the parent. The callers reset the panel's own values afterwards.
        /// </summary>
        private Grid NewGridFromSelf()
        {
            var grid = new Grid();
            grid.SetValue(Grid.RowProperty, GetValue(Grid.RowProperty));
            grid.SetValue(Grid.RowSpanProperty, GetValue(Grid.RowSpanProperty));
            grid.SetValue(Grid.ColumnProperty, GetValue(Grid.ColumnProperty));
            grid.SetValue(Grid.ColumnSpanProperty, GetValue(Grid.ColumnSpanProperty));
            return grid;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Each removed item's Id is dropped from the manager's cache. Other actions, Add
                // among them, leave the cache as it is.
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    var item = e.OldItems[i] as DockItem;
                    GetManager().Cache.Remove(item.Id);
                }
            }
        }
    }
}
