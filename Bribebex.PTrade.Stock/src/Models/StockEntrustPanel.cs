/*
 * Specializes the entrust panel for a securities account: the current user is SecuUser, and its
 * risk level and professional flag are supplied to the base class through overrides.
 * ConfirmEntrust shows a confirmation dialog built from the panel's fields, and ThirdBoardEntrust
 * sends an order straight through the account's API. UpdateEnableBuyAmount queries the buyable
 * amount, and on K-chart nodes it replaces a result at the trading limit with one computed from
 * the available balance. Changing the entrust property refreshes the available amount.
 */
using Bribebex.PTrade.Stock.ViewModels;
using System;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using static Bribebex.PBOXFAST.Infrastructure.SettingService;

namespace Bribebex.PTrade.Stock.Models
{
    public class StockEntrustPanel : EntrustPanel
    {
        protected override User CurrentUser => SecuUser;
        /// <summary>
        /// Appropriateness is checked only when EntrustBS is '1', the same code passed to
        /// EnableBuyQuery below, and the node type is neither OrganCorp nor PartnerOrgan.
        /// </summary>
        protected override bool NeedCheckAppropriate => EntrustBS == '1' && CurrentUser.NodeType != NodeType.OrganCorp && CurrentUser.NodeType != NodeType.PartnerOrgan;
        protected override int CorpRiskLevel => SecuUser.CorpRiskLevel;
        protected override bool IsProfFlag => SecuUser.ProfFlag == '1';
        protected bool IsVALNORAClient => Read<bool>("IsVALNORAClient"); 

        protected override bool ConfirmEntrust()
        {
            // A missing price falls back to DefaultEntrustPrice and a missing amount to 0, so the
            // dialog always gets concrete numbers.
            var vm = new StockEntrustConfirmViewModel
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = StockType,
                IsStarMarketBond = IsStarMarketBond,
                NoticeNo = NoticeNo,
                NoticeInfo = NoticeInfo,
                IsRegistration = IsRegistration,
            };

            // ShowDialog returns a nullable bool, and only an explicit true counts as confirmed.
            return WindowManager.ShowDialog(vm) == true;
        }

        protected async Task<Reply> ThirdBoardEntrust()
        {
            var req = new EntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustProp = EntrustProp,
                EntrustBs = EntrustBS
            };
            var response = await SecuUser.Api.ThirdBoardEntrust(req);
            return response;
        }

        /// <summary>
        /// 更新可委托数量
        /// </summary>
        protected override async Task UpdateEnableBuyAmount()
        {
            // The amount is cleared first, so a stale figure is not left showing when the code is
            // invalid, the price is missing or the query fails.
            EnableAmount = null;
            // A null or zero price fails the comparison, so the query runs without a price only
            // for stock type N.
            if (IsValidCode() && ((EntrustPrice > 0) || (StockType == Constant.DICT_STOCK_TYPE_N)))
            {
                var response = await EnableBuyQuery(ExchangeType, StockCode, EntrustPrice ?? DefaultEntrustPrice, EntrustProp, '1');
                if (!response.HasError)
                {
                    if (CurrentUser.NodeType == NodeType.KChart && ChkAvailableAmountIsMax(response.Response.EnableBuyAmount))
                    {
                        EnableAmount = GetMaxEntrustAmount();
                    }
                    else
                    {
                        EnableAmount = response.Response.EnableBuyAmount;
                    }
                }
            }
        }

        /// <summary>
        /// 检查可用数量是否为最大可交易数量
        /// </summary>
        private bool ChkAvailableAmountIsMax(int amount)
        {
            var maxAmount = TradeHelper.GetAmountMax(StockType, ExchangeType, EntrustProp, CurrentUser.NodeType);
            return amount >= maxAmount;
        }

        /// <summary>
        /// K线端根据现价取最大可委托数量
        /// </summary>
        private int? GetMaxEntrustAmount()
        {
            double amount = 0;
            if (EntrustProp == Constant.BUYBACK_ENTRUST_PROP)
            {
                if (EntrustPrice > 0)
                {
                    amount = SecuUser.TradeData.CapitalInfo.EnableBalance / EntrustPrice.Value;
                }
            }
            else
            {
                var snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode);
                if (snapshot != null && snapshot.UpPrice > 0)
                {
                    amount = SecuUser.TradeData.CapitalInfo.EnableBalance / (double)snapshot.UpPrice;
                }
            }
            // The quotient is clamped before the int cast, so a very large quotient cannot
            // overflow.
            if (amount > int.MaxValue)
            {
                amount = int.MaxValue;
            }
            if (EntrustAmountInterval > 0)
            {
                // Rounds down to a multiple of the lot interval: a balance of 10050 at price 10
                // gives 1005, and an interval of 100 yields 1000.
                return ((int)amount) / EntrustAmountInterval * EntrustAmountInterval;
            }
            // With no positive interval, null is returned and EnableAmount stays empty.
            return null;
        }

        protected override async void OnEntrustPropChanged()
        {
            base.OnEntrustPropChanged();
            await UpdateEnableAmount();
        }
    }
}
