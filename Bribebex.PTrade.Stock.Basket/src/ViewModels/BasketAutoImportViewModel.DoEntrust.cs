/*
 * Registers every multi-account user with the data service, restores the current day's saved
 * basket import rows, and sends or withdraws single basket orders through a securities or credit
 * account's trading API. QueryBasketEntrusts reads LastDate from per-client user config and then
 * either starts an empty list or loads a JSON file for the fund account. It fills
 * basketEntrustListImport, the query view model's bag and BasketComponentInfos from that data.
 * DoEntrust and DoWithdraw write the outcome back onto the passed row and add it to
 * _resultEntrustBlockEntr. StockAmountMonitoring paces runs with PlanStamp and PlanInterval behind
 * the isStockAmountMonitoring flag.
 */
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Algorithm;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;


namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子自动导入执行需要
    /// 2018-06-11
    /// </summary>
    public partial class BasketAutoImportViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 注册用户
        /// </summary>
        /// <returns></returns>
        private async void RegisterUsers()
        {
            // Accounts are registered one at a time, because each await finishes before the next
            // user starts; being async void, callers cannot await completion or catch its
            // exceptions.
            foreach (SecuUser user in MultiAccountService.Instance.MultiSecuUsers.Cast<SecuUser>())
            {
                await DataService.RegisterUser(user);
            }
        }

        /// <summary>
        /// 重新注册用户
        /// </summary>
        private async void ReRegisterUsers()
        {
            // Runs the same sequential registration as RegisterUsers over the current
            // MultiSecuUsers.
            foreach (SecuUser secuUser in MultiAccountService.Instance.MultiSecuUsers.Cast<SecuUser>())
            {
                await DataService.RegisterUser(secuUser);
            }
        }

        private async void QueryBasketEntrusts()
        {
            // With IsClearData set, the displayed list is emptied and neither config nor the saved
            // file is read.
            if (IsClearData)
            {
                BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();
                return;
            }

            #region 冗余原来保存所有导入数据的读取方式，需要重设

            // The config key joins ClientId and the item name with a colon, so each client keeps
            // its own LastDate record.
            ConfigItem configItem = this.Global.UserConfig.GetItem(string.Format("{0}:{1}", SecuUser.ClientId, BasketService.ITEM_NAME_BASKETIMPORTENTRUSTINFOS));
            // A missing config item and a missing LastDate key both fall back to the current time.
            if (configItem != null)
            {
                if (configItem.HasItem("LastDate"))
                {
                    LastDate = Convert.ToDateTime(configItem["LastDate"].Value);
                }
                else
                {
                    LastDate = DateTime.Now;
                }
            }
            else
            {
                LastDate = DateTime.Now;
            }
            // On a new trading day the saved rows are dropped instead of loaded.
            if (IsOldTradeDate())//判断是否是新的一天
            {
                BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();
            }
            else
            {
                // 加载本地存储的导入数据
                var loadedBasketComponentInfos = DataHelper.LoadUserJsonData<ObservableCollection<BasketImportEntrustInfo>>(string.Format("BasketComponentInfos_{0}.json", SecuUser.FundAccount), false, TypeNameHandling.Auto);

                // When loading yields null, BasketComponentInfos keeps whatever it held before.
                if (loadedBasketComponentInfos != null)
                {
                    // Only rows still in INIT or ERROR go into basketEntrustListImport, while
                    // submitted rows are kept for display only.
                    basketEntrustListImport = loadedBasketComponentInfos.Where(x => x.DealFlag == EntrustSF_RetailOptions.INIT || x.DealFlag == EntrustSF_RetailOptions.ERROR).ToList();

                    // The query view model's bag receives every loaded row, submitted ones
                    // included.
                    basketAutoImportQueryViewModel.basketImportEntrustBag = new ConcurrentBag<BasketImportEntrustInfo>(loadedBasketComponentInfos);

                    BasketComponentInfos = loadedBasketComponentInfos;

                    var results = await SecuUser.TradeData.QueryEntrustInfo();

                    // 从Tapi查找已经存在的条件单，更改显示数据
                    AddQueryAlgorithms();
                    AddQueryCondition();
                }
            }

            // Reached by both branches, so the next call compares against this moment.
            LastDate = DateTime.Now;

            #endregion 冗余原来保存所有导入数据的读取方式，需要重设
        }

        /// <summary>
        /// 通用实际，[篮子]执行委托买卖
        /// </summary>
        public async void DoEntrust(Bribebex.PBOXFAST.Infrastructure.User user, BasketImportEntrustInfo  basketComponent)
        {
            // When OpEntrustWay is still the default char, the lookup result is stored back into
            // the field inside the conditional, so later requests skip the lookup. The casts drop
            // any fraction, so an amount of 100.9 becomes 100.
            SecuprtEntrustRequest request = new SecuprtEntrustRequest(user)
            {
                OpEntrustWay =
                    OpEntrustWay == default(char) ? (OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, user)) : OpEntrustWay,
                ExchangeType = basketComponent.ExchangeType,//
                StockCode = basketComponent.ComponentCode,
                EntrustPrice = (double)basketComponent.EntrustPrice,
                EntrustAmount = (int)basketComponent.EntrustAmount,//
                EntrustBS = basketComponent.EntrustBS,//
                EntrustProp = basketComponent.EntrustProp,//
                AssetProp = user.AssetProp,
                PtEntrustSrc = TradeMenuId,
            };

            // A row-level AccountCode overrides the request only when non-empty; otherwise the
            // request keeps its value from construction.
            if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                request.AccountCode = basketComponent.AccountCode;

            // Created up front so an unsupported account type still yields a Reply carrying an
            // error rather than null.
            Reply<EntrustResponse> response = new Reply<EntrustResponse>();

            if (user is SecuUser)
                response = await (user as SecuUser).Api.SecuprtEntrust(request);
            else if (user is CreUser)
                response = await (user as CreUser).Api.SecuprtEntrust(request);
            else
                response.SetError("暂不支持当前账户");

            // A failure puts the row back to INIT with the error text, the state
            // QueryBasketEntrusts collects into basketEntrustListImport. Success stores the
            // entrust number, marks SUBMITED and clears the error. Both outcomes are added to
            // _resultEntrustBlockEntr.
            if (response.HasError)
            {
                basketComponent.EntrustErrInfo = response.ErrorInfo;
                basketComponent.DealFlag = EntrustSF_RetailOptions.INIT;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.EntrustNo = response.Response.EntrustNo.ToString();
                basketComponent.DealFlag = EntrustSF_RetailOptions.SUBMITED;
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }

        /// <summary>
        /// 通用实际，[篮子]执行撤单
        /// </summary>
        public async void DoWithdraw(Bribebex.PBOXFAST.Infrastructure.User user, BasketImportEntrustInfo basketComponent)
        {
            // EntrustNo is the number DoEntrust stored on the row after a successful submit.
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
            {
                OpEntrustWay =
                    OpEntrustWay == default(char) ? (OpEntrustWay = Bribebex.PTrade.Core.TradeHelper.GetMenuEntrustWay(ToolMenuId, user)) : OpEntrustWay,
                EntrustNo = basketComponent.EntrustNo,
                EntrustProp = basketComponent.EntrustProp,
                ExchangeType = basketComponent.ExchangeType,//必须，是其他请求参数
                PtEntrustSrc = TradeMenuId,
            };

            if (!string.IsNullOrEmpty(basketComponent.AccountCode))
                request.AccountCode = basketComponent.AccountCode;

            Reply<SecuprtWithdrawResponse> response = new Reply<SecuprtWithdrawResponse>();

            if (user is SecuUser)
                response = await (user as SecuUser).Api.SecuprtWithdraw(request);
            else if (user is CreUser)
                response = await (user as CreUser).Api.SecuprtWithdraw(request);
            else
                response.SetError("暂不支持当前账户");

            // Success and failure both reset DealFlag to INIT and differ only in EntrustErrInfo;
            // EntrustNo is left unchanged.
            if (response.HasError)
            {
                basketComponent.EntrustErrInfo = response.ErrorInfo;
                basketComponent.DealFlag = EntrustSF_RetailOptions.INIT;
                _resultEntrustBlockEntr.Add(basketComponent);
            }
            else
            {
                basketComponent.DealFlag = EntrustSF_RetailOptions.INIT;
                basketComponent.EntrustErrInfo = "";
                _resultEntrustBlockEntr.Add(basketComponent);
            }
        }


        /// <summary>
        /// 新加计划任务的执行过程,使用定时刷新计划任务的执行状态
        /// </summary>
        public async Task StockAmountMonitoring()
        {
            // The stopwatch restarts even when the call then returns early because a run is in
            // progress.
            queryDataStopwatch = Stopwatch.StartNew();
    
            if (isStockAmountMonitoring)
                return;

            isStockAmountMonitoring = true;

            try
            {
                // Converts ticks to milliseconds: with Frequency 10,000,000 and 5,000,000 ticks
                // elapsed, interval is 500, which passes once PlanInterval is below 500.
                Func<bool> inCallingPlanCondition = () =>
                {
                    long now = Stopwatch.GetTimestamp();
                    double interval = (now - PlanStamp) * 1000.0 / Stopwatch.Frequency;
                    return interval > PlanInterval;
                };

                await DelayHelper.WaitUntil(inCallingPlanCondition);
                // Reset right after the wait, so the next run again waits a full PlanInterval from
                // this point.
                PlanStamp = Stopwatch.GetTimestamp();

                queryDataStopwatch.Stop();
                await DelayHelper.Delay(TimeExp);//延时

                // Cleared only after the TimeExp delay, so calls made during the delay return
                // immediately.
                isStockAmountMonitoring = false;
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
                // Cleared on failure too, otherwise every later call would return at the guard.
                isStockAmountMonitoring = false;
            }
        }

        /// <summary>
        /// 从指定时间戳起补足剩余的等待时间
        /// </summary>
        /// <param name="timeStamp"></param>
        private async Task DelayRemainingTime(long timeStamp)
        {
            double elapsed = 0;
            // Milliseconds since timeStamp; with QueryDataInterval 1000 and elapsed 350.6, delay
            // truncates to 649, while an elapsed 1200 gives -200 and no wait.
            elapsed = (Stopwatch.GetTimestamp() - timeStamp) * 1000.0 / Stopwatch.Frequency;
            int delay = (int)(QueryDataInterval - elapsed);
            if (DoubleHelper.DoubleGreaterThan(delay, 0))
                await Task.Delay(delay);
        }

    }


}
