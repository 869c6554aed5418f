/*
 * Shows the strategy-mall trade list in a plugin view model. Opening it loads the trades from the
 * quantization API and subscribes to a refresh message that reloads them. Commands from the view
 * stop, delete, open the parameters of, or select a trade. Stop and delete run through private
 * helpers that call the API, show errors in a message box and publish a StrategyMallTradeMessage
 * so other listeners can follow. The base IsIdle flag and the static
 * QuantizationStatic.StrategyMallTradeId are the state shared across these paths.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略商城委托单界面
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("StrategyMallOrderViewModel", typeof(IPlugin))]
    public class StrategyMallOrderViewModel : Plugin
    {
        /// <summary>
        /// init
        /// </summary>
        public StrategyMallOrderViewModel()
            : base()
        {
            // RefreshTradeList calls Clear and Add on this collection and never replaces it, so it
            // must exist before OnOpened first refreshes.
            this.TradeInfos = new System.Collections.ObjectModel.ObservableCollection<StrategyMallTradeData>();
        }

        public override void OnOpened()
        {
            this.RefreshTradeInfos();

            // The list is loaded before the subscription is made, and every later
            // StrategyMallRefreshMessage reloads it through OnRefreshCommand.
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallRefreshMessage>>().Subscribe(OnRefreshCommand);
        }

        /// <summary>
        /// 交易列表
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<StrategyMallTradeData> TradeInfos
        {
            get { return GetValue(() => TradeInfos); }
            set { SetValue(() => TradeInfos, value); }
        }

        /// <summary>
        /// 选择的交易
        /// </summary>
        public StrategyMallTradeData CurTradeInfo
        {
            get { return GetValue(() => CurTradeInfo); }
            set { SetValue(() => CurTradeInfo, value); }
        }

        /// <summary>
        /// 刷新交易List的命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property builds a new command that wraps the same refresh
                // method.
                return new DelegateCommand(this.RefreshTradeInfos);
            }
        }

        /// <summary>
        /// 查看交易参数命令
        /// </summary>
        public ICommand LookParamsCommand
        {
            get
            {
                return new DelegateCommand<StrategyMallTradeData>((a) => {
                    StrategyMallEntrustViewModel model = new StrategyMallEntrustViewModel(a);
                    // The dialog is modal, so the command returns only after the parameter window
                    // closes.
                    base.WindowManager.ShowDialog(model);
                });
            }
        }

        /// <summary>
        /// 停止交易命令
        /// </summary>
        public ICommand StopCommand
        {
            get
            {
                return new DelegateCommand<StrategyMallTradeData>((a) =>
                {
                    // While a refresh or another stop has cleared IsIdle, a further stop request
                    // is dropped without any feedback.
                    if (!base.IsIdle)
                    {
                        return;
                    }

                    base.IsIdle = false;

                    try
                    {
                        if (this.StopTrade(a))
                        {
                            // RefreshTradeInfos sets IsIdle back to true in its own finally, so
                            // the flag is already true when the outer finally runs.
                            this.RefreshTradeInfos();
                        }
                    }
                    finally
                    {
                        base.IsIdle = true;
                    }
                });
            }
        }

        /// <summary>
        /// 删除交易命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand<StrategyMallTradeData>((a) =>
                {
                    try
                    {
                        bool isUpdate = false;

                        // Status 0 is the same value that RefreshTradeList maps to IsRunning. A
                        // running trade must stop successfully before deletion is offered; if the
                        // stop fails, nothing is deleted or refreshed.
                        if (a.TradeStatus == 0)
                        {
                            if (this.StopTrade(a))
                            {
                                isUpdate = this.DeleteTrade(a);
                            }
                        }
                        else
                        {
                            isUpdate = this.DeleteTrade(a);
                        }

                        if (isUpdate)
                        {
                            this.RefreshTradeInfos();
                        }
                    }
                    catch
                    { }
                    
                });
            }
        }

        /// <summary>
        /// 双击命令
        /// </summary>
        public ICommand DoubleClickCommand
        {
            get
            {
                return new DelegateCommand<StrategyMallTradeData>((a) => {

                    if (a != null)
                    {
                        DateTime nowDay = DateTime.Today;
                        // Both sides are yyyyMMdd integers, and because the year digits lead,
                        // numeric order equals calendar order. Any trade dated before today counts
                        // as history.
                        bool isHis = int.Parse(nowDay.ToString("yyyyMMdd")) > a.TradeDate;

                        // The static id is written before publishing so that handlers of the
                        // message can read the selected trade from it.
                        QuantizationStatic.StrategyMallTradeId = a.TradeId;
                        IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(a.TradeId, isHis, DateTime.Today));
                    }
                });
            }
        }

        /// <summary>
        /// 刷新交易ID列表
        /// </summary>
        private void RefreshTradeInfos()
        {
            // Unlike StopCommand, this path does not check IsIdle first, so a refresh always runs.
            base.IsIdle = false;

            try
            {
                this.RefreshTradeList();
            }
            finally
            {
                base.IsIdle = true;
            }
        }

        /// <summary>
        /// 刷新主交易的当前交易列表
        /// </summary>
        private void RefreshTradeList()
        {
            // The list is emptied first, so when both queries fail the view shows no trades.
            this.TradeInfos.Clear();

            string tag = "";        // 商城 
            // The extended query with an empty tag is tried first, and the plain query runs only
            // if it reports a nonzero ErrorNo.
            var trandRet = QuantizationStatic.GetApi().QueryTradeInfosEx(tag);
            if (trandRet.ErrorNo != 0)
            { 
                trandRet = QuantizationStatic.GetApi().QueryTradeInfos("");
            }

            if (trandRet.ErrorNo == 0 && trandRet.Result.trade_info != null)
            {
                // Walking the result backwards puts the last API entry at the top of the view.
                for (int i = trandRet.Result.trade_info.Count - 1; i >= 0; i--)
                {
                    var tradeInfo = trandRet.Result.trade_info[i];
                    StrategyMallTradeData infoTemp = new StrategyMallTradeData();
                    infoTemp.TradeId = tradeInfo.id;
                    infoTemp.TradeName = tradeInfo.name;
                    infoTemp.TradeStatus = tradeInfo.status;
                    // startTime must match yyyy-MM-dd HH:mm:ss exactly, or ParseExact throws and
                    // ends the refresh with only the entries added so far.
                    infoTemp.TradeDate = int.Parse(DateTime.ParseExact(tradeInfo.startTime, "yyyy-MM-dd HH:mm:ss", null).ToString("yyyyMMdd"));
                    infoTemp.IsRunning = infoTemp.TradeStatus == 0 ? true : false;
                    // StrategyId is the second underscore-separated part of the name, so "x_y_z"
                    // gives "y". A name without an underscore leaves StrategyId unset.
                    string[] names = tradeInfo.name.Split('_');
                    if (names.Length > 1)
                    {
                        infoTemp.StrategyId = names[1];
                    }

                    this.TradeInfos.Add(infoTemp);
                }
            }
        }

        /// <summary>
        /// 停止交易
        /// </summary>
        /// <param name="tradeInfo">要停止的交易</param>
        private bool StopTrade(StrategyMallTradeData tradeInfo)
        {
            bool result = false;

            QuantizationApiResultEx stopRet = QuantizationStatic.GetApi().StopTrade(tradeInfo.TradeId);
            // Success here depends on the Status string, whereas the delete and query calls check
            // ErrorNo.
            if (stopRet.Status == "success")
            {
                result = true;
                DateTime nowDay = DateTime.Today;
                bool isHis = int.Parse(nowDay.ToString("yyyyMMdd")) > tradeInfo.TradeDate;

                QuantizationStatic.StrategyMallTradeId = tradeInfo.TradeId;
                // The message carries a null trade id, unlike the double-click message, which
                // carries the trade's id.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(null, isHis, DateTime.Today));
            }
            else
            {
                MessageBox.Error(stopRet.Message, "停止交易");
            }
            return result;
        }

        /// <summary>
        /// 删除交易
        /// </summary>
        /// <param name="tradeInfo">要删除的交易</param>
        private bool DeleteTrade(StrategyMallTradeData tradeInfo)
        {
            bool result = false;

            // Only OK or Yes lead to the API call; any other answer returns false, so the caller
            // does not refresh.
            MessageBoxResult deleteRet = MessageBox.Confirm("您确定要删除回测记录么？", "询问");

            if (deleteRet == MessageBoxResult.OK || deleteRet == MessageBoxResult.Yes)
            {
                var deleteResult = QuantizationStatic.GetApi().DeleteTrade(tradeInfo.TradeId);
                // An ErrorNo of 0 marks success; any other value shows ErrorInfo and returns
                // false.
                if (deleteResult.ErrorNo == 0)
                {
                    result = true;
                    DateTime nowDay = DateTime.Today;
                    bool isHis = int.Parse(nowDay.ToString("yyyyMMdd")) > tradeInfo.TradeDate;

                    QuantizationStatic.StrategyMallTradeId = tradeInfo.TradeId;
                    IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<StrategyMallTradeMessage>>().Publish(new StrategyMallTradeMessage(null, isHis, DateTime.Today));
                }
                else
                {
                    MessageBox.Error(deleteResult.ErrorInfo, "删除交易");
                }
            }

            return result;
        }

        /// <summary>
        /// 切换刷新
        /// </summary>
        /// <param name="refreshMsg"></param>
        private void OnRefreshCommand(StrategyMallRefreshMessage refreshMsg)
        {
            // The message content is not used; any refresh message triggers a full reload.
            this.RefreshTradeInfos();
        }
    }
}
