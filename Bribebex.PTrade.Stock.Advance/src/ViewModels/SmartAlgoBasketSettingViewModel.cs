/*
 * Edits the baskets used for algorithmic trading. Each AlgoBasketInfo maps in BasketDictionary to
 * its list of components, while BasketInfo and BasketComponentInfos hold the selected basket and
 * an editable copy of its list. OnOpened builds the buy/sell options first and then loads the
 * saved baskets for the user's fund account, re-linking every component to those options. Baskets
 * can be added, renamed, deleted, selected, or imported from CSV files that ImportCSVFile parses.
 * Edits go into the working copy and are copied back to the dictionary when another basket is
 * selected, a basket is added, or Save runs; Save and Cancel set DialogResult and close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class SmartAlgoBasketSettingViewModel : Plugin
    {
        /// <summary>
        /// Null until OnSave sets it to true or OnCancel sets it to false, just before the dialog
        /// closes.
        /// </summary>
        public bool? DialogResult { get; set; }

        /// <summary>
        /// 焦点定位到BasketInfos的该下标
        /// </summary>
        public int FocusIndex
        {
            // Written by AddBasketInfo and OnImportBasket after they add or replace a basket, so
            // the view can move focus to that row; nothing in this class reads it back.
            get { return GetValue(() => FocusIndex); }
            set { SetValue(() => FocusIndex, value); }
        }

        /// <summary>
        /// Master store mapping each basket to its component list. The lists stored here are
        /// separate List objects from BasketComponentInfos, which is always rebuilt as a new
        /// collection from them, so adding or removing rows in the grid reaches this store only
        /// when the working list is copied back.
        /// </summary>
        public Dictionary<AlgoBasketInfo, List<SmartAlgoBasketComponentInfo>> BasketDictionary { get; set; }

        /// <summary>
        /// Keys of BasketDictionary in display order for the left list; add, delete and import
        /// change both together.
        /// </summary>
        public ObservableCollection<AlgoBasketInfo> BasketInfos
        {
            get { return GetValue(() => BasketInfos); }
            set { SetValue(() => BasketInfos, value); }
        }

        /// <summary>
        /// The selected basket, or null when there is none; its entry in BasketDictionary can lag
        /// behind BasketComponentInfos until the working list is copied back.
        /// </summary>
        public AlgoBasketInfo BasketInfo
        {
            get { return GetValue(() => BasketInfo); }
            set { SetValue(() => BasketInfo, value); }
        }

        /// <summary>
        /// Working copy of the selected basket's components; switching baskets replaces the whole
        /// collection. The items themselves are shared references, so a change to an item's fields
        /// shows in the stored list at once, but added or removed rows do not.
        /// </summary>
        public ObservableCollection<SmartAlgoBasketComponentInfo> BasketComponentInfos
        {
            get { return GetValue(() => BasketComponentInfos); }
            set { SetValue(() => BasketComponentInfos, value); }
        }

        public bool IsAllSelect
        {
            // Bound to the select-all state; OnAllSelectBasketItem copies it to every row and
            // OnDeleteBasketItem resets it to false.
            get { return GetValue(() => IsAllSelect); }
            set { SetValue(() => IsAllSelect, value); }
        }

        public string Text
        {
            get { return GetValue(() => Text); }
            set
            {
                // Passes a callback to SetValue that calls CancelSelectedStock whenever the new
                // text is null or empty.
                SetValue(() => Text, value, () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.CancelSelectedStock();
                    }
                });
            }
        }

        public QUABERIX.Common.Models.QuoteSnapshot SelectedStock
        {
            // Stock chosen in the code search; StockCodeSelected and GetExchType read its
            // ProdCode, Name and Mic.
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        public ObservableCollection<SmartAlgoEntrustBs> BasketEntrustBsInfos
        {
            // The two buy/sell options built by InitializeEntrustData; components are pointed at
            // these same instances when added, loaded or imported.
            get { return GetValue(() => BasketEntrustBsInfos); }
            set { SetValue(() => BasketEntrustBsInfos, value); }
        }

        #region 构造函数

        public SmartAlgoBasketSettingViewModel()
        {
            // Empty collections give bindings and InitializeDictData a target before OnOpened
            // runs; BasketEntrustBsInfos stays null until InitializeEntrustData fills it.
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            BasketDictionary = new Dictionary<AlgoBasketInfo, List<SmartAlgoBasketComponentInfo>>();
            BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>();
       
        }

        #endregion

        public override void OnOpened()
        {
            // Runs when the view opens; InitializeData fills the buy/sell options before loading
            // baskets, because loading re-links components to those options.
            InitializeData();
        }

        #region 命令

        public DelegateCommand<string> RightSelectedBasketCommand
        {
            // Each command getter returns a new DelegateCommand on every read, wrapping the
            // matching handler below.
            get { return new DelegateCommand<string>(OnRightSelectedBasket); }
        }

        public DelegateCommand<AlgoBasketInfo> SelectedBasketCommand
        {
            get { return new DelegateCommand<AlgoBasketInfo>(OnSelectedBasket); }
        }

        public DelegateCommand StockCodeTextChangedCommand
        {
            get { return new DelegateCommand(StockCodeTextChanged); }
        }

        public DelegateCommand StockCodeSelectedCommand
        {
            get { return new DelegateCommand(StockCodeSelected); }
        }

        public DelegateCommand AddBasketCommand
        {
            get { return new DelegateCommand(OnAddBasket); }
        }

        public DelegateCommand RenameBasketInfoCommand
        {
            get { return new DelegateCommand(OnRenameBasketInfo); }
        }

        public DelegateCommand ReImportBasketCommand
        {
            get { return new DelegateCommand(OnReImportBasket); }
        }

        public DelegateCommand DeleteBasketCommand
        {
            get { return new DelegateCommand(OnDeleteBasket); }
        }

        public DelegateCommand ImportBasketCommand
        {
            get { return new DelegateCommand(OnImportBasket); }
        }

        public DelegateCommand AllSelectBasketItemCommand
        {
            get { return new DelegateCommand(OnAllSelectBasketItem); }
        }

        public DelegateCommand DeleteBasketItemCommand
        {
            get { return new DelegateCommand(OnDeleteBasketItem); }
        }

        public DelegateCommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }

        public DelegateCommand SaveCommand
        {
            get { return new DelegateCommand(OnSave); }
        }

        public DelegateCommand ExportTemplteCommand
        {
            get { return new DelegateCommand(OnExportTemplte); }
        }

        #endregion

        #region 命令委托

        public void OnRightSelectedBasket(string BasketName)
        {
            // Finds the first basket whose name equals the argument (String.Equals, so
            // case-sensitive), marks it selected and switches to it through OnSelectedBasket; no
            // match changes nothing.
            foreach (var basket in BasketInfos)
            {
                if (basket.BasketName.Equals(BasketName))
                {
                    basket.IsSelect = true;
                    OnSelectedBasket(basket);
                    return;
                }
            }
        }


        /// <summary>
        /// 清空股票
        /// </summary>
        private void StockCodeTextChanged()
        {
            // Clears the choice when no stock is chosen or the typed text no longer equals its
            // code, for example text "60051" against ProdCode "600519".
            if (SelectedStock == null || Text != SelectedStock.ProdCode)
            {
                CancelSelectedStock();
            }
        }

        /// <summary>
        /// 添加 股票
        /// </summary>
        private void StockCodeSelected()
        {
            // Adds the chosen stock as a new row of the working list. A basket must be selected,
            // the market string from GetExchType must pass the company's code check, and the same
            // code and market pair must not already be in the list.
            if (BasketInfo == null)
            {
                MessageBox.Error("您还没选择一个篮子！", "提示");
                return;
            }
            string selectCodeExchangeType = GetExchType(SelectedStock);
            if (!CompanyService.Instance.GetCompany(SecuUser).IsVaildToolCode(selectCodeExchangeType))
            {
                MessageBox.Error("股票编码错误！", "提示");
                return;
            }

            if (BasketComponentInfos.Any(b => b.ComponentCode == SelectedStock.ProdCode &&
                                              b.ComponentMarket == selectCodeExchangeType))
            {
                MessageBox.Error("当前篮子中的股票已存在！", "提示");
                return;
            }

            var basketcomponentInfo = new SmartAlgoBasketComponentInfo();
            basketcomponentInfo.IsChecked = false;
            basketcomponentInfo.ComponentCode = SelectedStock.ProdCode;
            basketcomponentInfo.ComponentName = SelectedStock.Name;
            basketcomponentInfo.ComponentMarket = selectCodeExchangeType;
            basketcomponentInfo.EntrustAmount = 0;
            // Index 0 is the buy option built by InitializeEntrustData, so hand-added rows default
            // to buy with an amount of 0.
            basketcomponentInfo.BasketEntrustBsInfo = BasketEntrustBsInfos[0];
            BasketComponentInfos.Add(basketcomponentInfo);
        }

        /// <summary>
        /// 添加新的篮子
        /// </summary>
        public void OnAddBasket()
        {
            var viewModel = new AlgoBasketAddViewModel();
            // Shows the name and remark dialog modally. The name is used as both BasketKey and
            // BasketName, and AddBasketInfo rejects a name that is already in use.
            this.WindowManager.ShowDialog(viewModel);

            if (viewModel.DialogResult ?? false)
            {
                var basketinfo = new AlgoBasketInfo()
                {
                    BasketKey = viewModel.BasketName,
                    BasketName = viewModel.BasketName,
                    ReMark = viewModel.ReMark
                };
                AddBasketInfo(basketinfo);
            }
        }

        /// <summary>
        /// 删除当前篮子
        /// </summary>
        public void OnDeleteBasket()
        {
            // With no baskets there is nothing to do. Otherwise the working list is dropped
            // without being copied back, the selected basket leaves both stores, and the first
            // remaining basket, if any, is selected with a fresh copy of its list.
            if (BasketInfos.Count == 0)
            {
                return;
            }
            BasketComponentInfos.Clear();
            BasketDictionary.Remove(BasketInfo);
            BasketInfos.Remove(BasketInfo);
            if (BasketInfos.Count > 0)
            {
                BasketInfo = BasketInfos[0];
                BasketComponentInfos =
                    new ObservableCollection<SmartAlgoBasketComponentInfo>(BasketDictionary[BasketInfo]);
            }
            else
            {
                BasketInfo = null;
            }
        }

        /// <summary>
        /// 重命名篮子名称
        /// </summary>
        public void OnRenameBasketInfo()
        {
            // Fills the dialog from the selected basket, so a basket must be selected. The result
            // comes back as a new AlgoBasketInfo whose IsRename flag sends AddBasketInfo down its
            // in-place rename path instead of adding a basket.
            var viewModel = new AlgoBasketAddViewModel();
            viewModel.BasketKey = BasketInfo.BasketKey;
            viewModel.BasketName = BasketInfo.BasketName;
            viewModel.ReMark = BasketInfo.ReMark;
            viewModel.IsRename = true;
            this.WindowManager.ShowDialog(viewModel);

            if (viewModel.DialogResult ?? false)
            {
                var basketinfo = new AlgoBasketInfo(viewModel.BasketName, viewModel.BasketName, viewModel.ReMark);
                basketinfo.IsRename = viewModel.IsRename;
                AddBasketInfo(basketinfo);
            }
        }

        /// <summary>
        /// 重新导入CSV文件
        /// </summary>
        public void OnReImportBasket()
        {
            // Replaces the selected basket's working list with the rows of a CSV file. Columns are
            // read by position: 0 code, 1 name, 2 market, 3 buy/sell character, 4 amount. The
            // header line became column names in ImportCSVFile and is not read as data.
            var dialog = new OpenFileDialog();
            dialog.Filter = "CSV文档 (.csv)|*.csv";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                System.Data.DataTable dataTable = ImportCSVFile(dialog.FileName);
                if (dataTable == null) return;

                var arr = dialog.FileName.Split(new char[] { '\\' });
                var basketName = arr[arr.Length - 1].Substring(0, arr[arr.Length - 1].Length - 4);

                var lists = new List<SmartAlgoBasketComponentInfo>();
                var hs = new HashSet<string>(); //用于去重

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    try
                    {
                        var exhange = dataTable.Rows[i][2].ToString();
                        // Codes are left-padded with zeros to 5 digits for SSE or SZSE rows and to
                        // 6 otherwise, so code "1" with market "1" becomes "000001". PadLeft never
                        // shortens a longer code.
                        string code = (exhange == "SSE" || exhange == "SZSE")
                            ? dataTable.Rows[i][0].ToString().PadLeft(5, '0')
                            : dataTable.Rows[i][0].ToString().PadLeft(6, '0');

                        // HashSet.Add returns false for a repeat, so only the first row for each
                        // code|market pair is kept; later rows for that pair are dropped even if
                        // their amounts differ.
                        if (hs.Add(string.Format("{0}|{1}", code, exhange)))
                        {
                            var item = new SmartAlgoBasketComponentInfo();
                            item.ComponentCode = code;
                            item.ComponentMarket = exhange;
                            item.ComponentName = dataTable.Rows[i][1].ToString();

                            // Matches the first character of column 3 against the options. An
                            // unknown character leaves BasketEntrustBsInfo null, while an empty
                            // cell throws and aborts the import.
                            item.BasketEntrustBsInfo = BasketEntrustBsInfos.FirstOrDefault(a =>
                                a.EntrustBS == dataTable.Rows[i][3].ToString()[0]);

                            // int.Parse throws on blanks, decimals or out-of-range values. Any
                            // exception in any row aborts the whole import, and nothing is
                            // applied.
                            item.EntrustAmount = int.Parse(dataTable.Rows[i][4].ToString());
                            lists.Add(item);
                        }
                    }
                    catch
                    {
                        MessageBox.Error("导入失败，请核对CSV文档格式是否符合要求！", "提示");
                        return;
                    }
                }

                // An empty working list is replaced without asking; otherwise the user must
                // confirm. Either way the dictionary entry stays unchanged until the working list
                // is copied back.
                if (BasketComponentInfos.Count == 0)
                {
                    this.BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(lists);
                    return;
                }

                var mbr = MessageBox.Show("当前篮子中的数据将被覆盖，是否确认导入？", "提示",
                    MessageBoxButton.YesNo);
                if (mbr != MessageBoxResult.Yes)
                {
                    return;
                }

                this.BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(lists);
            }
        }

        /// <summary>
        /// 导入CSV文件
        /// </summary>
        public void OnImportBasket()
        {
            // Creates a basket named after the file: the path is split on backslashes and the last
            // four characters are dropped, so C:\x\Tech.csv gives "Tech". Rows are parsed as in
            // OnReImportBasket, except that column 3 is trimmed and must be exactly one character
            // for char.Parse, or the import aborts.
            var dialog = new OpenFileDialog();
            dialog.Filter = "CSV文档 (.csv)|*.csv";
            var result = dialog.ShowDialog();
            if (result == true)
            {
                System.Data.DataTable dataTable = ImportCSVFile(dialog.FileName);
                if (dataTable == null) return;
                var arr = dialog.FileName.Split(new char[] { '\\' });
                var basketName = arr[arr.Length - 1].Substring(0, arr[arr.Length - 1].Length - 4);
                var basket = new AlgoBasketInfo();
                basket.BasketName = basketName;
                basket.BasketKey = basketName;

                var lists = new List<SmartAlgoBasketComponentInfo>();
                var hs = new HashSet<string>(); //用于去重

                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    try
                    {
                        //SSE 代表上海，SZSE 代表深市
                        var exhange = dataTable.Rows[i][2].ToString();
                        string code = (exhange == "SSE" || exhange == "SZSE")
                            ? dataTable.Rows[i][0].ToString().PadLeft(5, '0')
                            : dataTable.Rows[i][0].ToString().PadLeft(6, '0');


                        if (hs.Add(string.Format("{0}|{1}", code, exhange)))
                        {
                            var item = new SmartAlgoBasketComponentInfo();
                            item.ComponentCode = code;
                            item.ComponentMarket = exhange;
                            item.ComponentName = dataTable.Rows[i][1].ToString();
                            var entrustBs = char.Parse(dataTable.Rows[i][3].ToString().Trim());
                            item.BasketEntrustBsInfo =
   BasketEntrustBsInfos.FirstOrDefault(a => a.EntrustBS == entrustBs);

                            item.EntrustAmount = int.Parse(dataTable.Rows[i][4].ToString());
                            lists.Add(item);

                        }
                    }
                    catch
                    {
                        MessageBox.Error("导入失败，请核对CSV文档格式是否符合要求！", "提示");
                        return;
                    }
                }

                #region 同名时处理

                // If a basket with the same name exists, Yes selects it (copying the previous
                // working list back first) and replaces both its stored list and its working list
                // with the imported rows. No abandons the import. In both cases the newly built
                // basket object is discarded.
                foreach (var basketInfo in BasketInfos)
                {
                    if (basketInfo.BasketName.Equals(basket.BasketName))
                    {
                        //覆盖导入
                        var mbr = MessageBox.Show("选择是否覆盖当前同名篮子的所有数据？(选择“否”: 直接覆盖数据；选择“是”: 覆盖同名篮子数据)", "提示",
                            MessageBoxButton.YesNo);
                        switch (mbr)
                        {
                            case MessageBoxResult.Yes:
                                {
                                    //还原为原始数据，并选中
                                    OnSelectedBasket(basketInfo);

                                    BasketDictionary[basketInfo] = lists;
                                    BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(lists);
                                    FocusIndex = (BasketInfos.IndexOf(basketInfo));
                                    return;
                                }
                            case MessageBoxResult.No:
                                return;
                        }
                    }
                }

                #endregion

                //覆盖导入或者在新篮子的基础上新加CSV中的数据(包括一些相同basketName 的处理)
                BasketDictionary.Add(basket, lists);
                // With no name clash, the new basket is stored and listed, then selected through
                // OnSelectedBasket, which copies the outgoing working list back and loads a copy
                // of the imported rows; focus moves to the last row.
                BasketInfos.Add(basket);
                OnSelectedBasket(basket);
                FocusIndex = BasketInfos.Count - 1;
            }
        }

        public void OnAllSelectBasketItem()
        {
            // Copies IsAllSelect onto every row of the working list.
            foreach (var item in BasketComponentInfos)
            {
                item.IsChecked = IsAllSelect;
            }
        }

        public void OnDeleteBasketItem()
        {
            // Decrementing i after a removal re-checks the index that the next item has moved
            // into; without it, the second of two adjacent checked rows would be skipped.
            for (int i = 0; i < BasketComponentInfos.Count; i++)
            {
                if (BasketComponentInfos[i].IsChecked)
                {
                    BasketComponentInfos.Remove(BasketComponentInfos[i]);
                    i--;
                }
            }
            IsAllSelect = false;
        }

        public void OnCancel()
        {
            // BasketDictionary is left as it is, including any lists already copied back by
            // earlier basket switches or additions.
            DialogResult = false;
            this.TryClose();
        }

        public void OnSave()
        {
            //将当前篮子保存
            if (BasketInfo != null)
            {
                // Copies the working list back so the last edits count before closing with a true
                // result; no code in this class writes BasketDictionary to storage.
                BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
            }
            DialogResult = true;

            this.TryClose();
        }

     
        /// <summary>
        /// 选中某一篮子
        /// </summary>
        public void OnSelectedBasket(AlgoBasketInfo basketInfo)
        {
            // Null is ignored. If nothing was selected before, it just loads a copy of the new
            // basket's list. Otherwise the old working list is copied back first (when the old
            // basket is still a key), and then the new basket's list is copied in. Indexing
            // BasketDictionary throws KeyNotFoundException for a basket that was never stored.
            if (basketInfo == null) return;

            //1:之前没有选中任何篮子
            if (BasketInfo == null)
            {
                BasketInfo = basketInfo;
                BasketComponentInfos =
                    new ObservableCollection<SmartAlgoBasketComponentInfo>(BasketDictionary[BasketInfo]);
                return;
            }
            //2：之前选中过篮子
            else
            {
                //将上次选中的篮子更新
                if (BasketDictionary.Keys.Contains(BasketInfo))
                {
                    BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
                }
                //选中现在的篮子
                BasketInfo = basketInfo;
                BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>(BasketDictionary[BasketInfo]);
                return;
            }
        }


        public void OnExportTemplte()
        {
            // Writes a one-row sample CSV with the five columns that the import methods read by
            // position, in the same order. A failed export that reports no exception shows no
            // message.
            var dt = new DataTable();
            dt.Columns.Add("股票代码", Type.GetType("System.String"));
            dt.Columns.Add("股票简称", Type.GetType("System.String"));
            dt.Columns.Add("市场类型", Type.GetType("System.String"));
            dt.Columns.Add("买卖标志", Type.GetType("System.String"));
            dt.Columns.Add("委托数量", Type.GetType("System.String"));
            dt.Rows.Add(new object[] { "000001", "平安银行", "1", "1", "100" });
            Exception ex = null;
            if (FileHelper.ExportCSVFile(dt, "示例模版.csv", out ex, false)) Notification.Success("导出CSV成功！");
            else
            {
                if (ex != null) Notification.Error(string.Format("导出CSV失败，错误信息：{0}", ex.Message));
            }
        }
        #endregion

        #region 私有方法
        private void InitializeData()
        {
            // Order matters: InitializeDictData points components at BasketEntrustBsInfos, which
            // must already be filled.
            InitializeEntrustData();
            InitializeDictData();
        }

        private void InitializeEntrustData()
        {
            //买卖标识
            var entrustbs = new List<SmartAlgoEntrustBs>()
            {
                new SmartAlgoEntrustBs(){EntrustBS='1',Description="买入"},
                new SmartAlgoEntrustBs(){EntrustBS='2',Description="卖出"}
            };
            // Buy is '1' and sell is '2'; buy sits at index 0, which StockCodeSelected uses as the
            // default.
            this.BasketEntrustBsInfos = new ObservableCollection<SmartAlgoEntrustBs>(entrustbs);
        }

        private void InitializeDictData()
        {
            // Loads saved baskets from user data named after SecuUser.FundAccount; a null result
            // leaves the dictionary empty.
            var cusdict =
                DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, List<SmartAlgoBasketComponentInfo>>>(
                    string.Format("{0}_算法交易_组合", SecuUser.FundAccount), false);

            if (cusdict != null)
            {
                foreach (var item in cusdict)
                {
                    BasketDictionary.Add(item.Key, item.Value);
                }
            }

            //初始化左侧Listbox
            if (BasketDictionary.Count > 0)
            {
                // Lists baskets in the dictionary's enumeration order and rebuilds the buy/sell
                // links for each one.
                foreach (var item in BasketDictionary)
                {
                    BasketInfos.Add(item.Key);
                    // Loaded components carry their own buy/sell objects. Each is replaced by the
                    // instance in BasketEntrustBsInfos that has the same EntrustBS, or by null if
                    // it had none or nothing matches.
                    item.Value.ForEach(i => i.BasketEntrustBsInfo =
                        BasketEntrustBsInfos.FirstOrDefault(a => i.BasketEntrustBsInfo != null && a.EntrustBS == i.BasketEntrustBsInfo.EntrustBS));

                }

                //将列表第1个设为选中
                this.BasketInfo = this.BasketInfos[0];
                // The first listed basket is selected and a copy of its list becomes the working
                // collection.
                this.BasketComponentInfos =
                    new ObservableCollection<SmartAlgoBasketComponentInfo>(BasketDictionary[BasketInfo]);
            }
        }

        /// <summary>
        /// Handles both renaming and adding. A rename rejects a name held by any basket other than
        /// the selected one, then updates the selected basket's name, key and remark in place on
        /// the UI thread, so the same object stays the dictionary key and stays in BasketInfos.
        /// </summary>
        private void AddBasketInfo(AlgoBasketInfo basket)
        {
            //篮子名称重命名
            if (basket.IsRename)
            {
                basket.IsRename = false;

                foreach (var basketInfo in BasketInfos)
                {
                    if (basketInfo != BasketInfo && basket.BasketName.Equals(basketInfo.BasketName))
                    {
                        MessageBox.Error("重命名失败，该篮子名已存在！", "提示");
                        return;
                    }
                    else
                        continue;
                }

                Execute.OnUIThread(() =>
                {
                    BasketInfo.BasketName = basket.BasketName;
                    BasketInfo.BasketKey = basket.BasketKey;
                    BasketInfo.ReMark = basket.ReMark;
                });
                return;
            }

            //添加新篮子
            //1:列表中无任何篮子
            if (BasketInfos.Count == 0)
            {
                // First basket: it becomes selected with an empty list, and there is no previous
                // working list to copy back.
                Execute.OnUIThread(() =>
                {
                    BasketInfo = basket;
                    BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>();
                    BasketDictionary.Add(basket, BasketComponentInfos.ToList());
                    BasketInfos.Add(basket);
                });
                return;
            }
            //2:列表中已有的篮子
            else
            {
                // Names are compared case-sensitively; a clash shows an error and adds nothing.
                foreach (var item in BasketInfos)
                {
                    if (item.BasketName.Equals(basket.BasketName))
                    {
                        MessageBox.Error("存在名称为【" + basket.BasketName + "】的篮子,请换个名称！", "提示");
                        return;
                    }
                }

                // Copies the outgoing basket's rows back before switching, then selects the new
                // empty basket, appends it and focuses it; for example, with 3 existing baskets
                // FocusIndex becomes 3.
                Execute.OnUIThread(() =>
                {
                    //存储在上个篮子中的数据
                    BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
                    //显示新添加的篮子
                    BasketInfo = basket;
                    BasketComponentInfos = new ObservableCollection<SmartAlgoBasketComponentInfo>();
                    BasketInfos.Add(basket);
                    BasketDictionary.Add(basket, BasketComponentInfos.ToList());
                    FocusIndex = BasketInfos.Count - 1;
                });
            }
        }

        private void CancelSelectedStock()
        {
        }

        /// <summary>
        /// 获取股票交易市场
        /// </summary>
        private string GetExchType(QUABERIX.Common.Models.QuoteSnapshot quoteSnapshot)
        {
            // Maps SelectedStock.Mic to the market string stored on components and checked by
            // IsVaildToolCode; any Mic that is not listed falls back to "1". SelectedStock and its
            // Mic must not be null.
            string selectCodeExchangeType = "1";

            if (SelectedStock.Mic.Equals("XSHG"))
            {
                selectCodeExchangeType = "1";
            }
            else if (SelectedStock.Mic.Equals("XSHE"))
            {
                selectCodeExchangeType = "SSE";
            }
            else if (SelectedStock.Mic.Equals("CCFX"))
            {
                selectCodeExchangeType = "SZSE";
            }
            return selectCodeExchangeType;
        }

        public DataTable ImportCSVFile(string filePath)
        {
            // Reads the file with Encoding.Default, takes the first line as column names and
            // splits every line on plain commas, with no handling of quotes. A data line with
            // fewer fields than the header throws; the streams are then closed, an error is shown
            // and null is returned. Extra fields are ignored, and an empty file yields a table
            // with no columns.
            DataTable dataTable = new DataTable();
            FileStream fs;
            StreamReader sr;
            try
            {
                fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                //StreamReader 默认编码是UTF-8 如果读取内容时出来的是乱码 需要将编码设置为GB2312编号。
                sr = new StreamReader(fs, System.Text.Encoding.Default);
            }
            catch
            {
                // A failure to open or read the file also returns null, and both callers stop on
                // null.
                MessageBox.Error("导入失败，请重新尝试！", "提示");
                return null;
            }
            //记录每次读取的一行记录
            string strLine = "";
            //标记每列的值
            string[] arry = null;
            string[] cols = null;
            //列数
            int columnsCount = 0;
            bool isFirst = true;

            try
            {
                while ((strLine = sr.ReadLine()) != null)
                {
                    if (isFirst)
                    {
                        cols = strLine.Split(',');
                        isFirst = false;
                        columnsCount = cols.Length;
                        //创建列
                        for (int i = 0; i < columnsCount; i++)
                        {
                            DataColumn dataColumn = new DataColumn(cols[i]);
                            dataTable.Columns.Add(dataColumn);
                        }
                    }
                    else
                    {
                        //行
                        arry = strLine.Split(',');
                        DataRow dataRow = dataTable.NewRow();
                        for (int j = 0; j < columnsCount; j++)
                        {
                            dataRow[j] = arry[j];
                        }
                        //添加行
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch
            {
                sr.Close();
                fs.Close();
                MessageBox.Error("导入失败，请核对CSV文档格式是否符合要求！", "提示");
                return null;
            }

            sr.Close();
            fs.Close();

            return dataTable;
        }

        #endregion
    }
}
