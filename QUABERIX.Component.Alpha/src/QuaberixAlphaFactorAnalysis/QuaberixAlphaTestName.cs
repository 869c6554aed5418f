/*
 * Shows two lists of factor analysis test models, history and favorites, which it loads through
 * the context's FactorAnalysisService, plus a search list built from the history entries. Setting
 * a non-null Context subscribes to FactorAnalysisMessageObject messages. Those messages insert
 * newly added tests at the top of the history list or mark the selected history item as a
 * favorite. The first Loaded event loads both lists. A selection change in either list clears the
 * other list's selection and publishes the chosen model as a
 * ProviderEvent<FactorAnalysisTestModel>. Two flags stop the cleared list from reacting in turn,
 * and a reset event holds back history publishes while a history reload is running. The commands
 * rename, delete or clear entries and open a management dialog.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Enums;
using QUABERIX.Component.Alpha.Common.EventAggregatorService.Event;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Common.Controls;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PinYin = QUABERIX.Common.Models.PinYin;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    /// <summary>
    /// The template must contain an HsListBox named PART_TesLisBox. The Loaded handler finds it by
    /// that name, and OnSearchCommand uses it to select a history row and scroll it into view.
    /// </summary>
    [TemplatePart(Name ="PART_TesLisBox",Type =typeof(HsListBox))]
    public class QuaberixAlphaTestName : ComponentBase
    {
        /// <summary>
        /// 历史，收藏列表是否加载过数据标记
        /// </summary>
        bool _isLoaded = false;

        /// <summary>
        /// 重置事件锁
        /// </summary>
        ManualResetEventSlim ret = new ManualResetEventSlim(true);

        /// <summary>
        /// 标记
        /// </summary>
        bool _testSelected = false;

        /// <summary>
        /// Set only while OnFavoriteTestSelectedChangedCommand clears HistorySelectedItem. The
        /// history handler returns early while it is true, so that clearing cannot in turn clear
        /// the favorite selection or publish null. _testSelected does the same job in the other
        /// direction.
        /// </summary>
        bool _favoriteTestSelected = false;

        /// <summary>
        /// Holds the history list's selected model. ReLoadHistory fills it only when it is still
        /// null, and the add message and the delete commands move it to a neighbouring or new item.
        /// </summary>
        public static readonly DependencyProperty HistorySelectedItemProperty =
            DependencyProperty.Register("HistorySelectedItem", typeof(FactorAnalysisTestModel), typeof(QuaberixAlphaTestName), new PropertyMetadata(null));

        /// <summary>
        /// Holds the favorites list's selected model. It is set to null whenever a history row is
        /// selected, and the favorite delete command moves it to a neighbour.
        /// </summary>
        public static readonly DependencyProperty FavoriteSelectedItemProperty =
            DependencyProperty.Register("FavoriteSelectedItem", typeof(FactorAnalysisTestModel), typeof(QuaberixAlphaTestName), new PropertyMetadata(null));

        /// <summary>
        /// ReLoadHistory refills this collection in place when it already exists, so bindings to
        /// the same instance see the new rows. After a failed load it is replaced by a new empty
        /// collection.
        /// </summary>
        public ObservableCollection<FactorAnalysisTestModel> HistoryTestSource
        {
            get { return GetValue<ObservableCollection<FactorAnalysisTestModel>>(() => HistoryTestSource); }
            set { SetValue(() => HistoryTestSource, value); }
        }

        /// <summary>
        /// ReLoadFavorite refills this collection in place. After a successful favorite add, the
        /// whole collection is replaced by a fresh one built from the service's list.
        /// </summary>
        public ObservableCollection<FactorAnalysisTestModel> FavoriteTestSource
        {
            get { return GetValue<ObservableCollection<FactorAnalysisTestModel>>(() => FavoriteTestSource); }
            set { SetValue(() => FavoriteTestSource, value); }
        }

        /// <summary>
        /// Holds one entry per history item with its Id, Name and the first-letter pinyin from
        /// PinYin.GetFirstPinyin. ReLoadHistory rebuilds it from the same data as the history list.
        /// Deleting a single history item removes the entry with that Id.
        /// </summary>
        public ObservableCollection<TSearchData> SearchSource
        {
            get { return GetValue<ObservableCollection<TSearchData>>(() => SearchSource); }
            set { SetValue(() => SearchSource, value); }
        }

        public FactorAnalysisTestModel HistorySelectedItem
        {
            get { return (FactorAnalysisTestModel)GetValue(HistorySelectedItemProperty); }
            set { SetValue(HistorySelectedItemProperty, value); }
        }

        public FactorAnalysisTestModel FavoriteSelectedItem
        {
            get { return (FactorAnalysisTestModel)GetValue(FavoriteSelectedItemProperty); }
            set { SetValue(FavoriteSelectedItemProperty, value); }
        }

        /// <summary>
        /// Every command getter builds a new RelayCommand each time it is read, so the commands
        /// keep no state of their own between reads.
        /// </summary>
        public ICommand SearchCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnSearchCommand); } }

        public ICommand ClearCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnClearCommand); } }

        public ICommand FavoriteCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnFavoriteCommand); } }

        /// <summary>
        /// Raises the favorite request on the context's event aggregator rather than handling it
        /// here. The subscription made in RegisterContext receives it and favorites the currently
        /// selected history item.
        /// </summary>
        private void OnFavoriteCommand(object obj)
        {
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisMessageObject>>().Publish(new FactorAnalysisMessageObject() { OperationType= FactorAnalysisOperationType.FavoritesFactorAnalysisTestModel });
        }
        

        public ICommand TestMgrCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnTestMgrCommand); } }

        public ICommand FavoriteTestMgrCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnFavoriteTestMgrCommand); } }


        public ICommand EditCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnEditCommand); } }

        /// <summary>
        /// Ignores its parameter and reloads both the history and favorites lists from the service.
        /// </summary>
        public ICommand RefreshCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>((c) => { ReLoadLoadData(); }); } }

        public ICommand TestClearCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnTestClearCommand); } }

        /// <summary>
        /// Expects the ListBox itself as the parameter and reads its SelectedItem.
        /// </summary>
        public ICommand TestSelectedChangedCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnTestSelectedChangedCommand); } }

        public ICommand FavoriteTestSelectedChangedCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnFavoriteTestSelectedChangedCommand); } }

        public ICommand FavoriteTestClearCommand { get { return new TORREBEX.WPF.Core.RelayCommand<object>(OnFavoriteTestClearCommand); } }

        /// <summary>
        /// The history rename command sets this back to false whenever a rename ends, whether the
        /// name was unchanged, confirmed or cancelled.
        /// </summary>
        public bool IsEdite
        {
            get { return GetValue(() => IsEdite); }
            set { SetValue(() => IsEdite, value); }
        }


        /// <summary>
        /// Same role as IsEdite, for renames in the favorites list.
        /// </summary>
        public bool IsEditeFav
        {
            get { return GetValue(() => IsEditeFav); }
            set { SetValue(() => IsEditeFav, value); }
        }

        /// <summary>
        /// The parameter is the row's button. The nearest ancestor Grid's Tag holds that row's edit
        /// state: false while editing and true otherwise. A button Source of "edit" enters edit
        /// mode; any other Source commits the name typed in the row.
        /// </summary>
        public ICommand UpdateNameCommand
        {
            get {
                return new TORREBEX.WPF.Core.RelayCommand<object>(async (obj) =>
                { 
                    if (obj == null) return;
                    QuaberixSvgButton btn = obj as QuaberixSvgButton;
                    if (btn == null) return;
                    Grid grd = TORREBEX.WPF.Controls.TreeHelper.TryFindParent<Grid>(btn);
                    if (grd == null) return;

                    // No service call happens here; this branch only switches the row into edit
                    // mode.
                    if (btn.Source == "edit")
                    {
                        grd.Tag = false;
                    }
                    else
                    {
                        object dataContext = btn.DataContext;
                        if (dataContext == null) return;
                        FactorAnalysisTestModel model = dataContext as FactorAnalysisTestModel;
                        if(model == null)
                        {
                            Context.Log.LogError("UpdateNameCommand:数据上下文类型错误!");
                            return;
                        }
                        // The name is trimmed before any comparison. For example, " Alpha " with
                        // OldName "Alpha" counts as unchanged and leaves edit mode without a
                        // service call. Because the unchanged check runs before the empty check,
                        // an empty OldName with a blank new name also leaves quietly.
                        model.Name = model.Name.Trim();
                        //名称未改变
                        if(model.Name == model.OldName)
                        {
                            grd.Tag = true;
                            IsEdite = false;
                            return;
                        }

                        // An empty name shows an error and restores the old name. Tag is not set,
                        // so the row stays in edit mode.
                        if (string.IsNullOrEmpty(model.Name))
                        {
                            Context.MessageBox.Show(AlphaMessageType.Error,"错误","名称不能为空！");
                            model.Name = model.OldName;
                            return;
                        }

                        // Only a true result from the dialog saves the name; any other result
                        // restores the old name. Both outcomes then leave edit mode.
                        if (Context.MessageBox.Show(AlphaMessageType.Warn, "提问", "请确认是否需要修改名称？", Window.GetWindow(this), MessageBoxButton.OKCancel) == true)
                        {
                            Result<bool> result = await Context.FactorAnalysisService.UpdateHistoryTest(model);

                            // When the service fails, its error is shown and the method returns
                            // before Tag and IsEdite are reset. The row stays in edit mode with
                            // the new name kept, so the user can try again.
                            if (NeedShowErrorInfo(result))
                                return;

                            // OldName is updated only after a successful save. It then serves as
                            // the baseline for the next unchanged check and for restoring a
                            // cancelled edit.
                            model.OldName = model.Name;
                        }
                        else
                        {
                            model.Name = model.OldName;
                        }
                        grd.Tag = true;
                        IsEdite = false;
                    }
                });
            }
        }

        /// <summary>
        /// Follows the same steps as UpdateNameCommand, but saves through UpdateFavoritesTest and
        /// resets IsEditeFav.
        /// </summary>
        public ICommand UpdateFavoriteNameCommand
        {
            get
            {
                return new TORREBEX.WPF.Core.RelayCommand<object>(async (obj) =>
                {
                    if (obj == null) return;
                    QuaberixSvgButton btn = obj as QuaberixSvgButton;
                    if (btn == null) return;
                    Grid grd = TORREBEX.WPF.Controls.TreeHelper.TryFindParent<Grid>(btn);
                    if (grd == null) return;
                    if (btn.Source == "edit")
                    {
                        grd.Tag = false;
                    }
                    else
                    {
                        object dataContext = btn.DataContext;
                        if (dataContext == null) return;
                        FactorAnalysisTestModel model = dataContext as FactorAnalysisTestModel;
                        if (model == null)
                        {
                            Context.Log.LogError("UpdateFavoriteNameCommand:数据上下文类型错误!");
                            return;
                        }
                        model.Name = model.Name.Trim();
                        // An unchanged name after trimming leaves edit mode without calling the
                        // service.
                        if (model.OldName == model.Name)
                        {
                            grd.Tag = true;
                            IsEditeFav = false;
                            return;
                        }
                        if (string.IsNullOrEmpty(model.Name))
                        {
                            Context.MessageBox.Show(AlphaMessageType.Error, "错误", "名称不能为空！");
                            model.Name = model.OldName;
                            return;
                        }

                        if (Context.MessageBox.Show(AlphaMessageType.Warn, "提问", "请确认是否需要修改名称？", Window.GetWindow(this), MessageBoxButton.OKCancel) == true)
                        {
                            // A failed save keeps the row in edit mode with the typed name, as in
                            // the history rename.
                            Result<bool> result = await Context.FactorAnalysisService.UpdateFavoritesTest(model);

                            if (NeedShowErrorInfo(result))
                                return;

                            model.OldName = model.Name;
                        }
                        else
                        {
                            model.Name = model.OldName;
                        }
                        grd.Tag = true;
                        IsEditeFav = false;
                    }
                });
            }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The default value is the title text shown when no Title is set.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(QuaberixAlphaTestName), new PropertyMetadata("单因子分析"));

        /// <summary>
        /// 框架数据上下文
        /// </summary>
        public FactorAnalysisContext Context
        {
            get { return (FactorAnalysisContext)GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        public static readonly DependencyProperty ContextProperty =
            DependencyProperty.Register("Context", typeof(FactorAnalysisContext), typeof(QuaberixAlphaTestName), new PropertyMetadata(null, OnContextChanged));

        /// <summary>
        /// 上下文改变通知
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            QuaberixAlphaTestName self = d as QuaberixAlphaTestName;
            // Setting Context to null does nothing. Every non-null value, including a replacement
            // context, runs RegisterContext and subscribes on that context's event aggregator.
            if (e.NewValue == null) return;

            self.RegisterContext();
        }

        static QuaberixAlphaTestName()
        {
            // Points the default style key at this type, so the control takes its template from
            // the style registered for QuaberixAlphaTestName.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaTestName), new FrameworkPropertyMetadata(typeof(QuaberixAlphaTestName)));
        }

        /// <summary>
        /// 向数据上下文注册事件
        /// </summary>
        void RegisterContext()
        {
            // The handler is async, so the favorite case can await service calls. A message with
            // any other operation type is ignored.
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisMessageObject>>()
                .Subscribe(async c => {
                    switch (c.OperationType)
                    {
                        // The new test is inserted at index 0, so the newest entry shows first,
                        // and it becomes the history selection. A message that does not carry a
                        // FactorAnalysisTestModel is dropped.
                        case FactorAnalysisOperationType.AddFactorAnalysisTestModel:
                            //更新历史
                            FactorAnalysisTestModel his = c.Message as FactorAnalysisTestModel;
                            if (his == null) return;

                            HistoryTestSource.Insert(0, his);
                            HistorySelectedItem = his;
                            break;

                        //收藏测试模型
                        case FactorAnalysisOperationType.FavoritesFactorAnalysisTestModel:


                            // Favoriting works only on the current history selection. With no
                            // selection, a notice is shown and nothing is sent.
                            if (this.HistorySelectedItem == null)
                            {
                                Context.MessageBox.Show(AlphaMessageType.Info, "提示", "请选中需要收藏的历史测试模型！");
                                return;
                            }

                            //将需要收藏的项弄成副本后再收藏，以便标记为已收藏（避免级联变化）
                            FactorAnalysisTestModel selectedHis = this.HistorySelectedItem;
                            // The copy is what goes to the service. The selected item is marked
                            // only after the service succeeds, and a null copy ends the handler.
                            FactorAnalysisTestModel cloneData = selectedHis.ClonePropertyInfo();
                            if (cloneData == null) return;

                            // An item already flagged as a favorite is rejected with a notice
                            // before any service call.
                            if (cloneData.IsFavorites)
                            {
                                Context.MessageBox.Show(AlphaMessageType.Info, "提示", "收藏夹中已经存在该条记录");
                                return;
                            }

                            Result<FactorAnalysisTestModel> fav = await Context.FactorAnalysisService.AddFavoritesTest(cloneData);


                            if (this.NeedShowErrorInfo(fav))
                                return;

                            // The history row is flagged only after AddFavoritesTest reports no
                            // error, so a failed add leaves it able to be favorited again.
                            selectedHis.IsFavorites = true;

                            // The favorites list is fetched again in full and swapped for a new
                            // collection, instead of adding the returned item locally.
                            Result<List<FactorAnalysisTestModel>> favList = await Context.FactorAnalysisService.GetFavoritesListTest();
                            if (!favList.HasError)
                            {
                                this.FavoriteTestSource = new ObservableCollection<FactorAnalysisTestModel>(favList.Data);
                            }
                            else
                            {
                                // If fetching the list again fails, the error is shown and the old
                                // favorites collection stays in place, while the history row stays
                                // flagged.
                                this.NeedShowErrorInfo(favList);
                            }

                            break;
                        default:
                            break;
                    }
                });
        }

        /// <summary>
        /// Filled in the Loaded handler; it stays null if the template has no matching part, and
        /// search selection then does nothing.
        /// </summary>
        private HsListBox listBox;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Removing the handler before adding it keeps exactly one Loaded handler even when the
            // template is applied more than once.
            this.Loaded -= QuaberixAlphaTestName_Loaded;
            this.Loaded += QuaberixAlphaTestName_Loaded;

        }

        /// <summary>
        /// Loaded can fire more than once, for example when the control is reattached to the visual
        /// tree. _isLoaded limits the data load to the first time, while the list box lookup is
        /// retried until it succeeds.
        /// </summary>
        private void QuaberixAlphaTestName_Loaded(object sender, RoutedEventArgs e)
        {
            if (listBox == null)
            {
                listBox = VisualTreeOper.FindFirstVisualChild<HsListBox>(this, "PART_TesLisBox");
            }
            if (!_isLoaded)
                InitializeData();

            _isLoaded = true;
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        void InitializeData()
        {
            ReLoadLoadData();
        }

        /// <summary>
        /// 服务操作返回错误信息展示
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="result"></param>
        /// <returns></returns>
        bool NeedShowErrorInfo<T>(Result<T> result)
        {
            // After showing the result's ErrorInfo it returns true, and every caller returns or
            // falls back as soon as it gets true.
            if (result.HasError)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", result.ErrorInfo);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// 加载 历史，收藏 列表数据
        /// </summary>
        async void ReLoadLoadData()
        {
          // Neither call is awaited, so the favorites load starts while the history load is still
          // waiting on the service, and the two can finish in either order.
          ReLoadHistory();
          ReLoadFavorite();
        }

        /// <summary>
        /// 加载历史记录
        /// </summary>
        async void ReLoadHistory()
        {
            try
            {
                // Resetting marks a history load as running. OnTestSelectedChangedCommand checks
                // this, so the selection changes caused by clearing and refilling the list are not
                // published one by one.
                ret.Reset();
                Result<List<FactorAnalysisTestModel>> histyory = await Context.FactorAnalysisService.GetHistoryTestList();
                if (NeedShowErrorInfo(histyory))
                {
                    // On error an empty list replaces the history, and SearchSource and
                    // HistorySelectedItem are left as they were. The finally block still publishes
                    // and sets the event again.
                    this.HistoryTestSource = new ObservableCollection<FactorAnalysisTestModel>();
                    return;
                }

                if (HistoryTestSource == null)
                    HistoryTestSource = new ObservableCollection<FactorAnalysisTestModel>(histyory.Data);
                else
                {
                    // Clearing and adding to the existing instance keeps any binding to this
                    // collection working.
                    HistoryTestSource.Clear();
                    histyory.Data.ForEach(c => {
                        HistoryTestSource.Add(c);
                    });
                }

                // An existing selection is kept across reloads. Only a null selection moves to the
                // first item, and it stays null when the history is empty.
                if (HistorySelectedItem == null)
                {
                    HistorySelectedItem = HistoryTestSource?.FirstOrDefault();
                }

                // Search entries are rebuilt from the same service data as the history list, so
                // both lists hold the same Ids.
                if (SearchSource == null)
                    SearchSource = new ObservableCollection<TSearchData>(histyory.Data.Select(s => new TSearchData() { ID = s.Id, Name = s.Name, PinYinSpelling = PinYin.GetFirstPinyin(s.Name) }));
                else
                {
                    SearchSource.Clear();
                    histyory.Data.ForEach(c =>
                    {
                        SearchSource.Add(new TSearchData() { ID = c.Id, Name = c.Name, PinYinSpelling = PinYin.GetFirstPinyin(c.Name) });
                    });
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success, on the error return and after any exception that is swallowed
                // above. It publishes the selection once, for example null when the history is
                // empty. Set then lets selection changes be published again.
                Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Publish(this.HistorySelectedItem);
                ret.Set();
            }
            
        }

        /// <summary>
        /// 加载收藏夹
        /// </summary>
        async void ReLoadFavorite()
        {
            // Unlike the history load, this one does not use the reset event and has no exception
            // handling of its own.
            Result<List<FactorAnalysisTestModel>> favorites = await Context.FactorAnalysisService.GetFavoritesListTest();
            if (NeedShowErrorInfo(favorites))
            {
                this.FavoriteTestSource = new ObservableCollection<FactorAnalysisTestModel>();
                return;
            }
            // As with the history list, an existing collection is refilled in place so bindings
            // keep the same instance.
            if (FavoriteTestSource == null)
                FavoriteTestSource = new ObservableCollection<FactorAnalysisTestModel>(favorites.Data);
            else
            {
                FavoriteTestSource.Clear();
                favorites.Data.ForEach(c => {
                    FavoriteTestSource.Add(c);
                });
            }
        }

        /// <summary>
        /// 模糊查询命令
        /// </summary>
        /// <param name="obj"></param>
        void OnSearchCommand(object obj)
        {
            var ar = new ListBoxItem();
            ar.BringIntoView();

            if (obj == null)
                return;

            // The parameter is the search control's SelectionChangedEventArgs, and only the first
            // added item is used.
            SelectionChangedEventArgs args = obj as SelectionChangedEventArgs;
            if (args == null || args.AddedItems == null || args.AddedItems.Count <= 0)
                return;

            TSearchData search = args.AddedItems[0] as TSearchData;
            if (search == null) return;

            // The history item is matched by Id. ContainerFromItem returns null when no container
            // exists for the item, either because the Id was not found or because no row has been
            // generated for it, and then nothing is selected.
            FactorAnalysisTestModel his= HistoryTestSource.FirstOrDefault(p => p.Id == search.ID);
            if (listBox != null)
            {
                ListBoxItem lvItem = listBox.ItemContainerGenerator.ContainerFromItem(his) as ListBoxItem; // 拿到 ListBoxItem container
                if (lvItem == null) return;
                // Selecting the row itself changes the list's selection, which in turn raises the
                // history selection command and publishes the item.
                lvItem.IsSelected = true; // 设置选中为 true
                lvItem.BringIntoView();
                lvItem.Focus();
            }
        }

        async void OnClearCommand(object obj)
        {
            // An empty or missing history list returns at once, without asking for confirmation.
            if (HistoryTestSource == null || HistoryTestSource.Count <= 0)
                return;
            //询问是否清空 
            if (Context.MessageBox.Show(AlphaMessageType.Warn, "提问", "是否清空所有测试记录？", Window.GetWindow(this), MessageBoxButton.OKCancel) == false)
                return;

            // The whole history is sent in one call; the local list is cleared only when the call
            // reports no error and no failed item, otherwise it is reloaded from the service.
            Result<DeleteTestModelResult> delete = await Context.FactorAnalysisService.DeleteHistoryTest(HistoryTestSource.ToList());
            if (NeedShowErrorInfo(delete))
                return;
            // If any item failed to delete, the history is reloaded from the service, so the list
            // shows what actually remains rather than clearing everything.
            if (delete.Data.Failed != null && delete.Data.Failed.Count > 0)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "删除失败，请重新删除！");
                ReLoadHistory();
                return;
            }

            HistoryTestSource.Clear();

            // The null selection is published only if something was selected before, so listeners
            // are not told twice that nothing is selected.
            if (HistorySelectedItem != null)
            {
                HistorySelectedItem = null;
                Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Publish(this.HistorySelectedItem);
            }
        }

        /// <summary>
        /// The parameter is the mouse event from the delete button inside a favorites row. A hit
        /// test at the click point, followed by a walk up to the enclosing ListBoxItem, finds that
        /// row's model.
        /// </summary>
        async void OnFavoriteTestClearCommand(object obj)
        {
            if (obj == null) return;
            MouseButtonEventArgs args = obj as MouseButtonEventArgs;
            if (args == null || args.Source == null) return;

            QuaberixSvgButton btn = args.Source as QuaberixSvgButton;
            if (btn == null) return;
            Point pt = args.GetPosition(btn);

            var resulttemp = VisualTreeHelper.HitTest(btn, pt);
            if (resulttemp == null) return;

            ListBoxItem selectItem = resulttemp.VisualHit.TryFindParent<ListBoxItem>();
            if (selectItem == null || selectItem.DataContext == null) return;
            FactorAnalysisTestModel favorite = selectItem.DataContext as FactorAnalysisTestModel;
            if (favorite == null) return;


            if (Context.MessageBox.Show(AlphaMessageType.Warn, "提问", "请确认是否需要删除当前选中项？", Window.GetWindow(this), MessageBoxButton.OKCancel) == false)
                return;

            // Only the clicked favorite is sent. A service error or any failed item leaves the
            // local list unchanged.
            Result<DeleteTestModelResult> delete = await Context.FactorAnalysisService.DeleteFavoritesTest(new List<FactorAnalysisTestModel>() { favorite});
            if (NeedShowErrorInfo(delete))
                return;
            if (delete.Data.Failed != null && delete.Data.Failed.Count > 0)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "删除失败，请重新删除！");
                return;
            }
            // The index is taken by Id before removal, so after removal the item that moved up
            // into that slot is selected. With [A,B,C], deleting B (index 1) selects C. Deleting C
            // (index 2 ≥ new count 2) selects A, and deleting A (index 0) also selects the first
            // item, now B.
            int selectedIndex = FavoriteTestSource.ToList().FindIndex(c=>c.Id == favorite.Id);
            FavoriteTestSource.Remove(favorite);

            if (selectedIndex <= 0 || selectedIndex >= FavoriteTestSource.Count)
                FavoriteSelectedItem = FavoriteTestSource.FirstOrDefault();
            else
                FavoriteSelectedItem = FavoriteTestSource[selectedIndex];

            // The history entry with the same Id loses its favorite flag, so it can be favorited
            // again.
            FactorAnalysisTestModel his = HistoryTestSource.FirstOrDefault(c => c.Id == favorite.Id);
            if (his != null)
                his.IsFavorites = false;
        }

        /// <summary>
        /// Works like the favorite delete command, but deletes from the history through
        /// DeleteHistoryTest.
        /// </summary>
        async void OnTestClearCommand(object obj)
        {
            if (obj == null) return;
            MouseButtonEventArgs args = obj as MouseButtonEventArgs;
            if (args == null || args.Source == null) return;

            QuaberixSvgButton btn = args.Source as QuaberixSvgButton;
            if (btn == null) return;
            Point pt = args.GetPosition(btn);

            var resulttemp = VisualTreeHelper.HitTest(btn, pt);
            if (resulttemp == null) return;

            ListBoxItem selectItem = resulttemp.VisualHit.TryFindParent<ListBoxItem>();
            if (selectItem == null || selectItem.DataContext == null) return;
            FactorAnalysisTestModel history = selectItem.DataContext as FactorAnalysisTestModel;
            if (history == null) return;

            //询问是否清除  
            if (Context.MessageBox.Show(AlphaMessageType.Warn, "提问", "请确认是否需要删除当前选中项？", Window.GetWindow(this), MessageBoxButton.OKCancel) == false)
                return;

            Result<DeleteTestModelResult> delete = await Context.FactorAnalysisService.DeleteHistoryTest(new List<FactorAnalysisTestModel>() { history });
            if (NeedShowErrorInfo(delete))
                return;
            if (delete.Data.Failed != null && delete.Data.Failed.Count > 0)
            {
                Context.MessageBox.Show(AlphaMessageType.Error, "错误", "删除失败，请重新删除！");
                return;
            }
            // Uses the same neighbour selection as the favorite delete: an index of 0 or less, or
            // one past the end, falls back to the first remaining item, which is null when the
            // list is empty.
            int selectedIndex = HistoryTestSource.ToList().FindIndex(c=>c.Id == history.Id);
            HistoryTestSource.Remove(history);

            if (selectedIndex <= 0 || selectedIndex >= HistoryTestSource.Count)
                HistorySelectedItem = HistoryTestSource.FirstOrDefault();
            else
                HistorySelectedItem = HistoryTestSource[selectedIndex];

            // Removes the matching search entry, so search no longer offers the deleted test.
            SearchSource.Remove(SearchSource.FirstOrDefault(c=>c.ID ==history.Id));

        }

        /// <summary>
        /// 历史测试选中项改变命令
        /// </summary>
        /// <param name="obj"></param>
        void OnTestSelectedChangedCommand(object obj)
        {
            // Returns while the favorites handler is clearing HistorySelectedItem, so that change
            // is not treated as a user selection.
            if (_favoriteTestSelected)
                return;
            if (obj == null) return;
            ListBox listBox = obj as ListBox;
            if (listBox == null) return;
            FactorAnalysisTestModel item = listBox.SelectedItem as FactorAnalysisTestModel;
            // Clearing the favorite selection raises the favorites handler, and this flag makes
            // that handler return at once.
            _testSelected = true;
            FavoriteSelectedItem = null;
            _testSelected = false;
            // While a history reload holds the event reset, the change is not published; the
            // reload publishes the final selection itself.
            if (!ret.IsSet)
                return;
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Publish(item);
        }

        void OnFavoriteTestSelectedChangedCommand(object obj)
        {
            // Returns while the history handler is clearing FavoriteSelectedItem. Unlike the
            // history handler, it publishes without checking the reload event.
            if (_testSelected)return;
            if (obj == null) return;
            ListBox listBox = obj as ListBox;
            if (listBox == null) return;
            FactorAnalysisTestModel item = listBox.SelectedItem as FactorAnalysisTestModel;
            _favoriteTestSelected = true;
            HistorySelectedItem = null;
            _favoriteTestSelected = false;
            Context.EventAggregatorService.GetEvent<ProviderEvent<FactorAnalysisTestModel>>().Publish(item);
        }

        /// <summary>
        /// 测试管理命令
        /// </summary>
        /// <param name="obj"></param>
        void OnTestMgrCommand(object obj)
        {
            // The dialog receives the same history and favorites collection instances and the
            // context, not copies of them.
            TestManagerUC uc = new TestManagerUC(HistoryTestSource, FavoriteTestSource, Context);
            QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(Context.Window, uc, "测试管理", "", Visibility.Collapsed);
        }

        /// <summary>
        /// 收藏测试管理
        /// </summary>
        /// <param name="obj"></param>
        void OnFavoriteTestMgrCommand(object obj)
        {
           
        }

        /// <summary>
        /// Only switches the enclosing Grid's Tag, with no saving: "edit" sets it to false for
        /// editing, and any other Source sets it back to true.
        /// </summary>
        void OnEditCommand(object obj)
        {
            QuaberixSvgButton btn = obj as QuaberixSvgButton;
            if (btn == null) return;
            Grid grd = TORREBEX.WPF.Controls.TreeHelper.TryFindParent<Grid>(btn);

            if (grd == null) return;

            if (btn.Source == "edit")
            {
                grd.Tag =false;
            }
            else
            {
                grd.Tag = true;
            }
               
        }
    }
}
