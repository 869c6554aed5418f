/*
 * Backs a dialog where the user picks an arbitrage template and a multiplier, sees each basket
 * component's target amount against what the accounts hold, and writes the choice into the owning
 * import window's checked template list. Loaded selects the first template, pulls stock and
 * futures holdings into the two dictionaries, sets Num to 1 and builds the rows. Changing the
 * template rebuilds the rows from the cached holdings, while changing Num only recomputes target
 * and shortfall on the existing rows. Comfirm asks before going on when any row falls short, then
 * updates or adds a DetailTemplate and sets DialogResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Collections.ObjectModel;

using TORREBEX.WPF.Core;
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.Log;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class ImportTemplateHoldInfo : Setting, IDialogResult
    {
        /// <summary>
        /// Owning window: it supplies Container (accounts, template settings, message box) and
        /// receives results in CheckedTemplateList. It is set once in the constructor and used by
        /// Comfirm, ToComfirm and both refresh methods.
        /// </summary>
        HoldInfoImport importWindow = null;
        /// <summary>
        /// Stock holdings keyed by stock code, read by ItemBuild through EnableAmount; refreshes
        /// overwrite or add entries but never remove any.
        /// </summary>
        public Dictionary<string, StockHoldInfoQueryResponse> StockHoldInfo;
        /// <summary>
        /// Futures holdings keyed by contract code, holding only buy-to-open positions as filtered
        /// in FutuHoldInfoRefresh; ItemBuild reads HoldAmount from them.
        /// </summary>
        public Dictionary<string, FutureHoldInfoQueryResponse> FutuHoldInfo;
        /// <summary>
        /// 所选模板
        /// </summary>
        public DetailTemplateSetting SelectedTemplate
        {
            get { return GetValue(() => SelectedTemplate); }
            set { SetValue(() => SelectedTemplate, value); }
        }

        /// <summary>
        /// 买卖个数
        /// </summary>
        public int Num
        {
            // Multiplier applied to every basket amount and to the futures amount; Loaded sets it
            // to 1 before the first build.
            get { return GetValue(() => Num); }
            set { SetValue(() => Num, value); }
        }

        /// <summary>
        /// 标的物列表
        /// </summary>
        public ObservableCollection<ElementItem> Items
        {
            get { return GetValue(() => Items); }
            set { SetValue(() => Items, value); }
        }

        /// <summary>
        /// 模板列表
        /// </summary>
        public ObservableCollection<DetailTemplateSetting> TemplateList
        {
            get { return GetValue(() => TemplateList); }
            set { SetValue(() => TemplateList, value); }
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// 主窗口加载时加载命令
        /// </summary>
        public ICommand LoadedCommand
        {
            // Each read of a command property returns a new RelayCommand wrapping the private
            // handler.
            get { return new RelayCommand(() => Loaded()); }
        }
        /// <summary>
        /// 确认键命令
        /// </summary>
        public ICommand ComfirmCommand
        {
            get { return new RelayCommand(() => Comfirm()); }
        }

        /// <summary>
        /// 模板选择改变命令
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get { return new RelayCommand(() => SelectedChanged()); }
        }

        /// <summary>
        /// 个数改变命令
        /// </summary>
        public ICommand ValueChangedCommand
        {
            get { return new RelayCommand(() => ValueChanged()); }
        }

        /// <summary>
        /// 生成列表
        /// </summary>
        private void ItemBuild()
        {
            // Rows are replaced, not merged, so a template switch drops the previous template's
            // rows; when the matching spot setting is null the list stays empty.
            Items = new ObservableCollection<ElementItem>();
            // A build futures direction of 买入 or 买开 pairs the build spot basket with the close
            // futures contract and amount; any other direction pairs the close spot basket with
            // the build futures contract and amount.
            if (SelectedTemplate.BuildCloseSetting.BuildFutureDirection == FutureDirections.买入 || SelectedTemplate.BuildCloseSetting.BuildFutureDirection == FutureDirections.买开)
            {
                if (SelectedTemplate.BuildCloseSetting.BuildSpotCode != null)
                {
                    foreach (DetailComTemplateInfoList t in SelectedTemplate.BuildCloseSetting.BuildSpotCode.ComTemplateList)
                    {
                        ElementItem ei = new ElementItem();
                        ei.Code = t.Code;
                        if (StockHoldInfo.ContainsKey(ei.Code))
                        {
                            // A code absent from the stock holdings leaves HoldAmount unassigned.
                            ei.HoldAmount = StockHoldInfo[ei.Code].EnableAmount;
                        }
                        // Example: Num 2, Amount 100 and EnableAmount 150 give WeightAmount 200
                        // and LackAmount 50; with 250 held LackAmount is not assigned here,
                        // whereas ItemRefresh sets it to 0.
                        ei.WeightAmount = (int)(Num * t.Amount);
                        if (ei.WeightAmount > ei.HoldAmount)
                        {
                            ei.LackAmount = ei.WeightAmount - ei.HoldAmount;
                        }
                        Items.Add(ei);
                    }
                    // The futures row is appended after all stock rows, so it is the last row; its
                    // target is an integer product with no truncation.
                    ElementItem ej=new ElementItem();
                    ej.Code = SelectedTemplate.BuildCloseSetting.CloseFutureCode.ProdCode;
                    if (FutuHoldInfo.ContainsKey(ej.Code))
                    {
                        ej.HoldAmount = FutuHoldInfo[ej.Code].HoldAmount;
                    }
                    ej.WeightAmount = Num * SelectedTemplate.BuildCloseSetting.CloseFutureAmount;
                    if (ej.WeightAmount > ej.HoldAmount)
                    {
                        ej.LackAmount = ej.WeightAmount - ej.HoldAmount;
                    }
                    Items.Add(ej);
                }
            }
            else
            {
                // Same steps as the buy branch, using the close spot basket and the build futures
                // contract.
                if (SelectedTemplate.BuildCloseSetting.CloseSpot != null)
                {
                    foreach (DetailComTemplateInfoList t in SelectedTemplate.BuildCloseSetting.CloseSpot.ComTemplateList)
                    {
                        ElementItem ei = new ElementItem();
                        ei.Code = t.Code;
                        if (StockHoldInfo.ContainsKey(ei.Code))
                        {
                            ei.HoldAmount = StockHoldInfo[ei.Code].EnableAmount;
                        }
                        ei.WeightAmount = (int)(Num * t.Amount);
                        if (ei.WeightAmount > ei.HoldAmount)
                        {
                            ei.LackAmount = ei.WeightAmount - ei.HoldAmount;
                        }
                        Items.Add(ei);
                    }
                    ElementItem ej = new ElementItem();
                    ej.Code = SelectedTemplate.BuildCloseSetting.BuildFutureCode.ProdCode;
                    if (FutuHoldInfo.ContainsKey(ej.Code))
                    {
                        ej.HoldAmount = FutuHoldInfo[ej.Code].HoldAmount;
                    }
                    ej.WeightAmount = Num * SelectedTemplate.BuildCloseSetting.BuildFutureAmount;
                    if (ej.WeightAmount > ej.HoldAmount)
                    {
                        ej.LackAmount = ej.WeightAmount - ej.HoldAmount;
                    }
                    Items.Add(ej);
                }
            }
        }
        /// <summary>
        /// Only recomputes amounts on the current rows; it neither rebuilds them nor re-reads
        /// holdings.
        /// </summary>
        private void ValueChanged()
        {
            this.ItemRefresh();
        }
        /// <summary>
        /// Rebuilds the rows for the newly selected template from the cached holdings.
        /// </summary>
        private void SelectedChanged()
        {
            this.ItemBuild();
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void ItemRefresh()
        {
            // With an empty template list there is no template to weigh the items by.
            if (SelectedTemplate == null) return;
            // Basket amounts keyed by code; ToDictionary throws ArgumentException if a basket
            // lists a code twice, whereas ItemBuild would add two rows.
            Dictionary<string, DetailComTemplateInfoList> templates = new Dictionary<string, DetailComTemplateInfoList>();
            int FuturesWeight = 0;//期货单比例设置
            string Futucode = "";//期货代码
            // Mirrors ItemBuild's choice of basket and futures leg, so the recomputed targets
            // match the rows it built.
            if (SelectedTemplate.BuildCloseSetting.BuildFutureDirection == FutureDirections.买入 || SelectedTemplate.BuildCloseSetting.BuildFutureDirection == FutureDirections.买开)
            {
                if (SelectedTemplate.BuildCloseSetting.BuildSpotCode != null)//买入需要生成
                {
                    templates = SelectedTemplate.BuildCloseSetting.BuildSpotCode.ComTemplateList.ToDictionary(e => e.Code);
                    FuturesWeight = SelectedTemplate.BuildCloseSetting.CloseFutureAmount;
                    Futucode = SelectedTemplate.BuildCloseSetting.CloseFutureCode.ProdCode;
                }
            }
            else
            {
                if (SelectedTemplate.BuildCloseSetting.CloseSpot != null)
                {
                    templates = SelectedTemplate.BuildCloseSetting.CloseSpot.ComTemplateList.ToDictionary(e => e.Code);
                    FuturesWeight = SelectedTemplate.BuildCloseSetting.BuildFutureAmount;
                    Futucode = SelectedTemplate.BuildCloseSetting.BuildFutureCode.ProdCode;
                }
            }
            // HoldAmount is kept from the last build; only WeightAmount and LackAmount change.
            foreach (ElementItem item in Items)
            {
                if (templates.ContainsKey(item.Code))
                {
                    // As in ItemBuild, the amount is multiplied by Num before truncation: with
                    // Amount 150.5 and Num 3 this gives (int)451.5 = 451.
                    item.WeightAmount = (int)(Num * templates[item.Code].Amount);
                }
                if (item.Code == Futucode)
                {
                    item.WeightAmount = Num * FuturesWeight;
                }
                // Unlike ItemBuild, the shortfall is clamped to 0 here: target 200 with 250 held
                // gives -50, stored as 0.
                item.LackAmount = item.WeightAmount - item.HoldAmount;
                item.LackAmount = item.LackAmount > 0 ? item.LackAmount : 0;
            }
        }
        /// <summary>
        /// Holdings are fetched before Num and the rows are set, so the first build sees current
        /// positions.
        /// </summary>
        private void Loaded()
        {
            // With an empty template list SelectedTemplate stays unset and the list is not
            // built.
            if (TemplateList.Count > 0)
            {
                SelectedTemplate = TemplateList[0];
            }
            this.StockHoldInfoRefresh();
            this.FutuHoldInfoRefresh();
            Num = 1;
            if (SelectedTemplate != null) this.ItemBuild();
        }

        /// <summary>
        /// A shortfall on any row only warns: Yes goes on to ToComfirm, No leaves the dialog as it
        /// is, and either answer is written to the debug output.
        /// </summary>
        private void Comfirm()
        {
            bool havelack = false;
            foreach (ElementItem item in Items)
            {
                if (item.LackAmount > 0)
                {
                    havelack = true;
                    break;
                }
            }
            if (havelack)
            {
                MessageBoxResult result = importWindow.Container.MessageBox.Show("有持仓不足模板，是否继续导入", "", MessageBoxButton.YesNo, MessageBoxImage.Information);
                if (result==MessageBoxResult.Yes)
                {
                    this.ToComfirm();
                }
                Debug.WriteLine(result.ToString());
            }
            else
            {
                this.ToComfirm();
            }
        }

        private void ToComfirm()
        {
            // With an empty template list nothing is recorded and the dialog stays open.
            if (SelectedTemplate == null) return;
            bool tempinfohave = false;
            var buildCloseSetting = SelectedTemplate.BuildCloseSetting;
            // 卖开 and 卖出 count as sell-type; the build and close legs are tested separately.
            bool buildSells = buildCloseSetting.BuildFutureDirection == FutureDirections.卖开 || buildCloseSetting.BuildFutureDirection == FutureDirections.卖出;
            bool closeSells = buildCloseSetting.CloseFutureEntrustDirection == FutureDirections.卖开 || buildCloseSetting.CloseFutureEntrustDirection == FutureDirections.卖出;
            // Every entry with the same TemplateID is updated, since the loop does not stop at the
            // first match.
            foreach (DetailTemplate dt in importWindow.CheckedTemplateList)
            {
                if (SelectedTemplate.TemplateID == dt.TemplateID)
                {
                    tempinfohave = true;
                    dt.StockAvailable = Num;
                    dt.TemplateName = SelectedTemplate.Name;
                    // When both legs are sell-type the close amount wins because it is assigned
                    // second; when neither is, FuturesAvailable keeps its earlier value. Example:
                    // Num 2, build amount 3, close amount 1, both sell-type gives 2.
                    if (buildSells)
                    {
                        dt.FuturesAvailable = Num * SelectedTemplate.BuildCloseSetting.BuildFutureAmount;
                    }
                    if (closeSells)
                    {
                        dt.FuturesAvailable = Num * SelectedTemplate.BuildCloseSetting.CloseFutureAmount;
                    }

                }
            }
            // A new entry takes FuturesAvailable from the build futures amount when only the
            // build direction is sell-type, otherwise from the close futures amount.
            if (!tempinfohave)
            {
                // Returning here skips setting DialogResult, so no entry is added and the dialog
                // is not reported as successful.
                if (SelectedTemplate.TemplateID == "0") return;//空白模板不保存
                importWindow.CheckedTemplateList.Add(new DetailTemplate
                {
                    TemplateID = SelectedTemplate.TemplateID,
                    TemplateName = SelectedTemplate.Name,
                    StockAvailable = Num,
                    FuturesAvailable = Num * (buildSells && !closeSells ? buildCloseSetting.BuildFutureAmount : buildCloseSetting.CloseFutureAmount),
                });
            }
            // Reports success through IDialogResult only after the checked list has been updated
            // or extended.
            DialogResult = true;
        }

        /// <summary>
        /// TemplateList is the container's own collection object, not a copy, so the dialog shows
        /// the same templates as the settings.
        /// </summary>
        public ImportTemplateHoldInfo(HoldInfoImport container)
        {
            StockHoldInfo = new Dictionary<string, StockHoldInfoQueryResponse>();
            FutuHoldInfo = new Dictionary<string, FutureHoldInfoQueryResponse>();
            importWindow = container;
            TemplateList = importWindow.Container.FutureSpotSetting.TemplateSet.TemplateList;
            Items = new ObservableCollection<ElementItem>();
        }
        #region 持仓刷新
        private void StockHoldInfoRefresh()
        {
            // Holdings are requested for the container's stock account; a repeated StockCode in
            // the response keeps the last entry.
            List<StockHoldInfoQueryResponse> response = SELLAFENContext.EntrustData.GetStockHoldInfos(importWindow.Container.GetAccount(OptionGroupAccountType.股票账户), null);
            foreach (var item in response)
            {
                if (StockHoldInfo.ContainsKey(item.StockCode))
                    StockHoldInfo[item.StockCode] = item; //如果字典中已经存在该股票代码信息，则修改
                else
                    StockHoldInfo.Add(item.StockCode, item); //否则添加进来,来自接口返回的实时数据
            }
                
        }
        private void FutuHoldInfoRefresh()
        {
            List<FutureHoldInfoQueryResponse> response = SELLAFENContext.EntrustData.GetFutuHoldInfos(importWindow.Container.GetAccount(OptionGroupAccountType.期货账户), null);
            foreach (var item in response)
            {
                // Only 买入开仓 positions are kept, so a contract's held amount in the rows counts
                // only that side; a repeated ContractCode keeps the last entry.
                if (item.EntrustBS == EntrustBS.买入开仓)
                {
                    if (FutuHoldInfo.ContainsKey(item.ContractCode))
                        FutuHoldInfo[item.ContractCode] = item; //如果字典中已经存在该合约代码信息，则修改
                    else
                        FutuHoldInfo.Add(item.ContractCode, item); //否则添加进来,来自接口返回的实时数据
                }
            }

        }
        #endregion
    }
    /// <summary>
    /// One row of the holdings check: the code, the target amount for the current Num, the amount
    /// held and the shortfall.
    /// </summary>
    public class ElementItem : Setting
    {
        public string Code
        {
            get { return GetValue(() => Code); }
            set { SetValue(() => Code, value); }
        }
        public int WeightAmount
        {
            get { return GetValue(() => WeightAmount); }
            set { SetValue(() => WeightAmount, value); }
        }
        public int HoldAmount
        {
            get { return GetValue(() => HoldAmount); }
            set { SetValue(() => HoldAmount, value); }
        }
        public int LackAmount
        {
            get { return GetValue(() => LackAmount); }
            set { SetValue(() => LackAmount, value); }
        } 
    }

    /// <summary>
    /// Adds no members to ObjectAttributes; its constructor is empty.
    /// </summary>
    public class IndexAttributes : ObjectAttributes
    {
        /// <summary>
        /// 期指
        /// </summary>
        public IndexAttributes()
        {

        }
    }
}
