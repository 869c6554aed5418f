/*
 * Hosts a docking layout inside the template's root Grid. A drag carrying "DOCKITEM" data that is
 * dropped on one of four edge images is wrapped in a new DockPanel and added as a star-sized
 * column or row beside everything already docked, with a GridSplitter between them. The layout is
 * written to LayoutPath as nested Grid, Splitter, Dock and Item XML and rebuilt from it: it loads
 * on the first Loaded event and saves on every Unloaded event, when IsLocked turns true, and to
 * the old path before a LayoutPath change reloads. OnApplyTemplate must run first, since every
 * layout and drop method works on the root Grid and preview Border found there.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Xml;

namespace Bribebex.WPF.Controls
{
    public class DockManager : Control
    {
        /// <summary>
        /// A missing file at this path leaves the root empty after LoadLayout; an empty value makes
        /// SaveLayout() with no argument return without writing anything.
        /// </summary>
        public string LayoutPath
        {
            get { return (string)GetValue(LayoutPathProperty); }
            set { SetValue(LayoutPathProperty, value); }
        }

        /// <summary>
        /// Set true by OnDragEnter only when the drag carries the "DOCKITEM" format, and set back
        /// to false by any drag leave or drop on this control.
        /// </summary>
        public bool IsDocking
        {
            get { return (bool)GetValue(IsDockingProperty); }
            set { SetValue(IsDockingProperty, value); }
        }

        /// <summary>
        /// Only a change to true while loaded has an effect in this class: it writes the current
        /// layout to LayoutPath.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// Receives the saved ModelType string, which is the model's short type name as
        /// GridDeflater writes it, and must return the model for an item id not yet in the Cache.
        /// LoadItem calls it directly, so it has to be set before loading a layout with uncached
        /// items.
        /// </summary>
        public Func<string, object> ModelFunction
        {
            get { return (Func<string, object>)GetValue(ModelFunctionProperty); }
            set { SetValue(ModelFunctionProperty, value); }
        }

        public Style SplitterStyle
        {
            get { return (Style)GetValue(SplitterStyleProperty); }
            set { SetValue(SplitterStyleProperty, value); }
        }

        /// <summary>
        /// Copied into each new splitter column or row as a pixel GridLength, so changing it later
        /// does not resize splitter tracks that already exist; the default is 2.
        /// </summary>
        public double SplitterWidth
        {
            get { return (double)GetValue(SplitterWidthProperty); }
            set { SetValue(SplitterWidthProperty, value); }
        }

        public Style DropPreviewStyle
        {
            get { return (Style)GetValue(DropPreviewStyleProperty); }
            set { SetValue(DropPreviewStyleProperty, value); }
        }

        public Style DockItemContainerStyle
        {
            get { return (Style)GetValue(DockItemContainerStyleProperty); }
            set { SetValue(DockItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Id-keyed table of DockItem instances filled by LoadItem, so loading a layout again
        /// returns the same instance for an id that was seen before.
        /// </summary>
        internal Hashtable Cache
        {
            get { return mCache; }
        }

        #region Fields

        /// <summary>
        /// 用于缓存布局面板中的内容
        /// </summary>
        private Hashtable mCache = new Hashtable();
        /// <summary>
        /// Template part "_dockmanager_root", which every docking, preview and layout method reads
        /// and rebuilds; it stays null until OnApplyTemplate, which is why LoadLayout checks it.
        /// </summary>
        private Grid mRoot;
        /// <summary>
        /// Drop preview whose size and alignment the preview methods set; it is shown in DropInTile
        /// and collapsed on drag leave and on drop.
        /// </summary>
        private Border mPreview;
        /// <summary>
        /// The four edge images are drop targets; DropInTile and PerformDrop choose the side by
        /// each image's template name, not by these fields.
        /// </summary>
        private Image mLeft;
        private Image mRight;
        private Image mTop;
        private Image mBottom;

        #endregion

        #region Dependancy Property

        public static readonly DependencyProperty LayoutPathProperty = DependencyProperty.Register("LayoutPath",
            typeof(string), typeof(DockManager), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnLayoutPathChanged)));

        public static readonly DependencyProperty IsDockingProperty = DependencyProperty.Register("IsDocking",
            typeof(bool), typeof(DockManager), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsLockedProperty = DependencyProperty.Register("IsLocked",
            typeof(bool), typeof(DockManager), new FrameworkPropertyMetadata(false, OnIsLockedChanged));

        public static readonly DependencyProperty ModelFunctionProperty = DependencyProperty.Register("ModelFunction",
            typeof(Func<string, object>), typeof(DockManager));

        public static readonly DependencyProperty SplitterStyleProperty = DependencyProperty.Register("SplitterStyle",
            typeof(Style), typeof(DockManager));

        public static readonly DependencyProperty SplitterWidthProperty = DependencyProperty.Register("SplitterWidth",
            typeof(double), typeof(DockManager), new FrameworkPropertyMetadata(2.0));

        public static readonly DependencyProperty DropPreviewStyleProperty = DependencyProperty.Register("DropPreviewStyle",
            typeof(Style), typeof(DockManager));

        public static readonly DependencyProperty DockItemContainerStyleProperty = DependencyProperty.Register("DockItemContainerStyle",
            typeof(Style), typeof(DockManager));
        #endregion

        #region Method

        static DockManager()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockManager), new FrameworkPropertyMetadata(typeof(DockManager)));
        }

        /// <summary>
        /// Does nothing until the control is loaded, because the Loaded handler performs the first
        /// load. The old path gets the current arrangement before the new file replaces it; a null
        /// old value skips that save.
        /// </summary>
        private static void OnLayoutPathChanged(DependencyObject e, DependencyPropertyChangedEventArgs i)
        {
            DockManager manager = e as DockManager;
            if (manager != null && manager.IsLoaded)
            {
                //先保存老布局
                if (i.OldValue != null)
                {
                    manager.SaveLayout(i.OldValue.ToString());
                }
                //再加载新布局
                manager.LoadLayout();
            }
        }

        /// <summary>
        /// Saves only on a real change to true while loaded; unlocking writes nothing.
        /// </summary>
        private static void OnIsLockedChanged(DependencyObject e, DependencyPropertyChangedEventArgs i)
        {
            DockManager manager = e as DockManager;
            if (manager != null && manager.IsLoaded)
            {
                if (!object.Equals(i.OldValue, i.NewValue))
                {
                    if ((Boolean)i.NewValue)
                    {
                        //锁定时，保存当前布局
                        manager.SaveLayout();
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //获取设计模板中的各区域
            mRoot = Template.FindName("_dockmanager_root", this) as Grid;
            mPreview = Template.FindName("_dockmanager_preview", this) as Border;
            mLeft = Template.FindName("_dockmanager_left", this) as Image;
            mLeft.DragEnter += DropInTile;
            mLeft.DragLeave += HidePreview;
            mLeft.Drop += PerformDrop;
            mRight = Template.FindName("_dockmanager_right", this) as Image;
            mRight.DragEnter += DropInTile;
            mRight.DragLeave += HidePreview;
            mRight.Drop += PerformDrop;
            mTop = Template.FindName("_dockmanager_top", this) as Image;
            mTop.DragEnter += DropInTile;
            mTop.DragLeave += HidePreview;
            mTop.Drop += PerformDrop;
            mBottom = Template.FindName("_dockmanager_bottom", this) as Image;
            mBottom.DragEnter += DropInTile;
            mBottom.DragLeave += HidePreview;
            mBottom.Drop += PerformDrop;
            //加载布局
            Loaded += LoadTheLayout;
            Unloaded += SaveTheLayout;
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            // Only drags with the "DOCKITEM" format raise IsDocking; leave and drop clear it for
            // any drag.
            if (e.Data.GetDataPresent("DOCKITEM"))
            {
                IsDocking = true;
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            IsDocking = false;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            IsDocking = false;
        }

        private void DropInTile(object sender, DragEventArgs e)
        {
            Image btn = sender as Image;
            if (btn != null)
            {
                // With nothing docked the preview covers the whole root whichever edge was
                // entered, matching PerformDrop, which then uses FirstDocking regardless of the
                // edge.
                if (mRoot.Children.Count == 0)
                {
                    FullPreview();
                }
                else
                {
                    switch (btn.Name)
                    {
                        case "_dockmanager_left":
                            LeftPreview();
                            break;
                        case "_dockmanager_right":
                            RightPreview();
                            break;
                        case "_dockmanager_top":
                            TopPreview();
                            break;
                        case "_dockmanager_bottom":
                            BottomPreview();
                            break;
                    }
                }
                // Shown even when the image name matches no case, in which case the preview keeps
                // the size and alignment from its last use.
                mPreview.Visibility = Visibility.Visible;
            }
        }

        private void HidePreview(object sender, DragEventArgs e)
        {
            // Runs on each edge image's DragLeave; PerformDrop also collapses the preview so a
            // drop never leaves it showing.
            mPreview.Visibility = Visibility.Collapsed;
        }

        private void PerformDrop(object sender, DragEventArgs e)
        {
            mPreview.Visibility = Visibility.Collapsed;
            Image btn = sender as Image;
            if (btn != null)
            {
                // The dragged DockItem is wrapped in a fresh DockPanel; the edge image's name then
                // decides which side it is added to.
                DockItem item = e.Data.GetData("DOCKITEM") as DockItem;
                DockPanel dock = new DockPanel(this, item);
                if (mRoot.Children.Count == 0)
                {
                    FirstDocking(dock);
                    return;
                }
                switch (btn.Name)
                {
                    case "_dockmanager_left":
                        LeftDocking(dock);
                        break;
                    case "_dockmanager_right":
                        RightDocking(dock);
                        break;
                    case "_dockmanager_top":
                        TopDocking(dock);
                        break;
                    case "_dockmanager_bottom":
                        BottomDocking(dock);
                        break;
                }
            }
        }

        private void LoadTheLayout(object sender, EventArgs e)
        {
            LoadLayout();
            Loaded -= LoadTheLayout;
        }

        /// <summary>
        /// Runs on every Unloaded, so taking the control out of the visual tree writes the layout
        /// to LayoutPath when that is set.
        /// </summary>
        private void SaveTheLayout(object sender, EventArgs e)
        {
            SaveLayout();
        }

        private void FullPreview()
        {
            // Explicit ActualWidth and ActualHeight plus Stretch alignment make the preview cover
            // the root exactly.
            mPreview.Width = mRoot.ActualWidth;
            mPreview.Height = mRoot.ActualHeight;
            mPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
            mPreview.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void LeftPreview()
        {
            // Only pixel-sized columns, such as splitter columns, are subtracted, so the preview
            // shows the 30% share of star space that LeftDocking gives the new column. Example: a
            // root 1000 wide with one 2-pixel splitter gives ceiling((1000 - 2) * 0.3) =
            // ceiling(299.4) = 300.
            double fixedwidth = mRoot.ColumnDefinitions.Where(cd => cd.Width.IsAbsolute).Sum(cd => cd.Width.Value);
            mPreview.Width = Math.Ceiling((mRoot.ActualWidth - fixedwidth) * 0.3);
            mPreview.Height = mRoot.ActualHeight;
            mPreview.HorizontalAlignment = HorizontalAlignment.Left;
            mPreview.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void RightPreview()
        {
            double fixedwidth = mRoot.ColumnDefinitions.Where(cd => cd.Width.IsAbsolute).Sum(cd => cd.Width.Value);
            mPreview.Width = Math.Ceiling((mRoot.ActualWidth - fixedwidth) * 0.3);
            mPreview.Height = mRoot.ActualHeight;
            mPreview.HorizontalAlignment = HorizontalAlignment.Right;
            mPreview.VerticalAlignment = VerticalAlignment.Stretch;
        }

        private void TopPreview()
        {
            // Same rule for rows: a root 600 high with no pixel rows gives ceiling(600 * 0.3) =
            // 180.
            double fixedheight = mRoot.RowDefinitions.Where(rd => rd.Height.IsAbsolute).Sum(rd => rd.Height.Value);
            mPreview.Width = mRoot.ActualWidth;
            mPreview.Height = Math.Ceiling((mRoot.ActualHeight - fixedheight) * 0.3);
            mPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
            mPreview.VerticalAlignment = VerticalAlignment.Top;
        }

        private void BottomPreview()
        {
            double fixedheight = mRoot.RowDefinitions.Where(rd => rd.Height.IsAbsolute).Sum(rd => rd.Height.Value);
            mPreview.Width = mRoot.ActualWidth;
            mPreview.Height = Math.Ceiling((mRoot.ActualHeight - fixedheight) * 0.3);
            mPreview.HorizontalAlignment = HorizontalAlignment.Stretch;
            mPreview.VerticalAlignment = VerticalAlignment.Bottom;
        }

        /// <summary>
        /// Gives the empty root one star row and one star column, so the first DockPanel, left at
        /// row 0 and column 0, fills the whole grid.
        /// </summary>
        private void FirstDocking(DockPanel dock)
        {
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(1.0, GridUnitType.Star);
            mRoot.RowDefinitions.Add(rd);

            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(1.0, GridUnitType.Star);
            mRoot.ColumnDefinitions.Add(cd);

            mRoot.Children.Add(dock);
        }

        private void LeftDocking(DockPanel dock)
        {
            //计算星型单元格的比例总和
            double sum = 0.0;
            // Each star column shrinks to 70% while the old weights are summed; the new column
            // then gets 0.3 of that sum, so the total star weight stays the same and the new
            // column takes 30% of the star space. Example: two 1* columns sum to 2 and become 0.7*
            // each, the new column is 0.6*, and 0.7 + 0.7 + 0.6 = 2.
            foreach (ColumnDefinition column in mRoot.ColumnDefinitions)
            {
                if (column.Width.IsStar)
                {
                    //统计比例总和
                    sum += column.Width.Value;
                    //将原比例缩小为原来比例的70%
                    column.Width = new GridLength(column.Width.Value * 0.7, GridUnitType.Star);
                }
            }
            //原列以后的格子均右移
            foreach (UIElement element in mRoot.Children)
            {
                // Every existing child, splitters and nested grids included, moves two columns
                // right because the new column and its splitter are inserted at indexes 0 and 1.
                // This runs before the new dock and splitter are added, so they keep columns 0 and
                // 1.
                element.SetValue(Grid.ColumnProperty, (Int32)element.GetValue(Grid.ColumnProperty) + 2);
            }
            //在首列之前插入新列
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(0.3 * sum, GridUnitType.Star);
            mRoot.ColumnDefinitions.Insert(0, cd);
            //在新列之前插入分隔条
            ColumnDefinition sd = new ColumnDefinition();
            sd.Width = new GridLength(SplitterWidth, GridUnitType.Pixel);
            mRoot.ColumnDefinitions.Insert(1, sd);
            //停靠区域移动到新列中
            dock.SetValue(Grid.RowProperty, 0);
            // The span covers every row, so the new column runs the full height even after earlier
            // top or bottom docking has split the rows.
            dock.SetValue(Grid.RowSpanProperty, mRoot.RowDefinitions.Count);
            dock.SetValue(Grid.ColumnProperty, 0);
            mRoot.Children.Add(dock);

            //分隔条
            GridSplitter splitter = CreateSplitter();
            splitter.SetValue(Grid.RowProperty, 0);
            splitter.SetValue(Grid.RowSpanProperty, mRoot.RowDefinitions.Count);
            splitter.SetValue(Grid.ColumnProperty, 1);
            mRoot.Children.Add(splitter);
        }

        private void RightDocking(DockPanel dock)
        {
            //计算星型单元格的比例总和
            double sum = 0.0;
            foreach (ColumnDefinition column in mRoot.ColumnDefinitions)
            {
                if (column.Width.IsStar)
                {
                    //统计比例总和
                    sum += column.Width.Value;
                    //将原比例缩小为原来比例的70%
                    column.Width = new GridLength(column.Width.Value * 0.7, GridUnitType.Star);
                }
            }
            //在尾列之后插入分隔条
            ColumnDefinition sd = new ColumnDefinition();
            sd.Width = new GridLength(SplitterWidth, GridUnitType.Pixel);
            mRoot.ColumnDefinitions.Add(sd);
            //以及新列
            ColumnDefinition cd = new ColumnDefinition();
            cd.Width = new GridLength(0.3 * sum, GridUnitType.Star);
            mRoot.ColumnDefinitions.Add(cd);
            //分隔条
            GridSplitter splitter = CreateSplitter();
            splitter.SetValue(Grid.RowProperty, 0);
            splitter.SetValue(Grid.RowSpanProperty, mRoot.RowDefinitions.Count);
            // Nothing already docked moves, since the splitter and the new column are appended at
            // the end. Example: a single 1* column becomes [0.7*, splitter, 0.3*], which puts the
            // splitter at Count - 2 = 1 and the dock at Count - 1 = 2.
            splitter.SetValue(Grid.ColumnProperty, mRoot.ColumnDefinitions.Count - 2);
            mRoot.Children.Add(splitter);
            //停靠区域移动到新列中
            dock.SetValue(Grid.RowProperty, 0);
            dock.SetValue(Grid.RowSpanProperty, mRoot.RowDefinitions.Count);
            dock.SetValue(Grid.ColumnProperty, mRoot.ColumnDefinitions.Count - 1);
            mRoot.Children.Add(dock);
        }

        private void TopDocking(DockPanel dock)
        {
            //计算星型单元格的比例总和
            double sum = 0.0;
            // Rows are weighted the same way as columns in LeftDocking: a single 1* row ends up as
            // [0.3*, splitter, 0.7*] once the new row and splitter are inserted.
            foreach (RowDefinition row in mRoot.RowDefinitions)
            {
                if (row.Height.IsStar)
                {
                    //统计比例总和
                    sum += row.Height.Value;
                    //将原比例缩小为原来比例的70%
                    row.Height = new GridLength(row.Height.Value * 0.7, GridUnitType.Star);
                }
            }
            //原行以后的格子均右移
            foreach (UIElement element in mRoot.Children)
            {
                // Moves every existing child down two rows, making room for the new row and its
                // splitter at indexes 0 and 1; the new dock and splitter are added afterwards and
                // are not shifted.
                element.SetValue(Grid.RowProperty, (Int32)element.GetValue(Grid.RowProperty) + 2);
            }
            //在首行之前插入新行
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(0.3 * sum, GridUnitType.Star);
            mRoot.RowDefinitions.Insert(0, rd);
            //在新行之前插入分隔条
            RowDefinition sd = new RowDefinition();
            sd.Height = new GridLength(SplitterWidth, GridUnitType.Pixel);
            mRoot.RowDefinitions.Insert(1, sd);
            //停靠区域移动到新行中
            dock.SetValue(Grid.RowProperty, 0);
            dock.SetValue(Grid.ColumnProperty, 0);
            // The span equals the full column count, so a top dock stretches across columns made
            // by earlier left or right docking.
            dock.SetValue(Grid.ColumnSpanProperty, mRoot.ColumnDefinitions.Count);
            mRoot.Children.Add(dock);
            //分隔条
            GridSplitter splitter = CreateSplitter();
            splitter.SetValue(Grid.RowProperty, 1);
            splitter.SetValue(Grid.ColumnProperty, 0);
            splitter.SetValue(Grid.ColumnSpanProperty, mRoot.ColumnDefinitions.Count);
            mRoot.Children.Add(splitter);
        }

        private void BottomDocking(DockPanel dock)
        {
            //计算星型单元格的比例总和
            double sum = 0.0;
            foreach (RowDefinition row in mRoot.RowDefinitions)
            {
                if (row.Height.IsStar)
                {
                    //统计比例总和
                    sum += row.Height.Value;
                    //将原比例缩小为原来比例的70%
                    row.Height = new GridLength(row.Height.Value * 0.7, GridUnitType.Star);
                }
            }
            //在尾行之后插入分隔条
            RowDefinition sd = new RowDefinition();
            sd.Height = new GridLength(SplitterWidth, GridUnitType.Pixel);
            mRoot.RowDefinitions.Add(sd);
            //以及新行
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(0.3 * sum, GridUnitType.Star);
            mRoot.RowDefinitions.Add(rd);
            //分隔条
            GridSplitter splitter = CreateSplitter();
            // Count - 2 is the appended splitter row and Count - 1 the new dock row. Example: rows
            // [0.7*, splitter, 0.3*] give splitter row 1 and dock row 2.
            splitter.SetValue(Grid.RowProperty, mRoot.RowDefinitions.Count - 2);
            splitter.SetValue(Grid.ColumnProperty, 0);
            splitter.SetValue(Grid.ColumnSpanProperty, mRoot.ColumnDefinitions.Count);
            mRoot.Children.Add(splitter);
            //停靠区域移动到新行中
            dock.SetValue(Grid.RowProperty, mRoot.RowDefinitions.Count - 1);
            dock.SetValue(Grid.ColumnProperty, 0);
            dock.SetValue(Grid.ColumnSpanProperty, mRoot.ColumnDefinitions.Count);
            mRoot.Children.Add(dock);
        }

        internal GridSplitter CreateSplitter()
        {
            GridSplitter splitter = new GridSplitter();

            // A binding rather than a copied value, so changing SplitterStyle later restyles every
            // splitter already in the layout, including ones rebuilt from XML.
            Binding bind = new Binding() { Source = this, Path = new PropertyPath("SplitterStyle") };
            splitter.SetBinding(GridSplitter.StyleProperty, bind);
            return splitter;
        }

        private DockItem LoadItem(ref XmlReader reader)
        {
            // The Cache is checked by id first: a cached DockItem is returned as it is, and the
            // saved ItemTitle, ItemActived and ModelType apply only to new ids. ItemActived must
            // parse as a bool, as Boolean.ToString writes it, or the exception leaves LoadLayout.
            string id = reader["ItemId"];
            DockItem item = mCache[id] as DockItem;
            if (item == null)
            {
                item = new DockItem(id);
                item.Title = reader["ItemTitle"];
                item.IsSelected = bool.Parse(reader["ItemActived"]);
                item.Model = ModelFunction(reader["ModelType"]);
                mCache.Add(item.Id, item);
            }
            return item;
        }

        public void LoadLayout()
        {
            //mRoot can be null because of the template hasn't been complied
            if (mRoot == null)
            {
                return;
            }
            //清空布局
            mRoot.RowDefinitions.Clear();
            mRoot.ColumnDefinitions.Clear();
            mRoot.Children.Clear();

            if (File.Exists(LayoutPath))
            {
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                XmlReader reader = XmlReader.Create(LayoutPath, settings);
                try
                {
                    //逐行读取布局文件并执行相应操作
                    while (reader.Read())
                    {
                        // Only the outer Grid element is passed to GridInflater, which fills mRoot
                        // with its rows, columns and children; that element's own position
                        // attributes are not applied to mRoot. Nested Grid elements are consumed
                        // inside GridInflater, so this loop never sees them.
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "Grid")
                        {
                            GridInflater(mRoot, ref reader);
                        }
                    }
                }
                finally
                {
                    // The reader is closed in finally even when a parse throws, releasing the
                    // file.
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// 膨胀布局
        /// </summary>
        /// <param name="grd">显示布局的容器</param>
        /// <param name="reader">用于读取布局的读取器</param>
        private void GridInflater(Grid grd, ref XmlReader reader)
        {
            // Reads on from the shared reader until its own closing Grid. Nested grids recurse
            // with the same reader and return with it on their own end tag, so the parent loop
            // resumes at the next sibling.
            while (reader.Read())
            {
                //碰到布局定义中的终止元素时停止
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Grid")
                {
                    break;
                }
                else if (reader.NodeType == XmlNodeType.Element)
                {
                    if (reader.Name == "RowDefinitions")
                    {
                        // Clearing on the container element lets the following RowDefinition
                        // elements replace any rows the grid already has instead of adding to
                        // them.
                        grd.RowDefinitions.Clear();
                    }
                    else if (reader.Name == "RowDefinition")
                    {
                        RowDefinition rd = new RowDefinition();
                        // GridType must be a GridUnitType name such as Star or Pixel, and
                        // GridValue a number in the format that Value.ToString() wrote on save.
                        rd.Height = new GridLength(double.Parse(reader["GridValue"]), (GridUnitType)Enum.Parse(typeof(GridUnitType), reader["GridType"]));
                        grd.RowDefinitions.Add(rd);
                    }
                    else if (reader.Name == "ColumnDefinitions")
                    {
                        grd.ColumnDefinitions.Clear();
                    }
                    else if (reader.Name == "ColumnDefinition")
                    {
                        ColumnDefinition cd = new ColumnDefinition();
                        cd.Width = new GridLength(double.Parse(reader["GridValue"]), (GridUnitType)Enum.Parse(typeof(GridUnitType), reader["GridType"]));
                        grd.ColumnDefinitions.Add(cd);
                    }
                    else if (reader.Name == "Splitter")
                    {
                        GridSplitter spl = CreateSplitter();
                        spl.SetValue(Grid.RowProperty, int.Parse(reader["GridRow"]));
                        spl.SetValue(Grid.RowSpanProperty, int.Parse(reader["GridRowSpan"]));
                        spl.SetValue(Grid.ColumnProperty, int.Parse(reader["GridColumn"]));
                        spl.SetValue(Grid.ColumnSpanProperty, int.Parse(reader["GridColumnSpan"]));
                        grd.Children.Add(spl);
                    }
                    else if (reader.Name == "Grid")
                    {
                        // The nested grid's tracks and children are built before it is added to
                        // its parent.
                        Grid g = new Grid();
                        g.SetValue(Grid.RowProperty, int.Parse(reader["GridRow"]));
                        g.SetValue(Grid.RowSpanProperty, int.Parse(reader["GridRowSpan"]));
                        g.SetValue(Grid.ColumnProperty, int.Parse(reader["GridColumn"]));
                        g.SetValue(Grid.ColumnSpanProperty, int.Parse(reader["GridColumnSpan"]));
                        GridInflater(g, ref reader);
                        grd.Children.Add(g);
                    }
                    else if (reader.Name == "Dock")
                    {
                        DockPanel dock = new DockPanel(this);
                        dock.SetValue(Grid.RowProperty, int.Parse(reader["GridRow"]));
                        dock.SetValue(Grid.RowSpanProperty, int.Parse(reader["GridRowSpan"]));
                        dock.SetValue(Grid.ColumnProperty, int.Parse(reader["GridColumn"]));
                        dock.SetValue(Grid.ColumnSpanProperty, int.Parse(reader["GridColumnSpan"]));
                        // Reads until the matching closing Dock; each Item element becomes a
                        // DockItem through LoadItem and is added to this panel in saved order.
                        while (reader.Read())
                        {
                            //碰到DockPanel的终止元素时停止
                            if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Dock")
                            {
                                break;
                            }
                            else if (reader.Name == "Item")
                            {
                                DockItem item = LoadItem(ref reader);
                                dock.GetDockItems().Add(item);
                            }
                        }
                        grd.Children.Add(dock);
                    }
                }
            }
        }

        /// <summary>
        /// An empty or omitted path falls back to LayoutPath, and if that is empty too nothing is
        /// written. Otherwise the file at the path is replaced by the current tree under mRoot.
        /// </summary>
        public void SaveLayout(string path = "")
        {
            if (string.IsNullOrEmpty(path))
            {
                if (string.IsNullOrEmpty(LayoutPath))
                {
                    return;
                }
                path = LayoutPath;
            }
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(path, settings);
            try
            {
                // The root is written as a single Grid element whose contents LoadLayout later
                // loads back into mRoot.
                GridDeflater(mRoot, ref writer);
                writer.Flush();
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// 收缩布局
        /// </summary>
        /// <param name="grd">指定的布局容器</param>
        /// <param name="writer">写操作对象</param>
        private void GridDeflater(Grid grd, ref XmlWriter writer)
        {
            // Each Grid element holds its placement attributes, then RowDefinitions, then
            // ColumnDefinitions, then its children, which is the order GridInflater rebuilds them
            // in.
            writer.WriteStartElement("Grid");
            writer.WriteAttributeString("GridRow", grd.GetValue(Grid.RowProperty).ToString());
            writer.WriteAttributeString("GridColumn", grd.GetValue(Grid.ColumnProperty).ToString());
            writer.WriteAttributeString("GridRowSpan", grd.GetValue(Grid.RowSpanProperty).ToString());
            writer.WriteAttributeString("GridColumnSpan", grd.GetValue(Grid.ColumnSpanProperty).ToString());
            //遍历所有行
            writer.WriteStartElement("RowDefinitions");
            foreach (RowDefinition row in grd.RowDefinitions)
            {
                writer.WriteStartElement("RowDefinition");
                writer.WriteAttributeString("GridType", row.Height.GridUnitType.ToString());
                writer.WriteAttributeString("GridValue", row.Height.Value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //遍历所有列
            writer.WriteStartElement("ColumnDefinitions");
            foreach (ColumnDefinition col in grd.ColumnDefinitions)
            {
                writer.WriteStartElement("ColumnDefinition");
                writer.WriteAttributeString("GridType", col.Width.GridUnitType.ToString());
                writer.WriteAttributeString("GridValue", col.Width.Value.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            //遍历所有子元素
            foreach (FrameworkElement element in grd.Children)
            {
                if (element is Grid)
                {
                    GridDeflater(element as Grid, ref writer);
                }
                else if (element is GridSplitter)
                {
                    GridSplitter splitter = element as GridSplitter;
                    writer.WriteStartElement("Splitter");
                    writer.WriteAttributeString("GridRow", splitter.GetValue(Grid.RowProperty).ToString());
                    writer.WriteAttributeString("GridColumn", splitter.GetValue(Grid.ColumnProperty).ToString());
                    writer.WriteAttributeString("GridRowSpan", splitter.GetValue(Grid.RowSpanProperty).ToString());
                    writer.WriteAttributeString("GridColumnSpan", splitter.GetValue(Grid.ColumnSpanProperty).ToString());
                    writer.WriteEndElement();
                }
                else if (element is DockPanel)
                {
                    DockPanel dock = element as DockPanel;
                    writer.WriteStartElement("Dock");
                    writer.WriteAttributeString("GridRow", dock.GetValue(Grid.RowProperty).ToString());
                    writer.WriteAttributeString("GridColumn", dock.GetValue(Grid.ColumnProperty).ToString());
                    writer.WriteAttributeString("GridRowSpan", dock.GetValue(Grid.RowSpanProperty).ToString());
                    writer.WriteAttributeString("GridColumnSpan", dock.GetValue(Grid.ColumnSpanProperty).ToString());
                    foreach (DockItem item in dock.GetDockItems())
                    {
                        writer.WriteStartElement("Item");
                        // Only the model's short type name is stored, and that is the string
                        // ModelFunction receives on load; ItemId is the key LoadItem uses in the
                        // Cache.
                        writer.WriteAttributeString("ModelType", item.Model.GetType().Name);
                        writer.WriteAttributeString("ItemTitle", item.Title);
                        writer.WriteAttributeString("ItemActived", item.IsSelected.ToString());
                        writer.WriteAttributeString("ItemId", item.Id);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
