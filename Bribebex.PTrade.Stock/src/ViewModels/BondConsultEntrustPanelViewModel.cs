/*
 * A view model for the panel that starts a bond inquiry. It plugs into the BondEntrustPanel
 * pipeline by supplying the input checks, the confirmation dialog, the request, the success
 * message and the refresh for this kind of order, and adds counterparty fields to them. Setting
 * OppoTraderId clears the counterparty details. If the seat is in the user's bond trader
 * dictionary, it then fills the agency, the investor list and the selected investor
 * asynchronously. Stock-code and fast-entrust shortcuts set the price and amount, and any other
 * shortcut type goes to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 发起询价
    /// </summary>
    [Export("BondConsultEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class BondConsultEntrustPanelViewModel : BondEntrustPanel
    {
        #region 公共属性

        public string OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            // The callback starts FetchOppoBondInvestorInfos, which is async void, so this setter
            // returns before the counterparty investor query completes.
            set { SetValue(() => OppoTraderId, value, delegate () {  FetchOppoBondInvestorInfos(); }); }
        }

        public string OppoTraderName
        {
            get { return GetValue(() => OppoTraderName); }
            set { SetValue(() => OppoTraderName, value); }
        }

        public string OppoAgencyNo
        {
            get { return GetValue(() => OppoAgencyNo); }
            set { SetValue(() => OppoAgencyNo, value); }
        }

        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> OppoBondInvestorInfos
        {
            get { return GetValue(() => OppoBondInvestorInfos); }
            set { SetValue(() => OppoBondInvestorInfos, value); }
        }

        public ExtuserBondInvestorInfoQryResponse OppoBondInvestorInfo
        {
            get { return GetValue(() => OppoBondInvestorInfo); }
            // Choosing a different counterparty investor keeps OppoBondInvestorType in step
            // through OppoBondInvestorInfoChanged.
            set { SetValue(() => OppoBondInvestorInfo, value, () => OppoBondInvestorInfoChanged()); }
        }

        public string OppoBondInvestorType
        {
            get { return GetValue(() => OppoBondInvestorType); }
            set { SetValue(() => OppoBondInvestorType, value); }
        }

        public string CbpConferId
        {
            get { return GetValue(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }

        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        #endregion

        #region 事件

        public override void OnOpened()
        {
            base.OnOpened();
        }

        #endregion

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // A matching type whose cast fails returns false, so the shortcut is reported as
            // unhandled instead of going to the base class.
            switch (shortcut.Type)
            {
                case Constant.SHORTCUT_TYPE_STOCK_CODE:
                    var stockCodeShortcut = shortcut as StockCodeShortcut;
                    if (stockCodeShortcut == null)
                    {
                        return false;
                    }
                    // The stock-code overload runs its work through Task.Run without awaiting it,
                    // so true is returned before the price and amount are set.
                    ProcessShortcut(stockCodeShortcut);
                    return true;

                case Constant.SHORTCUT_TYPE_FAST_ENTRUST:
                    var fastEntrustShortcut = shortcut as FastEntrustShortcut;
                    if (fastEntrustShortcut == null)
                    {
                        return false;
                    }
                    ProcessShortcut(fastEntrustShortcut);
                    return true;

                default:
                    return await base.HandleShortcut(shortcut);
            }
        }

        /// <summary>
        /// The steps run in order: the default price is set first, and the enable amount is awaited
        /// before the default amount is set, so the amount check reads the refreshed EnableAmount.
        /// </summary>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            SetDefaultEntrustPrice();
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected override void SetDefaultEntrustAmount()
        {
            int defaultEntrustAmount = 10;
            // Clamps the default of 10 to the enable amount. For example, EnableAmount 50 gives
            // 10, 4 gives 4 and -3 gives 0. A null EnableAmount makes both comparisons false, so
            // it also gives 0.
            EntrustAmount = EnableAmount < 0 ? 0 : defaultEntrustAmount < EnableAmount ? defaultEntrustAmount : EnableAmount ?? 0;
        }

        protected override bool CheckInput()
        {
            // The && chain stops at the first failing check, so AssertBondInfo and its prompts are
            // reached only after the code, price and amount are accepted.
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount() && AssertBondInfo();
        }

        protected override bool ConfirmEntrust()
        {
            // The trader strings are joined as "seat|investorId|investorName". They read
            // BondInvestorInfo and OppoBondInvestorInfo, which AssertBondInfo has already required
            // to be non-null.
            var confirm = new StockEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                SettleType = SettleType,
                BondTraderInfo = string.Format("{0}|{1}|{2}", BondTraderInfo.TraderId, BondInvestorInfo.BondInvestorId, BondInvestorInfo.BondInvestorName),
                OppoBondTraderInfo = string.Format("{0}|{1}|{2}", OppoTraderId, OppoBondInvestorInfo.BondInvestorId, OppoBondInvestorInfo.BondInvestorName)
            };
            // Only an explicit true result from the dialog confirms; false or null cancels the
            // order.
            return WindowManager.ShowDialog(confirm) == true;
        }

        protected override async Task<Reply> Entrust()
        {
            // An empty price falls back to DefaultEntrustPrice and an empty amount to 0, matching
            // the values shown in the confirmation dialog. The counterparty agency, seat and
            // investor come from the fields filled by FetchOppoBondInvestorInfos.
            var req = new BondConsultEntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                AgencyNo = AgencyNo,
                TraderId = BondTraderInfo.TraderId,
                BondInvestorId = BondInvestorInfo.BondInvestorId,
                BondInvestorType = BondInvestorInfo.BondInvestorType,
                OppoAgency = OppoAgencyNo,
                OppoTraderId = OppoTraderId,
                OppoBondInvestorId = OppoBondInvestorInfo.BondInvestorId,
                OppoBondInvestorType = OppoBondInvestorInfo.BondInvestorType,
                CbpConferId = CbpConferId,
                Remark = Remark,
                PtEntrustSrc = TradeMenuId,
                SettleType = SettleType
            };
            return await SecuUser.Api.BondConsultEntrust(req);
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // The reply is read as the BondConsultEntrustResponse returned by BondConsultEntrust
            // to get its EntrustNo, which GetEntrustNoView formats for the message.
            var response = (reply as Reply<BondConsultEntrustResponse>).Response;
            MessageBox.Success(string.Format("发起询价成功，委托编号为：{0}！", GetEntrustNoView(response.EntrustNo)), "发起询价");
        }

        /// <summary>
        /// 刷新委托查询数据
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            //刷新持仓、委托
            var message = new AHStockRefreshMessage { GroupId = GroupId };
            // The message carries this panel's GroupId, so the refresh is tagged with the panel's
            // group.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        protected override void OnBondInvestorInfoChanged()
        {
            // A null selection leaves the previous BondInvestorType unchanged.
            if (BondInvestorInfo != null)
            {
                BondInvestorType = BondInvestorInfo.BondInvestorType;
            }
        }

        private async void FetchOppoBondInvestorInfos()
        {
            // Clearing first means that an unknown seat, a failed query or an empty result leaves
            // no counterparty details from the previous seat.
            ClearOppoBondInvestorInfos();

            if (SecuUser.TradeData.BondTraderDictionary.ContainsKey(OppoTraderId))
            {
                OppoTraderName = SecuUser.TradeData.BondTraderDictionary[OppoTraderId].TraderName;
                OppoAgencyNo = SecuUser.TradeData.BondTraderDictionary[OppoTraderId].AgencyNo;

                // 查询对手方机构下所有投资人信息
                var req = new ExtuserBondInvestorInfoQryRequest(SecuUser) { AgencyNo = OppoAgencyNo };
                // The seat is copied before the await so the check after the query compares
                // against the seat this request was sent for.
                var traderId = OppoTraderId;
                var resp = await SecuUser.Api.ExtuserBondInvestorInfoQry(req);
                // A response for a seat that is no longer current is ignored.
                if (!resp.HasError && traderId == OppoTraderId)
                {
                    // An empty result leaves the cleared empty list and no selected investor,
                    // which AssertBondInfo then rejects with its counterparty investor prompt.
                    var list = new List<ExtuserBondInvestorInfoQryResponse>(resp.Result);
                    if (list.Count() > 0)
                    {
                        OppoBondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(list);
                        // The first investor returned is selected by default.
                        OppoBondInvestorInfo = OppoBondInvestorInfos[0];
                        OppoBondInvestorType = OppoBondInvestorInfo.BondInvestorType;
                    }
                }
            }
        }

        private void OppoBondInvestorInfoChanged()
        {
            if (OppoBondInvestorInfo != null)
            {
                OppoBondInvestorType = OppoBondInvestorInfo.BondInvestorType;
            }
        }

        private bool AssertBondInfo()
        {
            // The checks run in this order: own seat, own investor, counterparty seat,
            // counterparty investor, then the conference ID rule. Only the first failure is shown.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                MessageBox.Info("请选择交易员席位号！", Resources.Hint);
                return false;
            }

            if (BondInvestorInfo == null)
            {
                MessageBox.Info("请输入您的投资人代码！", Resources.Hint);
                return false;
            }

            if (string.IsNullOrEmpty(OppoTraderId))
            {
                MessageBox.Info("请输入对手方交易员席位号！", Resources.Hint);
                FocusedElement = FocusedElement.OppoTraderId;
                return false;
            }

            if (OppoBondInvestorInfo == null)
            {
                MessageBox.Info("请输入对手方投资人代码！", Resources.Hint);
                return false;
            }
            // The company object decides, from the counterparty investor type and the entered
            // CbpConferId, whether the inquiry may go ahead; a false result blocks it.
            var company = CompanyService.Instance.GetCompany(SecuUser);
            if (!company.CheckCbpConferId(OppoBondInvestorType, CbpConferId))
            {
                MessageBox.Info("发起询价请输入招标室ID", Resources.Hint);
                FocusedElement = FocusedElement.OppoTraderId;
                return false;
            }
          
            return true;
        }

        private void ClearOppoBondInvestorInfos()
        {
            OppoTraderName = null;
            OppoAgencyNo = null;
            // An empty collection, not null, is assigned so that the bound list shows no entries.
            OppoBondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            OppoBondInvestorInfo = null;
            OppoBondInvestorType = null;
        }

        private void ProcessShortcut(StockCodeShortcut shortcut)
        {
            // The focus, quote code, price and amount are updated inside Task.Run, and nothing
            // waits for this work.
            Task.Run(() =>
            {
                FocusedElement = FocusedElement.StockCode;

                UpdateQuoteCode(shortcut.QuoteCode);
                SetHandicapPrice(shortcut.Handicap);
                // Amount is nullable; a null or non-positive value leaves EntrustAmount unchanged.
                if (shortcut.Amount > 0)
                {
                    // The shortcut amount is rounded by Utility.Round to EntrustAmountInterval.
                    EntrustAmount = Utility.Round(shortcut.Amount.Value, EntrustAmountInterval);
                }
            });
        }

        private void ProcessShortcut(FastEntrustShortcut shortcut)
        {
            // Without a valid code the shortcut changes nothing, although HandleShortcut still
            // reports it as handled.
            if (IsValidCode())
            {
                //成交方向
                EntrustBS = shortcut.EntrustBS;

                //价格
                SetHandicapPrice(shortcut.Handicap);

                //仓位
                if (shortcut.PositionRate > 0 && EntrustAmountInterval > 0)
                {
                    //(可买|可卖|净可卖)空间*仓位
                    int amount = (EnableAmount * shortcut.PositionRate).CastTo<int>();
                    // For example, EnableAmount 1000 with PositionRate 0.5 gives 500, which is
                    // then rounded to EntrustAmountInterval. The step is skipped when the rate or
                    // the interval is zero or negative.
                    EntrustAmount = Utility.Round(amount, EntrustAmountInterval);
                }
            }
        }

        #region 私有方法

        private void SetHandicapPrice(Handicap handicap)
        {
            // Handicap.None clears the price so that Entrust and ConfirmEntrust fall back to
            // DefaultEntrustPrice.
            if (handicap == Handicap.None)
            {
                EntrustPrice = null;
                return;
            }

            var snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
            // Without a quote snapshot the current EntrustPrice is left as it is.
            if (snapshot != null)
            {
                EntrustPrice = QuoteHelper.GetHandicapPrice(snapshot, handicap);
            }
        }

        #endregion
    }
}
