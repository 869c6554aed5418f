/*
 * Keeps a user-edited list of virtual portfolios (baskets) and prices their components from live
 * quotes. Commands open a dialog to create or edit a portfolio, or remove one from PortfiloList.
 * PortfolioSetUpdate rebuilds a portfolio's component list from its ETFs' holdings and then calls
 * UpdateList, which sets last prices and percentage weights on the UI thread. SetContainer must
 * run before quotes arrive because it hooks the quote push event that fills snapshotDict, and
 * Closed removes that hook again.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using SELLAFEN;
using TORREBEX.WPF.Controls;
using System.Collections.ObjectModel;
using TORREBEX.Log;
using SELLAFEN.DataCenter;
using System.Collections.Generic;
using QUABERIX.Adapter.Quote;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System.Linq;
using System.Threading.Tasks;
using SELLAFEN.Common;
using Newtonsoft.Json;
using TORREBEX.WPF.Core;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 组合设置
    /// </summary>
    public class PortfolioSetting : Setting
    {
        public PortfolioSetting()
        {
            // Quote cache keyed as product code, a comma, then the first four characters of the
            // market code; OnPublished, GetSnapshot and GetSnapshotList all use this key.
            snapshotDict = new Dictionary<string, QuoteSnapshot>();
            // Created here but nothing in this class reads or writes it.
            etfDetailDict = new Dictionary<string, ETFDetailInfoResponse>();

            PortfiloList = new ObservableCollection<DetailComInfo>();
        }

        /// <summary>
        /// 实时行情信息
        /// </summary>
        private Dictionary<string, QuoteSnapshot> snapshotDict;

        /// <summary>
        /// ETF详细信息
        /// </summary>
        private Dictionary<string, ETFDetailInfoResponse> etfDetailDict;

        /// <summary>
        /// 篮子列表
        /// </summary>
        public ObservableCollection<DetailComInfo> PortfiloList
        {
            get { return GetValue(() => PortfiloList); }
            set { SetValue(() => PortfiloList, value); }
        }

        /// <summary>
        /// 选中的组合
        /// </summary>
        [JsonIgnore]
        public DetailComInfo SelectPortfolio
        {
            get { return GetValue(() => SelectPortfolio); }
            set { SetValue(() => SelectPortfolio, value); }
        }

        /// <summary>
        /// 增加组合
        /// </summary>
        [JsonIgnore]
        public ICommand AddPortfolioCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand; passing null makes the
                // dialog create a new portfolio.
                return new RelayCommand(() =>
                {
                    AddNAlterPortfolio(null);
                });
            }
        }

        /// <summary>
        /// 编辑组合
        /// </summary>
        [JsonIgnore]
        public ICommand AlterPortfolioCommand
        {
            get
            {
                // The command parameter wins, and SelectPortfolio is the fallback only when no
                // parameter is passed; the two conditions exclude each other, so at most one edit
                // runs per click.
                return new RelayCommand<DetailComInfo>(a =>
                {
                    if (a != null)
                    {
                        AddNAlterPortfolio(a);
                    }
                    if (a == null && SelectPortfolio != null)
                        AddNAlterPortfolio(SelectPortfolio);
                });
            }
        }

        /// <summary>
        /// 删除组合
        /// </summary>
        [JsonIgnore]
        public ICommand DelPortfolioCommand
        {
            get
            {
                // Removal uses the same rule as editing: the explicit parameter first, otherwise
                // the current selection, and nothing happens if both are null.
                return new RelayCommand<DetailComInfo>(a =>
                {
                    if (a != null)
                    {
                        PortfiloList.Remove(a);
                    }
                    if (a == null && SelectPortfolio != null)
                        PortfiloList.Remove(SelectPortfolio);
                });
            }
        }


        /// <summary>
        /// 切换组合
        /// </summary>
        public ICommand SelectedChangedCommand
        {
            get
            {
                // Only recalculates prices and weights for the chosen portfolio; the component
                // list itself is not rebuilt here.
                return new RelayCommand<DetailComInfo>(a =>
                {
                    if (a != null)
                    {
                        UpdateList(a);
                    }
                });
            }
        }

        /// <summary>
        /// 增加&修改虚拟组合基础信息
        /// </summary>
        /// <param name="portfolio"></param>
        private void AddNAlterPortfolio(DetailComInfo portfolio = null)
        {
            TradeTemplateDetail window = new TradeTemplateDetail();
            window.SetContainer(Container);
            // The dialog needs the index list from the strategy settings, so without it the user
            // is prompted to query indexes first and no dialog opens.
            if ((Container.Container as FutureSpotArbitrage).FutureSpotSetting.Indexes == null)
            {
                (Container.Container as FutureSpotArbitrage).MessageBox.Show(Think.DataLocalizer.FutureSpotCenter.QueryIndex);
                return;
            }
            window.Init(portfolio);
            // Window options are passed as a dynamic bag, so the property names must match
            // whatever WindowHelper.CreateWindow reads.
            dynamic buildOption = new System.Dynamic.ExpandoObject();
            buildOption.ResizeMode = ResizeMode.NoResize;
            buildOption.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            buildOption.Width = 250;
            buildOption.Hight = 250;
            buildOption.Title = Think.DataLocalizer.FutureSpotCenter.CreateVirtualCmb;
            var ret = WindowHelper.CreateWindow((Container.Container as FutureSpotArbitrage).WindowType, window, Themes.FutureSpotThemeKeys.PorfolioAddModifyTemplateKey, buildOption);
            // Comparing with true also covers a null result, so a cancelled or closed dialog
            // changes nothing.
            if (ret == true)
            {
                if (portfolio == null)
                {
                    // New portfolios get the container and a fresh id; format "N" gives 32 hex
                    // digits with no hyphens.
                    var combofolio = new DetailComInfo();
                    combofolio.SetContainer(Container);
                    combofolio.TemplateID = Guid.NewGuid().ToString("N");
                    combofolio.Name = window.Name;
                    combofolio.PerIndexAmount = window.PerAmount;
                    combofolio.ForecastCash = window.Money;
                    combofolio.Index = window.Index;
                    PortfiloList.Add(combofolio);
                }
                else
                {
                    // Editing writes the dialog values back onto the same instance, so bindings to
                    // that portfolio update in place.
                    portfolio.Name = window.Name;
                    portfolio.PerIndexAmount = window.PerAmount;
                    portfolio.ForecastCash = window.Money;
                    portfolio.Index = window.Index;
                }
            }
        }

        /// <summary>
        /// 更新篮子列表
        /// </summary>
        /// <param name="etfDetailTemplateSetting"></param>
        public void UpdateEtfList(EtfDetailTemplateSetting etfDetailTemplateSetting)
        {
            // Only portfolios whose selected ETF comes from the changed template are rebuilt, each
            // on its own background task; PortfolioSetUpdate marshals its collection changes to
            // the dispatcher.
            foreach (var detail in this.PortfiloList)
            {
                if (detail.SelectETF != null)
                {
                    if (detail.SelectETF.TemplateID == etfDetailTemplateSetting.TemplateID)
                    {
                        Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                // Errors from the rebuild are shown to the user in a message box,
                                // because the task would otherwise hide them.
                                this.PortfolioSetUpdate(detail);
                            }
                            catch (Exception ex)
                            {
                                (Container.Container as FutureSpotArbitrage).MessageBox.Show(ex.Message, Think.DataLocalizer.Tip.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        });
                    }
                }

            }
        }

        /// <summary>
        /// 设置当前容器
        /// </summary>
        /// <param name="container"></param>
        public override void SetContainer(IContainer container)
        {
            // Portfolios loaded from saved settings do not have a container yet, so each one gets
            // the current container here.
            base.SetContainer(container);
            foreach (var item in this.PortfiloList)
            {
                item.SetContainer(this.Container);
            }
            // Each call adds one more handler, so SetContainer and Closed must be called in pairs
            // to avoid handling every quote more than once.
            QuaberixContext.QuoteAdapter.OnPublished += QuoteAdapter_OnPublished;
        }

        /// <summary>
        /// 实时行情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void QuoteAdapter_OnPublished(object sender, QuoteSnapshot e)
        {
            // MarketCode must be at least four characters long, or Substring throws.
            var key = e.ProdCode + "," + e.MarketCode.Substring(0, 4);
            // The cache stores a clone of the pushed snapshot.
            var val = QuoteSnapshot.Clone(e);
            if (snapshotDict.ContainsKey(key))
            {
                snapshotDict[key] = val;
            }
            else
            {
                snapshotDict.Add(key, val);
            }
        }

        /// <summary>
        /// 关闭释放对象
        /// </summary>
        public void Closed()
        {
            // Passes an empty code list for this owner, then unhooks the push handler so the cache
            // stops growing.
            QuaberixContext.QuoteAdapter.Subscribe(new List<QuoteCode>(), this, SubscribeType.PRICE);
            QuaberixContext.QuoteAdapter.OnPublished -= QuoteAdapter_OnPublished;

        }
        /// <summary>
        /// 更新组合篮子信息的价格和权重
        /// </summary>
        public void UpdateList(DetailComInfo portfolio)
        {
            // Invoke is synchronous, so a caller on a worker thread waits until pricing has
            // finished on the UI thread.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {

                if (portfolio.ComTemplateList.Count > 0)
                {
                    double totalValue = 0;
                    //系统篮子波动过快，同步会出现问题
                    lock (portfolio)
                    {
                        try
                        {
                            List<QuoteCode> qCodeList = new List<QuoteCode>();
                            foreach (var componment in portfolio.ComTemplateList)
                            {
                                qCodeList.Add(new QuoteCode() { ProdCode = componment.Code, MarketCode = componment.Market });
                            }
                            // Fetches fresh snapshots for all components in one request instead of
                            // reading snapshotDict.
                            var sDict = GetSnapshotDict(qCodeList);
                            foreach (var componment in portfolio.ComTemplateList)
                            {
                                var key = componment.Code + "," + componment.Market.Substring(0, 4);
                                // Components with no snapshot are skipped; they keep their old
                                // LastPrice but are left out of totalValue.
                                if (!sDict.ContainsKey(key))
                                    continue;
                                var snapshot = sDict[key];
                                if (snapshot == null)
                                {
                                    continue;
                                }
                                // Halted or suspended securities are valued at the previous close
                                // and flagged Suspended; all others use the last price.
                                if (snapshot.TradeStatus != TradeStatus.HALT && snapshot.TradeStatus != TradeStatus.SUSPENDED)
                                {
                                    componment.status = SecurityStatusEnum.Normal;
                                    componment.LastPrice = (double)snapshot.LastPrice;
                                }
                                else
                                {
                                    componment.status = SecurityStatusEnum.Suspended;
                                    componment.LastPrice = (double)snapshot.PreClose;
                                }
                                totalValue += componment.Amount * componment.LastPrice;
                            }
                            foreach (var componment in portfolio.ComTemplateList)
                            {
                                // Weight is the component's value as a share of basket value; for
                                // example, 100 shares at 10 and 300 at 5 give a total of 2500 and
                                // weights of 40 and 60.
                                componment.WeightPercent = componment.Amount * componment.LastPrice * 100 / totalValue;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

            });

        }

        /// <summary>
        /// 更新组合篮子信息的价格和权重
        /// </summary>
        public void PortfolioSetUpdate(DetailComInfo portfolio)
        {
            // Maps component code to one aggregated row, so a stock held by several ETFs appears
            // only once.
            var combofolioComponents = new Dictionary<string, DetailComTemplateInfoList>();
            // Cash and the stale-ETF count are rebuilt from zero on every call.
            portfolio.ForecastCash = 0;
            portfolio.UnUpdatedCout = 0;
            if (portfolio.ETFTemplateList.Count > 0)
            {
                foreach (var etf in portfolio.ETFTemplateList)
                {
                    // perAmount is nullable; Value throws InvalidOperationException if it is not
                    // set.
                    var perAmount = etf.perAmount.Value;
                    var quotation = GetETF(etf.EtfSet.ProdCode);
                    if (quotation != null)
                    {
                        // Cash adds up as units times each ETF's cash balance; for example, 2
                        // units with a balance of 1500 add 3000.
                        portfolio.ForecastCash += perAmount * quotation.CashBalance;
                        etf.TradeDay = quotation.TradingDay;
                        // Today's date is turned into a yyyyMMdd integer; ETF data from any other
                        // trading day counts as not updated.
                        if (etf.TradeDay != Int32.Parse(System.DateTime.Now.ToString("yyyyMMdd")))
                        {
                            portfolio.UnUpdatedCout++;
                        }

                        List<QuoteCode> qCodeList = new List<QuoteCode>();
                        //ETF成份股的实时信息
                        foreach (var item in quotation.Complist)
                        {
                            qCodeList.Add(new QuoteCode() { ProdCode = item.ComponentCode, MarketCode = item.ComponentMarket });
                        }
                        var sDict = GetSnapshotDict(qCodeList);
                        foreach (var item in quotation.Complist)
                        {
                            // Amounts add up across ETFs; for example, units of 2 and 3 holding
                            // 100 and 50 shares of the same stock give 200 + 150 = 350.
                            if (combofolioComponents.ContainsKey(item.ComponentCode))
                            {
                                combofolioComponents[item.ComponentCode].Amount += perAmount * item.ComponentAmount;
                            }
                            else
                            {
                                DetailComTemplateInfoList info = new DetailComTemplateInfoList();
                                info.Amount = perAmount * item.ComponentAmount;

                                var key = item.ComponentCode + "," + item.ComponentMarket.Substring(0, 4);
                                // When no quote is found the row is not added, so the amount just
                                // computed for this ETF is dropped; a later ETF holding the same
                                // stock starts a new row.
                                if (!sDict.ContainsKey(key))
                                {
                                    continue;
                                }
                                var snapshot = sDict[key];
                                // Name, code and market come from the quote snapshot rather than
                                // from the ETF holding record.
                                info.Name = snapshot.Name;
                                info.Code = snapshot.ProdCode;
                                info.Market = snapshot.MarketCode;

                                combofolioComponents.Add(item.ComponentCode, info);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without ETFs the existing rows are kept as they are; Dictionary.Add throws if
                // two rows share a code.
                foreach (var item in portfolio.ComTemplateList)
                {
                    combofolioComponents.Add(item.Code, item);
                }
            }
            // The collection is replaced on the UI thread because it is bound to the view;
            // UpdateList then prices the new rows.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                portfolio.ComTemplateList = new ObservableCollection<DetailComTemplateInfoList>(combofolioComponents.Values);
            });
            UpdateList(portfolio);
        }

        /// <summary>
        /// 获取ETF信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ETFDetailInfoResponse GetETF(string code)
        {
            // Errors are shown to the user and turned into null, which PortfolioSetUpdate treats
            // as "skip this ETF".
            try
            {
                return SELLAFENContext.EntrustData.GetETFDetailInfo(new ETFDetailInfoRequest() { StockCode = code });
            }
            catch (Exception ex)
            {
                (Container.Container as FutureSpotArbitrage).MessageBox.Show(ex.Message, Think.DataLocalizer.Tip.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
        }

        /// <summary>
        /// 获取证券的实时行情
        /// </summary>
        /// <param name="prodcode"></param>
        /// <param name="market"></param>
        /// <returns></returns>
        public QuoteSnapshot GetSnapshot(string prodcode, string market)
        {


            // The market is cut to four characters before the lookup, so the same key format is
            // used for reading and storing.
            market = market.Substring(0, 4);
            if (snapshotDict.ContainsKey(prodcode + "," + market))
                return snapshotDict[prodcode + "," + market];
            else
            {
                var snap = QuaberixContext.QuoteAdapter.GetSnapshot(prodcode, market);
                if (snap == null)
                    return null;
                // A first request both caches the snapshot and subscribes to price pushes, which
                // then keep the cache entry current through OnPublished.
                snapshotDict[snap.ProdCode + "," + snap.MarketCode.Substring(0, 4)] = snap;
                QuaberixContext.QuoteAdapter.Subscribe(prodcode, market, this, SubscribeType.PRICE);
                return snap;
            }
        }

        /// <summary>
        /// 获取证券的实时行情集合
        /// </summary>
        /// <param name="list"></param>
        public void GetSnapshotList(List<QuoteCode> list)
        {
            // Only codes that are not cached yet are requested, in one batch call.
            List<QuoteCode> templist = new List<QuoteCode>();
            foreach (var item in list)
            {
                if (!snapshotDict.ContainsKey(item.ProdCode + "," + item.MarketCode.Substring(0, 4)))
                {
                    templist.Add(item);
                }
            }
            var snaps = QuaberixContext.QuoteAdapter.GetSnapshot(templist);
            foreach (var item in snaps)
            {
                // Checking again before adding keeps Dictionary.Add from throwing if the batch
                // returns the same security twice or one that is already cached.
                if (!snapshotDict.ContainsKey(item.ProdCode + "," + item.MarketCode.Substring(0, 4)))
                {
                    snapshotDict.Add(item.ProdCode + "," + item.MarketCode.Substring(0, 4), item);
                    QuaberixContext.QuoteAdapter.Subscribe(item.ProdCode, item.MarketCode.Substring(0, 4), this, SubscribeType.PRICE);
                }
            }
        }

        /// <summary>
        /// 根据证券代码获取证券行情快照
        /// </summary>
        private Dictionary<string, QuoteSnapshot> GetSnapshotDict(List<QuoteCode> codes)
        {
            // Always queries the adapter and leaves snapshotDict alone; ToDictionary throws if two
            // snapshots produce the same key.
            var snaps = QuaberixContext.QuoteAdapter.GetSnapshot(codes);
            return snaps.ToDictionary(s => s.ProdCode + "," + s.MarketCode.Substring(0, 4));
        }
    }
}
