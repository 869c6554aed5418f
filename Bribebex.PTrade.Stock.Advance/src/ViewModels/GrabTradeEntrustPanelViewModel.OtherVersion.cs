// Left out (named in the README): members of another version of the grab-trade panel, moved out of
// its pieces. They run on another trading program's framework (its shortcut commands, quote query
// and stock helper, its dispatcher with advance requests and login identity, its resource texts):
// the shortcut handler and code selection of .Lifecycle.cs, the menu items of .EntrustAmount.cs, the one-key order of .Validation.cs, and
// the queries, agreement, suitability and description members of .EntrustHelpers.cs. Their twins in this version
// are .AsyncActions.cs's ChangeStockCodeAsync and SubmitEntrustAsync, .EntrustQueries.cs's queries and orders, .Agreement.cs's agreement and
// suitability calls and GrabTradeEntrustPanelViewModel.Added.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using IJingueApi = Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabTradeEntrustPanelViewModel
    {
        //快捷键处理
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            var command = shortcut.Command;
            switch (command)
            {
                case CMD.转入报价面板:
                    FocusedPanel = FocusedPanel.买入面板;
                    EventMessenger.Default.Publish(new TurnIntoQuoteMessage(IsSupportSplit));

                    EventMessenger.Default.Publish(new FocusedElementMessage(FocusedElement.TRADE_PANEL_QUOTE_SEARCH));
                    return true;
                case CMD.撤单页面:
                    //撤销委托信息
                    StockHelper.EntrustWithDraw(this);
                    return true;
                case CMD.闪电买入:
                    //闪电买入委托
                    StockHelper.FlashOrder('1', this);
                    return true;
                case CMD.闪电卖出:
                    //闪电卖出委托
                    StockHelper.FlashOrder('2', this);
                    return true;
                case CMD.设置下一个买卖价格:
                    ChangeBoardPoint(CMD.设置下一个买卖价格);
                    return true;
                case CMD.设置上一个买卖价格:
                    ChangeBoardPoint(CMD.设置上一个买卖价格);
                    return true;
                case CMD.设置下一个买卖数量:
                    ChangeBoardPoint(CMD.设置下一个买卖数量);
                    return true;
                case CMD.设置上一个买卖数量:
                    ChangeBoardPoint(CMD.设置上一个买卖数量);
                    return true;
                case CMD.交易板块主要指数:
                    //处理板块主要指数
                    MarketCode marketCode = null;
                    // A non-string or null value becomes an empty string and falls through to the
                    // default case.
                    var sValue = shortcut.Value as string ?? "";
                    switch (sValue) { 
                        case "沪深A股":
                            // Each label maps to one index product code. An unknown label leaves
                            // marketCode null, and no quote is published.
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "000001");
                            break;
                        case "深市A股":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "399001");
                            break;
                        case "科创板":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "688089");
                            break;
                        case "创业板":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "399006");
                            break;
                        case "B股":
                            marketCode = TradeConstants.简单交易全部指数.FirstOrDefault(T => T.ProdCode == "200022");
                            break;
                        default:
                            marketCode = null;
                            break;
                    }
                    // The focused element is selected before the index quote is published, so the
                    // quick-quote message lands on the panel state set here.
                    QuoteCodeSelectedCommand.Execute(shortcut.FocusedElement);
                    if (marketCode != null)
                    {
                        var query = new GetMarketDataQuery(SecuUser.UserID);
                        IQuote quote = query.GetQuote(SecuUser.PandoraID.Value, marketCode);
                        if (quote != null)
                        {
                            EventMessenger.Default.Publish(new StockMarketMessage()
                            {
                                EventType = StockMarketEventType.快捷报价,
                                QuoteCode = quote.QuoteCode,
                                Price = quote.CurrPrice
                            });
                        }
                    }
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// 委托价格等信息
        /// </summary>
        private async Task QuoteCodeSelected(char entrustBS)
        {
            // The side is chosen from FocusedPanel. The char argument is only passed on to
            // OnEntrust, so callers must set FocusedPanel before calling.
            if (FocusedPanel == FocusedPanel.买入面板)
            {
                if (QuoteCodeBuy == null)
                {
                    return;
                }

                MarketCode stockBuy =
                    await StockHelper.GetMarketCode(StockTradeMenu.股票买入, QuoteCodeBuy) as MarketCode;
                if (stockBuy == null)
                {
                    return;
                }
                // The quote is fetched before the entrust property is refreshed. A null quote
                // returns only after that refresh, so the property still updates for a code
                // without a quote.
                IQuote quoteBuy = _query.GetQuote(SecuUser.PandoraID.Value, stockBuy);
                await EntrustPropBuy_Changed();
                if (quoteBuy == null)
                {
                    return;
                }
                var priceValues = StockHelper.GetPriceForEntrust(StockTradeMenu.股票买入, quoteBuy);
                EntrustPriceBuy = priceValues.EntrustPrice;

                EntrustAmountBuy = StockHelper.GetAmountForEntrust(StockTradeMenu.股票买入, quoteBuy);

                // When auto-entrust is on, selecting a code submits the order at once with the
                // price and quantity just filled in.
                if (Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Bribebex.PBOXFAST.Infrastructure.Constant.GENERAL_SETTING_IS_AUTOENTRUST))
                {
                    await OnEntrust(entrustBS);
                }
            }
            else
            {
                if (QuoteCodeSell == null)
                {
                    return;
                }

                MarketCode stockSell =
                    await StockHelper.GetMarketCode(StockTradeMenu.股票卖出, QuoteCodeSell) as MarketCode;
                if (stockSell == null)
                {
                    return;
                }

                // Sell side mirrors the buy side: fetch the quote, refresh the entrust property,
                // and return on a null quote before any price or quantity is set.
                IQuote quoteSell = _query.GetQuote(SecuUser.PandoraID.Value, stockSell);
                await EntrustPropSell_Changed();
                if (quoteSell == null)
                {
                    return;
                }
                var priceValues = StockHelper.GetPriceForEntrust(StockTradeMenu.股票卖出, quoteSell);
                EntrustPriceSell = priceValues.EntrustPrice;

                EntrustAmountSell = StockHelper.GetAmountForEntrust(StockTradeMenu.股票卖出, quoteSell);

                if (Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>(Bribebex.PBOXFAST.Infrastructure.Constant.GENERAL_SETTING_IS_AUTOENTRUST))
                {
                    await OnEntrust(entrustBS);
                }
            }
        }

        /// <summary>
        /// 获取菜单项
        /// </summary>
        /// <param name="key1"></param>
        /// <param name="key2"></param>
        /// <returns></returns>
        private List<ConfigItem> GetMenuItem(string key1, string key2)
        {
            var filter = CreateMenuItemFilter(key1, key2);
            var items = Global.SystemConfig["TradePannel"]["TradePannel"].Items;
            List<ConfigItem> newItems = new List<ConfigItem>();
            // Keeps the configured order of the shared TradePannel items and returns only those
            // the filter accepts.
            foreach (var item in items.Where(item => filter(item)).Select(item => item))
            {
                if (item.Key == "ChangeSetting")
                {
                    // Renames the shared config item in place, so every later reader of that item
                    // also sees the new name.
                    item.Name = "委托设置";
                }

                newItems.Add(item);
            }

            return newItems;
        }

        /// <summary>
        /// 一键委托
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <returns></returns>
        private async Task<bool> EntrustOneKey(char entrustBS)
        {
            //一键委托要验证环节
            if (!BeforeEntrustValidateFocus(entrustBS)) return false;
            // One-key orders run all five checks but skip the confirmation dialog, so the
            // price-limit and size checks run only on this path.
            if (!BeforeEntrustValidatePrice(entrustBS)) return false;
            if (!BeforeEntrustValidateAmount(entrustBS)) return false;
            if (!BeforeEntrustValidatePriceChange(entrustBS)) return false;
            if (!BeforeEntrustValidateAmountSize(entrustBS)) return false;
            // This always flags the buy-side price source, even for a sell order.
            _entrustPriceSourceViewModelBuy.IsOneButtonDispatch = true;
            // Entrust turns exceptions into an error Reply, so reply is null only if Buy or Sell
            // returns null; in that case nothing is shown and true is still returned.
            var reply = await Entrust(entrustBS);

            if (reply != null)
            {
                if (reply.Error)
                {
                    MessageBox.Error(reply.Message);
                }
                else
                {
                    if (reply is Reply<BatchEntrustResponse>)
                    {
                        var entrustResponse = (reply as Reply<BatchEntrustResponse>);

                        // With exactly one success the single order number is shown; otherwise
                        // only the count is shown.
                        if (entrustResponse.Response.SuccessNum == 1)
                        {
                            MessageBox.Success($"下单成功，委托编号[{GetEntrustNoView(entrustResponse.Response.Responses[0].EntrustNo)}]", "提示");
                            // Order notification always uses the buy-side product code, whichever
                            // side traded.
                            AlneVia.SendOrder(QuoteCodeBuy.ProdCode);
                        }
                        else
                        {
                            MessageBox.Success($"下单成功，成功数量共计[{entrustResponse.Response.SuccessNum}]", "提示");
                            AlneVia.SendOrder(QuoteCodeBuy.ProdCode);
                        }

                    }
                    else
                    {
                        // Any non-batch, non-error reply is assumed to be Reply<EntrustResponse>;
                        // another type would make this cast null and throw on .Response.
                        var result = (reply as Reply<EntrustResponse>).Response;
                        MessageBox.Success($"下单成功，委托编号[{GetEntrustNoView(result.EntrustNo)}]", "提示");
                        AlneVia.SendOrder(QuoteCodeBuy.ProdCode);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断委托类型
        /// </summary>
        private string GetEntrustTypeDescription(string stockType, string entrustFlag)
        {
            string sMsg = string.Empty;

            // A limit order gets the limit description straight away; the market branch also
            // refreshes IsRegistration as a side effect.
            if (!TradeHelper.GetIsMarketEntrust(entrustFlag, stockType, this.GetSecuUser().NodeType))
            {
                sMsg = Resource_zh_CN.WTFS_XJWT;
            }
            else
            {
                // The registration right decides between the two market-order descriptions before
                // the stock-type and flag overrides below.
                this.IsRegistration = SpecialRightHelper.GetRightByIndex(4, "1");
                sMsg = this.IsRegistration ? Resource_zh_CN.WTFS_SJWT : Resource_zh_CN.WTFS_WLSJWT;

                // The KG stock type overrides every other market description, including the Force
                // and MiddlePrice flags.
                if (stockType == EchuType.KG)
                {
                    sMsg = Resource_zh_CN.WTFS_KZRSJWT;
                }
                else
                {
                    // Force and MiddlePrice always read as the plain market description, even when
                    // the registration right is absent.
                    if (entrustFlag == Entrust_Flag_Enum.Force || entrustFlag == Entrust_Flag_Enum.MiddlePrice)
                    {
                        sMsg = Resource_zh_CN.WTFS_SJWT;
                    }
                }
            }
            return sMsg;
        }

        /// <summary>
        /// 异步快捷键
        /// </summary>
        /// <param name="shortcut"></param>
        private async void ExecuteShortcutAsync(IShortcut shortcut)
        {
            // The one-millisecond delay makes the rest run as a later continuation, after the
            // caller has returned.
            await Task.Delay(1);

            // IsHandled keeps the optional-stock shortcut from being applied more than once.
            if (!this.IsHandled && shortcut.Value == TradeConstant.QUOTE_OPTIONAL)
            {
                this.AddOptional(shortcut);
                this.IsHandled = true;
            }
        }

        /// <summary>
        /// 证券适当性信息输入确认函
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> SecSuitabilityConfirmationLetter(string exchangeType, string stockCode, string entrustProp, char entrustBS)
        {
            return await SuitabilityConfirmationLetter(exchangeType, stockCode, entrustProp, entrustBS);
        }

        /// <summary>
        /// 查询委托可买接口，提售股的除外
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> QueryEnableBuy(string exchangeType, string stockCode, double price, string entrustProp)
        {
            // Account fields and the node number come from the ordinary login, as CreQueryEnableBuy
            // takes them from the credit login; the two also differ in the direction, entrust type
            // and command id they send.
            IJingueApi.EnableBuyQryRequest request = new IJingueApi.EnableBuyQryRequest
            {
                ExchangeType = exchangeType,
                FundAccount = this.SecuUser.LogonIdentity.SFundAccount,
                SeatNo = this.SecuUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.SecuUser.LogonIdentity.SStockAccount,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustProp = entrustProp
            };

            IJingueApi.AdvanceEnableBuyQryRequest advanceRequest = new IJingueApi.AdvanceEnableBuyQryRequest(request)
            {
                NodeNum = this.SecuUser.LogonIdentity.NodeNum
            };

            var response = await DispatcherHelper.CallEventAsync(advanceRequest, TradeConstant.EnableBuyQry.CommandId.CommandId);
            return response;
        }

        /// <summary>
        /// 查询委托可买接口，提售股的除外
        /// </summary>
        private async Task<Reply<EnableBuyQryResponse>> CreQueryEnableBuy(string exchangeType, string stockCode, double price, string entrustProp, char entrustBS, char entrustType)
        {
            IJingueApi.EnableBuyQryRequest request = new IJingueApi.EnableBuyQryRequest
            {
                ExchangeType = exchangeType,
                FundAccount = this.CreUser.LogonIdentity.SFundAccount,
                SeatNo = this.CreUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.CreUser.LogonIdentity.SStockAccount,
                StockCode = stockCode,
                EntrustPrice = price,
                EntrustProp = entrustProp
            };


            IJingueApi.AdvanceEnableBuyQryRequest advanceRequest = new IJingueApi.AdvanceEnableBuyQryRequest(request)
            {
                NodeNum = this.CreUser.LogonIdentity.NodeNum,
                EntrustBS = entrustBS,
                EntrustType = entrustType
            };

            // The margin command id is used here, unlike QueryEnableBuy, which uses the ordinary
            // enable-buy command.
            var response = await DispatcherHelper.CallEventAsync(advanceRequest, TradeConstant.EnableMarginBuyQry.CommandId.CommandId);
            return response;
        }

        /// <summary>
        /// 须实时查询证券代码当天是否可以做担保品买卖
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementModelQryResponse>> QueryExtStorageAgreementStatus(string exchangeType, string stockCode)
        {
            //请求
            ExteilgOfAgreementModelQryRequest request = new ExteilgOfAgreementModelQryRequest
            {
                ExchangeType = exchangeType,
                FundAccount = this.CreUser.LogonIdentity.SFundAccount,
                SeatNo = this.CreUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.CreUser.LogonIdentity.SStockAccount,
                StockCode = stockCode,
                StockType = this.StockTypeSell
            };

            AdvExteilgOfAgreementModelQryRequest advanceRequest = new AdvExteilgOfAgreementModelQryRequest(request)
            {
                NodeNum = this.CreUser.LogonIdentity.NodeNum
            };

            // This and the two following agreement calls are dispatched by fixed command names and
            // always use the credit login's node.
            var response = await DispatcherHelper.CallEventAsync(advanceRequest, "AdvanceExteilgOfAgreementModelQuery");
            return response;
        }

        /// <summary>
        /// 登录后查询股东账户项下上市公司担保物交易协议
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementQryResponse>> CreQueryExtStorageAgreementStatus(string exchangeType, string stockCode, string agreeModelNo)
        {
            //请求
            ExteilgOfAgreementQryRequest request = new ExteilgOfAgreementQryRequest
            {
                ExchangeType = exchangeType,
                FundAccount = this.CreUser.LogonIdentity.SFundAccount,
                SeatNo = this.CreUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.CreUser.LogonIdentity.SStockAccount,
                StockCode = stockCode,
                AgreeModelNo = agreeModelNo
            };

            AdvExteilgOfAgreementQryRequest advanceRequest = new AdvExteilgOfAgreementQryRequest(request)
            {
                NodeNum = this.CreUser.LogonIdentity.NodeNum
            };

            var response = await DispatcherHelper.CallEventAsync(advanceRequest, "CreAdvanceExteilgOfAgreementQuery");
            return response;

        }

        /// <summary>
        /// 签署上市公司担保品交易协议
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementSignResponse>> LSTcompanyCollateralTransactionAgreement(string exchangeType, string stockCode, string agreeModelNo)
        {
            //请求
            ExteilgOfAgreementSignRequest request = new ExteilgOfAgreementSignRequest
            {
                StockAccount = this.CreUser.LogonIdentity.SStockAccount,
                StockCode = stockCode,
                FundAccount = this.CreUser.LogonIdentity.SFundAccount,
                ExchangeType = exchangeType,
                SeatNo = this.CreUser.LogonIdentity.ServerNodeNum,
                AgreeModelNo = agreeModelNo
            };

            AdvExteilgOfAgreementSignRequest advanceRequest = new AdvExteilgOfAgreementSignRequest(request)
            {
                NodeNum = this.CreUser.LogonIdentity.NodeNum
            };

            var response = await DispatcherHelper.CallEventAsync(advanceRequest, "AdvanceExteilgOfAgreementSign");
            return response;
        }

        /// <summary>
        /// 适当性信息 ——科创板投资风险揭示书签字 沪市科创板权限信息查询
        /// </summary>
        private async Task<Reply<AppropriateSecutradeJourResponse>> SciNationRiskDisclosureBookSig(IJingueApi.InputConfirmResponse inputConfirm)
        {
            // All fields come from the ordinary login; only the batch and serial numbers come from
            // the confirmation response.
            var request = new AppropriateSecutradeJourRequest()
            {
                FundAccount = this.SecuUser.LogonIdentity.SFundAccount,
                InstrBatchNo = inputConfirm.BatchNo,
                InstrSerialNo = inputConfirm.InstrSerialNo,
                NodeNum = this.SecuUser.LogonIdentity.NodeNum,
                SeatNo = this.SecuUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.SecuUser.LogonIdentity.SStockAccount
            };

            var response = await DispatcherHelper.CallEventAsync(request, CommandIdConstants.AppropriateSecutradeJournalQuery);
            return response;
        }

        /// <summary>
        /// 适当性信息 ——信息记录
        /// </summary>
        /// <param name="instrBatchNo">适当性批次号</param>
        protected virtual async Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            var request = new AppropriateImformationRecordRequest()
            {
                FundAccount = this.SecuUser.LogonIdentity.SFundAccount,
                InstrBatchNo = instrBatchNo,
                NodeNum = this.SecuUser.LogonIdentity.NodeNum,
                SeatNo = this.SecuUser.LogonIdentity.ServerNodeNum,
                StockAccount = this.SecuUser.LogonIdentity.SStockAccount
            };

            var response = await DispatcherHelper.CallEventAsync(request, CommandIdConstants.AppropriateImformationRecord);
            return response;
        }

        /// <summary>
        /// 买入委托数量置空
        /// </summary>
        private void EntrustPriceBuyClearAmount()
        {
            ClearEntrustAmount('1');
        }

        /// <summary>
        /// 卖出委托数量置空
        /// </summary>
        private void EntrustPriceSellClearAmount()
        {
            ClearEntrustAmount('2');
        }

    }
}
