/*
 * Drives the basket editor dialog. BasketInfos lists the baskets, BasketComponentInfos is the
 * editable grid for the current basket, and BasketDictionary keeps the rows of every basket. The
 * grid is a separate copy, so switching, adding or importing a basket writes it back under the
 * current key before replacing it. New baskets come from the add and ETF dialogs or from a CSV
 * file, and the grid can be exported to CSV; each command getter builds a new command object on
 * every read. OnOpened must run before any handler that reads BasketEntrustTypeInfos[0].
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Microsoft.Win32;
    using System.Data;
    using System.Collections.ObjectModel;
    using QUABERIX.Common.Models;
    using Bribebex.TradeApi;
    using System.Linq;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using System.ComponentModel.Composition;
    using Bribebex.WPF.Core;
    using System.Threading.Tasks;
    using Newtonsoft.Json;

    [Export("BasketSettingViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class BasketSettingViewModel : Plugin
    {
        #region Property

        /// <summary>
        /// 对话框结果属性
        /// </summary>
        public bool? DialogResult { get; set; }

        /// <summary>
        /// 选择篮子索引
        /// </summary>
        public int FocusIndex { get { return GetValue(() => FocusIndex); } set { SetValue(() => FocusIndex, value); } }

        /// <summary>
        /// 整个篮子字典
        /// </summary>
        private Dictionary<BasketInfo, List<BasketComponentInfo>> basketDictionary;

        /// <summary>
        /// 字典访问器
        /// </summary>
        public Dictionary<BasketInfo, List<BasketComponentInfo>> BasketDictionary { get => basketDictionary; set => basketDictionary = value; }

        /// <summary>
        /// 左侧篮子集
        /// </summary>
        public ObservableCollection<BasketInfo> BasketInfos { get { return GetValue(() => BasketInfos); } set { SetValue(() => BasketInfos, value); } }

        /// <summary>
        /// 当前选中篮子
        /// </summary>
        public BasketInfo BasketInfo { get { return GetValue(() => BasketInfo); } set { SetValue(() => BasketInfo, value); } }

        /// <summary>
        /// 明细篮子集
        /// </summary>
        public ObservableCollection<BasketComponentInfo> BasketComponentInfos { get { return GetValue(() => BasketComponentInfos); } set { SetValue(() => BasketComponentInfos, value); } }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsAllSelect { get { return GetValue(() => IsAllSelect); } set { SetValue(() => IsAllSelect, value); } }

        /// <summary>
        /// 选择证券/ETF内容
        /// </summary>
        public string Text
        {
            get
            {
                return GetValue(() => Text);
            }

            set
            {
                // The callback given to SetValue calls ClearSelectStock when the new text is null
                // or empty, the same reset OnStockCodeTextChanged runs for a mismatched code.
                SetValue(() => Text, value, () =>
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.ClearSelectStock();
                    }
                });

            }
        }

        /// <summary>
        /// 当前选中股票
        /// </summary>
        public QuoteSnapshot SelectedStock { get { return GetValue(() => SelectedStock); } set { SetValue(() => SelectedStock, value); } }

        /// <summary>
        /// 委托类型集
        /// </summary>
        public ObservableCollection<BasketEntrustType> BasketEntrustTypeInfos { get { return GetValue(() => BasketEntrustTypeInfos); } set { SetValue(() => BasketEntrustTypeInfos, value); } }

        #endregion

        #region 命令

        #region 左侧命令
        /// <summary>
        /// 左侧右键命令
        /// </summary>
        public DelegateCommand<string> RightSelectedBasketCommand { get { return new DelegateCommand<string>(OnRightSelectedBasket); } }

        /// <summary>
        /// 左侧选中命令
        /// </summary>
        public DelegateCommand<BasketInfo> SelectedBasketCommand { get { return new DelegateCommand<BasketInfo>(OnSelectedBasket); } }

        /// <summary>
        /// 受益比改变
        /// </summary>
        public DelegateCommand RelativeWeightChangedCommand { get { return new DelegateCommand(RelativeWeightChanged); } }

        /// <summary>
        /// 股票输入框改变命令
        /// </summary>
        public DelegateCommand StockCodeTextChangedCommand { get { return new DelegateCommand(OnStockCodeTextChanged); } }

        /// <summary>
        /// 股票选中命令
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand { get { return new DelegateCommand(OnStockCodeSelected); } }

        /// <summary>
        /// 添加篮子命令
        /// </summary>
        public ICommand AddBasketCommand { get { return new AsyncCommand(() => OnAddBasket()); } }

        /// <summary>
        /// 重命名篮子命令
        /// </summary>
        public ICommand RenameBasketInfoCommand { get { return new AsyncCommand(() => OnRenameBasketInfo()); } }

        /// <summary>
        /// 重导组合篮子
        /// </summary>
        public DelegateCommand ReImportBasketCommand { get { return new DelegateCommand(OnReImportBasket); } }

        /// <summary>
        /// 删除篮子命令
        /// </summary>
        public DelegateCommand DeleteBasketCommand { get { return new DelegateCommand(OnDeleteBasket); } }

        /// <summary>
        /// 导入篮子命令
        /// </summary>
        public DelegateCommand ImportBasketCommand { get { return new DelegateCommand(OnImportBasket); } }

        /// <summary>
        /// 帮助命令
        /// </summary>
        public DelegateCommand HelpCommand { get { return new DelegateCommand(OnHelp); } }

        /// <summary>
        /// 导出篮子命令
        /// </summary>
        public DelegateCommand ExportBasketCommand { get { return new DelegateCommand(OnExportBasket); } }

        /// <summary>
        /// 添加ETF篮子命令
        /// </summary>
        public ICommand AddETFBasketCommand { get { return new AsyncCommand(() => OnAddETFBasket()); } }
        #endregion

        #region 右侧命令
        /// <summary>
        /// 全选
        /// </summary>
        public DelegateCommand AllSelectBasketItemCommand { get { return new DelegateCommand(OnAllSelectBasketItem); } }

        /// <summary>
        /// 删除
        /// </summary>
        public DelegateCommand DeleteBasketItemCommand { get { return new DelegateCommand(OnDeleteBasketItem); } }

        /// <summary>
        /// 取消命令
        /// </summary>
        public DelegateCommand CancelCommand { get { return new DelegateCommand(OnCancel); } }

        /// <summary>
        /// 保存命令
        /// </summary>
        public DelegateCommand SaveCommand { get { return new DelegateCommand(OnSave); } }

        /// <summary>
        /// ExportTemplteCommand
        /// </summary>
        public DelegateCommand ExportTemplteCommand { get { return new DelegateCommand(OnExportTemplte); } }
        #endregion

        #endregion

        #region 方法
        /// <summary>
        /// 初始化一个<see cref="BasketSettingViewModel"/>的新实例。
        /// </summary>
        public BasketSettingViewModel()
        {
            // All three collections start empty, so the bindings and the handlers' lookups have
            // non-null targets before OnOpened loads the saved baskets.
            this.BasketInfos = new ObservableCollection<BasketInfo>();
            this.BasketDictionary = new Dictionary<BasketInfo, List<BasketComponentInfo>>();
            this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>();
        }

        /// <summary>
        /// 重写界面OnOpened事件
        /// </summary>
        public override void OnOpened()
        {
            // Entrust types and saved baskets are loaded on opening rather than in the
            // constructor; the handlers that take BasketEntrustTypeInfos[0] rely on this having
            // run.
            this.BasketInit();
        }

        /// <summary>
        /// 左侧右键选中篮子
        /// </summary>
        /// <param name="BasketName"></param>
        public void OnRightSelectedBasket(string BasketName)
        {
            // The first basket whose name equals BasketName is marked selected and made current
            // through OnSelectedBasket; a name with no match changes nothing.
            foreach (BasketInfo info in BasketInfos)
            {
                if (info.BasketName.Equals(BasketName))
                {
                    info.IsSelect = true;
                    this.OnSelectedBasket(info);
                    return;
                }
            }
        }

        /// <summary>
        /// 受益比改变
        /// </summary>
        public void RelativeWeightChanged()
        {
            // Absolute weight is each row's share of the summed relative weights, rounded to four
            // decimals. For relative weights 1 and 3 the total is 4, giving 0.25 and 0.75; three
            // rows of 1 each get 0.3333.
            double total = 0;
            foreach (var basket in this.BasketComponentInfos)
            {
                total += basket.RelativeWeight;
            }

            // When the weights sum to zero, every absolute weight is set to 0 instead of dividing
            // by zero.
            if (total != 0)
            {
                foreach (var basket in this.BasketComponentInfos)
                {
                    basket.AbsoluteWeight = Math.Round(basket.RelativeWeight * 1.0 / total, 4);
                }
            }
            else
            {
                foreach (var basket in this.BasketComponentInfos)
                {
                    basket.AbsoluteWeight = 0;
                }
            }
        }

        /// <summary>
        /// 股票输入框改变命令
        /// </summary>
        private void OnStockCodeTextChanged()
        {
            // The reset runs when no stock is picked or when the typed text no longer equals the
            // picked stock's ProdCode.
            if (this.SelectedStock == null || this.Text != this.SelectedStock.ProdCode)
            {
                this.ClearSelectStock();
            }
        }

        /// <summary>
        /// 股票选中命令
        /// </summary>
        private void OnStockCodeSelected()
        {
            // A component needs a current basket to join, so the user is told to add one first.
            if (this.BasketInfo == null)
            {
                MessageBox.Error(Strings.PleaseAddBasket, Strings.MessageBoxTitle);
                return;
            }

            // The market string comes from the picked stock's Mic as mapped in GetExchangeType:
            // "SH", "SZ", "2" or "0".
            var selectCodeExchangeType = this.GetExchangeType(SelectedStock);

            // The company looked up for SecuUser is asked whether this market may appear in a
            // basket; a refusal stops the add with an error.
            if (!CompanyService.Instance.GetCompany(this.SecuUser).IsVaildToolCode(selectCodeExchangeType))
            {
                MessageBox.Error(Strings.DoNotSupportedBasketComponents, Strings.MessageBoxTitle);
                return;
            }

            // A component is identified by code plus market, so one code may appear once per
            // market but never twice within the same market.
            if (this.BasketComponentInfos.Any(b =>
                (b.ComponentCode == this.SelectedStock.ProdCode && b.ComponentMarket == selectCodeExchangeType)))
            {
                MessageBox.Error(Strings.BasketAlreadyExist, Strings.MessageBoxTitle);
                return;
            }

            // The new row starts unchecked with zero amount and zero weights, for the user to fill
            // in the grid.
            var comInfo = new BasketComponentInfo();
            comInfo.IsChecked = false;
            comInfo.ComponentCode = this.SelectedStock.ProdCode;
            comInfo.ComponentName = this.SelectedStock.Name;
            comInfo.ComponentMarket = selectCodeExchangeType;
            comInfo.EntrustAmount = 0;
            comInfo.RelativeWeight = 0;
            comInfo.AbsoluteWeight = 0;
            // The default is the first entrust type, which both lists built in InitEntrustType set
            // to EntrustBS '1' with EntrustType '0'.
            comInfo.BasketEntrustType = this.BasketEntrustTypeInfos[0];
            BasketComponentInfos.Add(comInfo);
        }

        /// <summary>
        /// 添加篮子名命令最原始简单的做法
        /// </summary>
        public async Task OnAddBasket()
        {
            // The dialog is modal; a null or false DialogResult means the user backed out, and
            // nothing changes.
            var vm = new BasketAddViewModel();
            this.WindowManager.ShowDialog(vm);

            if (vm.DialogResult != null && (bool)vm.DialogResult)
            {
                // The entered name serves as both key and display name; OnAddBasketSure performs
                // the reserved-name and duplicate checks.
                var basket = new BasketInfo()
                {
                    BasketKey = vm.BasketName,
                    BasketName = vm.BasketName,
                    ReMark = vm.ReMark,
                };

                await OnAddBasketSure(basket);
            }
        }

        /// <summary>
        /// 删除选中的篮子
        /// </summary>
        public void OnDeleteBasket()
        {
            // With no baskets there is nothing to delete.
            if (BasketInfos.Count == 0) { return; }

            // The grid is emptied first, then the current basket's dictionary entry and list item
            // are removed.
            BasketComponentInfos.Clear();
            BasketDictionary.Remove(this.BasketInfo);
            BasketInfos.Remove(this.BasketInfo);
            // The first remaining basket becomes current and its stored rows are copied into a
            // fresh grid collection. When none remain, the current basket becomes null and the
            // grid stays empty.
            if (BasketInfos.Count > 0)
            {
                this.BasketInfo = BasketInfos[0];
                BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(BasketDictionary[this.BasketInfo]);
            }
            else
            {
                this.BasketInfo = null;
            }
        }

        /// <summary>
        /// 重命名选中的篮子
        /// </summary>
        public async Task OnRenameBasketInfo()
        {
            // The dialog is preset with the current basket's key, name and remark, and IsRename is
            // set, so it opens as an edit of that basket.
            var vm = new BasketAddViewModel();
            vm.BasketKey = BasketInfo.BasketKey;
            vm.BasketName = BasketInfo.BasketName;
            vm.ReMark = BasketInfo.ReMark;
            vm.IsRename = true;

            this.WindowManager.ShowDialog(vm);

            if (vm.DialogResult != null && (bool)vm.DialogResult)
            {
                // IsRename is carried on the new object, so OnAddBasketSure updates the current
                // basket in place instead of adding one.
                var basket = new BasketInfo(vm.BasketName, vm.BasketName, vm.ReMark);
                basket.IsRename = vm.IsRename;
                await OnAddBasketSure(basket);
            }
        }

        /// <summary>
        /// 帮助命令
        /// </summary>
        public void OnHelp()
        {
            MessageBox.Info(Strings.BasketHelpInfo, Strings.BasketHelpCaption);
        }

        /// <summary>
        /// 重导组合篮子
        /// </summary>
        public void OnReImportBasket()
        {
            // Replaces the rows of the current basket from a CSV file instead of creating a new
            // basket.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Strings.ImportFilter;
            // Nothing happens unless the file dialog returns true.
            if (openFileDialog.ShowDialog() == true)
            {
                var dt = this.ImportCSVFile(openFileDialog.FileName);
                if (dt == null)
                {
                    return;
                }

                var strings = openFileDialog.FileName.Split('\\');
                var name = strings[strings.Length - 1].Substring(0, strings[strings.Length - 1].Length - 4);

                // symbolSet holds "code@market" keys, so a code and market pair repeated in the
                // file is kept only at its first occurrence.
                var components = new List<BasketComponentInfo>();
                var symbolSet = new HashSet<string>();
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        // Columns are read by position: 0 code, 1 name, 2 amount, 3 market, 4
                        // relative weight, 5 absolute weight, 6 entrust type. This is the order
                        // OnExportBasket writes.
                        var market = dt.Rows[i][3].ToString();
                        // Codes are left-padded with zeros: to 5 characters for market "SH" or
                        // "SZ" and to 6 for any other market, so "1" in market "SZ" becomes
                        // "00001".
                        var code = market == "SH" || market == "SZ" ? dt.Rows[i][0].ToString().PadLeft(5, '0') : dt.Rows[i][0].ToString().PadLeft(6, '0');
                        if (symbolSet.Add($"{code}@{market}"))
                        {
                            // A one-character entrust value is padded with '0', so "1" becomes
                            // "10". An empty value fails in Substring below and goes to the catch.
                            var basketEntrustType = Convert.ToString(dt.Rows[i][6]).Length == 1 ? Convert.ToString(dt.Rows[i][6]).PadRight(2, '0') : Convert.ToString(dt.Rows[i][6]);

                            char basketEntrustBs = Convert.ToChar(basketEntrustType.Substring(0, 1));
                            // The first character is matched against EntrustBS and the second
                            // against EntrustType, so "10" gives ('1','0'). A pair missing from
                            // BasketEntrustTypeInfos falls back to its first entry instead of
                            // failing the row.
                            char basketEntrustTypeCode = Convert.ToChar(basketEntrustType.Substring(1, 1));

                            var comInfo = new BasketComponentInfo();
                            comInfo.ComponentCode = code;
                            comInfo.ComponentMarket = market;
                            comInfo.ComponentName = dt.Rows[i][1].ToString();
                            comInfo.EntrustAmount = int.Parse(dt.Rows[i][2].ToString());
                            comInfo.RelativeWeight = int.Parse(dt.Rows[i][4].ToString());
                            comInfo.AbsoluteWeight = double.Parse(dt.Rows[i][5].ToString());

                            // 成分股买入(1,0) 卖出(2,0)买入抵押通(1,9) 卖出抵押通(2,9) 买入融券通(1,6) 卖出融券通(2,6) 
                            // 买入融资通(1,7) 卖出融资通(2,7)
                            comInfo.BasketEntrustType = BasketEntrustTypeInfos.Any(b => b.EntrustBS == basketEntrustBs && b.EntrustType == basketEntrustTypeCode) ?
                                BasketEntrustTypeInfos.FirstOrDefault(b => b.EntrustBS == basketEntrustBs && b.EntrustType == basketEntrustTypeCode) :
                                BasketEntrustTypeInfos[0];
                            components.Add(comInfo);
                        }
                    }
                    catch
                    {
                        // A parse or index failure in any row aborts the whole re-import and
                        // leaves the grid unchanged, because components is only applied after the
                        // loop.
                        MessageBox.Error(Strings.FileTypeError, Strings.MessageBoxTitle);
                        return;
                    }
                }

                // An empty grid is replaced without asking; otherwise the user must confirm
                // overwriting the existing rows.
                if (BasketComponentInfos.Count == 0)
                {
                    BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(components);
                    return;
                }

                var result = MessageBox.Show(Strings.ExistSelectComponents, Strings.MessageTipCaption, MessageBoxButton.YesNo);
                if (result != MessageBoxResult.Yes) { return; }

                BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(components);
            }
        }

        /// <summary>
        /// 导入篮子
        /// </summary>
        public void OnImportBasket()
        {
            // Creates a new basket from a CSV file, named after the file.
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Strings.ImportFilter;
            if (openFileDialog.ShowDialog() == true)
            {
                var dt = this.ImportCSVFile(openFileDialog.FileName);
                if (dt == null)
                {
                    return;
                }

                // The name is the last backslash-separated part of the path minus its last four
                // characters, so a path ending in \basket1.csv gives "basket1".
                var strings = openFileDialog.FileName.Split('\\');
                var name = strings[strings.Length - 1].Substring(0, strings[strings.Length - 1].Length - 4);
                // CROSS_OVER is refused as a basket name, as in OnAddBasketSure and OnSave.
                if (name == "CROSS_OVER")
                {
                    MessageBox.Error(Strings.BasketAlreadyExisted, Strings.MessageBoxTitle);
                    return;
                }
                var basket = new BasketInfo();
                basket.BasketName = name;
                basket.BasketKey = name;
                var components = new List<BasketComponentInfo>();
                var symbolSet = new HashSet<string>();
                // Rows are parsed as in OnReImportBasket, with the same column positions, code
                // padding, duplicate skipping and entrust-type fallback.
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    try
                    {
                        var market = dt.Rows[i][3].ToString();
                        var code = market == "SH" || market == "SZ" ? dt.Rows[i][0].ToString().PadLeft(5, '0') : dt.Rows[i][0].ToString().PadLeft(6, '0');
                        if (symbolSet.Add($"{code}@{market}"))
                        {
                            var comInfo = new BasketComponentInfo();
                            comInfo.ComponentCode = code;
                            comInfo.ComponentMarket = market;
                            comInfo.ComponentName = dt.Rows[i][1].ToString();
                            comInfo.EntrustAmount = int.Parse(dt.Rows[i][2].ToString());
                            comInfo.RelativeWeight = int.Parse(dt.Rows[i][4].ToString());
                            comInfo.AbsoluteWeight = double.Parse(dt.Rows[i][5].ToString());
                            var basketEntrustType = Convert.ToString(dt.Rows[i][6]).Length == 1 ? Convert.ToString(dt.Rows[i][6]).PadRight(2, '0') : Convert.ToString(dt.Rows[i][6]);
                            char basketEntrustBs = Convert.ToChar(basketEntrustType.Substring(0, 1));
                            char basketEntrustTypeCode = Convert.ToChar(basketEntrustType.Substring(1, 1));

                            // 成分股买入(1,0) 卖出(2,0)买入抵押通(1,9) 卖出抵押通(2,9) 买入融券通(1,6) 卖出融券通(2,6) 
                            // 买入融资通(1,7) 卖出融资通(2,7)
                            comInfo.BasketEntrustType = BasketEntrustTypeInfos.Any(b => b.EntrustBS == basketEntrustBs && b.EntrustType == basketEntrustTypeCode) ?
                                BasketEntrustTypeInfos.FirstOrDefault(b => b.EntrustBS == basketEntrustBs && b.EntrustType == basketEntrustTypeCode) :
                                BasketEntrustTypeInfos[0]; components.Add(comInfo);
                        }
                    }
                    catch
                    {
                        // A bad row aborts the import before any basket is added.
                        MessageBox.Error(Strings.FileTypeError, Strings.MessageBoxTitle);
                        return;
                    }
                }

                // If the name is already taken, Yes makes that basket current, replaces its stored
                // rows and the grid with the imported ones, and moves the focus to it. No leaves
                // everything unchanged, and in either case no second basket is added.
                foreach (var info in this.BasketInfos)
                {
                    if (info.BasketName.Equals(basket.BasketName))
                    {
                        var result = MessageBox.Show(Strings.BasketAlreadyExist, Strings.MessageTipCaption, MessageBoxButton.YesNo);
                        if (result == MessageBoxResult.Yes)
                        {
                            // Selecting before overwriting matters. When info is already current,
                            // OnSelectedBasket writes the old grid into its entry, and the next
                            // line then replaces that entry with the imported rows.
                            this.OnSelectedBasket(info);
                            this.BasketDictionary[info] = components;
                            this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(components);
                            this.FocusIndex = this.BasketInfos.IndexOf(info);
                        }
                        else if (result != MessageBoxResult.No)
                        {
                            // A result other than Yes or No keeps scanning the remaining baskets
                            // instead of returning.
                            continue;
                        }

                        return;
                    }
                }

                // A new name adds the basket with its rows, makes it current through
                // OnSelectedBasket, which first saves the previous grid, and focuses the last list
                // position.
                this.BasketDictionary.Add(basket, components);
                this.BasketInfos.Add(basket);
                this.OnSelectedBasket(basket);
                this.FocusIndex = this.BasketInfos.Count - 1;
            }
        }

        /// <summary>
        /// 导出篮子
        /// </summary>
        public void OnExportBasket()
        {
            // These seven columns follow the positions the import handlers read, so an exported
            // file can be imported again.
            var tb = new DataTable();

            tb.Columns.Add(Strings.ComponentCode, Type.GetType("System.String"));
            tb.Columns.Add(Strings.ComponentName, Type.GetType("System.String"));
            tb.Columns.Add(Strings.EntrustAmount, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.Market, Type.GetType("System.String"));
            tb.Columns.Add(Strings.RelativeWeight, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.AbsoluteWeight, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.BasketEntrustType, Type.GetType("System.String"));

            foreach (var info in BasketComponentInfos)
            {
                // The entrust type is written as its two characters joined: EntrustBS '1' and
                // EntrustType '0' become "10", which the import splits back apart.
                var type = $"{info.BasketEntrustType.EntrustBS}{info.BasketEntrustType.EntrustType}";
                tb.Rows.Add(new object[] { info.ComponentCode, info.ComponentName, info.EntrustAmount, info.ComponentMarket, info.RelativeWeight, info.AbsoluteWeight, type });
            }

            // The file name is the current date as yyyyMMdd followed by IDEA_CTYPE. Only the
            // grid's rows are exported, not those of every basket.
            var basketName = DateTime.Now.ToString("yyyyMMdd") + "IDEA_CTYPE";
            FileHelper.ExportCSVFile(tb, basketName, false);
        }

        /// <summary>
        /// 添加ETF篮子
        /// </summary>
        public async Task OnAddETFBasket()
        {
            // Works like OnAddBasket, but the dialog also supplies an ETF code and its exchange
            // type, which OnAddBasketSure uses to fetch the components.
            var vm = new ETFBasketAddViewModel();
            this.WindowManager.ShowDialog(vm);

            if (vm.DialogResult != null && (bool)vm.DialogResult)
            {
                var basket = new BasketInfo()
                {
                    BasketKey = vm.BasketName,
                    BasketName = vm.BasketName,
                    ReMark = vm.ReMark,
                    ExchangeType = vm.SelectCodeExchangeType
                };
                basket.ETFCode = vm.SelectedItem;

                await OnAddBasketSure(basket);
            }
        }

        /// <summary>
        /// 添加篮子之代码
        /// </summary>
        /// <param name="basket"></param>
        private async Task OnAddBasketSure(BasketInfo basket)
        {
            // The rename branch changes the current basket object in place and returns without
            // touching the grid. The same instance therefore stays in BasketInfos and remains the
            // key of its BasketDictionary entry.
            if (basket.IsRename)
            {
                basket.IsRename = false;
                if (basket.BasketName == "CROSS_OVER")
                {
                    MessageBox.Error(Strings.BasketAlreadyExist, Strings.MessageBoxTitle);
                    return;
                }

                foreach (var item in this.BasketInfos)
                {
                    // Every basket except the current one is compared, so a rename may keep its
                    // own name, for example when only the remark changes.
                    if (item != this.BasketInfo && basket.BasketName.Equals(item.BasketName))
                    {
                        MessageBox.Error(Strings.BasketNameAlreadyExits, Strings.MessageBoxTitle);
                        return;
                    }
                }

                Execute.OnUIThread(() =>
                {
                    this.BasketInfo.BasketName = basket.BasketName;
                    this.BasketInfo.BasketKey = basket.BasketKey;
                    this.BasketInfo.ReMark = basket.ReMark;
                });
                return;
            }

            // A reserved or duplicate name is rejected before anything is added; the duplicate
            // check comes after the ETF query.
            if (basket.BasketName == "CROSS_OVER")
            {
                MessageBox.Error(Strings.BasketAlreadyExist, Strings.MessageBoxTitle);
                return;
            }

            // The list stays empty for a plain basket. An ETF basket gets the queried components,
            // each set to the first entrust type.
            var etfComponentInfos = new List<BasketComponentInfo>();
            if (basket.ETFCode != null && basket.ETFCode != "")
            {
                try
                {
                    etfComponentInfos = await this.GetETFComponents(basket);
                    foreach (var item in etfComponentInfos)
                    {
                        item.BasketEntrustType = this.BasketEntrustTypeInfos[0];
                    }
                }
                catch (Exception e)
                {
                    // A failed query shows the exception text, and the basket is still created
                    // with no components.
                    MessageBox.Error(e.ToString(), Strings.MessageBoxTitle);
                }
            }

            // With no baskets there is no current grid to save, so the new basket simply becomes
            // current.
            if (BasketInfos.Count == 0)
            {
                Execute.OnUIThread(() =>
                {
                    this.BasketInfo = basket;
                    this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(etfComponentInfos);
                    this.BasketDictionary.Add(basket, this.BasketComponentInfos.ToList());
                    this.BasketInfos.Add(basket);
                });
                return;
            }

            foreach (var info in this.BasketInfos)
            {
                if (info.BasketName.Equals(basket.BasketName))
                {
                    MessageBox.Error(Strings.BasketAlreadyExist, Strings.MessageBoxTitle);
                    return;
                }
            }

            // These updates run through Execute.OnUIThread, since this point can follow the
            // awaited ETF query.
            Execute.OnUIThread(() =>
            {
                // The current grid is written back under the old basket before switching. The new
                // basket's rows then become the grid and are stored under its own key, and focus
                // moves to the last list position.
                this.BasketDictionary[this.BasketInfo] = this.BasketComponentInfos.ToList();
                this.BasketInfo = basket;
                this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(etfComponentInfos);
                this.BasketInfos.Add(basket);
                this.BasketDictionary.Add(basket, this.BasketComponentInfos.ToList());
                this.FocusIndex = this.BasketInfos.Count - 1;
            });
        }

        /// <summary>
        /// 选中篮子
        /// </summary>
        /// <param name="basketInfo"></param>
        public void OnSelectedBasket(BasketInfo basketInfo)
        {
            // A null selection is ignored.
            if (basketInfo == null) { return; }

            // With no current basket there is nothing to write back, so the target's rows are
            // loaded directly.
            if (this.BasketInfo == null)
            {
                this.BasketInfo = basketInfo;
                this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(BasketDictionary[this.BasketInfo]);
                return;
            }

            // Otherwise the grid is first saved under the outgoing basket, if it still has an
            // entry, so its edits survive the switch.
            if (this.BasketDictionary.Keys.Contains(this.BasketInfo))
            {
                this.BasketDictionary[this.BasketInfo] = this.BasketComponentInfos.ToList();
            }

            this.BasketInfo = basketInfo;
            // basketInfo must already be a key of BasketDictionary. The grid is a fresh copy of
            // the stored list, so added or removed rows change only this collection until they are
            // written back.
            this.BasketComponentInfos = new ObservableCollection<BasketComponentInfo>(BasketDictionary[this.BasketInfo]);
        }

        /// <summary>
        /// 导出样例
        /// </summary>
        public void OnExportTemplte()
        {
            // Writes the same seven columns as OnExportBasket, plus one sample row.
            var tb = new DataTable();

            tb.Columns.Add(Strings.ComponentCode, Type.GetType("System.String"));
            tb.Columns.Add(Strings.ComponentName, Type.GetType("System.String"));
            tb.Columns.Add(Strings.EntrustAmount, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.Market, Type.GetType("System.String"));
            tb.Columns.Add(Strings.RelativeWeight, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.AbsoluteWeight, Type.GetType("System.Decimal"));
            tb.Columns.Add(Strings.BasketEntrustType, Type.GetType("System.String"));
            tb.Rows.Add("600000", Strings.ShangHaiPuDongFaZhanYinHang, "2100", "0", "0", "0.0004", "21");
            // Success shows a notification, and a failure with an exception reports its message. A
            // false result with no exception shows nothing.
            if (FileHelper.ExportCSVFile(tb, Strings.BasketName, out Exception error, false, true))
            {
                Notification.Success(Strings.ExportSuccessfully);
                return;
            }
            else if (error != null)
            {
                Notification.Error(string.Format(Strings.ExportFail, error.Message));
            }
        }
        #endregion
    }
}
