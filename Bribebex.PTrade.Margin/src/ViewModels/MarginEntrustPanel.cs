/*
 * MarginEntrustPanel adapts the shared EntrustPanel to credit (margin) trading. It derives
 * order-property codes from StockType and ExchangeType and builds the margin-specific requests,
 * all bound to the credit user CreUser: order placement, code entry checks, amount queries,
 * appropriateness records and risk-agreement steps. It also shows batch-order results itself.
 * Panel state is shared across these requests: CashGroupProp is sent as '2' or '1' everywhere, and
 * RegisteFlag and IsSupportCreditEntrustSplit are loaded in InitialValues before orders are built.
 * Changing CashGroupProp reloads the selected code and broadcasts the new cash-group state through
 * the event aggregator.
 */
namespace Bribebex.PTrade.Margin.ViewModels
{
    using DevExpress.Mvvm;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PBOXFAST.Infrastructure.Enums;
    using Bribebex.PTrade.Core;
    using Bribebex.TradeApi;
    using Bribebex.WPF.Core;
    using DevExpress.Xpf.Core.Commands;
    using Bribebex.PTrade.Margin.Models;
    using Bribebex.PTrade.Margin.Views;
    using Bribebex.PTrade.Core.Models;

    /// <summary>
    /// Credit-trading order panel; every request it builds carries CreUser, which CurrentUser also
    /// returns to the shared base logic.
    /// </summary>
    public class MarginEntrustPanel : EntrustPanel
    {
        /// <summary>
        /// Written by ConfirmAutoSplit. It is true only when TradeHelper.IsAutoSplit says the
        /// amount needs splitting and terminal config 1003 allows credit order splitting.
        /// </summary>
        protected bool isAutoSplit;
        #region Property
        /// <summary>
        /// True only for EntrustBS '1' from a node that is neither Customer nor TorrebexCustomer.
        /// Any other EntrustBS, for example '2', gives false whatever the node type.
        /// </summary>
        protected override bool NeedCheckAppropriate //是否检查适当性
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return EntrustBS == '1' && CreUser.NodeType != NodeType.Customer && CreUser.NodeType != NodeType.TorrebexCustomer; }
        }

        /// <summary>
        /// Taken from the credit user rather than a cash-account user.
        /// </summary>
        protected override int CorpRiskLevel //风险等级
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CreUser.CorpRiskLevel; }
        }

        /// <summary>
        /// True only when CreUser.ProfFlag is the character '1'; any other value, including unset,
        /// counts as false.
        /// </summary>
        protected override bool IsProfFlag //是否专业投资者
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CreUser.ProfFlag == '1'; }
        }

        /// <summary>
        /// Returning CreUser makes base checks and the node-type tests in GetEntrustPropFilter and
        /// ConfirmAutoSplit use the credit account.
        /// </summary>
        protected override User CurrentUser
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CreUser; }
        }

        /// <summary>
        /// Copied unchanged into MarginEntrustRequest.CompactIdStr when an order is placed.
        /// </summary>
        protected string CompactIdStr { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }
        /// <summary>
        /// Holds '1' or '0' from the IsEntrustRegister setting, read in InitialValues, and is sent
        /// as RegisteSureFlag.
        /// </summary>
        protected char RegisteFlag { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }  //直接融资买入注册标识
        #endregion

        #region Public Property
        /// <summary>
        /// Setting a different value runs IsPointCompactChanged through the DevExpress SetValue
        /// callback.
        /// </summary>
        public bool IsPointCompact //合约金融信用账户
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsPointCompact); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsPointCompact, value, IsPointCompactChanged); }
        }

        public string CompactId//合约编码
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CompactId); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CompactId, value); }
        }

        public int CompactDate //合约签约日期
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CompactDate); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CompactDate, value); }
        }

        /// <summary>
        /// Every request in this class sends true as '2' and false as '1'. A change runs
        /// OnCashGroupPropChanged.
        /// </summary>
        public bool CashGroupProp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => CashGroupProp); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => CashGroupProp, value, OnCashGroupPropChanged); }
        }

        /// <summary>
        /// 信用下单初步拆分量柜，是否支持 双向拆分
        /// </summary>
        public bool IsSupportCreditEntrustSplit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue(() => IsSupportCreditEntrustSplit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => IsSupportCreditEntrustSplit, value); }
        }
        #endregion

        #region Ctor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MarginEntrustPanel()
            : base()
        {
            // Read once at construction; later changes to the helper's setting do not reach an
            // existing panel.
            IsEnableBalanceSplit = TradeHelper.IsEnableBalanceSplit();
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Builds the filter for the order-property choices. Non-market codes get "3" only. Market
        /// codes start from a default that depends on the registration right. StockType is then
        /// tested before ExchangeType, so StockType "0" gives "6" even when ExchangeType is "5".
        /// Example: StockType "C", ExchangeType "1", no right gives "13d4"; StockType "C",
        /// ExchangeType "5" gives "23".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetEntrustPropFilter()
        {
            string entrustPropFilter = string.Empty;
            if (!TradeHelper.GetIsMarketEntrust(StockType, ExchangeType, CurrentUser.NodeType))
            {
                entrustPropFilter = "3";
            }
            else
            {
                // Updates IsRegistration as a side effect; ConfirmEntrust later copies this value
                // into the confirmation dialog.
                IsRegistration = SpecialRightHelper.GetRightByIndex(4, "0");
                entrustPropFilter = IsRegistration ? "1c3d4" : "13d4";
                if (StockType == "0")//深圳融资买入
                {
                    entrustPropFilter = "6"; //仅保留即时成交剩余转限价
                }
                else if (StockType == "1") //上海融资买入
                {
                    entrustPropFilter = "0";//仅保留限价
                }
                else if (StockType == "2") //上海融券卖出
                {
                    entrustPropFilter = "1";
                }
                else if (ExchangeType == "5") //深圳融资融券还款
                {
                    entrustPropFilter = "23";
                }
                else if (ExchangeType == "6") //上海融资融券还款
                {
                    entrustPropFilter = "1c3d4";
                }
                else if (StockType == "A" || StockType == "B") //深市直接还款 | 沪市直接还款
                {
                    entrustPropFilter = "1c3d4";
                }
            }
            return entrustPropFilter;
        }

        /// <summary>
        /// The defaults match the single-value filters for StockType "0", "1" and "2". Every other
        /// StockType falls back to "3", including "A" and "B", whose filter is "1c3d4".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetEntrustProp()
        {
            if (StockType == "0") //以即时成交剩余转限价委托
            {
                EntrustProp = "6";
            }
            else if (StockType == "1") //限价委托
            {
                EntrustProp = "0";
            }
            else if (StockType == "2")
            {
                EntrustProp = "1";
            }
            else
            {
                EntrustProp = "3";
            }
        }

        /// <summary>
        /// A margin order update restarts the enable-amount timer only when the timer is idle, the
        /// code is valid and the update is for the displayed stock code. Updates that arrive while
        /// the timer runs start nothing new.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RegisterSecuEntrustUpdateMessages()
        {
            SubscribeMessage((MarginEntrustUpdateMessage p) =>
            {
                if (!enableAmountUpdateTimer.Enabled && IsValidCode() && p.EntrustInfo.StockCode == StockCode)
                {
                    enableAmountUpdateTimer.Start();
                }
            });
        }

        /// <summary>
        /// A batch reply with exactly one success shows that order's entrust number from
        /// Responses[0]. Any other SuccessNum, including 0, shows only the count. Replies of any
        /// other type go to the base handler.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            Bribebex.TradeApi.Reply<Bribebex.TradeApi.BatchEntrustResponse> response = reply as Bribebex.TradeApi.Reply<Bribebex.TradeApi.BatchEntrustResponse>;
            if (response != null)  //批量委托
            {
                if (response.Response.SuccessNum == 1)
                {
                    Bribebex.WPF.Core.MessageBox.Success(string.Format("委托成功！\n{0}", GetEntrustNoView(response.Response.Responses[0].EntrustNo)), "提示");
                }
                else
                {
                    Bribebex.WPF.Core.MessageBox.Success(string.Format("委托成功{0}笔！", response.Response.SuccessNum), "提示");
                }
            }
            else
            {
                base.NotifyEntrustSuccess(reply);
            }
        }

        /// <summary>
        /// Returns false only when a split is needed and the user answers anything but Yes;
        /// otherwise the order goes ahead unsplit or split. TradeHelper.IsAutoSplit is always
        /// evaluated before the terminal flag, and EntrustAmount.Value throws if no amount is
        /// entered.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ConfirmAutoSplit()
        {
            isAutoSplit = TradeHelper.IsAutoSplit(
                splitType: SplitType, splitMode: SplitModeEnum.MarginSplit, stockType: StockType, exchangeType: ExchangeType,
                entrustProp: EntrustProp, entrustAmount: EntrustAmount.Value, nodeType: CurrentUser.NodeType) && IsSupportCreditEntrustSplit;
            if (isAutoSplit && Bribebex.WPF.Core.MessageBox.Confirm("您的委托超出交易单元的最大委托上限，每笔委托仅能拆分为委托上限的整数倍，您是否确认进行拆分委托？", "提示") != Bribebex.WPF.Core.MessageBoxResult.Yes)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Base initialisation runs first, then the register flag and the split-support flag are
        /// loaded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitialValues()
        {
            // Runs the base initialisation before the credit-specific flags below are loaded.
            base.InitialValues();
            RegisteFlag = SettingService.Read<bool>("IsEntrustRegister") ? '1' : '0';
            IsSupportCreditEntrustSplit = TradeHelper.GetTerminalConfig(1003);
        }

        /// <summary>
        /// Async void, so callers cannot await it or catch its exceptions. The entrust balance is
        /// recomputed only after the enable-amount refresh completes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override async void OnEntrustPriceChanged()
        {
            await UpdateEnableAmount();
            UpdateEntrustBalance(false);
        }

        /// <summary>
        /// An empty price falls back to DefaultEntrustPrice and an empty amount to 0 in the dialog.
        /// A dialog result of false or null both reject the order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ConfirmEntrust()
        {
            var model = new MarginEntrustConfirmViewModel()
            {
                EntrustBS = this.EntrustBS,
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustProp = EntrustProp,
                StockName = StockName,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustType = this.EntrustType,
                StockType = this.StockType,
                IsRegistration = this.IsRegistration
            };
            return WindowManager.ShowDialog(model) == true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply> Entrust()
        {
            // Empty price and amount fall back as in ConfirmEntrust. CashGroupProp maps to '2' or
            // '1', and RiskSignNo carries the sign number held by the panel.
            var request = new MarginEntrustRequest(CreUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustType = EntrustType,
                AssetProp = CreUser.AssetProp,
                RegisteSureFlag = this.RegisteFlag,
                CompactId = this.CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                CompactIdStr = this.CompactIdStr,
                CompactDate = this.CompactDate,
                PtEntrustSrc = TradeMenuId,
                RiskSignNo = RiskSignNo
            };
            var reply = await CreUser.Api.MarginEntrust(request);
            return reply;
        }

        /// <summary>
        /// Uses the exchange type and code passed in rather than the panel fields, and is routed
        /// through the company service for CreUser instead of CreUser.Api.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            var request = new SecuCodeEnterRequest(CreUser)
            {
                EntrustProp = EntrustProp,
                AssetProp = CreUser.AssetProp,
                StockCode = stockCode,
                EntrustBs = this.EntrustBS,
                ExchangeType = exchangeType,
                CashGroupProp = CashGroupProp ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId,
                EntrustType = EntrustType
            };
            var reply = await Bribebex.PTrade.Core.CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(request);
            return reply;
        }

        /// <summary>
        /// Copies the eligibility flags and business risk level from the code-check response, so it
        /// needs a CheckStockCode result first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<AppropriateSecutradeJourResponse>> SecutradeJour(InputConfirmResponse inputConfirm)
        {
            var request = new AppropriateSecutradeJourRequest(CreUser)
            {
                StockCode = inputConfirm.StockCode,
                ExchangeType = inputConfirm.ExchangeType,
                EligRiskFlag = inputConfirm.EligRiskFlag,
                EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                EligTermFlag = inputConfirm.EligTermFlag,
                BusiRiskLevel = inputConfirm.BusiRiskLevel,
                PtEntrustSrc = TradeMenuId
            };
            var reply = await CreUser.Api.JourAppropriateSecutrade(request);
            return reply;
        }

        /// <summary>
        /// Records appropriateness information for the batch number given by the caller, tagged
        /// with the menu id as order source.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<AppropriateImformationRecordResponse>> ImformationRecord(int instrBatchNo)
        {
            var request = new AppropriateImformationRecordRequest(CreUser)
            {
                InstrBatchNo = instrBatchNo,
                PtEntrustSrc = TradeMenuId
            };
            var reply = await CreUser.Api.RecordAppropriateImformation(request);
            return reply;
        }

        /// <summary>
        /// Sends the panel's account, order type, side and property with the given code to check
        /// whether a risk agreement is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<RiskAgreementCheckResponse>> RiskAgreementCheck(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementCheckRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
                EntrustType = this.EntrustType,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
            };
            var reply = await CreUser.Api.RiskAgreementCheck(request);
            return reply;
        }

        /// <summary>
        /// Fetches the risk agreement file for the given code and the panel's stock account.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<RiskAgreementFileGetResponse>> RiskAgreementFileGet(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementFileGetRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode
            };
            var reply = await CreUser.Api.RiskAgreementFileGet(request);
            return reply;
        }

        /// <summary>
        /// Reuses the risk-agreement file request type, but calls the fund agreement endpoint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<RiskAgreementFileGetResponse>> FundAgreementFileGet(string exchangeType, string stockCode)
        {
            var request = new RiskAgreementFileGetRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode
            };
            var reply = await CreUser.Api.FundAgreementFileGet(request);
            return reply;
        }

        /// <summary>
        /// Records a signing with ConfirmFlag fixed at '1', using the caller's version and sign
        /// type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<RecordRiskAgreementSignFlowResponse>> RiskAgreementSign(
            string exchangeType, string stockCode, string version, string signType)
        {
            var request = new RecordRiskAgreementSignFlowRequest(CreUser)
            {
                Version = version,
                SignType = signType,
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
                EntrustType = this.EntrustType,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                ConfirmFlag = '1'
            };
            var reply = await CreUser.Api.RecordRiskAgreementSignFlow(request);
            return reply;
        }

        /// <summary>
        /// Records a signing tied to an existing risk sign number rather than a sign type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async override Task<Reply<RecordRiskAgreementSignBySignNoResponse>> RiskAgreementFirstSign(
            string exchangeType, string stockCode, string version, string riskSignNo)
        {
            var request = new RecordRiskAgreementSignBySignNoRequest(CreUser)
            {
                Version = version,
                ExchangeType = exchangeType,
                StockAccount = StockAccount,
                StockCode = stockCode,
                EntrustType = this.EntrustType,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                RiskSignNo = riskSignNo
            };
            var reply = await CreUser.Api.RecordRiskAgreementSignBySignNo(request);
            return reply;
        }
        #endregion

        #region 信用交易新增属性变动业务逻辑
        #region 合约金额账户状态变更逻辑
        /// <summary>
        /// Empty here; it is the hook SetValue calls when IsPointCompact changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void IsPointCompactChanged()
        {

        }
        #endregion

        #region 资金组属性变更逻辑
        /// <summary>
        /// Async void. A valid code is reloaded so its data reflects the new cash group. The
        /// message is published in every case, even when no valid code is selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual async void OnCashGroupPropChanged()
        {
            if (this.IsValidCode())
            {
                // Awaited, so the reload finishes before the cash-group message below goes out.
                await this.OnQuoteCodeSelected();
            }
            this.EventAggregator.GetEvent<PubSubEvent<MarginCashGroupMessage>>().Publish(new MarginCashGroupMessage()
            {
                IsCashGroupProp_2 = this.CashGroupProp,
                GroupId = this.GroupId
            });

        }
        #endregion
        #endregion

        #region 融资融券查询方法
        /// <summary>
        /// Queries the margin amount without a price. The request is routed through the company
        /// service for CreUser, and CashGroupProp is sent as '2' or '1'.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async Task<Reply<MarginEntransAmountQryResponse>> QueryMaxUnEntransAmount()
        {
            var request = new MarginEntransAmountQryRequest(CreUser);
            request.FundAccount = CreUser.FundAccount;
            request.ExchangeType = this.ExchangeType;
            request.StockCode = QuoteCode.ProdCode;
            request.EntrustBs = this.EntrustBS;
            request.EntrustProp = this.EntrustProp;
            request.EntrustType = EntrustType;
            request.CashGroupProp = this.CashGroupProp ? '2' : '1';
            request.PtEntrustSrc = this.TradeMenuId;
            return await Bribebex.PTrade.Core.CompanyService.Instance.GetCompany(CreUser).QueryMarginEntransAmount(request);
        }

        /// <summary>
        /// The maximum-amount query uses DefaultEntrustPrice when no price is entered, so the
        /// result follows that fallback price.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected async Task<Reply<EnableBuyQryResponse>> QueryMaxEntrustAmount()
        {
            var request = new SecuMaxBuyQryRequest(CreUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                EntrustType = this.EntrustType,
                AssetProp = CreUser.AssetProp,
                CashGroupProp = CashGroupProp ? '2' : '1',
                PtEntrustSrc = this.TradeMenuId
            };
            return await Bribebex.PTrade.Core.CompanyService.Instance.GetCompany
                  (CreUser).QueryMarginMaxEntrustAmount(request);
        }
        #endregion
    }
}
