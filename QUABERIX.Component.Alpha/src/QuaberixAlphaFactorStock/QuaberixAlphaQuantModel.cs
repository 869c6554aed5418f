/*
 * Shows two lists, a tree of strategy models and folders and a flat list of stock pools, and lets
 * the user add, edit, delete, open and refresh their entries through the ApiService on
 * alphaContext. IsCheckModel picks which list the shared Add, Edit, Delete and double-click
 * commands act on, and which item's text SelectedDescription shows. The constructor starts
 * LoadDataAsync, which fills both collections from the API and sets ret when it ends; refresh runs
 * only while ret is set. Each successful change publishes an update event through the
 * EventAggregatorService. The tree selection is kept in selectTreeItem, while the pool selection
 * is read from each pool's IsSelected flag.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Control;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control;
using QUABERIX.Common.Controls;
using System.Collections.ObjectModel;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    [TemplatePart(Name = "PART_Model", Type = typeof(QuaberixRadioButton))]
    [TemplatePart(Name = "PART_Stock", Type = typeof(QuaberixRadioButton))]
    [TemplatePart(Name = "PART_Grid", Type = typeof(Grid))]
    public class QuaberixAlphaQuantModel : ComponentBase
    {
        /// <summary>
        /// Created in the constructor and used by every command for the API calls, message boxes,
        /// dialog owner window and event publishing.
        /// </summary>
        public AlphaContext alphaContext;
        /// <summary>
        /// True while the model tree is the active list and false while the stock pool list is. The
        /// setter copies the description of the active list's current selection into
        /// SelectedDescription. For the tree this is selectTreeItem, and for pools it is the first
        /// item with IsSelected set. With no selection the null-conditional gives null, which
        /// clears the description.
        /// </summary>
        public bool IsCheckModel {
            get {
                return GetValue<bool>(() => IsCheckModel);
            }
            set {
                SetValue<bool>(() => IsCheckModel, value);
                if (value) {
                    SelectedDescription = selectTreeItem?.Description;
                } else {
                    var pool = AlphaModelLstSource.FirstOrDefault(p => p.IsSelected);
                    SelectedDescription = pool?.Description;
                }
                
            }
        }

        /// <summary>
        /// Top-level items of the model tree. Nested models are reached through an item's
        /// ParentItem.Children, as DeleteFactor does. LoadDataAsync appends to this collection, and
        /// OnRefreshCommand clears it first.
        /// </summary>
        public ObservableCollection<AlphaTreeItem> AlphaModelTVSource
        {
            get;
            set;
        }

        /// <summary>
        /// Pool selection is not stored in a field; each handler finds the first item whose
        /// IsSelected is true.
        /// </summary>
        public ObservableCollection<AlphaStockPoolModel> AlphaModelLstSource {
            get;
            set;
        }

        /// <summary>
        /// Each command getter builds a new RelayCommand around its handler and keeps no state. The
        /// add, edit and delete handlers branch on IsCheckModel, so one button serves both lists.
        /// </summary>
        public ICommand AddfactorCommand {
            get {
                return new RelayCommand<object>(OnAddfactorCommand);
            }
        }

        public ICommand AddfolderCommand {
            get {
                return new RelayCommand<object>(OnAddfolderCommand);
            }
        }

        public ICommand EditCommand {
            get {
                return new RelayCommand<object>(OnEditCommand);
            }
        }

        public ICommand DeleteCommand {
            get {
                return new RelayCommand<object>(OnDeleteCommand);
            }
        }

        public ICommand SelectfactorCommand {
            get {
                return new RelayCommand<object>(OnSelectfactorCommand);
            }
        }

        public ICommand SelectpoolCommand {
            get {
                return new RelayCommand<object>(OnSelectpoolCommand);
            }
        }
        
        /// <summary>
        /// The handler receives the newly selected tree item as its parameter and stores it in
        /// selectTreeItem.
        /// </summary>
        public ICommand SelectedItemChanged {
            get {
                return new RelayCommand<object>(OnSelectedItemChanged);
            }
        }

        public ICommand RefreshCommand {
            get {
                return new RelayCommand<object>(OnRefreshCommand);
            }
        }

        /// <summary>
        /// The handler receives the selected pool. It only refreshes SelectedDescription, because
        /// pool handlers read the IsSelected flags later.
        /// </summary>
        public ICommand SelectedItemPoolChanged {
            get {
                return new RelayCommand<object>(OnSelectedItemPoolChanged);
            }
        }

        /// <summary>
        /// Opens the detail dialog for whichever list is active, the same as the select commands.
        /// </summary>
        public ICommand MouseDoubleClick {
            get {
                return new RelayCommand<object>(OnMouseDoubleClick);
            }
        }

        /// <summary>
        /// Set by the IsCheckModel setter, the two selection handlers and the two edit methods, so
        /// it follows the current item of the active list.
        /// </summary>
        public string SelectedDescription {
            get {
                return GetValue<string>(() => SelectedDescription);
            }
            set {
                SetValue<string>(() => SelectedDescription, value);
            }
        }
        
        /// <summary>
        /// Overrides the default style key so WPF looks up this control's template under its own
        /// type and not under ComponentBase's.
        /// </summary>
        static QuaberixAlphaQuantModel() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixAlphaQuantModel), new FrameworkPropertyMetadata(typeof(QuaberixAlphaQuantModel)));
        }
        
        /// <summary>
        /// Cleared while the load started by the constructor runs. That load sets it again when it
        /// finishes.
        /// </summary>
        public ManualResetEventSlim ret = new ManualResetEventSlim(true);
        /// <summary>
        /// The collections are created before IsCheckModel is set because its setter can read
        /// AlphaModelLstSource. alphaContext must also exist before InitializeData starts the API
        /// calls.
        /// </summary>
        public QuaberixAlphaQuantModel() {
            AlphaModelTVSource = new ObservableCollection<AlphaTreeItem>();
            AlphaModelLstSource = new ObservableCollection<AlphaStockPoolModel>();
            alphaContext = new AlphaContext();
            IsCheckModel = true;
            InitializeData();
        }

        /// <summary>
        /// ret is reset before LoadDataAsync starts. LoadDataAsync is async void and cannot be
        /// awaited, so ret is the only signal that loading has ended, and it must already read as
        /// unset when the first await returns control.
        /// </summary>
        private void InitializeData() {
            ret.Reset();
            LoadDataAsync();
        }

        /// <summary>
        /// Holds the PART_Grid template part once the first Loaded event finds it.
        /// </summary>
        private Grid grid;
        /// <summary>
        /// The handler is removed before it is added, so applying the template more than once still
        /// leaves a single Loaded subscription.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            this.Loaded -= QuaberixAlphaQuantModel_Loaded;
            this.Loaded += QuaberixAlphaQuantModel_Loaded;
        }

        /// <summary>
        /// The visual tree is searched only while grid is null, so later Loaded events skip the
        /// lookup.
        /// </summary>
        private void QuaberixAlphaQuantModel_Loaded(object sender, RoutedEventArgs e) {
            if (grid == null) {
                grid = VisualTreeOper.FindFirstVisualChild<Grid>(this, "PART_Grid");
                if (grid != null) {
                }
            }
        }

        /// <summary>
        /// Null is passed because both select handlers read the current selection themselves.
        /// </summary>
        private void OnMouseDoubleClick(object obj) {
            if (IsCheckModel) {
                OnSelectfactorCommand(null);
            } else {
                OnSelectpoolCommand(null);
            }
        }
        /// <summary>
        /// Last tree item reported by SelectedItemChanged. Add, edit, delete and select read it.
        /// OnRefreshCommand clears it, and DeleteFactor clears it when the tree becomes empty.
        /// </summary>
        AlphaTreeItem selectTreeItem;
        /// <summary>
        /// A null parameter is ignored, so the previous selection stays. The description changes
        /// only while the tree is active, so a tree click never replaces a pool's description.
        /// </summary>
        void OnSelectedItemChanged(object obj) {
            if (obj != null) {
                selectTreeItem = obj as AlphaTreeItem;
                if (IsCheckModel) {
                    SelectedDescription = selectTreeItem.Description;
                }
            }
        }


        /// <summary>
        /// The description changes only while the pool list is active, which mirrors the tree
        /// handler.
        /// </summary>
        void OnSelectedItemPoolChanged(object obj) {
            var selectTreeItem1 = obj as AlphaStockPoolModel;
            if (selectTreeItem1 != null) {
                if (!IsCheckModel) {
                    SelectedDescription = selectTreeItem1.Description;
                }
            }
        }

        void OnAddfactorCommand(object obj) {
            if (IsCheckModel) {
                AddFactor();
            } else {
                AddStockPool();
            }
        }

        /// <summary>
        /// The dialog gets a copy of the current pools and the context, and null as its third
        /// argument marks a new pool; EditStockPool passes the edited item in that place. After OK
        /// the pool is sent to the API first. It joins the list, with the server's Id, only when
        /// that call succeeds, so the list holds only pools the server accepted.
        /// </summary>
        private void AddStockPool() {
            var addUc = new AddStockPoolUC(AlphaModelLstSource.ToList(), alphaContext, null);
            var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "新建股票池", "", Visibility.Collapsed);
            if (dialog == true) {
                var data = new AlphaStockPoolModel();
                data.IsSelected = true;
                data.Name = addUc.tbStockName.Text;
                data.Description = StringFromRichTextBox(addUc.tbDescription);

                if (alphaContext.ApiService.Add(data.GetApiModelItem(), out ApiStockPool apiStock, out var messages)) {
                    data.ID = apiStock.Id;
                    AlphaModelLstSource.Add(data);
                    alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StockPoolUpdate);
                } else {
                    // The error box is queued on the dispatcher, so it appears after this command
                    // handler has returned.
                    Dispatcher.BeginInvoke(new Action(() => {
                        alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"添加股票池失败"}({messages.ErrorInfo})");
                    }));
                    return;
                }
            }
        }

        /// <summary>
        /// After OK, the new model is sent to the API and added at the top level of the tree in
        /// three cases: the tree is empty, nothing is selected, or the selected item is a top-level
        /// model. Example: with three top-level items and a top-level model selected, the path
        /// through the ParentItem check runs, and the model gets ModelId from the server and
        /// becomes the fourth top-level item.
        /// </summary>
        private void AddFactor() {
            if (this.AlphaModelTVSource.Count > 0) {
                var addUc = new AddModelUC(AlphaModelTVSource.ToList(), alphaContext, null);
                var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "新建模型", "", Visibility.Collapsed);
                if (dialog == true) {
                    var tdata = new AlphaTreeItem();
                    tdata.TreeItemName = addUc.tbModelName.Text;
                    tdata.Description = StringFromRichTextBox(addUc.tbDescription);
                    // With no selection the model goes to the top level and no folder is
                    // consulted.
                    if (selectTreeItem == null) {
                            if (alphaContext.ApiService.Add(tdata.GetApiModelItem(), out ApiStrategyModel apiStrategyModel, out var messages)) {
                                tdata.ID = apiStrategyModel.ModelId;
                                AlphaModelTVSource.Add(tdata);
                                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                            } else {
                                Dispatcher.BeginInvoke(new Action(() => {
                                    alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"添加策略模型失败"}({messages.ErrorInfo})");
                                }));
                            return;
                            }
                    } else {
                        if (selectTreeItem.IsFolder) {
                        } else {
                            if (selectTreeItem.ParentItem == null) {
                                    if (alphaContext.ApiService.Add(tdata.GetApiModelItem(), out ApiStrategyModel apiStrategyModel, out var messages)) {

                                        tdata.ID = apiStrategyModel.ModelId;
                                        AlphaModelTVSource.Add(tdata);
                                        alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                                    } else {
                                        Dispatcher.BeginInvoke(new Action(() => {
                                            alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"添加策略模型失败"}({messages.ErrorInfo})");
                                        }));
                                    return;
                                    }
                            }
                        }
                    }
                }
            } else {
                // An empty tree has nothing to place the model under, so the selection is not
                // checked here.
                var addUc = new AddModelUC(AlphaModelTVSource.ToList(), alphaContext, null);
                var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "新建模型", "", Visibility.Collapsed);
                if (dialog == true) {
                    var tdata = new AlphaTreeItem();
                    tdata.TreeItemName = addUc.tbModelName.Text;
                    tdata.Description = StringFromRichTextBox(addUc.tbDescription);

                        if (alphaContext.ApiService.Add(tdata.GetApiModelItem(), out ApiStrategyModel apiStrategyModel, out var messages)) {

                            tdata.ID = apiStrategyModel.ModelId;
                            AlphaModelTVSource.Add(tdata);
                            alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                        } else {
                            Dispatcher.BeginInvoke(new Action(() => {
                                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"策略模型添加"}({messages.ErrorInfo})");
                            }));
                        }
                }
            }
        }


        /// <summary>
        /// Reads the whole document as plain text. The result can end with the last paragraph's
        /// line break, which the edit methods trim before they refill a dialog.
        /// </summary>
        private string StringFromRichTextBox(RichTextBox rtb) {
            TextRange textRange = new TextRange(
                    // TextPointer to the start of content in the RichTextBox.
                    rtb.Document.ContentStart, 
                    //  TextPointer to the end of content in the RichTextBox.
                    rtb.Document.ContentEnd
                );

            //  The Text property on a TextRange object returns a string 
            //  representing the plain text content of the TextRange.
            return textRange.Text;
        }



        /// <summary>
        /// Folders are built and added only on the client, with no ApiService call, so they get no
        /// server ID. They always go to the top level whatever is selected. StrategyModelUpdate is
        /// still published so listeners see the change.
        /// </summary>
        void OnAddfolderCommand(object obj) {
            var addUc = new AddFolderUC();
            var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "新建文件夹", "", Visibility.Collapsed);
            if (dialog == true) {
                var data = new AlphaTreeItem();
                data.TreeItemName = addUc.tbFolderName.Text;
                data.Description = StringFromRichTextBox(addUc.tbDescription);
                data.IsFolder = true;
                AlphaModelTVSource.Add(data);
                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
            }
        }

        void OnEditCommand(object obj) {
            if (IsCheckModel) {
                EditFactor();
            } else {
                EditStockPool();
            }
        }

        /// <summary>
        /// Async void, so errors show as message boxes and not as a returned result. After OK, the
        /// server's current record is queried and only its Name and Desc are replaced before
        /// UpdateAsync. Fields the dialog does not show are therefore sent back as the server holds
        /// them. The local item changes only after the update succeeds.
        /// </summary>
        private async void EditStockPool() {
            var _selectItem = AlphaModelLstSource.FirstOrDefault(p => p.IsSelected);
            if (_selectItem == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
            }
            var addUc = new AddStockPoolUC(AlphaModelLstSource.ToList(), alphaContext, _selectItem);
            addUc.tbStockName.Text = _selectItem.Name;
            // AppendText works on the new dialog's empty RichTextBox, so the box holds the current
            // description without its trailing line break.
            addUc.tbDescription.AppendText(_selectItem.Description?.TrimEnd('\r', '\n'));
            var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "编辑股票池", "", Visibility.Collapsed);
            if (dialog == true) {
                // Item1 of the returned tuple is the success flag and Item2 is the fetched record.
                var resultStockAsync = await alphaContext.ApiService.QueryAsync<ApiStockPool>(_selectItem.GetApiModelItem(), new ApiStockPool(), out var messages);
                if (!resultStockAsync.Item1) {

                    alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"获取股票池信息失败"}({messages.ErrorInfo})");
                    return;
                }
                var apiStockPool = resultStockAsync.Item2;
                apiStockPool.Name = addUc.tbStockName.Text;
                apiStockPool.Desc = StringFromRichTextBox(addUc.tbDescription);
                var resultUpdateStockAsync = await alphaContext.ApiService.UpdateAsync(apiStockPool, new ApiStockPool(), out var messagesUpdate);
                if (resultUpdateStockAsync.Item1) {
                    _selectItem.Name = addUc.tbStockName.Text;
                    _selectItem.Description = StringFromRichTextBox(addUc.tbDescription);
                    alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StockPoolUpdate);
                    // IsCheckModel is checked again because the user may have switched lists while
                    // the calls were awaited.
                    if (!IsCheckModel) {
                        SelectedDescription = _selectItem.Description;
                    }
                } else {
                    System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                        alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"修改股票池失败"}({messagesUpdate.ErrorInfo})");
                    }));
                }
            }
        }

        /// <summary>
        /// Follows the same query, change, update order as EditStockPool, but for a non-folder tree
        /// selection. The local item takes its name and description from the record that was sent,
        /// not from the dialog directly.
        /// </summary>
        private async void EditFactor() {
            if (selectTreeItem == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
            }
            if (selectTreeItem.IsFolder) {
            } else {
                var addUc = new AddModelUC(AlphaModelTVSource.ToList(), alphaContext, selectTreeItem);
                addUc.tbModelName.Text = selectTreeItem.TreeItemName;
                addUc.tbDescription.AppendText(selectTreeItem.Description?.TrimEnd('\r', '\n'));
                var dialog = QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, "编辑模型", "", Visibility.Collapsed);
                if (dialog == true) {


                    // The selected model's API form identifies which server record is fetched.
                    var resultStrategyAsync = await alphaContext.ApiService.QueryAsync<ApiStrategyModel>(selectTreeItem.GetApiModelItem(), new ApiStrategyModel(), out var messages);
                    if (!resultStrategyAsync.Item1) {
                        alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "获取策略因子信息失败" + messages.ErrorInfo);
                        return;
                    }
                    var apiStrategyModel = resultStrategyAsync.Item2;
                    apiStrategyModel.ModelName = addUc.tbModelName.Text;
                    apiStrategyModel.ModelDesc = StringFromRichTextBox(addUc.tbDescription);
                    var resultUpdateStrategyAsync = await alphaContext.ApiService.UpdateAsync(apiStrategyModel, new ApiStrategyModel(), out var messagesUpdate);
                    if (resultUpdateStrategyAsync.Item1) {
                        selectTreeItem.TreeItemName = apiStrategyModel.ModelName;
                        selectTreeItem.Description = apiStrategyModel.ModelDesc;
                        alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                        // As in EditStockPool, the description is shown only if the tree is still
                        // the active list after the awaits.
                        if (IsCheckModel) {
                            SelectedDescription = selectTreeItem.Description;
                        }
                    } else {
                        System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                            alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"修改策略模型失败"}({messagesUpdate.ErrorInfo})");
                        }));
                    }
                    
                }
            }
        }

        void OnDeleteCommand(object obj) {
            if (IsCheckModel) {
                DeleteFactor();
            } else {
                DeleteStockPool();
            }
        }

        /// <summary>
        /// Asks for OK or Cancel in a box owned by AlphaStatic.MainWindow. The pool to remove is
        /// looked up again by ID, so the first pool with that ID is the one deleted. After a
        /// successful server delete, the first remaining pool is marked selected. Example: with
        /// pools A, B and C and B deleted, A becomes selected. If the list is now empty, nothing is
        /// marked.
        /// </summary>
        private void DeleteStockPool() {
            var _selectItem = AlphaModelLstSource.FirstOrDefault(p => p.IsSelected);
            if (_selectItem == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
            } else {
                var dialog = alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请确认删除对应项", AlphaStatic.MainWindow, MessageBoxButton.OKCancel);
                if (dialog == true) {
                    var t = AlphaModelLstSource.FirstOrDefault(p => p.ID == _selectItem.ID);
                    if (t != null) {
                        if (alphaContext.ApiService.Delete(t.GetApiModelItem(), out ApiStockPool apiStockPool, out var messages)) {
                            AlphaModelLstSource.Remove(t);

                            alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StockPoolUpdate);

                            if (AlphaModelLstSource.Count > 0) {
                                AlphaModelLstSource.First().IsSelected = true;
                            }
                        } else {
                            System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"删除股票池失败"}({messages.ErrorInfo})");
                            }));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, a non-folder selection is first looked up by ID among top-level
        /// items. If found, it is deleted on the server and removed, and the first remaining
        /// top-level item is selected. If it is not top-level, the else branch deletes it from its
        /// parent's Children.
        /// </summary>
        private void DeleteFactor() {
            if (selectTreeItem == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
            } else {
                var dialog = alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提示", "请确认删除对应项", AlphaStatic.MainWindow, MessageBoxButton.OKCancel);
                if (dialog == true) {
                    if (selectTreeItem.IsFolder) {
                    } else {
                        var t = AlphaModelTVSource.FirstOrDefault(p => p.ID == selectTreeItem.ID);
                        if (t != null) {
                            if (alphaContext.ApiService.Delete(t.GetApiModelItem(), out ApiStrategyModel apiStrategyModel, out var messages)) {

                                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                                AlphaModelTVSource.Remove(t);
                                if (AlphaModelTVSource.Count > 0) {
                                // The first top-level item becomes the new selection. When the
                                // tree becomes empty, the selection is cleared.
                                selectTreeItem = AlphaModelTVSource.First();
                                    selectTreeItem.IsSelected = true;
                                } else {
                                    selectTreeItem = null;
                                }
                            } else {
                                System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                                    alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"删除策略模型失败"}({messages.ErrorInfo})");
                                }));
                            }
                        } else {
                            var id = selectTreeItem.ID;
                            // A nested model is not in the top-level collection, so it is searched
                            // among its parent's children. Without a parent, t1 is null and
                            // nothing is deleted.
                            var t1 = selectTreeItem.ParentItem?.Children.FirstOrDefault(p => p.ID == selectTreeItem.ID);
                            if (t1 != null) {
                                if (alphaContext.ApiService.Delete(t1.GetApiModelItem(), out ApiStrategyModel apiStrategyModel, out var messages)) {
                                    alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                                    selectTreeItem.ParentItem.Children.Remove(t1);
                                } else {
                                    System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                                        alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"删除策略模型失败"}({messages.ErrorInfo})");
                                    }));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs a selected model, not a folder. The strategy dialog's view model loads data for
        /// the model's ID, and the dialog opens, titled with the model name, only when that load
        /// reports success.
        /// </summary>
        async void OnSelectfactorCommand(object obj) {
            if (selectTreeItem == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
            }
            if (selectTreeItem.IsFolder) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择模型项");
                return;
            }
            var addUc = new AddStrategyUC();
            var data = await addUc.vm.LoadData(selectTreeItem.ID.ToString(), addUc,this);
            if (data) {
                QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, $"{selectTreeItem.TreeItemName}", "策略模型", Visibility.Visible);
            } else {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", "获取因子列表失败");
            }
        }

        /// <summary>
        /// Needs a selected pool. The stock dialog loads the pool's contents by ID and opens,
        /// titled with the pool name, only if the load succeeds.
        /// </summary>
        async void OnSelectpoolCommand(object obj) {
            var stockpool = AlphaModelLstSource.FirstOrDefault(p => p.IsSelected);
             if (stockpool == null) {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
             }

            var addUc = new SelectStockUC();
            var data =  await addUc.vm.LoadData(stockpool.ID.ToString(), addUc);
            if (data) {
                QUABERIX.Component.Alpha.Common.Helper.WindowHelper.ShowDialog(alphaContext.Window, addUc, stockpool.Name, "股票池", Visibility.Visible);
            } else {
                alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", "获取股票池失败");
            }
        }
        
        /// <summary>
        /// Runs two queries one after the other, models first and then pools, and appends the
        /// results to the collections without clearing them; callers clear first. Each query's
        /// error box depends on its ErrorNo, separately from the success flag. ret is set only
        /// after both queries have been handled.
        /// </summary>
        private async void LoadDataAsync() {

            
            var resultStrategy = await alphaContext.ApiService.QueryAsync<ApiStrategyModel>(new ApiStrategyModel(), new List<ApiStrategyModel>(), out var message);
            if (resultStrategy.Item1) {
                var apiModels = resultStrategy.Item2;
                if (apiModels != null && apiModels.Count() > 0) {
                    // The helper turns the returned API models into tree items, and each is
                    // appended to the tree source.
                    var treeItems = AlphaTreeItemHelper.ConvertToList(apiModels.ToList());
                    foreach (var item in treeItems) {
                        AlphaModelTVSource.Add(item);
                    }
                }
            }

            // Any ErrorNo other than "0" produces an error box, even when some items were loaded.
            if (message.ErrorNo != "0") {
                System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                    alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"获取策略模型列表失败"}({message.ErrorInfo.ToString()})");
                }));
            }

            var resultPool = await alphaContext.ApiService.QueryAsync<ApiStockPool>(new ApiStockPool(), new List<ApiStockPool>(), out var messages);
            if (resultPool.Item1) {
                var stocks = resultPool.Item2;
                if (stocks != null && stocks.Count() > 0) {
                    foreach (var item in stocks) {
                        // Each API pool is converted into its list model before it is added.
                        AlphaModelLstSource.Add(item.GetModelItem());
                    }
                }
            }
            if (messages.ErrorNo != "0") {
                System.Windows.Application.Current.Dispatcher?.BeginInvoke(new Action(() => {
                    alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", $"{"获取股票池列表失败"}({messages.ErrorInfo.ToString()})");
                }));
            }

            // Signals that loading has ended, which lets OnRefreshCommand run again.
            ret.Set();
        }

        /// <summary>
        /// Ignored while a load is running, so two loads can never append into the same collections
        /// and duplicate items. Example: a second click before the first reload ends finds ret
        /// unset and does nothing. The selection is cleared because its item is removed from the
        /// tree. LoadDataAsync returns at its first await, so the three events are published before
        /// the new data arrives.
        /// </summary>
        void OnRefreshCommand(object obj) {

            if (ret.IsSet) {
                ret.Reset();
                selectTreeItem = null;
                AlphaModelTVSource.Clear();
                AlphaModelLstSource.Clear();
                LoadDataAsync();
                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StrategyModelUpdate);
                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.StockPoolUpdate);

                alphaContext.EventAggregatorService.GetEvent<Common.EventAggregatorService.Event.ProviderEvent<QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType>>().Publish(QUABERIX.Component.Alpha.Common.Enums.EventAggregateUpdateType.Refresh);


            }
        }
    }
}
