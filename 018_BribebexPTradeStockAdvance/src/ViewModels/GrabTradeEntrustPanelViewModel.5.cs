using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Timers;
using IJingueApi = Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 抢盘交易面板视图模型
    /// </summary>
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// 获取委托价格
        /// </summary>
        private double GetEntrustPrice(char bs, string stockCode, string exchangeType, string entrustProp)
        {
            // An empty price on either side falls back to 100; the code, market and property
            // arguments do not affect the result.
            double price = bs == '1' ? EntrustPriceBuy ?? 100 : EntrustPriceSell ?? 100;
            return price;
        }

        /// <summary>
        /// 清空委托价格和数量
        /// </summary>
        private void ClearEntrustInfo(char entrustBS)
        {
            // Any value other than '1' is treated as the sell side, here and in the other
            // side-switching helpers.
            if (entrustBS == '1')
            {
                EntrustPriceBuy = null;
                EntrustAmountBuy = null;
            }
            else
            {
                EntrustPriceSell = null;
                EntrustAmountSell = null;
            }
        }

        /// <summary>
        /// 清除InputConfirmResponse
        /// </summary>
        private void ClearInputConfirmResponse(char a)
        {
            if (a == '1')
            {
                this.f5MsriBjqN = null;
            }
            else
            {
                this.NZ3sC1JABv = null;
            }
        }

        /// <summary>
        /// 清除SecuCode
        /// </summary>
        private void ClearSecuCode(char bs)
        {
            if (bs == '1')
            {
                StockCodeBuy = null;
            }
            else
            {
                StockCodeSell = null;
            }
        }

        /// <summary>
        /// 增加自选股票
        /// </summary>
        protected virtual void AddOptional(char entrustBS)
        {
            this.EventAggregator.GetEvent<PubSubEvent<OptionalStockMessage>>().Publish(new OptionalStockMessage()
            {
                QuoteCode = entrustBS == '1' ? this.QuoteCodeBuy : this.QuoteCodeSell,
                EventType = EventType.Add//类型是增加
            });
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
        /// 跳转行情
        /// </summary>
        private void LinkageQuote(QuoteCode quoteCode)
        {
            var gotoMessage = new H5QuoteCodeMessage() { QuoteCode = quoteCode, GroupId = this.GroupId };

            this.EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(gotoMessage);
        }

        /// <summary>
        /// 提取担保比例
        /// </summary>
        private char GetCollateralRatio(char bs)
        {
            // '0' is returned for non-credit trading; for credit, buy reads the first configured
            // query and sell the second, each defaulting to '6' when not configured.
            char collateralRatio = '0';
            if (this.UseCredit)
            {
                var collateralRatioQuery1 = ConfigHelper.Read<char>(TradeConstant.SectionCfgInfo,
                    TradeConstant.CollateralRatioQuery1, '6', true);
                var collateralRatioQuery2 = ConfigHelper.Read<char>(TradeConstant.SectionCfgInfo,
                    TradeConstant.CollateralRatioQuery2, '6', true);

                collateralRatio = bs == '1' ? collateralRatioQuery1 : collateralRatioQuery2;
            }
            return collateralRatio;
        }

        /// <summary>
        /// 将MarginEntrustQryResponse类型转换为EntrustQryResponse
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        private EntrustQryResponse MarginEntrustQryResponseToEntrustQryResponse(MarginEntrustQryResponse m)
        {
            // Copies only the fields shared with the ordinary entrust shape, so margin updates can
            // flow through the same consumer as ordinary ones.
            return new EntrustQryResponse
            {
                RequestId = m.RequestId,
                ExchangeType = m.ExchangeType,
                FundAccount = m.FundAccount,
                StockAccount = m.StockAccount,
                StockCode = m.StockCode,
                EntrustBS = m.EntrustBS,
                BusinessPrice = m.BusinessPrice,
                BusinessAmount = m.BusinessAmount,
                EntrustNo = m.EntrustNo,
                StockName = m.StockName,
                ReportNo = m.ReportNo,
                EntrustProp = m.EntrustProp,
                OrderId = m.OrderId,
                OrigOrderId = m.OrigOrderId,
                BatchNo = m.BatchNo,
                CancelInfo = m.CancelInfo,
                EntrustAmount = m.EntrustAmount,
                EntrustDate = m.EntrustDate,
                EntrustPrice = m.EntrustPrice,
                EntrustStatus = m.EntrustStatus,
                EntrustTime = m.EntrustTime,
                EntrustType = m.EntrustType,
                InitDate = m.InitDate,
                ReportTime = m.ReportTime,
                WithdrawAmount = m.WithdrawAmount,
                BusinessBalance = m.BusinessBalance,
                StockType = m.StockType,
                ClientName = m.ClientName,
                CancelFlag = m.CancelFlag,
                AccountCode = m.AccountCode,
                AssetNo = m.AssetNo
            };
        }

        /// <summary>
        /// 判断查询的可用数量
        /// </summary>
        private void GetEntrustAmountBS()
        {
            // With no tracked entrust number there is nothing to look up, so both amounts stay as
            // they are.
            if (string.IsNullOrEmpty(this.Co3sUSqUu3))
            {
                return;
            }

            // A type other than '0' looks in the credit account's entrust table and also requires
            // the entrust type to match; '0' looks in the ordinary account's table and skips the
            // type check.
            if (this.JFIsg3dmm8 != '0')
            {
                if (this.CreUser.TradeData.EntrustDictionary.TryGetValue(this.Co3sUSqUu3, out var entrust))
                {
                    if (this.JFIsg3dmm8 == entrust.EntrustType && entrust.BusinessAmount > 0)
                    {
                        // Sell relation is checked first; since an entrust has only one direction,
                        // at most one of the two amounts is set per call.
                        if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                        {
                            this.EntrustAmountSell = entrust.BusinessAmount;
                            return;
                        }
                        else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                        {
                            this.EntrustAmountBuy = entrust.BusinessAmount;
                            return;
                        }
                    }
                }
            }
            else
            {
                if (this.SecuUser.TradeData.EntrustDictionary.TryGetValue(this.Co3sUSqUu3, out var entrust))
                {
                    if (entrust.BusinessAmount > 0)
                    {
                        if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                        {
                            this.EntrustAmountSell = entrust.BusinessAmount;
                            return;
                        }
                        else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                        {
                            this.EntrustAmountBuy = entrust.BusinessAmount;
                            return;
                        }
                    }
                }
            }
        }

        private void GetEntrustAmountBS(EntrustQryResponse entrust)
        {
            if (string.IsNullOrEmpty(this.Co3sUSqUu3))
            {
                return;
            }

            // An update counts only when it is the tracked entrust, of the tracked entrust type,
            // and has a filled quantity above zero; an unfilled update leaves both amounts
            // untouched.
            if (this.Co3sUSqUu3 == entrust.EntrustNo && this.JFIsg3dmm8 == entrust.EntrustType && entrust.BusinessAmount > 0)
            {
                // A filled buy ('1') feeds the sell amount and a filled sell ('2') feeds the buy
                // amount, so a fill on one side sets up the opposite order with the same quantity.
                if (IsSellRelation && entrust.StockCode == this.StockCodeSell && entrust.EntrustBS == '1')
                {
                    this.EntrustAmountSell = entrust.BusinessAmount;
                    return;
                }
                else if (IsBuyRelation && entrust.StockCode == this.StockCodeBuy && entrust.EntrustBS == '2')
                {
                    this.EntrustAmountBuy = entrust.BusinessAmount;
                    return;
                }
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
            // Account fields come from the credit login while the node number comes from the
            // ordinary login; QueryEnableBuy and CreQueryEnableBuy differ only in the direction,
            // entrust type and command id they send.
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
                NodeNum = this.SecuUser.LogonIdentity.NodeNum,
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
        /// 买入委托属性不为空时设置买入委托属性
        /// </summary>
        private void SetEntrustPropBuyIfEntrustPropsBuyNotEmpty()
        {
            if (!string.IsNullOrEmpty(this.EntrustPropBuy))
            {
                SetEntrustProp('1');
            }
        }

        /// <summary>
        /// 买入委托数量置空
        /// </summary>
        private void EntrustPriceBuyClearAmount()
        {
            ClearEntrustAmount('1');
        }

        /// <summary>
        /// 卖出委托属性不为空时设置卖出委托属性
        /// </summary>
        private void SetEntrustPropSellIfEntrustPropsSellNotEmpty()
        {
            if (!string.IsNullOrEmpty(this.EntrustPropSell))
            {
                SetEntrustProp('2');
            }
        }

        /// <summary>
        /// 卖出委托数量置空
        /// </summary>
        private void EntrustPriceSellClearAmount()
        {
            ClearEntrustAmount('2');
        }

        private void HandleSecuEntrustUpdateMessage(SecuEntrustUpdateMessage message)
        {
            // Only queues the update; the matching and amount copy happen on the consumer in
            // GrabEntrust.
            U1kshArwYO.Add(message.EntrustInfo);
        }

        private void HandleMarginEntrustUpdateMessage(MarginEntrustUpdateMessage message)
        {
            // 转换为 原融资融券提示联动耗时的方法
            var entrust = this.MarginEntrustQryResponseToEntrustQryResponse(message.EntrustInfo);

            U1kshArwYO.Add(entrust);
        }

        /// <summary>
        /// 自动抢盘
        /// </summary>
        private void GrabEntrust()
        {
            // Runs until the collection is marked complete; each item is handled on its own, so
            // one failing entrust is logged and the loop keeps consuming instead of ending the
            // worker.
            foreach (var entrust in U1kshArwYO.GetConsumingEnumerable())
            {
                try
                {
                    // The timer is started only once per run: when it is already enabled, a later
                    // matching entrust does not restart it, but the filled quantity is still
                    // copied below.
                    if (!xV4sMQppUh.Enabled)
                    {
                        // && binds tighter than ||, so this matches either the buy code with the
                        // buy market or the sell code with the sell market, never a code from one
                        // side with the market of the other.
                        if (entrust.StockCode == StockCodeBuy && entrust.ExchangeType == ExchangeTypeBuy ||
                            entrust.StockCode == StockCodeSell && entrust.ExchangeType == ExchangeTypeSell)
                        {
                            xV4sMQppUh.Start();
                        }
                    }
                    // Called for every consumed entrust, whether or not it started the timer; the
                    // overload itself filters by the tracked entrust number.
                    this.GetEntrustAmountBS(entrust);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("GrabEntrust：{0}", ex.Message));
                }
            }
        }

        /// <summary>
        /// 初始化委托属性
        /// </summary>
        private void GetEntrustPropsBuy()
        {
            this.EntrustPropsBuy = GetEntrustProps(this.ExchangeTypeBuy, this.StockTypeBuy).GoObservableCollection();

            // Takes the first returned property as the default, so GetEntrustProps must return at
            // least one entry or this indexer throws.
            this.EntrustPropBuy = this.EntrustPropsBuy[0].Key;
        }
        
        /// <summary>
        /// 初始化委托属性
        /// </summary>
        private void GetEntrustPropsSell()
        {
            this.EntrustPropsSell = GetEntrustProps(this.ExchangeTypeSell, this.StockTypeSell).GoObservableCollection();

            // Same rule as the buy side: an empty property list throws here.
            this.EntrustPropSell = this.EntrustPropsSell[0].Key;
        }
    }
}
