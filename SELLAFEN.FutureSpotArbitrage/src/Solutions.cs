/*
 * Holds the strategy-scheme region: six automatic scheme slots and two manual ETF apply/redeem
 * slots, each a SolutionsItem created in the constructor. SetContainer must run before the
 * commands are used. It caches the container as arbitrage, loads saved template IDs and grid rows
 * for each slot from ARSchemSetting.json under the root path, and passes the container to every
 * slot. It then makes sure the template list holds a "NULLTemplate" placeholder and reattaches
 * templates to the automatic slots by position. Save writes the same list back in slot order, so
 * list index and slot index stay aligned. Selection commands raise SelectedChanged with the chosen
 * slot, and OnClosed disposes the slots' real templates.
 */
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.IO;
using QUABERIX.Common.Models;


namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 策略方案
    /// </summary>
    public class Solutions :Region
    {

        #region 参数定义 2017/03/29
        /// <summary>
        /// 模板的信息
        /// </summary>
        public List<Dictionary<string, List<SELLAFEN.FutureSpotArbitrage.AutoTradeDataGrid>>> templateIdAndDatasList;

        /// <summary>
        /// The container cast to FutureSpotArbitrage, set only in SetContainer. The commands,
        /// GetTemplateList, LoadData and Save dereference it, so SetContainer has to run first.
        /// </summary>
        private FutureSpotArbitrage arbitrage;

        private bool isInitSolutions;
        #endregion


        #region 响应事件
        /// <summary>
        /// 6个策略方案
        /// </summary>
        public ObservableCollection<SolutionsItem> SolutionItems
        {
            get { return GetValue(() => SolutionItems); }
            set { SetValue(() => SolutionItems, value); }
        }

        /// <summary>
        /// 手动的两种策略方案
        /// </summary>
        public ObservableCollection<SolutionsItem> ManualSolutionsItems
        {
            get { return GetValue(() => ManualSolutionsItems); }
            set { SetValue(() => ManualSolutionsItems, value); }
        }

        /// <summary>
        /// 选中时的小模板
        /// </summary>
        public ObservableCollection<DetailTemplateSetting> DetailTemplateSettings
        {
            get { return GetValue(() => DetailTemplateSettings); }
            set { SetValue(() => DetailTemplateSettings, value); }
        }

        public void GetTemplateList()
        {
            // Assigns the collection reference, so the placeholder inserted below also lands in
            // TemplateSet.TemplateList, which InitSolutionItemsView later searches.
            this.DetailTemplateSettings = arbitrage.FutureSpotSetting.TemplateSet.TemplateList;
            int  ccount = 0;
            // The Where search does not use the loop variable, so ccount ends as either the number
            // of templates or 0. For example, three templates including NULLTemplate give 3. An
            // empty list gives 0 and still gets the placeholder.
            foreach (var vvv in DetailTemplateSettings)
            {
                DetailTemplateSetting v = DetailTemplateSettings.Where(aa => aa.TemplateID == "NULLTemplate").FirstOrDefault();
                if (v != null)
                {
                    ccount += 1;
                }
            }
            if (ccount == 0)
            {
                var nullTemplate = new DetailTemplateSetting();
                nullTemplate.TemplateID = "NULLTemplate";
                nullTemplate.Name = "创建模版";
                // The placeholder goes to index 0 through the application dispatcher, so the
                // change to the observable collection happens on the UI thread.
                // ManualEtfApplyRedeemType and OnClosed treat this ID as "no template".
                System.Windows.Application.Current.Dispatcher.Invoke(() => { this.DetailTemplateSettings.Insert(0, nullTemplate); });
            }
        }
       /// <summary>
       /// 策略方案子策略的展现，Grid呈现还是单个的空白哪一种
       /// </summary>
       public bool IsBuildDetail
        {
            get { return GetValue(() => IsBuildDetail); }
            set
            {
                // The value is stored before DetialShowChanged fires, so handlers that read
                // IsBuildDetail see the new value.
                SetValue(() => IsBuildDetail, value);
                DetialShowChanged?.Invoke(IsBuildDetail);
            }
        }


        public SolutionsItem SolutionSelectItem
        {
            get { return GetValue(() => SolutionSelectItem); }
            set
            {
                SetValue(() => SolutionSelectItem, value);
            }
        }

        public event SelectedChangedHandler SelectedChanged;

        public event DetailShowChanged DetialShowChanged;

        #endregion



        public Solutions() : base()
        {
            templateIdAndDatasList = new List<Dictionary<string, List<SELLAFEN.FutureSpotArbitrage.AutoTradeDataGrid>>>();
            isInitSolutions = true;

            // Starts with no subscribers; ListBoxIetmsSelectionType does nothing until a handler
            // is attached.
            this.SelectedChanged = null;

            SolutionItems = new ObservableCollection<SolutionsItem>();
            // Six automatic slots, each with a fresh GUID as its binding ID and an empty
            // SolutionItemID. SetContainer and InitSolutionItemsView assume exactly this count.
            for (int i = 0; i < 6; i++)
            {
                SolutionsItem item = new SolutionsItem();
                item.SolutionID = Guid.NewGuid().ToString();//绑定的id
                item.solutionIsNull = false;
                item.SolutionItemID = "";
                item.AutoOrManual = "自动";
                SolutionItems.Add(item);

            }
            ManualSolutionsItems = new ObservableCollection<SolutionsItem>();
            for (int i = 0; i < 2; i++)
            {
                SolutionsItem item = new SolutionsItem();
                item.SolutionID = Guid.NewGuid().ToString();//绑定的id
                item.SolutionItemID = "";
                item.solutionIsNull = false;
                item.ManualIsState = false;
                item.AutoOrManual = "手动";
                // Slot 0 is the buy-basket ETF creation scheme and slot 1 the sell-basket
                // redemption scheme; LoadedCommand with "2man" selects slot 0.
                if (i == 0)
                {
                    item.Direction = "买篮子";
                    item.TwoSideName = "自定义ETF申购-买篮子";
                    item.FutureName = " ";
                    item.SpotName = "ETF";
                }
                else
                {
                    item.Direction = "卖篮子";
                    item.TwoSideName = "自定义ETF赎回-卖篮子";
                    item.FutureName = " ";
                    item.SpotName = "ETF";
                }
               
                ManualSolutionsItems.Add(item);

            }

        }

        #region 点击图表list框响应事件

        public ICommand ListBoxIetmsSelectionCommand
        {
            // A new RelayCommand is created on every read of the property.
            get { return new RelayCommand<SolutionsItem>(ListBoxIetmsSelectionType); }
        }

        public int getCount() {
            // Number of handlers subscribed to SelectedChanged, or 0 when there are none.
            return this.SelectedChanged?.GetInvocationList().Count() ?? 0;
        }

        private void ListBoxIetmsSelectionType(SolutionsItem arg)
        {

            if (arg == null) { return; }
            // Without subscribers the click changes nothing, not even the chart.
            if (this.SelectedChanged != null)
            {
                //清空界面原有图表
                arbitrage.ClearChart();
                // An empty SolutionItemID, which every slot has from the constructor, skips the
                // chart update. Otherwise only the template held by the clicked slot is marked
                // selected and redraws its chart, and every other template is deselected.
                if (arg.SolutionItemID != "") {
                    foreach (TemplateItem temp in ((FutureSpotArbitrage)this.Container).TemplateRegion.Values)
                    {
                        if (temp == arg.template)
                        {
                            temp.BasisMonitorItem.isSelected = true;
                            temp.BasisMonitorItem.InitChart();
                        }
                        else {
                            temp.BasisMonitorItem.isSelected = false;
                        }
                    }
                }
                
                // Exceptions thrown by handlers are swallowed, so a failing subscriber does not
                // break the click.
                try
                {
                    SelectedChanged?.Invoke(arg); //默认引发一次代理
                }
                catch
                {
                }
            }
        }


        #endregion

        #region 点击手工撮合响应事件
        /// <summary>
        /// 自定义设置，点击手工撮合板块的响应事件
        /// </summary>
        public ICommand ManualEtfApplyRedeemCommand
        {
            get { return new RelayCommand<SolutionsItem>(ManualEtfApplyRedeemType); }
        }

        /// <summary>
        /// 响应函数：对于手动的两个方案，有点击手工撮合的事件
        /// </summary>
        /// <param name="arg"></param>
        private void ManualEtfApplyRedeemType(SolutionsItem arg)
        {
            // Acts on the current SolutionSelectItem, not on the clicked argument; with nothing
            // selected it returns silently.
            if (this.SolutionSelectItem == null) { return; }
            // A missing template, a missing setting, or the placeholder inserted by
            // GetTemplateList counts as unconfigured. In that case a message box is shown instead
            // of the window.
            if (((this.SolutionSelectItem.template == null) || (this.SolutionSelectItem.template.templateSetting == null)) || (this.SolutionSelectItem.template.templateSetting.TemplateID == "NULLTemplate"))
            {
                ((QCControl)this.Container).MessageBox.Show("模板未配置!", "提示信息", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }
            ManualEtfAR manualEtfAR = new ManualEtfAR();
            manualEtfAR.SetContainer(Container);
            manualEtfAR.SetObject(this.SolutionSelectItem);
            dynamic winset = new System.Dynamic.ExpandoObject();
            winset.ResizeMode = System.Windows.ResizeMode.NoResize;
            winset.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            winset.Height = 250;
            winset.Width = 250;
            winset.Title = "自定义ETF申赎";
            // Opens a fixed-size, centred 250 by 250 window whose content is a ManualEtfAR bound
            // to the selected slot.
            dynamic view = WindowHelper.Show(
                (((QCControl)this.Container).WindowType), manualEtfAR, FutureSpotThemeKeys.ManualETFApplyRedeemTemplateKey, winset);

        }

        #endregion

        public ICommand LoadedCommand
        {
            get
            {
                return new RelayCommand<String>((arg) =>
                {
                    try
                    {
                        if (string.IsNullOrEmpty(arg))
                        {
                            return;
                        }
                        // "4min" selects the first automatic slot and "2man" the first manual
                        // slot. Any other non-empty value returns without raising SelectedChanged,
                        // and any exception is swallowed.
                        if (arg == "4min")
                        {
                            this.SolutionSelectItem = this.SolutionItems[0];
                        }
                        else if (arg == "2man")
                        {
                            this.SolutionSelectItem = this.ManualSolutionsItems[0];
                        }
                        else
                        {
                            return;
                        }
                        this.SelectedChanged?.Invoke(this.SolutionSelectItem);
                    }
                    catch (Exception)
                    {
                    }
                });

            }
        }

        /// <summary>
        /// 初始化各个对象
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            //添加模块容器
            base.SetContainer(container);
            // Cached before LoadData, which writes through arbitrage.SolutionsRegion.
            arbitrage = (FutureSpotArbitrage)base.Container;

            //更新方案为本地配置
            string showPath = Path.Combine((this.Container as QCControl).GetRootPath(), "ARSchemSetting.json");
            this.LoadData(showPath);

            // Slots get the container only after loading. The placeholder is then ensured before
            // InitSolutionItemsView matches saved template IDs against the same template list.
            for (int i = 0; i < 6; i++)
            {
                SolutionItems[i].SetContainer(base.Container);
            }
            for (int i = 0; i < 2; i++)
            {
                ManualSolutionsItems[i].SetContainer(base.Container);
            }
            GetTemplateList();//得到模板名称
            InitSolutionItemsView();//解决方案界面初始化


        }


        /// <summary>
        /// 解决方案界面初始化
        /// </summary>
        private void InitSolutionItemsView() {
            // Only as many saved entries as there are slots are applied. A file with 8 entries
            // fills slots 0 to 5; one with 3 entries fills slots 0 to 2 and leaves slots 3 to 5 as
            // the constructor built them.
            int countof = arbitrage.SolutionsRegion.templateIdAndDatasList.Count;
            if (countof > this.SolutionItems.Count)
            {
                countof = this.SolutionItems.Count;
            }
            for (int scmd = 0; scmd < countof; scmd++)
            {
                Dictionary<string, List<SELLAFEN.FutureSpotArbitrage.AutoTradeDataGrid>> dict = arbitrage.SolutionsRegion.templateIdAndDatasList[scmd];
                // Save writes each entry with a single key, so its first key and first value are
                // the template ID and the slot's grid rows.
                var tempId = dict.Keys.ToList()[0];//模板名称
                var gridlist = dict.Values.ToList()[0];//四条腿的数据
                this.SolutionItems[scmd].AutoTradeDataGrids = gridlist;
                //去匹配模板
                List<DetailTemplateSetting> templateLista = ((FutureSpotArbitrage)base.Container).FutureSpotSetting.TemplateSet.TemplateList.Where(P => P.TemplateID == tempId).ToList();
                // The template is attached and restarted only when exactly one template has the
                // saved ID. No match, or several matches, leave the slot with its grid rows but no
                // template. An entry saved under the empty key matches only a template whose ID is
                // empty.
                if (templateLista.Count == 1)
                {
                    arbitrage.SolutionsRegion.SolutionItems[scmd].SelectedTemplate = templateLista[0];
                    arbitrage.SolutionsRegion.SolutionItems[scmd].RestartSolutions(templateLista[0]);
                }
            }

        }


        /// <summary>
        /// 调取本地数据
        /// </summary>
        /// <param name="path"></param>
        public void LoadData(String path)
        {
            List<Dictionary<string, List<AutoTradeDataGrid>>> tempIdAndGirdList =
             JsonHelper.Read<List<Dictionary<string, List<AutoTradeDataGrid>>>>(path);
            // A null read keeps the existing list; on first load that is the empty list from the
            // constructor.
            if (tempIdAndGirdList != null) 
            {
                arbitrage.SolutionsRegion.templateIdAndDatasList = tempIdAndGirdList;
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // The list is rebuilt from scratch in slot order, so entry i always describes
            // SolutionItems[i], which InitSolutionItemsView relies on.
            arbitrage.SolutionsRegion.templateIdAndDatasList.Clear();
            foreach (var solution in SolutionItems)
            {
                Dictionary<string, List<AutoTradeDataGrid>> dict = new Dictionary<string, List<AutoTradeDataGrid>>();
                if (solution != null && solution.template != null)
                {
                    solution.template.PortfolioInfo.Save();
                    dict[solution.template.templateSetting.TemplateID] = solution.AutoTradeDataGrids;
                }
                else
                {
                    // Slots without a template are still written, under the empty key, so that
                    // positions stay aligned.
                    dict[""] = solution.AutoTradeDataGrids;

                }
                arbitrage.SolutionsRegion.templateIdAndDatasList.Add(dict);
                solution.SaveBasisMonitor();//保存图像的参数
            }
            // Manual slots only save their portfolio info; they are not part of the JSON list.
            foreach (var solution in ManualSolutionsItems)
            {
                if (solution != null && solution.template != null)
                {
                    solution.template.PortfolioInfo.Save();
                }
            }
            //保存方案的部分参数,保存到本地数据里面
            string showPath = Path.Combine((this.Container as QCControl).GetRootPath(), "ARSchemSetting.json");
            JsonHelper.Save<List<Dictionary<string, List<AutoTradeDataGrid>>>>(arbitrage.SolutionsRegion.templateIdAndDatasList, showPath);
        }

        private void TradeAdapter_OnStockEntrustQueryResponse(StockEntrustQueryResponse response)
        {

            //交易成功则暂停
            //STOCK_EXEC_ST_FULLY_EXECUTED  /* 全部成交 */  是 9
            if (response.EntrustStatus == EntrustStatus.EntrustStatusFullExecute)
            {
                TradeAdapter trade = ((FutureSpotArbitrage)this.Container).TradeAdapter;
                // The batch number of the fully executed stock order is mapped back to its
                // template ID.
                string id = trade.GetTemplateID(response.BatchNo);

                foreach (var item in SolutionItems)
                {
                    if (item.template != null)
                    {
                        // Only the slot whose template ID matches is set to started and not
                        // stopped. RemoveSolutionsList runs for every slot that has a template,
                        // matched or not.
                        if (item.template.templateSetting.TemplateID == id)
                        {
                            item.IsStart = true;
                            item.IsStop = false;
                        }
                        item.template.RemoveSolutionsList(item);
                    }

                }
            }
        }

        private void TradeAdapter_OnFutureEntrustQueryResponse(FutureEntrustQueryResponse response)
        {
            //交易成功则暂停
            //FUTURE_ENTRUST_SUBMIT_STATUS_FULL   /* 全部成交 */        ＝4

            if (response.EntrustSubmitStatus == '4')
            {
                TradeAdapter trade = ((FutureSpotArbitrage)this.Container).TradeAdapter;
                string key = ArbitrageHelper.GetFutureKey(response);
                // Future orders not recorded in FutureToSpotDict are ignored. A recorded order is
                // mapped to its stored value and from there to a template ID, and the slots are
                // then updated as in the stock handler.
                if (trade.FutureToSpotDict.ContainsKey(key) == false)
                { return; }
                string id = trade.GetTemplateID(trade.FutureToSpotDict[key]);


                foreach (var item in SolutionItems)
                {
                    if (item.template != null)
                    {
                        if (item.template.templateSetting.TemplateID == id)
                        {
                            item.IsStart = true;
                            item.IsStop = false;
                        }
                        item.template.RemoveSolutionsList(item);

                    }

                }
            }
        }

        /// <summary>
        /// 设置初始化选中值
        /// </summary>
        public void SeetInitSelected()
        {
                // Raises SelectedChanged with the current selection, which is null if nothing has
                // been selected yet.
                this.SelectedChanged?.Invoke(this.SolutionSelectItem);
        }


        /// <summary>
        /// 释放对象
        /// </summary>
        public override void OnClosed()
        {

            foreach (var item in SolutionItems)
            {
                if (item.template != null)
                {
                    // The placeholder template is skipped; every other template held by an
                    // automatic or manual slot is disposed.
                    if (item.template.templateSetting.TemplateID != "NULLTemplate")
                    {
                        item.template.Dispose();
                    }
                }
            }
            foreach (var item in ManualSolutionsItems)
            {
                if (item.template != null)
                {
                    if (item.template.templateSetting.TemplateID != "NULLTemplate")
                    {
                        item.template.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Signature of DetialShowChanged, which carries the new IsBuildDetail value.
        /// </summary>
        public delegate void DetailShowChanged(bool isBuildDetail);

        /// <summary>
        /// Signature of SelectedChanged, which carries the slot that was selected.
        /// </summary>
        public delegate void SelectedChangedHandler(SolutionsItem item);

    }
}
