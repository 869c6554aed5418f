/*
 * Implements a bond inquiry order panel on top of BondEntrustPanel, exported through MEF as a
 * plugin with a new instance for each import. When the panel opens, and again on refresh, it loads
 * the counterparty investor list from the trade API into OppoBondInvestorInfos. The entries in
 * OppoBondInvestorInfoChecked are joined into pipe-delimited agency and investor-type strings when
 * the request is built. The overridden hooks validate input, show a confirmation dialog, send
 * BondInquiryEntrust, report the entrust number and publish a refresh message. Stock-code and
 * fast-entrust shortcuts fill in the code, price and amount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// NonShared creation gives each importer its own instance, so checked counterparties, remark
    /// and flags belong to one panel only.
    /// </summary>
    [Export("BondInquiryEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondInquiryEntrustPanelViewModel : BondEntrustPanel
    {
        public BondInquiryEntrustPanelViewModel()
        {
            // Starts as an empty list so that GetOppoAgency, GetOppoBondInvestorType and
            // CheckAgency can use ForEach and Count before anything has been checked.
            OppoBondInvestorInfoChecked = new List<ExtuserBondInvestorInfoQryResponse>();
        }

        /// <summary>
        /// Sent in the request as the char '1' when true and '0' when false.
        /// </summary>
        public bool AnonymousFlag
        {
            get { return GetValue(() => AnonymousFlag); }
            set { SetValue(() => AnonymousFlag, value); }
        }

        public string OppoAgencyNoStr
        {
            get { return GetValue(() => OppoAgencyNoStr); }
            set { SetValue(() => OppoAgencyNoStr, value); }
        }

        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> OppoBondInvestorInfos
        {
            get { return GetValue(() => OppoBondInvestorInfos); }
            set { SetValue(() => OppoBondInvestorInfos, value); }
        }

        /// <summary>
        /// Counterparties chosen for the inquiry; CheckAgency accepts only 1 to 20 entries.
        /// </summary>
        public List<ExtuserBondInvestorInfoQryResponse> OppoBondInvestorInfoChecked
        {
            get { return GetValue(() => OppoBondInvestorInfoChecked); }
            set { SetValue(() => OppoBondInvestorInfoChecked, value); }
        }

        public string OppoBondInvestorTypeStr
        {
            get { return GetValue(() => OppoBondInvestorTypeStr); }
            set { SetValue(() => OppoBondInvestorTypeStr, value); }
        }

        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// The base opening logic runs first; being async void, the caller does not wait for the
        /// counterparty list to load.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            await InitialOppoBondInvestorInfo();
        }

        protected override async Task<Boolean> HandleShortcut(IShortcut shortcut)
        {
            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                StockCodeShortcut scs = shortcut as StockCodeShortcut;
                if (scs == null)
                    return false;
                // This work runs on a thread-pool task that is not awaited, so true is returned
                // before the code, price and amount change.
                Task.Run(() =>
                {
                    // After a code shortcut, focus moves to the counterparty agency field.
                    FocusedElement = FocusedElement.OppoAgencyNo;
                    UpdateQuoteCode(scs.QuoteCode);
                    UpdateHandicapPrice(scs.Handicap);
                    // The amount is applied only when it is positive, after rounding to
                    // EntrustAmountInterval.
                    if (scs.Amount != null && scs.Amount > 0)
                        EntrustAmount = Utility.Round(scs.Amount.Value, EntrustAmountInterval, RoundType.Round);
                });
                return true;
            }
            if (shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                FastEntrustShortcut fes = shortcut as FastEntrustShortcut;
                if (fes == null)
                    return false;
                // With no valid code, nothing changes, yet true is still returned, so the shortcut
                // counts as handled.
                if (IsValidCode())
                {
                    EntrustBS = fes.EntrustBS;
                    UpdateHandicapPrice(fes.Handicap);
                    if (fes.PositionRate != null && fes.PositionRate > 0 && EntrustAmountInterval > 0)
                    {
                        // The position rate scales the available amount; for example, EnableAmount
                        // 200 and rate 0.5 give 100 before rounding, with 0 passed to CastTo as
                        // its fallback.
                        Int32 entrustAmount = (EnableAmount * fes.PositionRate).CastTo<Int32>(0);
                        EntrustAmount = Utility.Round(entrustAmount, EntrustAmountInterval, RoundType.Round);
                    }
                }
                return true;
            }
            return await base.HandleShortcut(shortcut);
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            // The enable amount is awaited before the default amount is set, because
            // SetDefaultEntrustAmount reads EnableAmount.
            SetDefaultEntrustPrice();
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected override void SetDefaultEntrustAmount()
        {
            const Int32 defaultEntrustAmount = 10;
            // Takes the smaller of 10 and EnableAmount, with a floor of 0: 5 gives 5, 50 gives 10,
            // -3 gives 0, and null falls through to 0.
            EntrustAmount = EnableAmount < 0 ? 0 : defaultEntrustAmount < EnableAmount ? defaultEntrustAmount : EnableAmount ?? 0;
        }

        protected override bool CheckInput()
        {
            // The && chain stops at the first failing check, and CheckAgency runs only after code,
            // price and amount have passed.
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount()
                && CheckAgency();
        }

        protected override bool ConfirmEntrust()
        {
            // A null price or amount is shown as 0, and the trader line is formatted as the trader
            // id in parentheses, then the investor id and name.
            StockEntrustConfirmViewModel vm = new StockEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustPrice = EntrustPrice ?? 0,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                SettleType = SettleType,
                BondTraderInfo = $"({BondTraderInfo.TraderId}){BondInvestorInfo.BondInvestorId}{BondInvestorInfo.BondInvestorName}"
            };
            // Only an explicit true confirms; false or null from the dialog cancels the order.
            return WindowManager.ShowDialog(vm) == true;
        }

        protected override async Task<Reply> Entrust()
        {
            // The own-side agency and investor type come from BondInvestorInfo, and the
            // counterparty fields come from the checked list; EntrustProp and ExchangeType are
            // fixed literals.
            BondInquiryEntrustRequest request = new BondInquiryEntrustRequest(SecuUser)
            {
                StockCode = StockCode,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBs = EntrustBS,
                TraderId = BondTraderInfo.TraderId,
                AgencyNo = BondInvestorInfo.AgencyNo,
                EntrustProp = "1",
                BondInvestorId = BondInvestorInfo.BondInvestorId,
                BondInvestorType = BondInvestorInfo.BondInvestorType,
                OppoAgencyStr = GetOppoAgency(),
                OppoBondInvestorTypeStr = GetOppoBondInvestorType(),
                Remark = Remark,
                PtEntrustSrc = TradeMenuId,
                ExchangeType = "XQ|XH",
                AnonymousFlag = AnonymousFlag ? '1' : '0',
                SettleType = SettleType
            };

            return await SecuUser.Api.BondInquiryEntrust(request);
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // The reply is expected to be a Reply<BondInquiryEntrustResponse>; any other type
            // makes the 'as' cast yield null here.
            BondInquiryEntrustResponse response = (reply as Reply<BondInquiryEntrustResponse>).Response;
            MessageBox.Success($"委托成功,委托编号：{GetEntrustNoView(response.EntrustNo)}。", "委托成功");
        }

        protected override void UpdateEntrustQueryInfo()
        {
            AHStockRefreshMessage message = new AHStockRefreshMessage
            {
                GroupId = GroupId
            };
            // The message carries GroupId, so subscribers can tell which panel group should
            // refresh.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        protected override void OnBondInvestorInfoChanged()
        {
            // A null selection leaves the previous BondInvestorType in place.
            if (BondInvestorInfo != null)
                BondInvestorType = BondInvestorInfo.BondInvestorType;
        }

        public ICommand AgencySettingCommand
        {
            get
            {
                // Each read of the property builds a new command object.
                return new DelegateCommand(() =>
                {
                    IScreen setupVM = IoC.Get<IScreen>("SystemSettingViewModel");
                    SettingMenuSelectMessage message = new SettingMenuSelectMessage()
                    {
                        IsParentMenu = false,
                        SelectMeunName = "委托费用设置",
                    };
                    // The menu selection is published before the modal dialog opens, because
                    // ShowDialog does not return until the dialog closes.
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
                    WindowManager.ShowDialog(setupVM);
                });
            }
        }

        public ICommand TraderSettingCommand
        {
            get { return new DelegateCommand(OnTraderSetting); }
        }

        public void OnTraderSetting()
        {
            IScreen traderSetupVM = IoC.Get<IScreen>("SystemSettingViewModel");
            SettingMenuSelectMessage message = new SettingMenuSelectMessage()
            {
                IsParentMenu = false,
                SelectMeunName = "交易员管理",
            };
            // Same sequence as AgencySettingCommand, but it selects the trader management page.
            EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
            WindowManager.ShowDialog(traderSetupVM);
        }

        public ICommand RefreshCommand
        {
            get { return new AsyncCommand(OnRefresh); }
        }

        public  async Task OnRefresh()
        {
            // IsIdle stays false while the reload is awaited.
            IsIdle = false;
            await InitialOppoBondInvestorInfo();
            IsIdle = true;
        }

        private async Task InitialOppoBondInvestorInfo()
        {
            // A successful reply replaces the whole collection, and this does not clear
            // OppoBondInvestorInfoChecked; an error keeps the old list and only writes a log
            // entry.
            Reply<ExtuserBondInvestorInfoQryResponse> result = await SecuUser.Api.ExtuserBondInvestorInfoQry(new ExtuserBondInvestorInfoQryRequest(SecuUser));
            if (!result.HasError)
                OppoBondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(result.Result);
            else
                LogHelper.LogInfo("查询对盘交易员信息", "返回结果有错误");
        }

        private string GetOppoAgency()
        {
            // Every entry is followed by "|", so agencies A and B give "A|B|" and an empty list
            // gives "". The list is walked in the same order as in GetOppoBondInvestorType, so the
            // nth agency pairs with the nth type.
            StringBuilder sb = new StringBuilder();
            OppoBondInvestorInfoChecked.ForEach(e => {
                sb.Append(e.AgencyNo + "|");
            });
            return sb.ToString();
        }

        private string GetOppoBondInvestorType()
        {
            StringBuilder sb = new StringBuilder();
            OppoBondInvestorInfoChecked.ForEach(e => {
                sb.Append(e.BondInvestorType + "|");
            });
            return sb.ToString();
        }

        private bool CheckAgency()
        {
            // BondTraderInfo is dereferenced directly; only its TraderId is checked for null or
            // empty.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                MessageBox.Info("请选择或添加交易员", "温馨提示");
                return false;
            }
            if (BondInvestorInfo == null)
            {
                MessageBox.Info("请选择投资人信息", "温馨提示");
                return false;
            }
            if (OppoBondInvestorInfoChecked.Count == 0)
            {
                MessageBox.Info("询价列表不能为空", "温馨提示");
                return false;
            }
            // More than 20 counterparties is rejected, as is an empty list just above.
            if (OppoBondInvestorInfoChecked.Count > 20)
            {
                MessageBox.Info("询价列表不能超过20个", "温馨提示");
                return false;
            }
            return true;
        }

        private void UpdateHandicapPrice(Handicap handicap)
        {
            // The default Handicap value clears the price instead of reading a quote.
            if (handicap == default(Handicap))
            {
                EntrustPrice = null;
                return;
            }
            // When no snapshot is available, the current EntrustPrice is left unchanged.
            QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode, null);
            if (snapshot != null)
                EntrustPrice = QuoteHelper.GetHandicapPrice(snapshot, handicap);
        }
    }
}
