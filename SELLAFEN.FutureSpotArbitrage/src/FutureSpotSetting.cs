/*
 * Holds the settings dialog for future-spot arbitrage and two UI regions. FutureSpotSetting groups
 * four sub-settings. When its view loads, it fills lookup lists: ETF codes on a background task,
 * indexes from a JSON file or built-in defaults, and futures contracts from the container. On OK
 * it validates each sub-setting before writing itself to JSON. SetContainer must run before Save
 * or InitContracts, since both cast Container. FsGeneral follows the solutions region's selection,
 * rebinding the spread chart to the selected template's monitor item and forwarding its live
 * points; HandicapOffset stores a manual quote side and tick offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Newtonsoft.Json;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Core;
using QUABERIX.Common.Models;
using SELLAFEN.DataCenter;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.Windows.Media;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class FutureSpotSetting : Setting, IDialogResult, IContainer
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public FutureSpotSetting()
        {
            // All collections and sub-settings are created up front, so Validate, SetContainer and
            // the Init methods can dereference them without null checks; deserialization may later
            // replace the sub-settings.
            ETFCodes = new List<FullCode>();
            this.Indexes = new List<Index>();
            this.ContractCodes = new List<FullCode>();
            OtherSetting = new OtherSetting();
            PortfolioSetting = new PortfolioSetting();
            this.TemplateSet = new TemplateSetting();
            EtfTempSetting = new EtfTemplateSetting();
        }

        /// <summary>
        /// 模态对话框按钮返回结果true,false
        /// </summary>
        public bool? DialogResult
        {
            get
            {
                // Only Save sets this, to true, and only after the file has been written.
                return this.GetValue(() => this.DialogResult);
            }
            set
            {
                this.SetValue(() => this.DialogResult, value);
            }
        }

        /// <summary>
        /// 股指期货代码集合
        /// </summary>
        [JsonIgnore]
        public List<FullCode> ETFCodes
        {
            get
            {
                // Excluded from JSON, so this list is rebuilt by InitEtf on every load rather than
                // restored from the settings file.
                return this.GetValue(() => this.ETFCodes);
            }
            set
            {
                this.SetValue(() => this.ETFCodes, value);
            }
        }

        /// <summary>
        /// 获得成分股代码集合
        /// </summary>
        /// <returns></returns>
        public List<FullCode> GetETFCodes()
        {
            // Takes the same lock that InitEtf holds while it clears and refills the list, so a
            // call made during a refill waits until the refill finishes.
            lock (this.ETFCodes)
            {
                return this.ETFCodes;
            }
        }


        /// <summary>
        /// 指数集合
        /// </summary>
        [JsonIgnore]
        public List<Index> Indexes
        {
            get
            {
                // Excluded from JSON; InitIndex fills it from Resources\Json\Indexes.json or
                // defaults.
                return this.GetValue(() => this.Indexes);
            }
            set
            {
                this.SetValue(() => this.Indexes, value);
            }
        }


        /// <summary>
        /// 期货代码集合
        /// </summary>
        [JsonIgnore]
        public List<FullCode> ContractCodes
        {
            get
            {
                // Excluded from JSON; InitContracts rebuilds it from the container's contract
                // list.
                return this.GetValue(() => this.ContractCodes);
            }
            set
            {
                this.SetValue(() => this.ContractCodes, value);
            }
        }

        public OtherSetting OtherSetting
        {
            get
            {
                // Unlike the three lists above, this and the next three sub-settings are
                // serialized by Save and each takes part in Validate.
                return this.GetValue(() => this.OtherSetting);
            }
            set
            {
                this.SetValue(() => this.OtherSetting, value);
            }
        }

        /// <summary>
        /// 投资组合页面
        /// </summary>
        public PortfolioSetting PortfolioSetting
        {
            get
            {
                return this.GetValue(() => this.PortfolioSetting);
            }
            set
            {
                this.SetValue(() => this.PortfolioSetting, value);
            }
        }

        /// <summary>
        /// 模式设置
        /// </summary>
        public TemplateSetting TemplateSet
        {
            get
            {
                return this.GetValue(() => this.TemplateSet);
            }
            set
            {
                this.SetValue(() => this.TemplateSet, value);
            }
        }

        /// <summary>
        /// ETF模式设置
        /// </summary>
        public EtfTemplateSetting EtfTempSetting
        {
            get
            {
                return this.GetValue(() => this.EtfTempSetting);
            }
            set
            {
                this.SetValue(() => this.EtfTempSetting, value);
            }
        }
        /// <summary>
        /// 页面加载的命令
        /// </summary>
        [JsonIgnore]
        public ICommand LoadedCommand
        {
            get
            {
                // A new command is built on each get. InitEtf returns immediately and fills
                // ETFCodes later, while InitIndex and InitContracts finish before the handler
                // returns.
                return new RelayCommand(() =>
                {
                    InitEtf();
                    InitIndex();
                    InitContracts();
                });
            }
        }


        /// <summary>
        /// 确定按钮的命令
        /// </summary>
        [JsonIgnore]
        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Save may return without doing anything if validation fails, which leaves the
                    // dialog open because DialogResult stays unset.
                    Save();
                });
            }
        }

        /// <summary>
        /// 验证设置的信息
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Checks run in this fixed order and stop at the first failure, so later sub-settings
            // are not validated once an earlier one fails; all four must pass for true.
            if (!this.PortfolioSetting.Validate())
            {
                return false;
            }
            if (!this.OtherSetting.Validate())
            {
                return false;
            }
            if (!this.TemplateSet.Validate())
            {
                return false;
            }
            if (!this.EtfTempSetting.Validate())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 保存设置
        /// </summary>
        public override void Save()
        {
            // An invalid setting writes nothing, leaving both the file and DialogResult as they
            // were.
            if (!Validate())
            {
                return;
            }
            // The container must be a QCControl, or the cast throws. The file lives where that
            // control loads it (FirstLoadFutureSpotSettingFromFile).
            string filePath = Path.Combine(((QCControl)this.Container).GetRootPath(), @"ArbitrageSettings\FutureSpotSetting.json");
            // The whole object is written, but members marked JsonIgnore (the three code lists and
            // the commands) are left out.
            JsonHelper.Save(this, filePath);
            // Set only after the write, so a throwing save does not close the dialog as accepted.
            DialogResult = true;
            PortfolioSetting.Closed();
        }

        /// <summary>
        /// 设置容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // The base call must come first so Container is set before children are wired; the
            // children receive this setting object, not the outer container.
            base.SetContainer(container);
            this.EtfTempSetting.SetContainer(this);
            this.PortfolioSetting.SetContainer(this);
            this.TemplateSet.SetContainer(this);
            this.OtherSetting.SetContainer(this);
        }
        
        /// <summary>
        /// 加载ETF代码
        /// </summary>
        private void InitEtf()
        {
            // Runs off the calling thread; a fault anywhere in the body is passed to the logger by
            // the OnlyOnFaulted continuation instead of being rethrown.
            Task.Factory.StartNew(() =>
            {
                List<ETFCodeQueryResponse> list = SELLAFENContext.EntrustData.QueryETFCode();
                lock (ETFCodes)
                {
                    // The list is cleared and refilled in place while locked, so readers using
                    // GetETFCodes never see it half built.
                    ETFCodes.Clear();
                    foreach (var item in list)
                    {
                        // Each fund code is looked up separately and only the first snapshot
                        // returned is kept; a fund with a null or empty result is skipped, so the
                        // list can be shorter than the query result.
                        IList<QUABERIX.Common.Models.QuoteSnapshot> codes = QuaberixContext.QuoteAdapter.GetKeyboradWizard(item.FundCode, 20, null, null);
                        if (codes != null && codes.Count > 0)
                        {
                            ETFCodes.Add(new FullCode() { QuoteCode = codes[0] });
                        }
                    }
                }
            }).ContinueWith(t => SELLAFENUserContext.Logger.LogException(t.Exception, null), TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// 初始化指数字典
        /// </summary>
        private void InitIndex()
        {
            // A relative path, so it resolves against the process working directory.
            string indexFilePath = Path.Combine(@"Resources\Json", "Indexes.json");
            Indexes = JsonHelper.Read<List<Index>>(indexFilePath);

            //InitIndex
            if (this.Indexes == null)
            {
                // Used only when the read yields null; a file that parses to an empty list keeps
                // that empty list and no defaults are added.
                this.Indexes = new List<Index>();

                this.Indexes.Add(new Index()
                {
                    ContractType = "IF",
                    IndexCode = "IF0000",
                    IndexName = "沪深指数",
                    ContractMarket = "SF",
                    MarketCode = "000300",
                    Multiplier = 300,
                    PriceTick = 0.2
                });

                this.Indexes.Add(new Index()
                {
                    ContractType = "IH",
                    IndexCode = "IH0000",
                    IndexName = "上证50",
                    MarketCode = "000016",
                    ContractMarket = "SF",
                    Multiplier = 300,
                    PriceTick = 0.2
                });

                this.Indexes.Add(new Index()
                {
                    ContractType = "IC",
                    IndexCode = "IC0000",
                    IndexName = "中证500",
                    MarketCode = "000905",
                    ContractMarket = "SF",
                    Multiplier = 200,
                    PriceTick = 0.2
                });
            }
        }

        /// <summary>
        /// 加载期货代码
        /// </summary>
        private void InitContracts()
        {
            try
            {
                // Casts the container; if it is not a FutureSpotArbitrage, or its list is null,
                // the catch below leaves ContractCodes empty.
                List<ContractCodeQueryResponse> oldCodes = ((FutureSpotArbitrage)this.Container).ContractCodes;
                this.ContractCodes.Clear();
                foreach (ContractCodeQueryResponse item in oldCodes)
                {
                    // Keeps only entries whose exchange type is "SF", whose contract type begins
                    // with "IF" and whose product class is FUTURES; other types such as "IH" or
                    // "IC" are dropped.
                    if (item.ExchangeType == "SF" && item.ContractType.StartsWith("IF") && item.ProductClass == ProductClassType.FUTURES)
                    {
                        FullCode fullCode = new FullCode();
                        fullCode.ProdCode = item.ContractCode;
                        fullCode.Market = item.ExchangeType;

                        this.ContractCodes.Add(fullCode);
                    }
                }

                // Sorting by ProdCode builds a new list and assigns it through the setter, instead
                // of reordering the one filled above.
                this.ContractCodes = this.ContractCodes.OrderBy(c => c.ProdCode).ToList();
            }
            catch (Exception)
            {
                // Any failure, including one partway through the loop, replaces the list with an
                // empty one rather than keeping a partial set.
                this.ContractCodes = new List<FullCode>();
            }
        }
    }

    /// <summary>
    /// 通用设置
    /// </summary>
    public class FsGeneral : Region
    {
        /// <summary>
        /// 折溢价图
        /// </summary>
        public QUABERIX.Component.Quote.QuaberixQuoteSpreadsChartByTick Chart { get; set; }
        /// <summary>
        /// 当前正在绘图的模板对象
        /// </summary>
        BasisMonitorItem ChartedItem { get; set; }
        /// <summary>
        /// 当前正在绘图的模板id
        /// </summary>
        string ChartedItemID { get; set; }
        /// <summary>
        /// 设置容器
        /// 在容器可用之前会执行，如果控件存在加载操作必须在执行上下文中处理(Commands)
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // The container must be set before the cast below; a failure in either step is
            // swallowed and leaves the region without a selection subscription, and possibly
            // without Chart.
            base.SetContainer(container);
            try
            {
                this.Chart = ((FutureSpotArbitrage)this.Container).Chart;
                // The handler is removed before it is added, so calling SetContainer more than
                // once still leaves a single subscription.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ((FutureSpotArbitrage)this.Container).SolutionsRegion.SelectedChanged -= this.Region_SelectedChange;
                    ((FutureSpotArbitrage)this.Container).SolutionsRegion.SelectedChanged += this.Region_SelectedChange;
                }));
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// 监听方案变更
        /// </summary>
        /// <param name="newItem"></param>
        private void Region_SelectedChange(SolutionsItem newItem)
        {
            // A solution with no template, or whose template ID is "指标无参考", unbinds the chart by
            // passing null.
            BasisMonitorItem chartItem = newItem.template?.BasisMonitorItem;
            if (newItem.template == null || newItem.template.templateSetting.TemplateID == "指标无参考")
            {
                chartItem = null;
            }
            // Reselecting the item already charted returns early, so the chart is not cleared and
            // refilled.
            if (chartItem == this.ChartedItem) return;
            // Detach from the old item before switching so its updates stop reaching this chart.
            if (this.ChartedItem != null) this.ChartedItem.ChartDataUpdated -= this.Item_ItemChanged;
            //变更图表绑定对象
            this.ChartedItem = chartItem;
            this.ChartedItemID = this.ChartedItem?.templateItem?.templateSetting?.TemplateID;
            // Removing the handler before adding it below keeps exactly one subscription even if
            // this item was attached before.
            if (this.ChartedItem != null) this.ChartedItem.ChartDataUpdated -= this.Item_ItemChanged;
            BindItemInfo(this.ChartedItem);//绑定模板数据
            if (this.ChartedItem != null)
            {
                this.ChartedItem.ChartDataUpdated += this.Item_ItemChanged;
            }
        }
        /// <summary>
        /// 图表切换
        /// </summary>
        /// <param name="item"></param>
        private void BindItemInfo(BasisMonitorItem item)
        {
            // With no chart there is nothing to bind; otherwise the chart is cleared on the
            // calling thread and rebuilt on its dispatcher.
            if (this.Chart == null) return;
            this.Chart.ClearChart();
            this.Chart.Dispatcher.Invoke(new Action(() =>
             {
                 if (item == null)
                 {
                     // With no item, the same three series are set up under the ID "0" with no
                     // trade periods and no points.
                     this.Chart.SetSymbol(new List<QUABERIX.Component.Quote.SpreadSeries>()
                     {
                         new QUABERIX.Component.Quote.SpreadSeries()
                         {

                             LineColor = Colors.Red,
                             Name = "折溢价"
                         },
                         new QUABERIX.Component.Quote.SpreadSeries()
                         {
                              LineColor = Colors.Blue,
                             Name = "折溢价最低"
                         },
                          new QUABERIX.Component.Quote.SpreadSeries()
                         {
                             LineColor = Colors.Yellow,
                             Name = "折溢价最高"
                         },

                     }, "0");
                 }
                 else
                 {
                     try
                     {
                         this.Chart?.SetSymbol(new List<QUABERIX.Component.Quote.SpreadSeries>()
                         {
                             new QUABERIX.Component.Quote.SpreadSeries()
                             {
                                 LineColor = Colors.Red,
                                 Name = "折溢价"
                             },
                             new QUABERIX.Component.Quote.SpreadSeries()
                             {
                                 LineColor = Colors.Blue,
                                 Name = "折溢价最低"
                             },
                             new QUABERIX.Component.Quote.SpreadSeries()
                             {
                                 LineColor = Colors.Yellow,
                                 Name = "折溢价最高"
                             }

                         }, item.templateItem.templateSetting.TemplateID);
                         //增加交易时间限定屏蔽非交易时间点显示
                         this.Chart.Chart.TradePeriods = new ModulusFE.TradePeriods();
                         // Trade periods come from the IF0000 snapshot in market SF; a missing
                         // snapshot, or a last price below 0.00001, means the sections cannot be
                         // trusted.
                         var  indexSnap = QuoteHelper.GetSnapshot("IF0000", "SF");
                         var now = DateTime.Now;
                         IList<TradeSection> sections = new List<TradeSection>();
                         if (indexSnap == null || indexSnap.LastPrice < .00001M)
                         {
                             // The fallback sections are given in minutes after midnight: 9.5 h
                             // gives 570 and 11.5 h gives 690, then 13 h gives 780 and 15 h gives
                             // 900.
                             sections.Add(new TradeSection()
                             {
                                 OpenTime = 930,
                                 OpenMinutes = Convert.ToInt32(TimeSpan.FromHours(9.5).TotalMinutes),
                                 CloseMinutes = Convert.ToInt32(TimeSpan.FromHours(11.5).TotalMinutes),
                                 CloseTime = 1130
                             });
                             sections.Add(new TradeSection()
                             {
                                 OpenTime = 1300,
                                 OpenMinutes = Convert.ToInt32(TimeSpan.FromHours(13).TotalMinutes),
                                 CloseMinutes = Convert.ToInt32(TimeSpan.FromHours(15).TotalMinutes),
                                 CloseTime = 1500
                             });
                             SELLAFENUserContext.Logger.LogWarn("ParseIF0000TradeSection is error,deal as normal", null);
                         }
                         else
                         {
                             sections = indexSnap.MarketInfo.TradeSections;
                         }
                         foreach (var s in sections)
                         {
                             // Each section is anchored to today's date, so OpenMinutes 570
                             // becomes today 09:30 and CloseMinutes 690 becomes today 11:30.
                             this.Chart.Chart.TradePeriods.Add(new ModulusFE.TradePeriod(now.Date.AddMinutes(s.OpenMinutes), now.Date.AddMinutes(s.CloseMinutes)));
                         }
                         // Points gathered before binding are replayed once; after that,
                         // Item_ItemChanged supplies live points.
                         if (item.InitCharData.Count != 0)
                         {
                             this.Chart?.AddPointList(item.InitCharData.ToList(), item.templateItem.templateSetting.TemplateID);
                         }
                     }
                     catch (Exception ex)
                     {
                         // Errors while building series, periods or initial points are logged, so
                         // a bad template leaves a partial chart instead of throwing on the
                         // dispatcher.
                         SELLAFENUserContext.Logger.LogException(ex, null);
                     }
                 }
             }));
        }
        /// <summary>
        /// 数据接收
        /// </summary>
        /// <param name="info"></param>
        /// <param name="id"></param>
        private void Item_ItemChanged(List<QUABERIX.Component.Quote.SpreadsInfo> info, string id)
        {
            // Drops updates tagged with any ID other than the charted template's.
            if (id != this.ChartedItemID) return;
            // BeginInvoke queues the point without blocking the thread that raised the update.
            this.Chart.Dispatcher.BeginInvoke(new Action(() => { this.Chart.AddPoint(info, id); }));
        }
        /// <summary>
        /// 关闭事件
        /// </summary>
        public override void OnClosed()
        {
            ((FutureSpotArbitrage)this.Container).SolutionsRegion.SelectedChanged -= this.Region_SelectedChange;
            // Undoes both subscriptions made in SetContainer and Region_SelectedChange, so closed
            // regions receive no further updates.
            if (this.ChartedItem != null) this.ChartedItem.ChartDataUpdated -= this.Item_ItemChanged;
            // The null check covers a region whose SetContainer failed before Chart was assigned.
            this.Chart?.ClearChart();
        }
    }
    /// <summary>
    /// 手动报价使用偏移
    /// </summary>
    public class HandicapOffset : Region
    {
        /// <summary>
        /// 手动方向对应盘口
        /// </summary>
        public FutureHandicap ManualBuySellHandicap
        {
            get
            {
                return this.GetValue(() => this.ManualBuySellHandicap);
            }
            set
            {
                this.SetValue(() => this.ManualBuySellHandicap, value);
            }
        }
        /// <summary>
        /// 手动报价偏移刻度
        /// </summary>
        public int ManualHandicapOffset
        {
            get
            {
                // No bound is applied here; any int, including a negative one, is stored as given.
                return this.GetValue(() => this.ManualHandicapOffset);
            }
            set
            {
                this.SetValue(() => this.ManualHandicapOffset, value);
            }
        }
    }
}
