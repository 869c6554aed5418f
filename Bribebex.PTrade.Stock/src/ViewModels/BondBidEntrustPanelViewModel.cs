/*
 * A bond bid-entrust panel: it collects bid terms such as rate bounds, minimum deal amount, trade
 * date, anonymity and deal way, validates them, shows a confirmation dialog and sends a bond bid
 * book request through the user's trade API. Stock-code and fast-entrust shortcuts fill in code,
 * price and amount from the quote snapshot. Validation runs through CheckInput, which ends in this
 * class's own minimum-deal and bidder checks. After a successful entrust, a refresh message is
 * published for the panel's group.
 */
namespace Bribebex.PTrade.Stock.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.ComponentModel.Composition;

    using Bribebex.WPF.Core;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.Core;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Models;
    using Bribebex.TradeApi;

    /// <summary>
    /// 债券招标
    /// </summary>
    [Export("BondBidEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BondBidEntrustPanelViewModel : BondEntrustPanel
    {
        /// <summary>
        /// Defaults the deal way to single deal, which CheckMinEntrustAmount pairs with a minimum
        /// deal amount of 0, and the trade date to today with the time part dropped.
        /// </summary>
        public BondBidEntrustPanelViewModel()
        {
            BidDealWay = BondBidEnum.SingleDeal;
            BidTradeDate = DateTime.Now.Date;
        }

        /// <summary>
        /// 下限利率
        /// </summary>
        public decimal? DownPrice
        {
            get { return GetValue(() => DownPrice); }
            set { SetValue(() => DownPrice, value); }
        }

        /// <summary>
        /// 上限利率
        /// </summary>
        public decimal? UpPrice
        {
            get { return GetValue(() => UpPrice); }
            set { SetValue(() => UpPrice, value); }
        }

        /// <summary>
        /// 最小成交量
        /// </summary>
        public int MinDealAmount
        {
            get { return GetValue(() => MinDealAmount); }
            set { SetValue(() => MinDealAmount, value); }
        }

        /// <summary>
        /// 交易日期
        /// </summary>
        public DateTime BidTradeDate
        {
            get { return GetValue(() => BidTradeDate); }
            set { SetValue(() => BidTradeDate, value); }
        }

        /// <summary>
        /// 是否匿名
        /// </summary>
        public bool AnonymousFlag
        {
            get { return GetValue(() => AnonymousFlag); }
            set { SetValue(() => AnonymousFlag, value); }
        }

        /// <summary>
        /// 备注信息
        /// </summary>
        public string Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// 委托属性（下单时按数值发送；无界面或代码设置它，故为默认值 0）
        /// </summary>
        public int EntrustPropEnum
        {
            get { return GetValue(() => EntrustPropEnum); }
            set { SetValue(() => EntrustPropEnum, value); }
        }

        /// <summary>
        /// 投标成交方式
        /// </summary>
        public BondBidEnum BidDealWay
        {
            get { return GetValue(() => BidDealWay); }
            set { SetValue(() => BidDealWay, value); }
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Assigned after base.OnOpened so this panel's direction value is applied after the
            // base opening logic has run.
            this.EntrustBS = '2';
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            // Both handled shortcut types return false when the object is not the expected
            // shortcut class; any other type is passed to the base handler.
            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                if(shortcut is StockCodeShortcut scs)
                {
                    // The code, price and amount updates run on a background task that is not
                    // awaited, so the method reports the shortcut as handled before those updates
                    // finish.
                    Task.Run(() =>
                    {
                        this.FocusedElement = FocusedElement.StockCode;
                        this.UpdateQuoteCode(scs.QuoteCode);
                        this.ApplyHandicapPrice(scs.Handicap);

                        // A null or non-positive amount on the shortcut leaves the current entrust
                        // amount unchanged.
                        if (scs.Amount != null && scs.Amount > 0)
                        {
                            this.EntrustAmount = scs.Amount.Value.Round(this.EntrustAmountInterval, Bribebex.PTrade.Core.RoundType.Floor);
                        }
                    });
                    return true;
                }
                return false;
            }
            else if(shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                if(shortcut is FastEntrustShortcut s)
                {
                    this.HandleFastEntrustShortcut(s);
                    return true;
                }
                return false;
            }
            return await base.HandleShortcut(shortcut);
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            this.InputConfirmResult = inputConfirm;
            this.StockName = inputConfirm.StockName;
            this.StockType = inputConfirm.StockType;

            // The order matters: SetDefaultEntrustAmount reads EnableAmount, so the enable amount
            // must be awaited before the default amount is set.
            this.SetDefaultEntrustPrice();
            await this.UpdateEnableAmount();
            this.SetDefaultEntrustAmount();
        }

        protected override void SetDefaultEntrustAmount()
        {
            var minAmount = 1000;
            // Caps the default at 1000 and clamps the rest. With EnableAmount 5000 the result is
            // 1000, with 300 it is 300, with a negative value it is 0, and with null it is 0.
            this.EntrustAmount = (this.EnableAmount < 0) ? 0 : ((minAmount < this.EnableAmount) ? minAmount : (this.EnableAmount ?? 0));
        }

        protected override bool CheckInput()
        {
            // The checks short-circuit in order, so only the first failing check shows its
            // message.
            return base.CheckStockCode()
                   && this.CheckEntrustPrice()
                   && this.CheckEntrustAmount()
                   && this.CheckMinEntrustAmount();
        }

        protected override bool ConfirmEntrust()
        {
            var confirmViewModel = new StockEntrustConfirmViewModel
            {
                ExchangeType = base.ExchangeType,
                StockCode = base.StockCode,
                StockName = base.StockName,
                EntrustBS = base.EntrustBS,
                EntrustAmount = base.EntrustAmount ?? 0,
                StockType = base.StockType,
                SettleType = this.SettleType,
                IsStarMarketBond = base.IsStarMarketBond,
                BondTraderInfo = string.Format("交易员编码:{0},投标券商编码:{1},投标券商:{2}", BondTraderInfo.TraderId
                    , BondInvestorInfo.BondInvestorId, BondInvestorInfo.BondInvestorName),
            };

            // ShowDialog returns a nullable bool; only an explicit true counts as confirmed, and a
            // closed or cancelled dialog gives false.
            return this.WindowManager.ShowDialog(confirmViewModel) == true;
        }

        protected override async Task<Reply> Entrust()
        {
            var request = new BondBidBookEntrustRequest(this.SecuUser)
            {
                ExchangeType = this.ExchangeType,
                StockCode = this.StockCode,
                EntrustAmount = this.EntrustAmount ?? 0,
                TraderId = this.BondTraderInfo.TraderId,
                EntrustProp = this.EntrustPropEnum.ToString(),
                AnonymousFlag = this.AnonymousFlag ? '1' : '0',
                BidTradeDate = int.Parse(this.BidTradeDate.ToString("yyyyMMdd")),
                BrpInvestorName = this.BondInvestorInfo.BondInvestorName,
                MinDealAmount = this.MinDealAmount,
                BondInvestorId = this.BondInvestorInfo.BondInvestorId,
                Remark = this.Remark,
                BidDealWay = ((int)this.BidDealWay).ToString(),
                PtEntrustSrc = this.TradeMenuId,
                UpPrice = this.UpPrice ?? 0,
                DownPrice = this.DownPrice ?? 0,
                AgencyNo = this.AgencyNo,
                BondInvestorType =  this.BondInvestorInfo.BondInvestorType,
                SettleType = this.SettleType
            };

            var response = await this.SecuUser.Api.BondBidBookEntrust(request);
            return response;
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // The cast assumes the reply came from Entrust, whose API call yields a reply carrying
            // BondBidBookEntrustResponse.
            var response = ((Reply<BondBidBookEntrustResponse>)reply).Response;
            MessageBox.Success(string.Format("委托编号[{0}]" + Language.委托成功, this.GetEntrustNoView(response.EntrustNo)));
        }

        protected override void UpdateEntrustQueryInfo()
        {
           var m = new AHStockRefreshMessage
            {
                GroupId = this.GroupId
            };
            
            // The message carries this panel's GroupId, so subscribers can limit their refresh to
            // the matching group.
            this.EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(m);
        }

        protected override void OnBondInvestorInfoChanged()
        {
            // When the investor info is cleared to null, the previous BondInvestorType is kept.
            if (BondInvestorInfo != null)
            {
                BondInvestorType = BondInvestorInfo.BondInvestorType;
            }
        }

        #region Method

        /// <summary>
        /// 检查最小成交量
        /// </summary>
        /// <returns></returns>
        private bool CheckMinEntrustAmount()
        {
            // Single deal requires a minimum deal amount of exactly 0. Both multi-party deal ways
            // require it to be positive and no larger than the entrust amount, so with an entrust
            // amount of 1000, 1000 passes and 1001 fails.
            if (BidDealWay == BondBidEnum.SingleDeal)
            {
                if (MinDealAmount != 0)
                {
                    MessageBox.Info("单一成交最小成交量必须为0", "提示");
                    return false;
                }
            }

            if (BidDealWay == BondBidEnum.MulBodyOnePriceDeal)
            {
                if (MinDealAmount <= 0 || MinDealAmount > EntrustAmount)
                {
                    MessageBox.Info("多主体单一价位成交最小成交量必须大于0且小于委托数量", "提示");
                    return false;
                }
            }

            if (BidDealWay == BondBidEnum.MulBodyMulPriceDeal)
            {
                if (MinDealAmount <= 0 || MinDealAmount > EntrustAmount)
                {
                    MessageBox.Info("多主体多价位成交最小成交量必须大于0且小于委托数量", "提示");
                    return false;
                }
            }

            // The trader and investor checks run after the deal-way checks, so a rule failure
            // there is reported first. A missing trader ID also moves focus to the trader field.
            if (string.IsNullOrEmpty(BondTraderInfo.TraderId))
            {
                MessageBox.Info("交易员信息没有录入，请补全", "提示");
                FocusedElement = FocusedElement.TraderId;
                return false;
            }

            if (BondInvestorInfo == null)
            {
                MessageBox.Info("投标主体信息没有录入，请补全", "提示");
                return false;
            }

            return true;
        }

        #endregion

        #region Shortcut

        /// <summary>
        /// 快速委托（F2-F8,请求持仓比例，修改价格，点击委托按钮产生）
        /// </summary>
        /// <param name="s"></param>
        private void HandleFastEntrustShortcut(FastEntrustShortcut s)
        {
            // Nothing changes unless the current code is valid.
            if (this.IsValidCode())
            {
                this.EntrustBS = s.EntrustBS;
                this.ApplyHandicapPrice(s.Handicap);

                // The amount is recalculated only when both the position rate and the amount
                // interval are positive. For example, EnableAmount 5000 at rate 0.5 gives 2500
                // before it is rounded down by the interval.
                if (s.PositionRate > 0 && this.EntrustAmountInterval > 0)
                {
                    var amount = (this.EnableAmount * s.PositionRate).CastTo<int>(0);
                    this.EntrustAmount = amount.Round(this.EntrustAmountInterval, Bribebex.PTrade.Core.RoundType.Floor);
                }
            }
        }

        /// <summary>
        /// 取得快捷健应用价格
        /// </summary>
        /// <param name="h"></param>
        private void ApplyHandicapPrice(Handicap h)
        {
            // Handicap.None clears the price. For any other handicap, the price is read from the
            // quote snapshot for the current code and market. If no snapshot is found, the
            // existing price is left as it is.
            if (h == Handicap.None)
            {
                this.EntrustPrice = null;
                return;
            }

            var quoteSnapshot = QuoteHelper.GetSnapshot(this.StockCode, this.QuoteCode.MarketCode);
            if (quoteSnapshot != null)
            {
                this.EntrustPrice = quoteSnapshot.GetHandicapPrice(h);
            }
        }

        #endregion
    }
}
