/*
 * Places orders at the limit-up price for monitored stocks and cancels their latest open orders.
 * An entrust type of '0' sends orders and withdrawals to the ordinary account (SecuUser); any
 * other value sends them to the margin account (CreUser). Entrust works out a money budget, turns
 * it into a lot-rounded quantity and submits the order. On success it registers the entrust number
 * with DataService, which is where Withdraw later looks up the newest cancellable entrust for the
 * same stock. Both paths update the monitor record's status, write a log line and refresh the
 * view.
 */
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using System;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 自定义策略-PTrade移植-过两板打板
    /// </summary>
    public partial class ChaseLimitUpTwoViewModel : ToolPlugin
    {
        /// <summary>
        /// 在线用户登录或退出
        /// </summary>
        /// <param name="msg"></param>
        protected async void OnUserLogin(UserLoginMessage msg)
        {
            // Only a login message of type Secu acts here, and only when a margin user exists;
            // that margin user (not the ordinary one) is then registered with DataService.
            if (msg.UserType == UserType.Secu && CreUser != null)
            {
                await DataService.RegisterUser(CreUser);
            }
        }

        #region 委托

        /// <summary>
        /// 触发委托
        /// </summary>
        /// <param name="monitorInfo">监控记录</param>
        /// <param name="snapshot">行情快照</param>
        private async void Entrust(ChaseLimitUpTwoMonitorInfo monitorInfo, QuoteSnapshot snapshot)
        {
            // A parameter set on the monitor record takes precedence; the view model's shared
            // _parameter is the fallback.
            ChaseLimitUpTwoParameter para = monitorInfo.Parameter ?? this._parameter;

            // This one character chooses both the account whose capital is queried below and the
            // request type built in the Entrust overload.
            char btType = para.EntrustType;
            //仓位与证券类型对应
            double entrustBalance = (double)snapshot.UpPrice;
            // Despite the names, targetPrice holds the money budget and entrustBalance holds the
            // order price. With BalanceType.Balance the configured amount is used as is, and no
            // capital query is made.
            var targetPrice = (double)para.EntrustBalance;
            // For AssetRatio or EnableBalanceRatio, the budget is a share of live capital, so the
            // capital info is refreshed first.
            if (para.BalanceType != BalanceType.Balance)
            {
                if (btType == '0')
                {
                    // The reply is not inspected; the query is awaited so that
                    // TradeData.CapitalInfo holds current figures before they are read.
                    var result = await SecuUser.TradeData.QueryCapitalInfo();
                    if (para.BalanceType == BalanceType.AssetRatio)
                    {
                        // Example: ratio 0.1 on total assets of 200000 gives a budget of 20000.
                        targetPrice = para.AssetRatio * SecuUser.TradeData.CapitalInfo.AssetBalance;//总资产
                    }
                    else if (para.BalanceType == BalanceType.EnableBalanceRatio)
                    {
                        // Example: ratio 0.5 on available funds of 30000 gives a budget of 15000.
                        targetPrice = para.EnableBalanceRatio * SecuUser.TradeData.CapitalInfo.EnableBalance;//可用资金
                    }
                }
                else
                {
                    // Same calculation as the ordinary branch, using the margin account's capital.
                    var result = await CreUser.TradeData.QueryCapitalInfo();
                    if (para.BalanceType == BalanceType.AssetRatio)
                    {
                        targetPrice = para.AssetRatio * CreUser.TradeData.CapitalInfo.AssetBalance;//总资产
                    }
                    else if (para.BalanceType == BalanceType.EnableBalanceRatio)
                    {
                        targetPrice = para.EnableBalanceRatio * CreUser.TradeData.CapitalInfo.EnableBalance;//可用资金
                    }
                }
            }
            //委托步长
            var amountStep = TradeHelper.GetAmountStep(monitorInfo.ExchangeType, MarketExchangeTypeHelper.MarketCodeToStockType(monitorInfo.MarketCode),
                SecuUser.NodeType, "", ' ');
            // Integer division rounds the quantity down to a whole multiple of the step. Example:
            // budget 10000 at price 13 gives 769 shares; with a step of 100 that becomes 7 * 100 =
            // 700.
            var targetAmount = ((int)(targetPrice / entrustBalance)) / amountStep * amountStep;

            // The BS flag is always '1'. The account is selected by para.EntrustType, the same
            // value as btType.
            Reply<EntrustResponse> reply = await Entrust(monitorInfo.StockCode, monitorInfo.ExchangeType, entrustBalance, targetAmount, '1', para.EntrustType);
            if (reply.HasError)
            {
                // On failure, the parentheses are stripped from the broker's error text, and the
                // monitor is marked Cancelled so it stops acting. Nothing is registered with
                // DataService.
                OnTradeFailed(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                string format = "委托失败：{0}";
                var errorMsg = string.Format(format, reply.ErrorInfo.Replace("(", "").Replace(")", ""));
                monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, errorMsg);
                LogPlugin.AddLog(string.Format("{0}[{1}]{2}", monitorInfo.StockCode, monitorInfo.StockName, errorMsg));
                return;
            }
            // The entrust number is stored under the account that placed it. This lets Withdraw
            // find the order through DataService.GetEntrustInfos.
            IUser user = btType == '0' ? SecuUser : CreUser;
            DataService.AddEntrust(user, reply.Response.EntrustNo);
            var showMessage = string.Format("委托成功，委托号：{0}", GetEntrustNoView(reply.Response.EntrustNo));
            LogPlugin.AddLog(string.Format("{0}[{1}]{2}", monitorInfo.StockCode, monitorInfo.StockName, showMessage));
            monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Triggered, showMessage);
            // The view is refreshed only after a successful order; the failure path returns before
            // this call.
            NotifyPictorialChanged();
        }

        /// <summary>
        /// 委托
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustPrice"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="entrustBS"></param>
        /// <param name="entrustType"></param>
        /// <returns></returns>
        private async Task<Reply<EntrustResponse>> Entrust(string stockCode, string exchangeType, double entrustPrice, int entrustAmount, char entrustBS, char entrustType)
        {
            // '0' builds an ordinary-account request. Any other value falls through to a margin
            // request that carries entrustType unchanged.
            if (entrustType=='0')
            {
                var entrustReq = new EntrustRequest(SecuUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, SecuUser),
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustAmount = entrustAmount,
                    EntrustBs = entrustBS,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(SecuUser)
                };
                return await SecuUser.Api.Entrust(entrustReq);
            }
            // Unlike the ordinary request, the margin request sets EntrustType, a fixed
            // EntrustProp of "0" and a confirmation flag taken from settings.
            var reqVictim = new MarginEntrustRequest(CreUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, CreUser),
                StockCode = stockCode,
                ExchangeType = exchangeType,
                EntrustPrice = entrustPrice,
                EntrustAmount = entrustAmount,
                EntrustBs = entrustBS,
                EntrustType = entrustType,
                EntrustProp = "0",
                RegisteSureFlag = SettingService.Read<bool>("CRE_DB") ? '1' : '0',
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(CreUser)
            };
            return await CreUser.Api.MarginEntrust(reqVictim);
        }
        #endregion

        /// <summary>
        /// 撤销监控记录对应的最近一笔有效委托
        /// </summary>
        /// <param name="monitorInfo"></param>
        private async void Withdraw(ChaseLimitUpTwoMonitorInfo monitorInfo)
        {
            // Only the latest entrust for the stock that can still be cancelled is withdrawn. If there is
            // none, nothing happens and the view is not refreshed.
            var entrustInfo = DataService.GetEntrustInfos(s => s.StockCode == monitorInfo.StockCode).LastOrDefault(s => s.CanCancel);
            if (entrustInfo != null)
            {
                Reply<WithdrawResponse> reply = await Withdraw(entrustInfo);
                if (reply.HasError)
                {
                    // On a failed withdrawal, only a monitor already in Withdrawed status is moved
                    // to Cancelled. Monitors in any other status keep it, and the error is only
                    // logged.
                    OnTradeFailed(new QuoteCode(monitorInfo.StockCode, monitorInfo.MarketCode));
                    string format = "撤单失败：{0}";
                    var errorMsg = string.Format(format, reply.ErrorInfo.Replace("(", "").Replace(")", ""));
                    if (monitorInfo.MonitorStatus == ChaseLimitUpTwoMonitorStatus.Withdrawed)
                    {
                        monitorInfo.UpdateStatus(ChaseLimitUpTwoMonitorStatus.Cancelled, errorMsg);//停止监控
                    }
                    LogPlugin.AddLog(string.Format("{0}[{1}]{2}", monitorInfo.StockCode, monitorInfo.StockName, errorMsg));
                }
                // The refresh runs after both successful and failed withdrawals, but is skipped
                // when no cancellable entrust was found.
                NotifyPictorialChanged();
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="entrustInfo"></param>
        /// <returns></returns>
        private async Task<Reply<WithdrawResponse>> Withdraw(IEntrustQryResponse entrustInfo)
        {

            // Routing uses the entrust record's own EntrustType, not the current parameters, so an
            // order is cancelled through the same kind of account that placed it.
            if (entrustInfo.EntrustType == '0')
            {
                var req = new WithdrawRequest(SecuUser)
                {
                    OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, SecuUser),
                    EntrustNo = entrustInfo.EntrustNo,
                    EntrustProp = entrustInfo.EntrustProp,
                    ExchangeType = entrustInfo.ExchangeType,
                    PtEntrustSrc = TradeMenuId,
                    OpStation = GetOpStation(SecuUser)
                };
                // Ordinary withdrawals go through SecuApiService, not the Api object that Entrust
                // uses for placing orders.
                return await SecuUser.SecuApiService.Withdraw(req);
            }

            // The margin withdrawal also carries the margin user's AssetProp and the record's
            // EntrustType.
            var reqVictim = new MarginWithdrawRequest(CreUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(this.ToolMenuId, CreUser),
                AssetProp = CreUser.AssetProp,
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
                EntrustType = entrustInfo.EntrustType,
                PtEntrustSrc = TradeMenuId,
                OpStation = GetOpStation(CreUser)
            };
            // The margin withdrawal is sent through the company service object that
            // CompanyService.Instance.GetCompany returns for the margin user.
            return await CompanyService.Instance.GetCompany(CreUser).MarginWithdraw(reqVictim);
        }

    }
}
