/*
 * View model for a bond click-trade order panel. It turns shortcuts and quote snapshots into a
 * price and quantity, sets defaults when a code is confirmed, and validates the input. It then
 * shows a confirmation dialog, sends a BondClickEntrustRequest through SecuUser.Api and announces
 * the new entrust number. The dialog and the request read the same shared state, and both use the
 * same fallbacks: a null price becomes DefaultEntrustPrice and a null amount becomes 0. After an
 * entrust it publishes a refresh message so query views can reload.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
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
    /// MEF exports this panel by name as an IPlugin, and NonShared gives each import its own
    /// instance.
    /// </summary>
    [Export("BondClickEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondClickEntrustPanelViewModel : BondEntrustPanel
    {
        #region 防抢跑
        /// <summary>
        /// 是否匿名报价
        /// </summary>
        public bool IsAnonymous
        {
            // Sent to the server as AnonymousFlag, '1' when true and '0' when false.
            get { return GetValue(() => IsAnonymous); }
            set { SetValue(() => IsAnonymous, value); }
        }
        #endregion

        /// <summary>
        /// 最小成交量
        /// </summary>
        public int MinDealAmount
        {
            // Passed unchanged into the request; CheckInput does not validate it.
            get { return GetValue(() => MinDealAmount); }
            set { SetValue(() => MinDealAmount, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
        }

        /// <summary>
        /// Returns true when a shortcut was handled here; a shortcut whose type matches but whose
        /// object has the wrong class returns false without falling through to the base handler.
        /// </summary>
        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                if (!(shortcut is StockCodeShortcut scs))
                    return false;
                HandleCodeShortcut(scs);
                return true;
            }
            else if (shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                if (!(shortcut is FastEntrustShortcut scs))
                    return false;
                HandleFastEntrustShortcut(scs);
                return true;
            }
            return await base.HandleShortcut(shortcut);
        }

        void HandleCodeShortcut(StockCodeShortcut cs)
        {
            // Runs on a thread-pool task that is not awaited, so HandleShortcut reports success
            // before the code, price and amount are updated.
            Task.Run(() =>
            {
                FocusedElement = FocusedElement.EntrustPrice;
                UpdateQuoteCode(cs.QuoteCode);
                SetHandicapPrice(cs.Handicap);
                // Amount is nullable, so the lifted comparison is false for null and leaves the
                // quantity untouched.
                if (cs.Amount > 0)
                {
                    EntrustAmount =
                        Utility.Round(cs.Amount.Value, EntrustAmountInterval, RoundType.Floor);
                }
            });
        }

        void HandleFastEntrustShortcut(FastEntrustShortcut shortcut)
        {
            // Ignored when no valid code is loaded, although HandleShortcut still returns true.
            if (!IsValidCode())
                return;
            EntrustBS = shortcut.EntrustBS;
            SetHandicapPrice(shortcut.Handicap);
            // 改变委托数量
            if (shortcut.PositionRate != null && shortcut.PositionRate > 0 && EntrustAmountInterval > 0)
            {
                // Takes the given share of the available quantity, converts it to int, then rounds
                // it with RoundType.Floor to the lot interval; the interval > 0 check above guards
                // this rounding.
                int value = (EnableAmount * shortcut.PositionRate).CastTo(0);
                EntrustAmount = Utility.Round(value, EntrustAmountInterval, RoundType.Floor);
            }
        }

        private void SetHandicapPrice(Handicap handicap)
        {
            // Clearing the price makes confirmation and Entrust fall back to DefaultEntrustPrice.
            if (handicap == Handicap.None)
            {
                EntrustPrice = null;
                return;
            }
            var quoteSnapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode, null);
            // Without a snapshot the current price is kept.
            if (quoteSnapshot != null)
            {
                EntrustPrice = QuoteHelper.GetHandicapPrice(quoteSnapshot, handicap);
            }
        }

        /// <summary>
        /// The default amount depends on EnableAmount, so it is set only after UpdateEnableAmount
        /// has completed.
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
            // Defaults to one lot of 1000 capped by the available quantity: 5000 available gives
            // 1000, 300 gives 300, a negative value gives 0, and null gives 0 because both
            // comparisons with null are false and the result falls to EnableAmount ?? 0.
            var singleQty = 1000;
            var quantity = EnableAmount < 0 ? 0 : singleQty;
            quantity = quantity < EnableAmount || EnableAmount < 0 ? quantity : EnableAmount ?? 0;
            EntrustAmount = quantity;
        }

        protected override bool CheckInput()
        {
            // Stops at the first failing check, so the user sees one message at a time.
            if (!CheckStockCode())
            {
                return false;
            }
            if (!CheckEntrustPrice())
            {
                return false;
            }
            if (!CheckEntrustAmount())
            {
                return false;
            }
            if (!CheckTraderInfo())
            {
                return false;
            }
            return true;
        }

        protected override bool ConfirmEntrust()
        {
            // Uses the same fallbacks as Entrust, so the dialog shows exactly what will be sent.
            var confrimView = new StockEntrustConfirmViewModel()
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                BondTraderInfo = $"做市商代码:{this.BondTraderInfo.TraderId} 投资者账户:{this.BondInvestorInfo.BondInvestorId} 投资者名称:{this.BondInvestorInfo.BondInvestorName}",
                SettleType = SettleType
            };
            var bRet = WindowManager.ShowDialog(confrimView);
            // ShowDialog returns bool?, and a null result from closing the window counts as a
            // cancel.
            if (bRet != true)
            {
                return false;
            }
            return true;
        }

        protected override async Task<Reply> Entrust()
        {
            var request = new BondClickEntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                TraderId = BondTraderInfo.TraderId,
                AgencyNo = AgencyNo,
                BondInvestorId = BondInvestorInfo.BondInvestorId,
                BondInvestorType = BondInvestorInfo.BondInvestorType,
                AnonymousFlag = IsAnonymous ? '1' : '0',
                PtEntrustSrc = this.TradeMenuId,
                SettleType = SettleType,
                MinDealAmount = MinDealAmount
            };
            var reply = await SecuUser.Api.BondClickEntrust(request);
            return reply;
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // Reads the entrust number from the reply produced by Entrust and formats it with
            // GetEntrustNoView.
            var rsp = (reply as Reply<BondClickEntrustResponse>).Response;
            MessageBox.Success(
                $@"委托已提交，合同号为{GetEntrustNoView(rsp.EntrustNo)}"
                , "委托操作");
        }

        protected override void UpdateEntrustQueryInfo()
        {
            var message = new AHStockRefreshMessage()
            {
                GroupId = this.GroupId
            };
            // The message carries this panel's GroupId so subscribers can tell which group asked
            // for the refresh.
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        protected override void OnBondInvestorInfoChanged()
        {
            // Keeps BondInvestorType in step with the selected investor; a null selection keeps
            // the previous type.
            if (BondInvestorInfo != null)
            {
                BondInvestorType = BondInvestorInfo.BondInvestorType;
            }
        }

        private bool CheckTraderInfo()
        {
            // A missing trader id also moves focus to the TraderId field, while a missing investor
            // only shows a message.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId)) {
                MessageBox.Info($"请输入做市商代码！", "提示");
                FocusedElement = FocusedElement.TraderId;
                return false;
            }
            if (BondInvestorInfo == null)
            {
                MessageBox.Info($"对手方账户代码错误！", "提示");
                return false;
            }
            return true;
        }
    }
}
