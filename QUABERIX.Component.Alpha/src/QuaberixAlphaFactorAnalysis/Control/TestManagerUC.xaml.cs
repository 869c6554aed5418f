/*
 * Backs a dialog for managing saved factor-analysis test runs, kept as two lists: history and
 * favorites. The constructor keeps the caller's model collections as caches and projects each into
 * TestMgrMode rows for display, and the checked state of `test` decides which list the select-all
 * and rename handlers work on. Renames and deletions go to FactorAnalysisService first, and cached
 * models and rows change only for items the service reports as updated or deleted. Enter, Escape
 * and the two buttons close the Window held in a button's CommandParameter, setting DialogResult
 * to true or false.
 */
using TORREBEX.WPF.Controls;
using QUABERIX.Common.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using QUABERIX.Core;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Control
{
    /// <summary>
    /// TestManagerUC.xaml 的交互逻辑
    /// </summary>
    public partial class TestManagerUC : UserControl
    {
        /// <summary>
        /// Supplies the message box and FactorAnalysisService used by every rename and delete
        /// handler.
        /// </summary>
        private FactorAnalysisContext _alphaContext = null;
        /// <summary>
        /// These caches are the same collection instances the caller passed in, or new empty ones
        /// when null was passed, so removals and renames made here are visible to the caller.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel> _historycaChe;
        private System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel> _favoritescaChe;
        /// <summary>
        /// Display rows for the history list, matched back to _historycaChe by ID; each row carries
        /// its own IsChecked and OldName edit state.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<TestMgrMode> HistoryTestModelSource { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<TestMgrMode> FavoritesTestModelSource { get; set; }

        /// <summary>
        /// A null list becomes an empty collection, so the projections below and the later cache
        /// lookups never see null.
        /// </summary>
        public TestManagerUC(System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel> history, System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel> favoritesList, FactorAnalysisContext alphaContext)
        {
            this.InitializeComponent();
            if (history == null) history = new System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel>();
            this._historycaChe = history;
            if (favoritesList == null) favoritesList = new System.Collections.ObjectModel.ObservableCollection<FactorAnalysisTestModel>();
            this._favoritescaChe = favoritesList;
            // Rows are copied once here, each starting unchecked with OldName equal to Name; that
            // OldName is the baseline the rename handlers compare against and roll back to.
            this.HistoryTestModelSource = new System.Collections.ObjectModel.ObservableCollection<TestMgrMode>(
                history.Select(s => new TestMgrMode()
                {
                    IsFavorites = s.IsFavorites,
                    ID = s.Id,
                    EndTime = s.EndTime,
                    StartTime = s.StartTime,
                    RunTime = s.RunTime,
                    IsChecked = false,
                    Name = s.Name,
                    OldName = s.Name
                }));
            this.FavoritesTestModelSource = new System.Collections.ObjectModel.ObservableCollection<TestMgrMode>(
                favoritesList.Select(s => new TestMgrMode()
                {
                    IsFavorites = s.IsFavorites,
                    ID = s.Id,
                    EndTime = s.EndTime,
                    StartTime = s.StartTime,
                    RunTime = s.RunTime,
                    IsChecked = false,
                    Name = s.Name,
                    OldName = s.Name
                }));
            this._alphaContext = alphaContext;
            // Hooks Enter and Escape at the control level so the dialog can be confirmed or
            // cancelled from the keyboard.
            this.KeyDown += new KeyEventHandler(AlphaWindows_KeyDown);
        }

        /// <summary>
        /// Both keys go through btnOk, whose CommandParameter must hold the hosting Window; if it
        /// is unset the key is ignored. Escape uses the same button's parameter but closes with a
        /// false result.
        /// </summary>
        private void AlphaWindows_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var btn = this.btnOk;
                if (btn == null || btn.CommandParameter == null) return;
                this.ClickOk(btn);
            }
            if (e.Key == Key.Escape)
            {
                var btn = this.btnOk;
                if (btn == null || btn.CommandParameter == null) return;
                this.ClickCancel(btn);
            }
        }

        /// <summary>
        /// Sets DialogResult to false before closing, so code that opened the window with
        /// ShowDialog sees a cancel.
        /// </summary>
        private void ClickCancel(HsButton btn)
        {
            var win = btn.CommandParameter as Window;
            win.DialogResult = false;
            win.Close();
        }

        /// <summary>
        /// Sets DialogResult to true before closing, so code that opened the window with ShowDialog
        /// sees a confirmation.
        /// </summary>
        private void ClickOk(HsButton btn)
        {
            var win = btn.CommandParameter as Window;
            win.DialogResult = true;
            win.Close();
        }

        /// <summary>
        /// OK button handler; it does nothing unless the sender is an HsButton whose
        /// CommandParameter is set.
        /// </summary>
        private void HsButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as HsButton;
            if (btn == null || btn.CommandParameter == null) return;
            this.ClickOk(btn);
        }



        /// <summary>
        /// Cancel button handler, with the same guard as the OK handler.
        /// </summary>
        private void HsButton_Click_1(object sender, RoutedEventArgs e)
        {
            var btn = sender as HsButton;
            if (btn == null || btn.CommandParameter == null) return;
            this.ClickCancel(btn);
        }

        /// <summary>
        /// Select-all handler: it copies the current all-checked value onto every row of the active
        /// list, IsHistoryAllChecked for history and IsAllChecked for favorites. While
        /// HsCheckBox_Click has _checkedFlag raised, it returns at once, so clearing the
        /// all-checked value after one row is unchecked does not also uncheck every other row.
        /// </summary>
        private void Allcb_Checked(object sender, RoutedEventArgs e)
        {
            if (this._checkedFlag) return;
            if (this.test.IsChecked == true)
            {
                foreach (var item in this.HistoryTestModelSource)
                {
                    item.IsChecked = IsHistoryAllChecked;
                }
            }
            else
            {
                foreach (var item in this.FavoritesTestModelSource)
                {
                    item.IsChecked = IsAllChecked;
                }
            }
        }




        /// <summary>
        /// Row checkbox handler that keeps the all-checked value of the active list in step with
        /// the rows: checking the last unchecked row sets it true, and unchecking any row sets it
        /// false.
        /// </summary>
        private void HsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            var chkBox = (CheckBox)sender;
            if (chkBox == null) return;

            if (this.test.IsChecked == true)
            {
                // One dispatcher callback is queued per row, and each one rechecks the whole list
                // on the UI thread, so the outcome is the same as a single check.
                this.HistoryTestModelSource.AsParallel().ForAll(item =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (chkBox.IsChecked.Value)
                        {
                            if (this.HistoryTestModelSource.All(p => p.IsChecked))
                            {
                                this.IsHistoryAllChecked = true;
                            }
                        }
                        else
                        {
                            // Example: with three history rows all checked, unchecking one makes
                            // Any true, so IsHistoryAllChecked becomes false while the other two
                            // rows stay checked.
                            if (this.HistoryTestModelSource.Any(p => !p.IsChecked))
                            {
                                // The flag is raised only around this assignment, so any
                                // Allcb_Checked call it triggers leaves the rows alone.
                                this._checkedFlag = true;
                                this.IsHistoryAllChecked = false;
                                this._checkedFlag = false;
                            }
                        }
                    }));
                });
            }
            else
            {
                this.FavoritesTestModelSource.AsParallel().ForAll(item =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (chkBox.IsChecked.Value)
                        {
                            if (this.FavoritesTestModelSource.All(p => p.IsChecked))
                            {
                                this.IsAllChecked = true;
                            }
                        }
                        else
                        {
                            if (this.FavoritesTestModelSource.Any(p => !p.IsChecked))
                            {
                                this._checkedFlag = true;
                                this.IsAllChecked = false;
                                this._checkedFlag = false;
                            }
                        }
                    }));
                });
            }
        }

        /// <summary>
        /// 设置或取消收藏和修改名称按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void QuaberixSvgButton_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as QuaberixSvgButton;
            if (btn == null) return;
            var grd = btn.TryFindParent<Grid>();
            if (grd == null) return;
            // The edit button sets the enclosing Grid's Tag to false to mark the row as being
            // edited; the save paths below set it back to true.
            if (btn.Source == "edit")
            {
                grd.Tag = false;
            }
            else
            {
                // Save path. It validates the edited name, asks for confirmation, then sends the
                // rename to the service for the list that is active.
                var testModel = btn.DataContext as TestMgrMode;
                if (this.test == null || testModel == null) return;
                // Trimming before the checks means "abc " is treated as equal to an old name
                // "abc", and a name of only spaces counts as empty.
                testModel.Name = testModel.Name.Trim();
                // An empty name is refused and the old name restored, but Tag stays false, so the
                // row stays in edit mode.
                if (string.IsNullOrEmpty(testModel.Name))
                {
                    _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", "名称不能为空！");
                    testModel.Name = testModel.OldName;
                    return;
                }
                // Nothing changed, so the row simply leaves edit mode without calling the service.
                if (testModel.Name == testModel.OldName)
                {
                    grd.Tag = true;
                    return;
                }
                var result = this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提问", "请确认是否需要修改名称？", MainWindow: Window.GetWindow(this), MessageBoxButton: MessageBoxButton.OKCancel);
                // On cancel the displayed name is rolled back and the row leaves edit mode.
                if (result == false)
                {
                    testModel.Name = testModel.OldName;
                    grd.Tag = true;
                    return;
                }
                if (this.test.IsChecked == true)
                {
                    // The row is matched to its cached model by ID; if no model matches, the
                    // handler stops and the row stays in edit mode.
                    var model = this._historycaChe?.FirstOrDefault(c => c.Id == testModel.ID);
                    if (model == null) return;
                    // The new name is sent on a clone, so the cached model keeps its old name if
                    // the service reports an error.
                    var copyModel = ObjectHelper.ClonePropertyInfo(model);
                    copyModel.Name = testModel.Name;
                    var updateResult = await this._alphaContext.FactorAnalysisService.UpdateHistoryTest(copyModel);
                    if (!updateResult.HasError)
                    {
                        // Only after a successful update do the cached model, the row's OldName
                        // and the edit flag take the new name.
                        model.Name = testModel.Name;
                        model.OldName = model.Name;
                        testModel.OldName = testModel.Name;
                        grd.Tag = true;
                    }
                    else
                    {
                        // On failure the row keeps the edited text and stays in edit mode, so the
                        // user can retry or change it.
                        this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", updateResult.ErrorInfo);
                    }
                }
                else
                {
                    var model = this._favoritescaChe.FirstOrDefault(c => c.Id == testModel.ID);
                    if (model == null) return;
                    var copyModel = ObjectHelper.ClonePropertyInfo(model);
                    copyModel.Name = testModel.Name;
                    var updateResult = await this._alphaContext.FactorAnalysisService.UpdateFavoritesTest(copyModel);
                    if (!updateResult.HasError)
                    {
                        model.Name = testModel.Name;
                        model.OldName = model.Name;
                        testModel.OldName = testModel.Name;
                        grd.Tag = true;
                    }
                    else
                    {
                        this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", updateResult.ErrorInfo);
                    }
                }
            }
        }
        /// <summary>
        /// 名称修改失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void TbName_LostFocus(object sender, RoutedEventArgs e)
        {
            // Focus-loss variant of the save path. It finds the row's Grid and then the child Grid
            // named "editGrd", whose Tag marks edit mode.
            var textBox = sender as TextBox;
            if (textBox == null) return;
            var grd = textBox.TryFindParent<Grid>();
            if (grd == null) return;
            var grd2 = grd.FindFirstVisualChild<Grid>("editGrd");
            if (grd2 == null) return;
            // Tag is set to true before any check, so the row leaves edit mode whenever the box
            // loses focus, whatever happens below.
            grd2.Tag = true;
            var testModel = textBox.DataContext as TestMgrMode;
            if (this.test == null || testModel == null) return;
            // Here Name may be null; the null-conditional trim then gives null, which the empty
            // check below catches.
            testModel.Name = testModel.Name?.Trim();
            if (string.IsNullOrEmpty(testModel.Name))
            {
                _alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", "名称不能为空！");
                testModel.Name = testModel.OldName;
                return;
            }
            // An unchanged name needs no confirmation and no service call.
            if (testModel.Name == testModel.OldName) return;
            var result = this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提问", "请确认是否需要修改名称？", MainWindow: Window.GetWindow(this), MessageBoxButton: MessageBoxButton.OKCancel);
            if (result == false)
            {
                testModel.Name = testModel.OldName;
                grd2.Tag = true;
                return;
            }
            // Declared outside the branches so one error block below can serve both lists; each
            // branch either assigns it or returns first.
            Common.Result<bool> updateResult;
            if (this.test.IsChecked == true)
            {
                var model = this._historycaChe?.FirstOrDefault(c => c.Id == testModel.ID);
                if (model == null) return;
                var copyModel = ObjectHelper.ClonePropertyInfo(model);
                copyModel.Name = testModel.Name;
                // As in the button handler, a clone carries the new name, and the cached model is
                // renamed only when the update succeeds.
                updateResult = await this._alphaContext.FactorAnalysisService.UpdateHistoryTest(copyModel);
                if (!updateResult.HasError)
                {
                    model.Name = testModel.Name;
                    testModel.OldName = testModel.Name;
                }

            }
            else
            {
                var model = _favoritescaChe.FirstOrDefault(c => c.Id == testModel.ID);
                if (model == null) return;
                var copyModel = ObjectHelper.ClonePropertyInfo(model);
                copyModel.Name = testModel.Name;
                updateResult = await this._alphaContext.FactorAnalysisService.UpdateFavoritesTest(copyModel);
                if (!updateResult.HasError)
                {
                    model.Name = testModel.Name;
                    testModel.OldName = testModel.Name;
                }

            }
            // Unlike the button handler, a failed update here rolls the displayed name back to
            // OldName.
            if (updateResult.HasError)
            {
                this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", updateResult.ErrorInfo);
                testModel.Name = testModel.OldName;
                grd2.Tag = true;
            }
        }
        /// <summary>
        /// 删除收藏记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Delete_Click(object sender, RoutedEventArgs e)
        {
            //先取出需要删除的记录
            var delete = this.FavoritesTestModelSource.Where(c => c.IsChecked);
            // `delete` is a deferred query over the favorites rows, so Count() and the later
            // Select each run it again against the current check states.
            if (!(delete != null && delete.Count() > 0))
            {
                this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
            }
            //确认是否删除
            var result = this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请确认删除对应项", MainWindow: AlphaStatic.MainWindow, MessageBoxButton: MessageBoxButton.OKCancel);
            // This confirmation is owned by AlphaStatic.MainWindow, while the other prompts are
            // owned by the window that hosts this control.
            if (result != true) return;
            //删除记录
            if (this.test.IsChecked == false)
            {
                // Deletion runs only when `test` is unchecked; otherwise nothing happens after the
                // confirmation. The request carries only the Name and Id of each checked row.
                var deleteResult = await this._alphaContext.FactorAnalysisService.DeleteFavoritesTest(delete.Select((TestMgrMode s) => new FactorAnalysisTestModel() { Name = s.Name, Id = s.ID }).ToList());
                // A transport-level error shows ErrorInfo, and no rows or cached models are
                // removed.
                if (deleteResult.HasError)
                {
                    this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", deleteResult.ErrorInfo);
                }
                else
                {
                    //处理服务器返回报文
                    if (deleteResult.Data.Failed != null && deleteResult.Data.Failed.Count > 0)
                    {
                        // Example: if items named A and B fail, the message reads "【A】", a line
                        // break, "【B】", then the failure notice on its own line.
                        string errorInfo = string.Join("\r\n", deleteResult.Data.Failed.Select(s => "【" + s.Name + "】"));
                        this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", errorInfo + "\r\n 删除失败！");
                    }
                    //处理成功部分remove掉
                    var count = deleteResult.Data.Success.Count();
                    // Each entry the service reports as deleted is removed by Id from both the
                    // rows and the cache. Any history entry with the same Id has IsFavorites
                    // cleared, so history no longer shows it as a favorite.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        var model = deleteResult.Data.Success[i];
                        this.FavoritesTestModelSource.Remove(this.FavoritesTestModelSource.First(c => c.ID == model.Id));
                        this._favoritescaChe.Remove(this._favoritescaChe.First(c => c.Id == model.Id));
                        var his = this._historycaChe.FirstOrDefault(c => c.Id == model.Id);
                        if (his != null)
                            his.IsFavorites = false;
                    }
                }
            }
        }

        #region 全选
        /// <summary>
        /// Select-all state for the history list. HsCheckBox_Click writes it and Allcb_Checked
        /// reads it, and as a dependency property it can be bound.
        /// </summary>
        public bool IsHistoryAllChecked
        {
            get { return (bool)GetValue(IsHistoryAllCheckedProperty); }
            set { SetValue(IsHistoryAllCheckedProperty, value); }
        }
        public static readonly DependencyProperty IsHistoryAllCheckedProperty =
            DependencyProperty.Register("IsHistoryAllChecked", typeof(bool), typeof(TestManagerUC), new PropertyMetadata(false));

        /// <summary>
        /// Select-all state for the favorites list; it is used the same way as IsHistoryAllChecked.
        /// </summary>
        public bool IsAllChecked
        {
            get { return (bool)GetValue(IsAllCheckedProperty); }
            set { SetValue(IsAllCheckedProperty, value); }
        }
        public static readonly DependencyProperty IsAllCheckedProperty =
            DependencyProperty.Register("IsAllChecked", typeof(bool), typeof(TestManagerUC), new PropertyMetadata(false));


        private bool _isFavorites = false;
        /// <summary>
        /// Raised only while HsCheckBox_Click clears an all-checked value, so that Allcb_Checked
        /// leaves the rows alone during that change.
        /// </summary>
        private bool _checkedFlag = false;

        /// <summary>
        /// Deletes the checked history rows. Unlike Delete_Click it does not read `test`, so it
        /// always acts on the history list.
        /// </summary>
        private async void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // An empty history list returns without any message, before the selection is checked.
            if (this.HistoryTestModelSource == null || !(this.HistoryTestModelSource.Count > 0)) return;
            //先取出需要删除的记录
            var delete = this.HistoryTestModelSource.Where(c => c.IsChecked);
            if (!(delete != null && delete.Count() > 0))
            {
                this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Info, "提示", "请选择对应项");
                return;
            }
            //确认是否删除
            var result = this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Warn, "提示", "请确认删除对应项", MainWindow: Window.GetWindow(this), MessageBoxButton: MessageBoxButton.OKCancel);
            if (result == false) return;
            //删除记录
            var deleteResult = await this._alphaContext.FactorAnalysisService.DeleteHistoryTest(delete.Select(s => new FactorAnalysisTestModel() { Name = s.Name, Id = s.ID }).ToList());
            // A transport-level error leaves every row and cached model in place.
            if (deleteResult.HasError)
            {
                this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", deleteResult.ErrorInfo);
            }
            else
            {
                //处理服务器返回报文
                if (deleteResult.Data.Failed != null && deleteResult.Data.Failed.Count > 0)
                {
                    string errorInfo = string.Join("\r\n", deleteResult.Data.Failed.Select(s => "【" + s.Name + "】"));
                    this._alphaContext.MessageBox.Show(Common.MessageBox.AlphaMessageType.Error, "错误", errorInfo + "\r\n 删除失败！");
                }
                //处理成功部分remove掉
                var count = deleteResult.Data.Success.Count();
                // Rows the service reports as deleted are removed from the history rows and from
                // _historycaChe; the favorites lists are not touched here.
                for (int i = count - 1; i >= 0; i--)
                {
                    var model = deleteResult.Data.Success[i];
                    this.HistoryTestModelSource.Remove(this.HistoryTestModelSource.First(c => c.ID == model.Id));
                    this._historycaChe.Remove(this._historycaChe.First(c => c.Id == model.Id));
                }
            }
        }
        #endregion
    }
}
