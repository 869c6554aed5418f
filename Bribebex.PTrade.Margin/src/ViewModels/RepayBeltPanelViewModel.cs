/*
 * A view model for the margin repayment panel, with four modes: cash repayment, sell-stock,
 * buy-stock and stock return. Changing BeltMode runs Reset. Reset clears the inputs and compact
 * selection, sets EntrustType, EntrustProp and EntrustBS for the mode, and publishes a
 * MarginBeltModeMessage so other views in the same group can follow. Compact and debit messages
 * fill the shared compact fields, OccurBalance and TotalDebit. OnEntrust routes a submission by
 * mode to the regular entrust path, a securities-return request or a cash-return request. Which
 * modes are offered comes from positions in the DEMANDSWITCH setting string.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Margin.Models;
using Bribebex.PTrade.Core;
using System.Runtime.CompilerServices;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under a fixed contract name. Because creation is NonShared, each
    /// panel gets its own instance, so mode, compact and balance state are never shared between
    /// panels.
    /// </summary>
    [Export("RepayBeltPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RepayBeltPanelViewModel : MarginEntrustPanel
    {
        #region 属性

        /// <summary>
        /// 是否检查适当性
        /// </summary>
        protected override bool NeedCheckAppropriate
        {
            // Returning false turns off the base class's appropriateness check for every repayment
            // mode.
            get { return false; }
        }

        /// <summary>
        /// 总负债
        /// </summary>
        public double? TotalDebit
        {
            // Filled by DoQueryCreditAssetInfo after a credit asset query, or directly from a
            // MarginCompactDebitMessage.
            get { return GetValue(() => TotalDebit); }
            set { SetValue(() => TotalDebit, value); }
        }

        /// <summary>
        /// 本金地板计算 计算出的本金发生数
        /// </summary>
        public double? OccurBalance
        {
            // The cash amount to repay. A compact message with no tradable stock code fills it
            // from that compact's debit, and ClearAuxiliary resets it to null. DoCashReturnEntrust
            // rejects null and zero, and the requests and the confirmation dialog send null as 0.
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// 当前业务模式
        /// </summary>
        public RepayBeltMode BeltMode
        {
            get { return GetValue(() => BeltMode); }
            // The SetValue callback runs Reset, so a mode switch wipes the code, the compact
            // selection and OccurBalance, then applies the new mode's entrust parameters.
            set { SetValue(() => BeltMode, value, () => { Reset(); }); }
        }
        /// <summary>
        /// 币种列表
        /// </summary>
        public ObservableCollection<MoneyType> MoneyTypes
        {
            get { return GetValue(() => MoneyTypes); }
            set { SetValue(() => MoneyTypes, value); }
        }

        /// <summary>
        /// 币种选中项
        /// </summary>
        public MoneyType SelectedMoneyType
        {
            get { return GetValue(() => SelectedMoneyType); }
            set { SetValue(() => SelectedMoneyType, value); }
        }
        /// <summary>
        /// 变现还款
        /// </summary>
        public bool IsSuportCompactByRepayByCash
        {
            // These four flags are set once in InitialValues from characters 0 to 3 of the
            // DEMANDSWITCH setting.
            get { return GetValue(() => IsSuportCompactByRepayByCash); }
            set { SetValue(() => IsSuportCompactByRepayByCash, value); }
        }
        /// <summary>
        /// 卖券还款
        /// </summary>
        public bool IsSuportCompactByRepayBySellStock
        {
            get { return GetValue(() => IsSuportCompactByRepayBySellStock); }
            set { SetValue(() => IsSuportCompactByRepayBySellStock, value); }
        }
        /// <summary>
        /// 现券还券
        /// </summary>
        public bool IsSuportCompactByRepayByStock
        {
            get { return GetValue(() => IsSuportCompactByRepayByStock); }
            set { SetValue(() => IsSuportCompactByRepayByStock, value); }
        }
        /// <summary>
        /// 买券还款
        /// </summary>
        public bool IsSuportCompactByRepayByBuyStock
        {
            get { return GetValue(() => IsSuportCompactByRepayByBuyStock); }
            set { SetValue(() => IsSuportCompactByRepayByBuyStock, value); }
        }
        #endregion


        /// <summary>
        /// 指定合约变更
        /// </summary>
        protected override void IsPointCompactChanged()
        {
            // Turning compact pointing off clears the chosen compact, so a later order cannot
            // carry a stale compact id, string or date.
            if (!IsPointCompact)
            {
                CompactIdStr = "";
                CompactId = "";
                CompactDate = 0;
            }
            // This switch repeats the mode table in Reset. A change to one mode's EntrustType,
            // EntrustProp or EntrustBS has to be made in both places. Each branch republishes the
            // belt message so subscribers pick up the new IsPointCompact value.
            switch (BeltMode)
            {
                case RepayBeltMode.RepayBySellStock:
                    EntrustType = '6';
                    EntrustProp = EntrustPropType.AUTHORITY;
                    EntrustBS = '2';
                    NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByBuyStock:
                    EntrustType = '7';
                    EntrustProp = EntrustPropType.AUTHORITY;
                    EntrustBS = '1';
                    NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByCash:
                    EntrustType = '9';
                    EntrustProp = EntrustPropType.CASH_RETURN;
                    EntrustBS = '1';
                    // Cash mode refreshes TotalDebit here, because it is the only mode where the
                    // debit figure drives the input.
                    DoQueryCreditAssetInfo();
                    NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByStock:
                    EntrustType = '9';
                    EntrustProp = EntrustPropType.STOCK_RETURN;
                    EntrustBS = '2';
                    NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                    break;

            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void InitialValues()
        {
            // The base initialisation runs first, then the currency list is built before any
            // mode-specific setup.
            base.InitialValues();
            InitPayList();

            var portInfo = SettingService.Read<string>("DEMANDSWITCH");
            // For example, "1011" enables cash, stock return and buy-stock but not sell-stock.
            // "10" enables only cash, since indexes 2 and 3 are past its end. A null or empty
            // setting disables all four.
            IsSuportCompactByRepayByCash = CheckPortSwitchSupport(0, portInfo);
            IsSuportCompactByRepayBySellStock = CheckPortSwitchSupport(1, portInfo);
            IsSuportCompactByRepayByStock = CheckPortSwitchSupport(2, portInfo);
            IsSuportCompactByRepayByBuyStock = CheckPortSwitchSupport(3, portInfo);
            BeltMode = RepayBeltMode.RepayByCash;
            // Reset is called directly after the assignment. The cash-mode setup then runs here
            // whether or not the setter's callback fired for this value.
            Reset();
        }

        /// <summary>
        /// 委托价格变动
        /// </summary>
        protected override void OnEntrustPriceChanged()
        {
            // 现券还券不实时检查可委托数量
            if (BeltMode != RepayBeltMode.RepayByStock)
            {
                // In stock-return mode the price change skips the base handling, and with it the
                // live update of the enable amount.
                base.OnEntrustPriceChanged();
            }
        }

        /// <summary>
        /// 刷新可委托量
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            // Nothing is queried until the code is valid. Cash mode falls through both branches
            // and leaves EnableAmount unchanged.
            if (IsValidCode())
            {
                if (BeltMode == RepayBeltMode.RepayByStock)
                {
                    // EntrustProp is set before the query, on the apparent assumption that the
                    // query reads the current property.
                    EntrustProp = EntrustPropType.STOCK_RETURN;

                    var reply = await QueryMaxUnEntransAmount();
                    if (reply.HasError)
                    {
                        // A failed query shows 0, which blocks the amount rather than leaving an
                        // old figure in place.
                        EnableAmount = 0;
                    }
                    else
                    {

                        // The smaller of the two figures is kept: EnableReturnAmount 500 and
                        // EnableAmount 300 give 300.
                        EnableAmount = reply.Response.EnableReturnAmount > reply.Response.EnableAmount ? reply.Response.EnableAmount : reply.Response.EnableReturnAmount;
                    }
                }
                else if (BeltMode == RepayBeltMode.RepayBySellStock || BeltMode == RepayBeltMode.RepayByBuyStock)
                {
                    var reply = await QueryMaxEntrustAmount();
                    if (reply.HasError)
                    {
                        EnableAmount = 0;
                    }
                    else
                    {
                        // The field is chosen by the buy/sell flag: '1', set by the buy-stock
                        // mode, shows EnableBuyAmount, and anything else shows EnableAmount.
                        EnableAmount = EntrustBS == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableAmount;
                    }
                }
            }
        }
        /// <summary>
        /// 委托
        /// </summary>
        protected override async Task OnEntrust()
        {
            // The IsWaiting flag blocks a second submission while one is still awaited. It is
            // cleared once the awaited branch finishes, even when the branch throws.
            if (IsWaiting) return;
            IsWaiting = true;
            try
            {
                // Sell-stock and buy-stock go through the regular entrust path. Stock return has
                // its own securities request, and every other mode, cash included, ends in the
                // cash-return request.
                if (BeltMode == RepayBeltMode.RepayBySellStock || BeltMode == RepayBeltMode.RepayByBuyStock)
                {
                    await DoEntrust();
                }
                else if (BeltMode == RepayBeltMode.RepayByStock)
                {
                    await DoSellStockEntrust();
                }
                else
                {
                    await DoCashReturnEntrust();
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 卖券还款、买券还款委托
        /// </summary>
        private async Task DoEntrust()
        {
            // The shared input checks run first. A failure returns before any dialog or request.
            if (!CheckInput()) return;


            if (NeedConfirmEntrust)
            {
                // This calls the base class's confirmation, not the override in this class, so the
                // stock orders get the base dialog rather than the one built from OccurBalance.
                if (!base.ConfirmEntrust()) return;
            }
            var reply = await Entrust();
            if (reply.HasError)
            {
                // On failure the input is kept so the user can correct it and resubmit.
                Utility.PlaySound(EntrustFailedSoundFile);
                MessageBox.Error(reply.ErrorInfo, caption: "委托失败");
            }
            else
            {
                if (BeltMode == RepayBeltMode.RepayBySellStock)
                {
                    // The belt message is republished after success so subscribers can refresh
                    // their compact list for the current mode.
                    NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                }
                else
                {
                    NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                }
                // Only CompactId and CompactIdStr are cleared after success. CompactDate keeps its
                // value until the next Reset or compact change.
                CompactIdChanged();
                Utility.PlaySound(EntrustSuccessSoundFile);
                if (NeedNotifyEntrustSuccess) base.NotifyEntrustSuccess(reply);
                if (NeedAddOptional) AddOptional();
                // ClearCode is taken when both clear options are on. With only NeedClearInput,
                // ClearInput runs and the stock code stays.
                if (NeedClearInput && NeedClearCode)
                {
                    ClearCode();
                }
                else if (NeedClearInput)
                {
                    ClearInput();
                }
            }
        }

        /// <summary>
        /// 现券还券委托
        /// </summary>
        private async Task DoSellStockEntrust()
        {
            // Stock return checks only the code and the amount, not the full CheckInput used by
            // the other stock modes.
            if (!CheckStockCode()) return;

            if (!CheckEntrustAmount()) return;
            // EntrustProp is forced before the confirmation, so the dialog and the request agree
            // even if something changed it after the mode was set.
            EntrustProp = EntrustPropType.STOCK_RETURN;
            if (NeedConfirmEntrust)
            {
                if (!base.ConfirmEntrust()) return;
            }

            // The order goes out as a securities-return request instead of the regular entrust
            // call.
            var reply = await DoStockReturnRequest();

            if (reply.HasError)
            {
                Utility.PlaySound(EntrustFailedSoundFile);
                MessageBox.Error(reply.ErrorInfo, caption: "委托失败");
            }
            else
            {
                NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                CompactIdChanged();
                Utility.PlaySound(EntrustSuccessSoundFile);
                if (NeedNotifyEntrustSuccess) base.NotifyEntrustSuccess(reply);
                if (NeedAddOptional) AddOptional();
                if (NeedClearInput && NeedClearCode)
                {
                    ClearCode();
                }
                else if (NeedClearInput)
                {
                    ClearInput();
                }
            }
        }

        /// <summary>
        /// 直接还款委托
        /// </summary>
        private async Task DoCashReturnEntrust()
        {
            // Only null and zero are rejected here. Any other value, negative included, goes on to
            // confirmation and the request.
            if (!OccurBalance.HasValue || OccurBalance == 0)
            {
                MessageBox.Info("请输入还款金额", caption: "提示");
                // Focus moves to the amount box so the user can type the missing value.
                FocusedElement = FocusedElement.OccurBalance;
                return;
            }
            EntrustProp = EntrustPropType.CASH_RETURN;
            if (NeedConfirmEntrust)
            {
                // This is the unqualified call, so it reaches the override below, which puts
                // OccurBalance into the dialog.
                if (!ConfirmEntrust()) return;
            }

            var reply = await CashReturnRequest();

            if (reply.HasError)
            {
                Utility.PlaySound(EntrustFailedSoundFile);
                MessageBox.Error(reply.ErrorInfo, caption: "委托失败");
            }
            else
            {
                NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                CompactIdChanged();
                Utility.PlaySound(EntrustSuccessSoundFile);
                // The credit asset info is queried again after a successful repayment so
                // TotalDebit shows the reduced debt. Unlike the stock paths, this path never
                // clears the input.
                DoQueryCreditAssetInfo();
                // The unqualified call reaches this class's override, so only the cash path shows
                // the plain success box; the stock paths call the base version.
                if (NeedNotifyEntrustSuccess) NotifyEntrustSuccess(reply);
            }
        }

        #region  清除保证金地板计算数据
        /// <summary>
        /// 重写清除保证金地板计算结果方法，启用该功能的子类需重承写该方法，实现清除补充逻辑。
        /// </summary>
        protected override void ClearAuxiliary()
        {
            base.ClearAuxiliary();
            // The base data is cleared first, then the repayment amount that the compact message
            // may have filled.
            OccurBalance = null;
        }
        #endregion

        /// <summary>
        /// 归还委托确认
        /// </summary>
        /// <returns></returns>
        protected override bool ConfirmEntrust()
        {
            // The dialog is built from the current entrust fields. EntrustBalance falls back to 0
            // when OccurBalance is null, as it usually is in the stock modes.
            var confirmVm = new MarginEntrustConfirmViewModel()
            {
                EntrustBS = this.EntrustBS,
                EntrustProp = this.EntrustProp,
                EntrustType = this.EntrustType,
                EntrustBalance = OccurBalance ?? 0,
                StockType = StockType,
            };

            // A closed or cancelled dialog returns something other than true, which counts as not
            // confirmed.
            if (WindowManager.ShowDialog(confirmVm, acive: false) != true) return false;

            return true;
        }

        /// <summary>
        /// 委托成功通知
        /// </summary>
        /// <param name="reply"></param>
        protected override void NotifyEntrustSuccess(Reply reply)
        {

            // The cast expects the reply from CashReturnRequest, the only caller that reaches this
            // override.
            var response = (reply as Reply<EntrustResponse>).Response;

            MessageBox.Success(string.Format("委托成功"), caption: "委托成功");


        }


        /// <summary>
        /// 持仓双击处理消息
        /// </summary>
        protected override void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            // A double-clicked position only loads its quote code into the panel. The mode and
            // compact selection stay as they are.
            UpdateQuoteCode(message.QuoteCode);
        }

        /// <summary>
        /// 设置归还类型
        /// </summary>
        protected override void SetEntrustProp()
        {
            // Only EntrustProp is set here, by the same mode mapping Reset uses. EntrustType and
            // EntrustBS are left alone.
            switch (BeltMode)
            {
                case RepayBeltMode.RepayBySellStock:
                    EntrustProp = EntrustPropType.AUTHORITY;
                    break;
                case RepayBeltMode.RepayByBuyStock:
                    EntrustProp = EntrustPropType.AUTHORITY;
                    break;
                case RepayBeltMode.RepayByCash:
                    EntrustProp = EntrustPropType.CASH_RETURN;
                    break;
                case RepayBeltMode.RepayByStock:
                    EntrustProp = EntrustPropType.STOCK_RETURN;

                    break;
            }
        }
        /// <summary>
        /// 变更现金组类型
        /// </summary>
        protected override void OnCashGroupPropChanged()
        {
            // Changing the cash group type clears the selected compact, since a compact picked
            // under the old grouping would go out with a mismatched CashGroupProp.
            base.OnCashGroupPropChanged();
            CompactIdStr = "";
            CompactId = "";
            CompactDate = 0;
        }
        /// <summary>
        /// 变更
        /// </summary>
        private void Reset()
        {
            // Inputs and auxiliary results are cleared before the new mode is applied, so values
            // entered under the old mode are never sent under the new one.
            ClearCode();
            ClearAuxiliary();
            CompactIdStr = "";
            CompactId = "";
            CompactDate = 0;
            // Compact pointing and cash grouping both drop back to off on every mode change.
            IsPointCompact = false;
            CashGroupProp = false;
            switch (BeltMode)
            {
                case RepayBeltMode.RepayBySellStock:
                    EntrustType = '6';
                    EntrustProp = EntrustPropType.AUTHORITY;
                    EntrustBS = '2';
                    NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByBuyStock:
                    EntrustType = '7';
                    EntrustProp = EntrustPropType.AUTHORITY;
                    EntrustBS = '1';
                    NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByCash:
                    EntrustType = '9';
                    EntrustProp = EntrustPropType.CASH_RETURN;
                    EntrustBS = '1';
                    // The cash mode starts a debit query. That method is async void, so Reset goes
                    // on without waiting and TotalDebit updates once the reply arrives.
                    DoQueryCreditAssetInfo();
                    NotifyChangeBelt("卖券还款", TradeApi.ContractType.MARGIN_SELL_RETURN, EntrustStatus.PartCompact);
                    break;
                case RepayBeltMode.RepayByStock:
                    EntrustType = '9';
                    EntrustProp = EntrustPropType.STOCK_RETURN;
                    EntrustBS = '2';
                    NotifyChangeBelt("买券还款", TradeApi.ContractType.MARGIN_BUY_RETURN, EntrustStatus.PartCompact);
                    break;

            }
        }
        private async void DoQueryCreditAssetInfo()
        {
            // The node type checked here skips the query entirely and leaves TotalDebit unchanged.
            if (CreUser.NodeType == NodeType.JINGDEZHEN) return;
            // The reply is not read. The figures come from CreUser.TradeData.CreditAssetInfo,
            // which the query refreshes.
            var relp = await CreUser.TradeData.QueryCreditAssetInfo();
            // The branch tests SecuUser's node type, while the skip above tests CreUser's. For the
            // two listed node types the displayed debit is FinCompactBalance; for the rest it is
            // TotalDebit.
            if (SecuUser.NodeType == NodeType.QINGDAO || SecuUser.NodeType == NodeType.HZTAIRUI)
            {
                TotalDebit = CreUser.TradeData.CreditAssetInfo.FinCompactBalance;
            }
            else
            {
                TotalDebit = CreUser.TradeData.CreditAssetInfo.TotalDebit;
            }
        }
        /// <summary>
        /// 资金初始化
        /// </summary>
        private void InitPayList()
        {
            MoneyTypes = new ObservableCollection<MoneyType>();
            // The list holds a single entry, of type "0", and it is preselected. CashReturnRequest
            // sends MoneyType "0" directly rather than reading SelectedMoneyType.
            SelectedMoneyType = new MoneyType() { MoneyName = "人民币", Type = "0" };
            MoneyTypes.Add(SelectedMoneyType);
        }
        /// <summary>
        /// 通知模式改变
        /// </summary>
        /// <param name="title"></param>
        /// <param name="showContractType"></param>
        /// <param name="showContractStatus"></param>
        private void NotifyChangeBelt(string title, string showContractType, string showContractStatus)
        {
            //通知更改业务模式
            var bill = new MarginBeltModeMessage()
            {
                GroupId = GroupId,
                ShowContractType = showContractType,
                ShowContractStatus = showContractStatus,
                Title = title,
                IsPointCompact = IsPointCompact,
            };
            // The message carries GroupId and the current IsPointCompact, so subscribers can
            // ignore panels from other groups and know whether a compact must be picked.
            EventAggregator.GetEvent<PubSubEvent<MarginBeltModeMessage>>().Publish(bill);
        }
        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Both subscriptions go through FilterMessage, so only messages that pass the base
            // filter reach the handlers below.
            SubscribeMessage<MarginQuoteMessage>(CompactCodeChanged, FilterMessage);
            SubscribeMessage<MarginCompactDebitMessage>(CompactDebitChanged, FilterMessage);
        }

        /// <summary>
        /// 合约变更处理
        /// </summary>
        /// <param name="message"></param>
        private async void CompactCodeChanged(MarginQuoteMessage message)
        {
            if (message == null) return;
            // A compact is ignored when the company returned for CreUser does not support the
            // current mode, looked up by the mode's enum name.
            if (!CompanyService.Instance.GetCompany(CreUser).GetIsSupportRepayBelt(BeltMode.ToString())) return;
            // A compact with no info, a blank stock code or CompactType '2' is taken as a cash
            // compact. Only its ids, date and debit are copied, and the debit becomes the
            // repayment amount.
            if (message.CompactInfo == null || string.IsNullOrEmpty(message.CompactInfo.StockCode.Trim()) ||
                message.CompactInfo.CompactType == '2')
            {
                CompactIdStr = message.CompactStr;
                CompactId = message.CompactId;
                CompactDate = message.CompactDate;
                OccurBalance = message.TotalDebit;
                return;
            }

            // For a stock compact the code and market are loaded as the current quote, which makes
            // the quote-selection handling run.
            StockCode = message.CompactInfo.StockCode;
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(message.CompactInfo.ExchangeType);
            var quote = new QUABERIX.Common.Models.QuoteCode(StockCode, marketCode);
            QuoteCode = quote;

            await OnQuoteCodeSelected();


            // The compact's amount is assigned after the awaited quote selection, so it is the
            // value left once that handling ends.
            EntrustAmount = message.CompactInfo.RealCompactAmount;
        }

        /// <summary>
        /// 合约负债变更处理
        /// </summary>
        /// <param name="message"></param>
        private void CompactDebitChanged(MarginCompactDebitMessage message)
        {
            // The debit is copied straight in, replacing whatever the last credit asset query set.
            TotalDebit = message.Debit;
        }

        /// <summary>
        /// 清除合约编号
        /// </summary>
        private void CompactIdChanged()
        {
            // CompactDate is left as it is here.
            CompactId = "";
            CompactIdStr = "";
        }

        /// <summary>
        /// 检查业务开关
        /// </summary>
        /// <param name="index"></param>
        /// <param name="portInfo"></param>
        /// <returns></returns>
        private bool CheckPortSwitchSupport(int index, string portInfo)
        {
            // The setting is read as one character per mode, and only '1' at that index enables
            // the mode. A missing, short or empty string counts as disabled.
            return !string.IsNullOrEmpty(portInfo) && portInfo.Length > index && portInfo[index] == '1';
        }
        #region 委托调用
        /// <summary>
        /// 归还直接还款下达
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> CashReturnRequest()
        {

            // MoneyType is fixed at "0" and EntrustProp at CASH_RETURN whatever the current fields
            // hold. A null OccurBalance is sent as 0, and CashGroupProp true becomes '2' and false
            // becomes '1'.
            var request = new MarginCashReturnRequest(CreUser)
            {
                MoneyType = "0",
                OccurBalance = OccurBalance ?? 0,
                EntrustProp = EntrustPropType.CASH_RETURN,
                EntrustBs = EntrustBS,
                EntrustType = EntrustType,
                CompactId = CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                AssetProp = CreUser.AssetProp,
                CompactIdStr = CompactIdStr,
                CompactDate = CompactDate,
                //添加下单渠道标识（ptTradeWindows,ptTradeiPad）
                PtEntrustSrc = TradeMenuId
            };
            // The reply is passed back untouched. DoCashReturnEntrust reads its HasError and
            // ErrorInfo.
            return await CreUser.Api.MarginCashReturn(request);
        }
        /// <summary>
        /// 归证券直接下达
        /// </summary>
        /// <returns></returns>
        private async Task<Reply> DoStockReturnRequest()
        {
            // The stock account for the exchange is awaited while the request is built. A null
            // EntrustAmount is sent as 0, WithdrawFlag is fixed at '0', and the compact fields go
            // along as they stand.
            var request = new MarginSecuReturnRequest(CreUser)
            {
                StockCode = QuoteCode.ProdCode,
                ExchangeType = ExchangeType,
                StockAccount = await CreUser.TradeData.GetStockAccountInfo(ExchangeType),
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustPropType.STOCK_RETURN,
                EntrustType = EntrustType,
                EntrustBs = EntrustBS,
                CompactId = CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                WithdrawFlag = '0',
                AssetProp = CreUser.AssetProp,
                CompactIdStr = CompactIdStr,
                CompactDate = CompactDate,
                //添加下单渠道标识（ptTradeWindows,ptTradeiPad）
                PtEntrustSrc = TradeMenuId
            };
            // This goes to the securities-return API instead of the regular entrust call, and
            // DoSellStockEntrust handles the reply.
            return await CreUser.Api.MarginSecuReturn(request);
        }
        #endregion
    }
}
