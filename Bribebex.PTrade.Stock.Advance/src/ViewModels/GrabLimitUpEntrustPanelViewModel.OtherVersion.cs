// Left out (named in the README): members of other programs of the grab limit-up order panel, moved
// out of its pieces: calls through a CanCancelQuote.api (twins of the queries in .Queries.cs and .Agreement.cs), an order
// path with compliance steps and a quote-software binding no file holds, a second code-change
// handler, an HK-connect signing and risk notice over an HK-trading open query and add the trade API
// lacks, and a batch order with request fields this program's requests lack (Amount, DtgProp,
// ExtraInfo with proc code "7211", OtherRzrqInfo). This version's order path is .8's DoSplitEntrust.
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
    public partial class GrabLimitUpEntrustPanelViewModel
    {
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

        private async Task<Reply<EnableBuyQryResponse>> EnableBuyQry(string exchangeType, string stockCode, double price, string entrustProp, char entrustBS, char entrustType)
        {
            Reply<EnableBuyQryResponse> reply = await CanCancelQuote.api.EnableBuyQry(exchangeType, stockCode, price, entrustProp, entrustBS, entrustType);
            return reply;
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

        /// <summary>
        /// Returns true when the order may be sent. Each user-facing failure shows its own message
        /// box and returns false, so callers must not show another error.
        /// </summary>
        private async Task<bool> ConfirmBeforeEntrust(char entrustBS)
        {
            #region 自动投顾签订

            // Users on the HS and GuoTai node types skip every pre-order confirmation, as do all
            // sell orders.
            if (entrustBS == InputConfirm.ENTRUST_BS_BUY
                && this.User.NodeType != Bribebex.PBOXFAST.Infrastructure.NodeType.HS
                && this.User.NodeType != Bribebex.PBOXFAST.Infrastructure.NodeType.GuoTai)
            {
                // Reached only for buy orders, so this always picks the buy-side input; the sell
                // branch of the ternary never applies here.
                var inputConfirm = entrustBS == InputConfirm.ENTRUST_BS_BUY
                    ? this.BuyInputConfirm
                    : this.SellInputConfirm;
                if (!new List<string> { StockType.HKEnableRegiste, StockType.HK }.Contains(inputConfirm.StockType))
                {
                    if (!SettingService.Read<bool>(SettingKey.CheckConstractCode))
                    {
                        return true;
                    }
                    // A contract flag of numeric zero, the character '0' or the character '1'
                    // means no advisory signing is needed. Both the numeric and the character zero
                    // are checked.
                    if (inputConfirm.ConstractFlag == 0 || inputConfirm.ConstractFlag == '0' || inputConfirm.ConstractFlag == '1')
                    {
                        return true;
                    }
                    if (inputConfirm.ConstractctrlStr == null)
                    {
                        return true;
                    }
                    // The advisory agreement is required only when the contract control string
                    // passes checkConstract; any other value lets the order go ahead unsigned.
                    if (!this.checkConstract(inputConfirm.ConstractctrlStr))
                    {
                        return true;
                    }
                    var rep = await this.QryAgreeModelInfo(inputConfirm.ExchangeType, inputConfirm.StockCode);
                    if (rep.HasError)
                    {
                        MessageBox.Error(string.Format("自动投顾签订, {0}", rep.ErrorInfo), "提示");
                        return false;
                    }
                    if (rep.Result.Count == 0)
                    {
                        MessageBox.Error("此标的股票投顾模型编码为空,请先维护自动投顾参数。", "提示");
                        return false;
                    }
                    // Only the first advisory model returned is used. Its number drives both the
                    // signing-status lookup and the signing call.
                    var agreeModelInfo = rep.Result[0];
                    //要先查是否有签订过协议
                    var rep2 = await this.QryAgreementSignStatus(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep2.HasError)
                    {
                        MessageBox.Error(string.Format("获取自动投顾签订状态失败，{0}", rep2.ErrorInfo), "提示");
                        return false;
                    }
                    // Any existing signing record for this model number counts as signed, so the
                    // agreement dialog is shown only when none exists.
                    if (rep2.Result.Count > 0)
                    {
                        return true;
                    }


                    var browser = IoC.Get<IPlugin>(InnerPluginId.PBrowserSimple);
                    var url = new UrlNoticeParam
                    {
                        Title = "自动投顾说明书",
                        UrlNoticeInfos = new List<UrlNoticeInfo> { new UrlNoticeInfo() { Url = agreeModelInfo.HomePageUrl } },
                        PreNotice = "您已阅读并理解《自动投顾说明书》，愿意承担一切投资风险，且申请签约。用户已知悉，如开通，将按照《自动投顾说明书》约定的投资目标、风险水平、收益特点和投资策略进行投资管理。",
                        PostNotice = "点击确定，您已签约《自动投顾服务协议》"
                    };
                    browser.UpdateParam(url);
                    // Only an explicit true result goes on to signing; both false and null (dialog
                    // closed) cancel the order.
                    var confirm = this.WindowManager.ShowDialog(browser);
                    if (confirm != true)
                    {
                        return false;
                    }
                    //签订
                    var rep1 = await this.AgreementSign(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep1.HasError)
                    {
                        MessageBox.Error(string.Format("自动投顾签订失败, {0}", rep1.ErrorInfo), "提示");
                        return false;
                    }

                    //要签订后再查是否有协议
                    var rep3 = await this.QryAgreementSignStatus(inputConfirm.ExchangeType, inputConfirm.StockCode, agreeModelInfo.AgreeModelNo);
                    if (rep3.HasError)
                    {
                        MessageBox.Error(string.Format("获取自动投顾签订状态失败，{0}", rep3.ErrorInfo), "提示");
                        return false;
                    }
                    if (rep3.Result.Count <= 0)
                    {
                        MessageBox.Error("请在协议文件中选择自动投顾服务协议。", "提示");
                        return false;
                    }
                }
                else
                {
                    // If cross-border trading is already opened for this user, the risk notice is
                    // skipped entirely.
                    if (this.HkTrans())
                    {
                        return true;
                    }
                    if (!SettingService.Read<bool>(SettingKey.ShowHkRisk))
                    {
                        return true;
                    }
                    if (inputConfirm.EnableFlag == '0')
                    {
                        MessageBox.Info("投资者不允许投资该股票", "提示");
                        return false;
                    }
                    if (inputConfirm.NeedVideoFlag == '1')
                    {
                        MessageBox.Info("本功能暂不支持该标的操作", "提示");
                        return false;
                    }
                    // The notice is needed only when at least one of the risk, investment-kind or
                    // term eligibility flags is '0'. When all three differ from '0', the user is
                    // already eligible.
                    if (inputConfirm.EligRiskFlag != '0' &&
                        inputConfirm.EligInvestkindFlag != '0' &&
                        inputConfirm.EligTermFlag != '0'
                        )
                    {
                        return true;
                    }
                    var sb = new StringBuilder();
                    try
                    {
                        // Encoding.Default is the system ANSI code page, so the risk file must be
                        // saved in that encoding to show correctly. A missing or unreadable file
                        // blocks the order instead of skipping the notice.
                        using (var sr = new StreamReader("./Config/HkRisks.txt", Encoding.Default))
                        {
                            String line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                sb.AppendLine(line);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        TORREBEX.WPF.Core.UcfContext.LogException(ex);
                        MessageBox.Error(string.Format("风险说明文件加载失败：{0}", ex.Message), "提示");
                        return false;
                    }
                    var riskStr = sb.ToString();
                    if (string.IsNullOrEmpty(riskStr))
                    {
                        riskStr = "<p>无风险说明</p>";
                    }
                    // This maps the eligibility risk flag to a display name through the
                    // "hkrisklevel" items of the common config. It yields null when no item
                    // matches, and the generic "风险级别" text is then substituted.
                    var risks = this.Global.SystemConfig[EnumHelper.GetEnumDescription(SystemCategoryEnum.commoncfg)]["hkrisklevel"].Items.FirstOrDefault(s => s.Value == inputConfirm.EligRiskFlag.ToString())?.Name;

                    // Only a Yes answer continues; No or closing the box aborts the order.
                    if (MessageBox.Confirm(string.Format("请阅读:\r\n\r\n 港股通（沪）标的证券互联网交易风险揭示书\r\n {0}\r\n是否确认交易？", riskStr.Replace("__EligRiskFlag__", risks ?? "风险级别")), "港股通开启风险提示") != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                    // The opening call runs on a worker thread so the UI thread is not blocked.
                    // Its result is not checked before the order is allowed.
                    await Task.Run(() => this.HkTransAdd());
                }
            }
            #endregion

            return true;
        }

        /// <summary>
        /// 批量下单
        /// </summary>
        /// <param name="entrustBS"></param>
        /// <param name="amountList"></param>
        /// <returns></returns>
        public async Task<Reply> BatchEntrust(char entrustBS, List<int> amountList)
        {
            #region 获取相关参数
            // '1' selects the buy panel's fields and any other value the sell panel's, so a caller
            // passing something other than '1' or '2' still gets the sell side.
            string stockType = entrustBS == '1' ? StockTypeBuy : StockTypeSell;
            string entrustProp = entrustBS == '1' ? EntrustPropBuy : EntrustPropSell;
            var exchangeType = entrustBS == '1' ? ExchangeTypeBuy : ExchangeTypeSell;
            var stockCode = entrustBS == '1' ? StockCodeBuy : StockCodeSell;

            // The history entrust type and the limit-up price are resolved once and shared by
            // every batch order, so all split orders go out with the same price and type.
            char entrustType = GetHistoryEntrustType(stockCode, exchangeType, entrustBS);
            double entrustPrice = GetEnableBuyData(entrustBS, stockType, entrustProp, exchangeType);
            #endregion
            #region 下单
            if (UseCredit)
            {
                // One margin request is built per entry in amountList, in list order; an empty
                // list sends an empty batch rather than returning early.
                var request = amountList.Select(amount => new MarginEntrustRequest(CreUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustBs = entrustBS,
                    Amount = amount,
                    EntrustProp = entrustProp,
                    DtgProp = '1',
                    CashGroupProp = '1',
                    EntrustType = entrustType,
                    OrderType = entrustProp,
                    AssetProp = CreUser.AssetProp,
                    ExtraInfo = new Extra(asynProcCode: "7211"),
                    OtherRzrqInfo = new
                    {
                        SHSTOCKACCOUNT = CreUser.StockAccountsDic.TryGetValue("!0", out var shHolder) ? shHolder : null,
                        SZSTOCKACCOUNT = CreUser.StockAccountsDic.TryGetValue("!1", out var szHolder) ? szHolder : null,
                        COMBILEVEL = "1",
                    }
                }).ToList();
                return await CreUser.BatchEntrust(request);
            }
            else
            {
                // Cash-account path: same fields as the margin request minus the asset property
                // and the extra margin info.
                var request = amountList.Select(amount => new EntrustRequest(SecuUser)
                {
                    ExchangeType = exchangeType,
                    StockCode = stockCode,
                    EntrustPrice = entrustPrice,
                    EntrustBs = entrustBS,
                    Amount = amount,
                    EntrustProp = entrustProp,
                    DtgProp = '1',
                    CashGroupProp = '1',
                    EntrustType = entrustType,
                    OrderType = entrustProp,
                    ExtraInfo = new Extra(asynProcCode: "7211")
                }).ToList();
                return await SecuUser.BatchEntrust(request);
            }
            #endregion
        }
}
}
