using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using DevExpress.Xpf.Grid;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Timers;
namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
        private void CreatePropNameArray()
        {
            // The order of the names here is the order of this list. It is rebuilt from scratch on
            // each call.
            n5G5igmJV4 = new List<string>();
            n5G5igmJV4.Add("限价委托");
            n5G5igmJV4.Add("FOK");
            n5G5igmJV4.Add("FAK");
            n5G5igmJV4.Add("本方最优");
            n5G5igmJV4.Add("对方最优");
        }

        /// <summary>
        /// 校验托管协议
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementModelQryResponse>> CheckAgreementModelQry(string exchangeType, string stockCode)
        {
            Reply<ExteilgOfAgreementModelQryResponse> reply = await CanCancelQuote.api.ExteilgOfAgreementModelQry(exchangeType, stockCode);
            return reply;
        }

        /// <summary>
        /// 校验托管协议
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementQryResponse>> AgreementSignQry(string exchangeType, string stockCode, string agreeModelNo)
        {
            Reply<ExteilgOfAgreementQryResponse> reply = await CanCancelQuote.api.ExteilgOfAgreementQry(exchangeType, stockCode, agreeModelNo);
            return reply;
        }

        /// <summary>
        /// 校验托管协议
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementSignResponse>> AgreementSignExec(string exchangeType, string stockCode, string agreeModelNo)
        {
            Reply<ExteilgOfAgreementSignResponse> reply = await CanCancelQuote.api.ExteilgOfAgreementSign(exchangeType, stockCode, agreeModelNo);
            return reply;
        }

        /// <summary>
        /// 获取单品种网上交易约定信息
        /// </summary>
        private async Task<Reply<AppropriateSecutradeJourResponse>> AppropriateSecutradeJourExec(InputConfirmResponse inputConfirm)
        {
            Reply< AppropriateSecutradeJourResponse> reply= await CanCancelQuote.api.AppropriateSecutradeJour(inputConfirm.ExchangeType,inputConfirm.StockCode);
            return reply;
        }

        /// <summary>
        /// 申报信息记录
        /// </summary>
        protected virtual async Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            Reply<AppropriateImformationRecordResponse> reply = await CanCancelQuote.api.AppropriateImformationRecord(instrBatchNo);
            return reply;
        }


        /// <summary>输入确认信息查询</summary>
        private async Task<Reply<InputConfirmResponse>> GetInputConfirmInfo(string exchangeType, string stockCode, string entrustProp, char entrustBS)
        {
            Reply<InputConfirmResponse> reply = await CanCancelQuote.api.InputConfirm(stockCode, exchangeType, entrustProp, entrustBS);
            return reply;
        }
        private async Task<Reply<EnableBuyQryResponse>> QueryBuyEnable(string exchangeType, string stockCode, double price, string entrustProp)
        {
            Reply<EnableBuyQryResponse> reply = await CanCancelQuote.api.EnableBuyQry(exchangeType, stockCode, price, entrustProp);
            return reply;
        }

        //买卖可用数量查询
        private async Task<Reply<EnableBuyQryResponse>> EnableBuyQry(string exchangeType, string stockCode, double price, string entrustProp, char entrustBS, char entrustType)
        {
            Reply<EnableBuyQryResponse> reply = await CanCancelQuote.api.EnableBuyQry(exchangeType, stockCode, price, entrustProp, entrustBS, entrustType);
            return reply;
        }

        void UseCreditChangedExec()
        {
            if (!string.IsNullOrEmpty(EntrustPropBuy))
            {
                // A credit change re-applies the buy side ('1') through
                // EntrustPropSellChangedExec. It is skipped while no buy order property is set.
                EntrustPropSellChangedExec('1');
            }
        }

        /// <summary>自动抢板：依次处理买、卖方向，结束后停止定时器</summary>
        async void NormalAccountHandler()
        {
            try
            {
                // Buy ('1') is refreshed before sell ('2'). The two calls are awaited in turn, not
                // run at the same time.
                await OnSelectedQuoteChanged('1');
                await OnSelectedQuoteChanged('2');
            }
            catch (Exception ex)
            {
                LogHelper.LogError(string.Format("自动抢板时发生异常{0}", ex.Message));
            }
            finally
            {
                // Stopping in finally means the timer is stopped even when refreshing either
                // direction throws. Without this, a failed run would leave it enabled and
                // GetLimitUpDown would never start it again.
                cg65qrAcK1.Stop();
            }
        }

        void SetEntrustOnceFinished()
        {
            SetEntrustOnceFinished('1');
        }

        void TradeTypeChangedExec()
        {
            if (!string.IsNullOrEmpty(EntrustPropSell))
            {
                // A trade type change re-applies the sell side ('2'), and only when a sell order
                // property is set.
                EntrustPropSellChangedExec('2');
            }
        }

        void ExecCancelWithdrawRequest()
        {
            SetEntrustOnceFinished('2');
        }
        void InstrStatusResponseExec(SecuEntrustUpdateMessage model)
        {
            Sto5XxraQN.Add(model.EntrustInfo);
        }

        /// <summary>
        /// 信用账户-两融找券下单委托回报
        /// </summary>
        /// <param name="model"></param>
        void LoanEntrustResponseExec(MarginEntrustUpdateMessage model)
        {
            EntrustQryResponse entrust = Covert2EntrustQryResponse(model.EntrustInfo);
            // Margin reports are converted so that both kinds of report queue as
            // EntrustQryResponse for GetLimitUpDown.
            Sto5XxraQN.Add(entrust);
        }

        /// <summary>
        /// 逐条处理委托回报，与当前抢板面板的买卖代码匹配时启动自动抢板定时器
        /// </summary>
        void GetLimitUpDown()
        {
            // Blocks on the collection, so this loop only ends after CompleteAdding is called on
            // Sto5XxraQN. It must run on its own thread, not the UI thread.
            foreach (EntrustQryResponse item in Sto5XxraQN.GetConsumingEnumerable())
            {
                try
                {
                    // While the timer is already running, matching reports are dropped rather than
                    // queued. NormalAccountHandler stops the timer once both directions have been
                    // handled, so later reports can start it again.
                    if (!cg65qrAcK1.Enabled)
                    {
                        // A report starts the timer if it matches either side, the buy code with
                        // the buy market or the sell code with the sell market. Both the code and
                        // the exchange type must match.
                        if ((item.StockCode == StockCodeBuy && item.ExchangeType == ExchangeTypeBuy)
                        || (item.StockCode == StockCodeSell && item.ExchangeType == ExchangeTypeSell))
                        {
                            cg65qrAcK1.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(string.Format("获取涨停板,调用GetLimitUpDown时发生异常{0}", ex.Message));
                }
            }
        }

        void Stock1ChangedExec()
        {
            EntrustPropsBuy = EntrustPropConfigs(ExchangeTypeBuy, StockTypeBuy).GoObservableCollection();
            // Takes the first configured order property as the default. This throws if
            // EntrustPropConfigs returns an empty list.
            EntrustPropBuy = EntrustPropsBuy[0].Key;
        }

        void Stock2ChangedExec()
        {
            EntrustPropsSell = EntrustPropConfigs(ExchangeTypeSell, StockTypeSell).GoObservableCollection();
            // Same default as Stock1ChangedExec, for the sell side. An empty list throws here as
            // well.
            EntrustPropSell = EntrustPropsSell[0].Key;
        }

        private async Task BuyOrSellImpl(char entrustBS)
        {
            // Each check below returns early without sending. In that case neither
            // SetEntrustOnceStart nor the IsWaitingBuy/IsWaitingSell reset below is reached.
            if (!CheckAgreementSign(entrustBS))
                return;

            //1、校验是否已启用投资者适当性管理，如果已经启用，则查询客户账户等级是否高于当前股票
            if (QueryIfNoInvestorAdaptationManagement())
            {
                if (!CheckInvestorSuitability(entrustBS))
                    return;
            }

            //2、校验是否已经签署两融担保合同， 如果已启用，则判断是否签署
            if (QueryIfIsEnbaleTwoInvolved())
            {
                if (!CheckIfHasMarginContractByTwo(entrustBS))
                    return;
            }

            //3、客户沉默期查询
            if (!QueryIfSilence(entrustBS))
            {
                return;
            }
            
            //4.主动性交易检测
            if (!await ProactiveTradingQuery(entrustBS))
                return;

            if (QueryIfNeedRiskConfirm())
            {
                if (!CheckRiskConfirm(entrustBS))
                    return;
            }

            SetEntrustOnceStart(entrustBS);
            // The order is sent only after every enabled check has passed. The follow-up steps run
            // only when the reply has no error.
            Reply reply = await Entrust(entrustBS);
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "ptrade提示");
            }
            else
            {
                if (NeedConfirmSecuEntrust())
                {
                    SendSecuEntrustConfirmReady(reply);
                }
                //加入可选
                if (entrustBS == '1' && NeedAddOptional())
                {
                    AddOptional(entrustBS);
                }
                //自动绑同花顺行情
                if (IsOpenQuoteStyle() && IsAutoBindF12Quote())
                {
                    QuoteBinding(entrustBS);
                }
                else if (IsOpenQuoteStyle())
                {
                    CreateQuote(entrustBS);
                }
            }
            // The waiting flag for the side is cleared whether the order succeeded or failed.
            if (entrustBS == '1')
            {
                IsWaitingBuy = false;
            }
            else
            {
                IsWaitingSell = false;
            }
        }

        private async Task<bool> ShortcutExec(IShortcut shortcut)
        {
            // Yields once so that the rest of the method runs as a continuation.
            await Task.Delay(1);
            bool handled = false;
            // Only a shortcut whose value is "shortcut_value" is handled. Any other shortcut
            // returns false.
            if (!handled && shortcut.Value == "shortcut_value")
            {
                ExecShortcut(shortcut);
                handled = true;
            }
            return handled;
        }

        private async Task QuoteCodeChangedExec(char entrustBS)
        {
            SubscribeQuote(entrustBS == '1' ? QuoteCodeBuy : QuoteCodeSell);
            await RefreshStockInfo(entrustBS);
            if (IsStockCodeRelation)
            {
                RefreshStockCodeRelation();
            }
            if (entrustBS == '1')
            {
                // Focus goes back to the last focused buy field, or to the buy quantity field when
                // none has been recorded.
                FocusedElement = lastFocusedBuy == null ? FocusedElement.EntrustQtyBuy : GetLastFocusedBuy();
            }
            else
            {
                FocusedElement = lastFocusedSell == null ? FocusedElement.EntrustQtySell : GetLastFocusedSell();
            }
        }

        async void InitAccountExec()
        {
            User = GetCurrentUser();
            // Both branches pick the same value, so UseCredit has no effect on IsSupportSplit
            // here.
            IsSupportSplit = UseCredit ? IsSupportCreditEntrustSplit : IsSupportCreditEntrustSplit;
            // Each side is refreshed only if it already has a stock code, buy first.
            if (HasStockCode('1'))
            {
                await OnSelectedQuoteChanged('1');
            }
            if (HasStockCode('2'))
            {
                await OnSelectedQuoteChanged('2');
            }
        }
    }
}
