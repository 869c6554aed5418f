/*
 * Runs the per-component basket actions (entrust, withdraw, algorithm scheme order and forced
 * scheme cancel) and restores a saved basket when the plugin finishes loading. Each of the four
 * action handlers follows the same path. It first rejects users that are not SecuUser, then builds
 * a request from the component, awaits the matching PTradeApi call, and records either the
 * returned identifier or the error text on the component. Every path that returns normally marks
 * the component "已处理" and adds it to the shared _delayedCompleteInfoCol, and only failures are
 * written with ImportLog. Identifiers stored by one handler feed another: EntrustNo goes to
 * withdraw and AlgorithmId goes to scheme cancel. OnImportsSatisfied reloads the fund account's
 * saved basket only while the configured permission day allows it, then queries entrusts before
 * refreshing their state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Basket.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 篮子显示菜单的视图模型类
    /// </summary>
    public partial class BasketSimpleViewModel : ToolPlugin, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// 篮子成分委托
        /// </summary>
        private async void EntrustBasketComponent(User user, BasketImportEntrustInfo basketComponent)
        {
            // Each of these handlers is async void, so callers cannot await it and an exception
            // escapes to the synchronization context. Components added to _delayedCompleteInfoCol
            // appear in reply arrival order, not in call order.
            if (!(user is SecuUser))
            {
                // A non-securities user still counts as handled, so the component joins
                // _delayedCompleteInfoCol like any other result.
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "当前用户不支持此操作";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            SecuUser secuUser = user as SecuUser;
            SecuBprEntrustRequest request = new SecuBprEntrustRequest(secuUser);
            // The entrust way is looked up once and cached in secuEntrustWay, with '\0' meaning not
            // fetched yet. Later components reuse the first user's value.
            request.OpEntrustWay = secuEntrustWay != '\0' ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser));
            request.ExchangeType = basketComponent.ExchangeType;
            request.StockCode = basketComponent.ComponentCode;
            // The cast to int drops any fractional part of the component's amount before it is
            // sent.
            request.EntrustAmount = (int)basketComponent.EntrustAmount;
            request.EntrustBalance = basketComponent.EntrustBalance;
            request.EntrustBs = basketComponent.EntrustBS;
            request.EntrustProp = basketComponent.EntrustProp;
            request.ExpireYearRate = (decimal)basketComponent.ExpireYearRate;
            request.CbpconferId = basketComponent.CbpconferId;
            request.RepurchaseDate = basketComponent.RepurchaseDate;
            request.OppoAgency = basketComponent.OppoAgency;
            request.OppoTraderId = basketComponent.OppoTraderId;
            request.OppoAgencyName = basketComponent.OppoAgencyName;
            request.TraderId = basketComponent.TraderId;
            request.AgencyNo = basketComponent.AgencyNo;
            request.AssetProp = user.AssetProp;
            // Two menu ids are used here: ToolMenuId chooses the entrust way, while TradeMenuId is
            // sent as the entrust source.
            request.PtEntrustSrc = TradeMenuId;

            // The component is not added to the collection until this reply arrives. If Api is not
            // a PTradeApi, the cast throws instead of recording an error on the component.
            Reply<EntrustResponse> reply = await ((PTradeApi)secuUser.Api).SecuBprBpnEntrust(request);
            if (reply.HasError)
            {
                // On failure EntrustNo keeps its previous value, so a later withdraw of this
                // component sends that value.
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag = "已处理";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            // The entrust number is kept as a string so WithdrawBasketComponent can send it back
            // as request.EntrustNo.
            basketComponent.EntrustNo = reply.Response.EntrustNo.ToString();
            basketComponent.DealFlag = "已处理";
            // Clearing the error text means a component that failed on an earlier pass and then
            // succeeds shows no stale message.
            basketComponent.EntrustErrInfo = "";
            _delayedCompleteInfoCol.Add(basketComponent);
        }

        /// <summary>
        /// 篮子成分撤单
        /// </summary>
        private async void WithdrawBasketComponent(User user, BasketImportEntrustInfo basketComponent)
        {
            if (!(user is SecuUser))
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "当前用户不支持此操作";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            SecuUser secuUser = user as SecuUser;
            SecuBprWithdrawRequest request = new SecuBprWithdrawRequest(secuUser);
            request.OpEntrustWay = secuEntrustWay != '\0' ? secuEntrustWay : (secuEntrustWay = TradeHelper.GetMenuEntrustWay(ToolMenuId, secuUser));
            // This relies on the EntrustNo that EntrustBasketComponent stored after a successful
            // entrust.
            request.EntrustNo = basketComponent.EntrustNo;
            request.ExchangeType = basketComponent.ExchangeType;
            request.PtEntrustSrc = TradeMenuId;

            Reply<SecuBprWithdrawResponse> reply = await ((PTradeApi)secuUser.Api).SecuBprWithdraw(request);
            if (reply.HasError)
            {
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag = "已处理";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            // A successful withdraw leaves EntrustNo untouched and only resets the flag and error
            // text.
            basketComponent.DealFlag = "已处理";
            basketComponent.EntrustErrInfo = "";
            _delayedCompleteInfoCol.Add(basketComponent);
        }

        /// <summary>
        /// 篮子成分算法方案下单
        /// </summary>
        private async void SchemeOrderBasketComponent(User user, BasketImportEntrustInfo basketComponent)
        {
            if (!(user is SecuUser))
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "当前用户不支持此操作";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            SecuUser secuUser = user as SecuUser;
            // The strategy id, its parameters and the stock list are copied from the component
            // unchanged, with AlgoType cast to int for StrategyId.
            SchemeOrderRequest request = new SchemeOrderRequest(user)
            {
                StrategyId = (int)basketComponent.AlgoType,
                StrategyParams = basketComponent.StrategyParams,
                SchemeStocks = basketComponent.SchemeStocks
            };
            request.OpStation = GetOpStation(secuUser);

            Reply<SchemeOrderResponse> reply = await ((PTradeApi)secuUser.Api).SchemeOrder(request);
            if (reply.HasError)
            {
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag = "已处理";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            // The scheme code is stored as a string in AlgorithmId, which
            // CancelSchemeBasketComponent parses back into a long.
            basketComponent.AlgorithmId = reply.Response.SchemeCode.ToString();
            basketComponent.DealFlag = "已处理";
            basketComponent.EntrustErrInfo = "";
            _delayedCompleteInfoCol.Add(basketComponent);
        }

        /// <summary>
        /// 篮子成分算法方案强制撤销
        /// </summary>
        private async void CancelSchemeBasketComponent(User user, BasketImportEntrustInfo basketComponent)
        {
            if (!(user is SecuUser))
            {
                basketComponent.DealFlag = "已处理";
                basketComponent.EntrustErrInfo = "当前用户不支持此操作";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            // AlgorithmId must hold the numeric scheme code written by SchemeOrderBasketComponent,
            // or long.Parse throws. The list holds this single component's scheme.
            List<long> schemeCodes = new List<long>() { long.Parse(basketComponent.AlgorithmId) };
            // The API and the request are taken from the SecuUser property, so the user argument
            // is used only for the type check above.
            Reply<SchemeForceCancelResponse> reply = await ((PTradeApi)SecuUser.Api).SchemeForceCancel(new SchemeForceCancelRequest(SecuUser) { SchemeCodes = schemeCodes });
            if (reply.HasError)
            {
                basketComponent.EntrustErrInfo = reply.ErrorInfo;
                basketComponent.DealFlag = "已处理";
                _delayedCompleteInfoCol.Add(basketComponent);
                ImportLog(string.Format("资金账号{0} 证券{1} 处理失败：{2}", basketComponent.FundAccount, basketComponent.ComponentCode, basketComponent.EntrustErrInfo));
                return;
            }

            basketComponent.DealFlag = "已处理";
            basketComponent.EntrustErrInfo = "";
            _delayedCompleteInfoCol.Add(basketComponent);
        }

        /// <summary>
        /// 加载完成
        /// </summary>
        public async void OnImportsSatisfied()
        {
            // MEF calls this once all imports are set, which is why the titles and the saved
            // basket are set up here rather than in the constructor.
            QueryStockEntrust.Title = "股票当日委托";
            QueryCrdtEntrust.Title = "融资融券当日委托";
            QueryOptiEntrust.Title = "ETF当日委托";
            // 读取用户设置的可操作 篮子天数
            ConfigItem configItem = Global.UserConfig.GetItem(string.Format("{0}_{1}", SecuUser.ClientId, CommonConfig.ConfigBasketPermissionTime));
            if (configItem != null)
            {
                if (configItem.HasItem("Value"))
                {
                    // Convert.ToInt32 throws if the stored value is not numeric. The comparison
                    // below treats the value as a yyyyMMdd number.
                    basketPermissionTime = Convert.ToInt32(configItem["Value"].Value);
                }
                else
                {
                    // A zero permission day means any date compares greater, so the saved basket
                    // is discarded below.
                    basketPermissionTime = 0;
                }
            }
            else
            {
                basketPermissionTime = 0;
            }




            DateTime today = DateTime.Today;
            // 清除隔天的数据
            if (Int32.Parse(today.ToString("yyyyMMdd")) > basketPermissionTime)
            {
                // A new empty collection is assigned, and the method returns without reading the
                // file or querying entrusts.
                BasketComponentInfos = new ObservableCollection<BasketImportEntrustInfo>();
                return;
            }

            // 加载篮子需要用到的数据
            ObservableCollection<BasketImportEntrustInfo> basket =
                    DataHelper.LoadUserJsonData<ObservableCollection<BasketImportEntrustInfo>>(
                        string.Format(@"Files\Trade\BasketSimple\{0}_BasketTrade.json",
                        SecuUser.FundAccount), false, TypeNameHandling.Auto);

            // A null result leaves BasketComponentInfos as it was and skips the entrust query.
            if (null == basket)
            {
                return;
            }

            // The saved components replace the current collection before any entrust data is
            // fetched.
            BasketComponentInfos = basket;

            // 加载委托信息
            await SecuUser.TradeData.QueryEntrustInfo();
            // 检验篮子导入的状态
            RefreshEntrustData();
        }
    }
}
