/*
 * Keeps the ETF trend panel's component (constituent stock) positions, order quantities and order
 * records up to date, and exposes the commands its view binds to. Each command getter returns a
 * new DelegateCommand on every read, and most actions just forward to a handler method on the
 * class. Refresh paths find each component's holding in SecuUser.TradeData.PositionInfos under
 * PositionLocker and copy its available and held amounts onto the ETFComponentInfo. In some
 * process states they then set the order quantity: the component's basket share is rounded down to
 * a multiple of 100 and capped at the available amount. The ETF process is chosen by parsing a
 * type string (ProcessStatus or TradeNoKey) into an index into ETFTrendViewModels, and lists are
 * copied under keySync, keySyncAdd or keySync1 before they are changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using D = System.Diagnostics.Debug;
using QUABERIX.Core;
using Bribebex.PTrade.Stock.Advance.Views;


namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF趋势交易
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        #region 全局变量

        /// <summary>
        /// 更新成分股委托信息
        /// </summary>
        /// <param name="entrustInfos"></param>
        /// <param name="response"></param>
        private void UpdateEntrustInfos(List<EntrustQryResponse> entrustInfos, EntrustQryResponse response)
        {
            // Updates to the shared order list are serialized on keySync, so a lookup and the add
            // or copy that follows it happen as one step.
            lock (keySync)
            {
                // A stored record matches on both stock code and request id, and only the first
                // match is updated.
                EntrustQryResponse entrustInfo = entrustInfos.FirstOrDefault(e => e.StockCode == response.StockCode && e.RequestId == response.RequestId);
                // An unknown stock code and request id pair adds the response object itself to the
                // list, so later responses with the same pair update that object.
                if (entrustInfo == null)
                {
                    entrustInfos.Add(response);
                    return;
                }
                // Once a stored record reaches DealCompleted it is frozen, and later responses
                // with the same key leave it unchanged.
                if (entrustInfo.EntrustStatus != CONST.EntrustStatus.DealCompleted)
                {
                    // Fields are copied onto the existing object rather than replacing it, so
                    // anything already holding that record sees the new values. StockCode is not
                    // copied because it was part of the match.
                    entrustInfo.RequestId = response.RequestId;
                    entrustInfo.BatchNo = response.BatchNo;
                    entrustInfo.ExchangeType = response.ExchangeType;
                    entrustInfo.EntrustPrice = response.EntrustPrice;
                    entrustInfo.EntrustAmount = response.EntrustAmount;
                    entrustInfo.BusinessAmount = response.BusinessAmount;
                    entrustInfo.BusinessBalance = response.BusinessBalance;
                    entrustInfo.BusinessPrice = response.BusinessPrice;
                    entrustInfo.ReportNo = response.ReportNo;
                    entrustInfo.ReportTime = response.ReportTime;
                    entrustInfo.EntrustStatus = response.EntrustStatus;
                    entrustInfo.EntrustTime = response.EntrustTime;
                    entrustInfo.EntrustProp = response.EntrustProp;
                    entrustInfo.CancelInfo = response.CancelInfo;
                    entrustInfo.WithdrawAmount = response.WithdrawAmount;
                    entrustInfo.EntrustingAmount = response.EntrustingAmount;
                    entrustInfo.OrderId = response.OrderId;
                    entrustInfo.OrigOrderId = response.OrigOrderId;
                    entrustInfo.FrozenBalance = response.FrozenBalance;
                    entrustInfo.CostPrice = response.CostPrice;
                    entrustInfo.WithdrawNumber = response.WithdrawNumber;
                }
            }
        }

        /// <summary>
        /// 当ETF代码选择改变时，重新获取ETF代码配置
        /// </summary>
        /// <param name="type"></param>
        private void OnETFCodeClearRequested(string type)
        {
            // With no ETF selected there is no fund code to reload from, so nothing happens.
            if (this.currentETFCodeInfo == null)
            {
                return;
            }
            // Reloads the configuration for the selected fund code and exchange before the
            // process-specific amounts below are reset.
            this.GetETFCode(this.currentETFCodeInfo.FundCode, this.currentETFCodeInfo.ExchangeType);

            // Every type other than YetList and Profile is a numeric process index into
            // ETFTrendViewModels, and int.Parse throws on a non-numeric value.
            if (type != CONST.ETFProcessTradeType.YetList && type != CONST.ETFProcessTradeType.Profile)
            {
                ETFTradeInfo info = this.ETFTrendViewModels[int.Parse(type)].ETFTradeInfo;
                // Taking element 0 of a one-item list gives the same value as reading
                // ETFEnableAmount directly. The process's trade info gets the panel's current ETF
                // available and redeem amounts.
                info.ETFEnableAmount = new List<int> { ETFEnableAmount }[0];
                info.ETFRedeemAmount = new List<int> { ETFRedeemAmount }[0];
            }
        }

        /// <summary>
        /// 更新成分股可用数量
        /// </summary>
        /// <param name="type"></param>
        private void GetETFEnableAmount(string type)
        {
            // YetList and Profile refresh the shown ComponentInfos collection in place. Any other
            // type refreshes one process's component dictionary through GetComponent.
            if (type == CONST.ETFProcessTradeType.YetList || type == CONST.ETFProcessTradeType.Profile)
            {
                this.UpdateComponentPositions(type);
                return;
            }
            // TradeNoKey must be a numeric string because it becomes the index into
            // ETFTrendViewModels. A non-numeric key throws FormatException.
            int requestId = int.Parse(TradeNoInfo.TradeNoKey);
            this.GetComponent(requestId);
        }

        /// <summary>
        /// 更新说明：目前底层暂时不支持计算最大可买卖数量
        /// </summary>
        /// <param name="type"></param>
        private void UpdateComponentPositions(string type)
        {
            //获取持仓不正常的ComponentInfo信息
            foreach (ETFComponentInfo componentInfo in this.ComponentInfos)
            {
                //获取ComponentInfo对应持仓
                PositionQryResponse position = null;
                // The position lock is held only for the lookup, so the component updates below
                // run without it.
                lock (SecuUser.TradeData.PositionLocker)
                {
                    // A holding matches on stock code and exchange type. If several match, the
                    // first one wins.
                    position = SecuUser.TradeData.PositionInfos.FirstOrDefault
                    (
                        p => p.StockCode == componentInfo.ComponentCode
                        && p.ExchangeType == componentInfo.ComponentMarket
                    );
                }
                // A component with no holding gets 0 available and 0 held, so the order cap below
                // gives 0.
                if (position == null)
                {
                    //如果没有找到持仓，首次配置持仓为0
                    componentInfo.EnableAmount = 0;
                    componentInfo.HoldAmount = 0;
                }
                else
                {
                    componentInfo.EnableAmount = position.EnableAmount;
                    componentInfo.HoldAmount = position.CurrentAmount;
                }

                //ETF对齐是调用
                if (componentInfo.Status == CONST.ComponentEntrustStatus.YetList && type == CONST.ETFProcessTradeType.YetList)
                {
                    // Only YetList components, refreshed with type YetList, get a new order
                    // quantity. It stays 0 unless the replace flag is one of the three checked.
                    // Example: ComponentUnit 1234, BasketUnit 1, TradeRatio 100 gives 123400 / 100
                    // = 1234, then 1234 / 100 = 12.34, floored to 12, times 100 = 1200.
                    int entrustAmount = 0;
                    //现金差额可以替代和用户可以自行决策替代
                    if (componentInfo.ReplaceFlag == CONST.ReplaceFlag.ReplaceWithFundDifferences
                        || componentInfo.ReplaceFlag == CONST.ReplaceFlag.Change
                        || componentInfo.ReplaceFlag == CONST.ReplaceFlag.Replace)
                    {
                        //成分股的委托数量为基准份数除以100，取下届，再乘以100
                        entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit * BasketUnit * TradeRatio / 100) / 100) * 100;
                        // The rounded target is capped at the available amount. With a target of
                        // 1200, available 800 gives 800, 5000 gives 1200, and 0 or less gives 0.
                        entrustAmount = componentInfo.EnableAmount <= 0 ? 0 : (componentInfo.EnableAmount < entrustAmount ? componentInfo.EnableAmount : entrustAmount);
                    }
                    // A component whose replace flag is not one of the three gets an explicit 0
                    // here. Its previous order quantity is not kept.
                    componentInfo.EntrustAmount = entrustAmount;
                }
            }
        }

        /// <summary>
        /// 更新ETF进程成分股持仓和委托数量
        /// </summary>
        /// <param name="requestId"></param>
        private void GetComponent(int requestId)
        {
            //获取ETF进程委托合约信息
            string status = this.ETFTrendViewModels[requestId].ETFProcessInfo.Status;

            // The component values are copied to a list under keySyncAdd. The loop then works on
            // that list without holding the lock.
            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
            lock (keySyncAdd)
            {
                // The index picks the process whose component dictionary is read. The list holds
                // the same ETFComponentInfo objects, so the changes below also show in the
                // dictionary.
                componentInfos = this.ETFTrendViewModels[requestId].ComponentDictionary.Values.ToList();
            }


            //获取成分股持仓信息
            foreach (var item in componentInfos)
            {
                //获取ComponentInfo对应持仓
                PositionQryResponse position = null;
                lock (SecuUser.TradeData.PositionLocker)
                {
                    position = SecuUser.TradeData.PositionInfos.FirstOrDefault
                    (
                        p => p.StockCode == item.ComponentCode
                        && p.ExchangeType == item.ComponentMarket
                    );
                }
                // A missing holding sets both available and held amounts to 0, so any order
                // quantity computed below is capped to 0.
                if (position == null)
                {
                    //如果没有找到持仓，首次配置持仓为0
                    item.EnableAmount = 0;
                    item.HoldAmount = 0;
                }
                else
                {
                    item.EnableAmount = position.EnableAmount;
                    item.HoldAmount = position.CurrentAmount;
                }

                //只修改可用数量和持仓
                if (status != CONST.ETFProcessStatus.AutoRedeemCompleted && status != CONST.ETFProcessStatus.Price)
                {
                    // In any other process status only the holdings are refreshed, and the earlier
                    // order quantities stay as they are.
                    continue;
                }

                //修改委托数量
                int entrustAmount = 0;
                // Components already in Success status get order quantity 0, which stops further
                // orders for them.
                if (item.Status != CONST.ComponentEntrustStatus.Success)
                {
                    //现金差额可以替代和用户可以自行决策替代
                    if (item.ReplaceFlag == CONST.ReplaceFlag.ReplaceWithFundDifferences
                        || item.ReplaceFlag == CONST.ReplaceFlag.Change
                        || item.ReplaceFlag == CONST.ReplaceFlag.Replace)
                    {
                        //成分股的委托数量为基准份数除以100，取下届，再乘以100，减去等待成交数量，再减去成交数量
                        entrustAmount = (int)Math.Floor(Convert.ToDouble(item.ComponentUnit * BasketUnit * TradeRatio / 100) / 100) * 100 - item.WaitAmount - item.DealAmount;
                        // This target also subtracts pending and filled amounts. Example: a 1200
                        // target with 300 waiting and 500 dealt leaves 400, and available 250 caps
                        // it to 250.
                        entrustAmount = item.EnableAmount <= 0 ? 0 : (item.EnableAmount < entrustAmount ? item.EnableAmount : entrustAmount);
                    }
                }
                item.EntrustAmount = entrustAmount;
                // CalculateEntrustAmount keeps the computed quantity only when auto-redeem has
                // completed. In the Price status just EntrustAmount changes.
                if (status == CONST.ETFProcessStatus.AutoRedeemCompleted)
                {
                    item.CalculateEntrustAmount = entrustAmount;
                }
            }
            // Replaces the bound collection with a new one built from the updated list through
            // ConvertList, so the view shows the refreshed process.
            this.ComponentInfos = Ex.GoObservableCollection<ETFComponentInfo>(this.ConvertList(componentInfos));
        }
        #endregion

        #region Commands
        /// <summary>
        /// ETF进度双击显示报错信息
        /// </summary>
        public DelegateCommand ProcessDetailDoubleClickCommand
        {
            get
            {
                // A new command object is built each time the binding reads the property. The
                // action reads logBuilder when it runs.
                return new DelegateCommand(() =>
                {
                    // The error box appears only when the accumulated log has text. An empty log
                    // makes a double-click do nothing.
                    if (!string.IsNullOrEmpty(this.logBuilder.ToString()))
                    {
                        Bribebex.WPF.Core.MessageBox.Error(this.logBuilder.ToString());
                    }
                }
                );
            }
        }

        /// <summary>
        /// ETF进程删除Command
        /// </summary>
        public DelegateCommand DeleteProcessCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Deletion is handled entirely by OnDeleteProccessRequested.
                    this.OnDeleteProccessRequested();
                });
            }
        }

        /// <summary>
        /// 打开ETF进度视图双击行Command
        /// </summary>
        public DelegateCommand ProcessRowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Opens the progress view through OnShowProcess.
                    this.OnShowProcess();
                });
            }
        }

        /// <summary>
        /// 刷新ETF进度Command
        /// </summary>
        public DelegateCommand RefreshProcessInfoCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The component refresh runs on the thread pool and is not awaited, so
                    // GetPosition below starts right away and may overlap it.
                    Task.Run(() =>
                    {
                        // ProcessStatus is parsed as the index of the process to refresh, and its
                        // status is read before the snapshot is taken.
                        string status = this.ETFTrendViewModels[int.Parse(this.ProcessStatus)].ETFProcessInfo.Status;
                        List<ETFComponentInfo> infos = new List<ETFComponentInfo>();
                        // The component list is copied under keySync1, and the loop then changes
                        // the copied items without holding that lock.
                        lock (keySync1)
                        {
                            infos = this.ETFTrendViewModels[int.Parse(this.ProcessStatus)].ComponentDictionary.Values.ToList();
                        }

                        foreach (ETFComponentInfo componentInfo in infos)
                        {
                            //获取ComponentInfo对应持仓
                            PositionQryResponse position = null;
                            lock (SecuUser.TradeData.PositionLocker)
                            {
                                position = SecuUser.TradeData.PositionInfos.FirstOrDefault
                                (
                                    p => p.StockCode == componentInfo.ComponentCode
                                    && p.ExchangeType == componentInfo.ComponentMarket
                                );
                            }

                            //只修改可用数量和持仓
                            if (status != CONST.ETFProcessStatus.TickUpperLimit && status != CONST.ETFProcessStatus.Price)
                            {
                                if (position == null)
                                {
                                    //如果没有找到持仓，首次配置持仓为0
                                    componentInfo.EnableAmount = 0;
                                    componentInfo.HoldAmount = 0;
                                }
                                else
                                {
                                    componentInfo.EnableAmount = position.EnableAmount;
                                    componentInfo.HoldAmount = position.CurrentAmount;
                                }
                                continue;
                            }
                            // The target is computed the same way as in GetComponent: the basket
                            // share rounded down to a multiple of 100, minus waiting and dealt
                            // amounts, then capped by the available amount. It stays 0 for Success
                            // components or other replace flags.
                            int entrustAmount = 0;
                            if (componentInfo.Status != CONST.ComponentEntrustStatus.Success)
                            {
                                //现金差额可以替代和用户可以自行决策替代
                                if (componentInfo.ReplaceFlag == CONST.ReplaceFlag.ReplaceWithFundDifferences
                                    || componentInfo.ReplaceFlag == CONST.ReplaceFlag.Change
                                    || componentInfo.ReplaceFlag == CONST.ReplaceFlag.Replace)
                                {
                                    //成分股的委托数量为基准份数除以100，取下届，再乘以100，减去等待成交数量，再减去成交数量
                                    entrustAmount = (int)Math.Floor(Convert.ToDouble(componentInfo.ComponentUnit * BasketUnit * TradeRatio / 100) / 100) * 100 - componentInfo.WaitAmount - componentInfo.DealAmount;
                                    entrustAmount = componentInfo.EnableAmount <= 0 ? 0 : (componentInfo.EnableAmount < entrustAmount ? componentInfo.EnableAmount : entrustAmount);
                                }
                            }
                            componentInfo.EntrustAmount = entrustAmount;
                            if (status == CONST.ETFProcessStatus.AutoRedeem)
                            {
                                componentInfo.CalculateEntrustAmount = entrustAmount;
                            }
                        }
                        // The collection is rebuilt from the snapshot list on the background
                        // thread, without the ConvertList step GetComponent uses.
                        this.ComponentInfos = Ex.GoObservableCollection(infos);
                    });


                    // Positions are reloaded with the current unfinished-trade flag, whatever the
                    // background refresh does.
                    this.GetPosition(this.IsTradeUnFinished);
                });
            }
        }

        /// <summary>
        /// ETF进程选择改变Command
        /// </summary>
        public DelegateCommand TradeNoSelectionChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Switching the selected process is handled by CodeChanged.
                    this.CodeChanged();
                });
            }
        }

        /// <summary>
        /// ETF代码选择改变Command
        /// </summary>
        public DelegateCommand ETFCodeSelectionChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // ProcessStatus is passed as the type, so it picks the process whose ETF
                    // amounts are reset after the configuration reload.
                    this.OnETFCodeClearRequested(this.ProcessStatus);
                });
            }
        }

        /// <summary>
        /// ETF代码清空Command
        /// </summary>
        public DelegateCommand ETFCodeClearCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Clearing the code always reloads positions with false, whatever the value of
                    // IsTradeUnFinished.
                    ETFCode = null;
                    this.GetPosition(false);
                });
            }
        }

        /// <summary>
        /// 当成分股持仓选择价格类型改变Command
        /// </summary>
        public DelegateCommand<string> StockPriceSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand<string>((p) =>
                {
                    // Only the market-price choice re-prices the components (their buy and sell
                    // book prices). Positions are reloaded for every choice.
                    if (p == "市价")
                    {
                        // RepriceComponent runs on each item of the currently bound collection, so
                        // components shown after a later refresh are not repriced by this command.
                        foreach (var componentInfo in this.ComponentInfos)
                        {
                            this.RepriceComponent(componentInfo);
                        }

                    }
                    //改变ComponentInfo的价格
                    this.GetPosition(this.IsTradeUnFinished);
                });
            }
        }
        /// <summary>
        /// 当ETF价格属性改变Command
        /// </summary>
        public DelegateCommand<string> ETFPriceSelectionChangedCommand
        {
            get
            {
                return new DelegateCommand<string>((p) =>
                {
                    //ETFPriceType == 0 时为买价
                    if (ETFPriceType == "0")
                    {
                        this.ETFBuyPriceSelectionChanged(p);
                    }
                    else if (ETFPriceType == "1")
                    {
                        this.ETFSellPriceSelectionChanged(p);
                    }

                    //改变ComponentInfo的价格
                    this.GetPosition(this.IsTradeUnFinished);
                });
            }
        }
        /// <summary>
        /// 自动申购Command
        /// </summary>
        public DelegateCommand AutoPurchaseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // When the button shows Operate, the auto-purchase process starts. Otherwise
                    // the process's settings are saved under the AutoPurchase type, passing false
                    // as the third argument.
                    if (this.AutoPurchaseButtonContent == CONST.ETFProcessStatus.Operate)
                    {
                        this.OnETFAutoPurchaseRequested();
                        return;
                    }
                    this.OnSaveProfileRequested(this.ProcessStatus, CONST.ETFProcessTradeType.AutoPurchase, false);
                });
            }
        }

        /// <summary>
        /// 自动赎回Command
        /// </summary>
        public DelegateCommand AutoRedeemCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Same pattern as auto purchase: Operate starts auto-redeem, and any other
                    // button text saves the settings with false as the third argument.
                    if (this.AutoRedeemButtonContent == CONST.ETFProcessStatus.Operate)
                    {
                        this.OnEtfAutoRedeemRequested();
                        return;
                    }
                    this.OnSaveProfileRequested(this.ProcessStatus, CONST.ETFProcessTradeType.AutoRedeem, false);
                });
            }
        }

        /// <summary>
        /// 逐步买入成分股并申购Command
        /// </summary>
        public DelegateCommand BuyBasketAndPurchaseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Operate starts the buy-basket-then-purchase process. Otherwise the settings
                    // are saved through the two-argument overload.
                    if (this.BuyBasketAndPurchaseButtonContent == CONST.ETFProcessStatus.Operate)
                    {
                        this.OnBuyBasketAndPurchaseRequested();
                        return;
                    }
                    this.OnSaveProfileRequested(this.ProcessStatus, CONST.ETFProcessTradeType.BuyBasketAndPurchase);
                });
            }
        }
        /// <summary>
        /// 赎回并逐步卖出成分股Command
        /// </summary>
        public DelegateCommand SellETFCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // This reads the BuyETFAndRedeem button text. Operate starts that process, and
                    // any other text saves the settings under the BuyETFAndRedeem type.
                    if (this.BuyETFAndRedeemButtonContent == CONST.ETFProcessStatus.Operate)
                    {
                        this.OnBuyETFAndRedeemRequested();
                        return;
                    }
                    this.OnSaveProfileRequested(this.ProcessStatus, CONST.ETFProcessTradeType.BuyETFAndRedeem);
                });
            }
        }

        /// <summary>
        /// 一篮子买入
        /// </summary>
        public DelegateCommand BuyBasketCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //卖出一篮子全部置顶
                    if (SellBasketIsTop)
                    {
                        this.OnBuyBasketRequested();
                        return;
                    }
                    //卖出一篮子部分置顶
                    this.OnSellBasketRequested();
                });
            }
        }

        /// <summary>
        /// 申购ETF
        /// </summary>
        public DelegateCommand PurchaseCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Purchase is handled entirely by OnPurchaseRequested.
                    this.OnPurchaseRequested();
                });
            }
        }

        /// <summary>
        /// 买入或卖出ETF
        /// </summary>
        public DelegateCommand BuyETFAndRedeemCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    //买入ETF全部置顶
                    if (BuyETFAndRedeemIsTop)
                    {
                        this.OnSellEtfRequested();
                        return;
                    }
                    //买入ETF部分置顶
                    this.OnBuyEtfRequested();
                });
            }
        }

        /// <summary>
        /// 卖出一篮子
        /// </summary>
        public DelegateCommand SellBasketCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Calls the sell-basket handler with no condition, unlike BuyBasketCommand.
                    this.OnSellBasketRequested();
                });
            }
        }

        /// <summary>
        /// 买入ETF
        /// </summary>
        public DelegateCommand BuyETFCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Calls the buy-ETF handler with no condition.
                    this.OnBuyEtfRequested();
                });
            }
        }

        /// <summary>
        /// 赎回ETF
        /// </summary>
        public DelegateCommand RedeemCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Redemption is handled entirely by OnRedeemRequested.
                    this.OnRedeemRequested();
                });
            }
        }

        /// <summary>
        /// 撤销并重新开始Command
        /// </summary>
        public DelegateCommand WithdrawAndRebuiltCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cancelling and restarting are both left to OnWithdrawAndRebuiltRequested.
                    this.OnWithdrawAndRebuiltRequested();
                });
            }
        }

        /// <summary>
        /// 撤销Command
        /// </summary>
        public DelegateCommand WithdrawCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cancelling the ETF orders is handled by OnEtfWithdrawRequested.
                    this.OnEtfWithdrawRequested();
                });
            }
        }

        /// <summary>
        /// 重建Command
        /// </summary>
        public DelegateCommand RebuiltEntrustCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Rebuilding orders is handled by OnRedeltEntrustRequested.
                    this.OnRedeltEntrustRequested();
                });
            }
        }

        /// <summary>
        /// 委托查看
        /// </summary>
        public DelegateCommand ShowSingleEntrustViewCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Each invocation opens a new window with its own view model, shown with Show
                    // so the panel stays usable.
                    SingleEntrustView view = new SingleEntrustView();
                    SingleEntrustViewModel viewModel = new SingleEntrustViewModel();
                    view.DataContext = viewModel;
                    // The window lists whatever the panel's EntrustInfos holds when the command
                    // runs.
                    viewModel.EntrustInfos = this.EntrustInfos;
                    view.Show();
                });
            }
        }

        /// <summary>
        /// 设置Command
        /// </summary>
        public DelegateCommand SettingCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Settings are opened with the current unfinished-trade flag.
                    this.OnSetting(this.IsTradeUnFinished);
                });
            }
        }

        /// <summary>
        /// 成分股列表复选框改变Command
        /// </summary>
        public DelegateCommand<bool> IsComponentCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>((p) =>
                {
                    // The header checkbox value is applied to every component in the bound
                    // collection.
                    foreach (ETFComponentInfo componentInfo in this.ComponentInfos)
                    {
                        componentInfo.IsChecked = p;
                    }
                });
            }
        }

        /// <summary>
        /// 可替代复选框改变Command
        /// </summary>
        public DelegateCommand<bool> IsReplaceCommand
        {
            get
            {
                return new DelegateCommand<bool>((p) =>
                {
                    // The replace checkbox value is applied to every component in the bound
                    // collection in the same way.
                    foreach (ETFComponentInfo componentInfo in this.ComponentInfos)
                    {
                        componentInfo.IsReplace = p;
                    }
                });
            }
        }

        /// <summary>
        /// 持仓复选框改变Command
        /// </summary>
        public DelegateCommand<bool> IsPositionCommand
        {
            get
            {
                return new DelegateCommand<bool>((p) =>
                {
                    // The position checkbox value is passed on to OnCheckedPositionRequested.
                    this.OnCheckedPositionRequested(p);
                });
            }
        }

        /// <summary>
        /// 单笔委托视图撤单命令
        /// </summary>
        public DelegateCommand SingleEntrustViewWithdrawCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Cancelling from the single-order window is handled by
                    // OnWithdrawEntrustRequested.
                    this.OnWithdrawEntrustRequested();
                });
            }
        }


        /// <summary>
        /// 委托信息双击命令
        /// </summary>
        public DelegateCommand<EntrustQryResponse> EntrustInfoDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<EntrustQryResponse>((p) =>
                {
                });
            }
        }
        #endregion
    }
}
