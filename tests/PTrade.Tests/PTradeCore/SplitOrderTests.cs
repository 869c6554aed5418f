using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.PTradeCore
{
    // A split order as the plug-ins (which Mono cannot load) run it on the shipped settings: the stock
    // panel (074 StockEntrustPanelViewModel.SecuEntrust), the margin financing panel (033
    // FinanceTradePanelViewModel.Entrust) and the quick order (018 QuickEntrustViewModel.SubmitEntrust)
    // cut an order above the per-order maximum (TradeParams amount_max) with TradeHelper.GetSplitAmountList,
    // send it only while its parts are within the shipped limit, and the counter (the T2 stand-in)
    // numbers each part sent through the logged-in user's trade API (funded for the buys by a transfer in).
    public class SplitOrderTests
    {
        private const int Amount = 2500000;

        private static List<int> Parts(SplitModeEnum mode) =>
            TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, mode, "0", "1", "0", Amount, true, NodeType.UF20);

        private static Reply<BatchEntrustResponse> Send(SecuUser secu, List<int> parts) =>
            TradeDataTests.Answer(secu.BatchEntrust(parts.Select(a => new EntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = "600000", EntrustPrice = 10.5, EntrustAmount = a, EntrustBs = EntrustBs.Buy, EntrustProp = "0"
            }).ToList()));

        private static void Numbered(Reply<BatchEntrustResponse> reply, int parts)
        {
            Assert.False(reply.HasError, reply.ErrorInfo);
            Assert.Equal(parts, reply.Response.SuccessNum);
            Assert.All(reply.Response.Responses, r => Assert.False(string.IsNullOrEmpty(r.EntrustNo)));
        }

        [Fact]
        public void AStockOrderSplitWithinTheShippedPartLimitGoesOutNumbered()
        {
            var secu = LoginTests.LogIn();
            List<int> parts = null;
            var reply = TradeDataTests.Run(() =>
            {
                parts = Parts(SplitModeEnum.SecuSplit);
                Assert.InRange(parts.Count, 2, SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT));
                TradeDataTests.Fund(secu.FundAccount, Amount * 10.5);
                return Send(secu, parts);
            });

            Numbered(reply, parts.Count);
        }

        [Fact]
        public void AMarginFinancingSplitWithinTheShippedPartLimitGoesOutNumbered()
        {
            LoginTests.LogIn();
            // Made by hand, as the credit login stops on the stand-in (UFTApiTests).
            var credit = TradeDataTests.Run(() => new CreUser { FundAccount = "20001", AssetProp = '7', Api = new UFTApi() });
            List<int> parts = null;
            var reply = TradeDataTests.Run(() =>
            {
                parts = Parts(SplitModeEnum.MarginSplit);
                Assert.InRange(parts.Count, 2, SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT));
                return TradeDataTests.Answer(credit.BatchEntrust(parts.Select(a => new MarginEntrustRequest(credit)
                {
                    ExchangeType = "1", StockCode = "600000", EntrustAmount = a, EntrustPrice = 10.5, EntrustBs = EntrustBs.Buy, EntrustProp = "0", EntrustType = '6'
                }).ToList()));
            });

            Numbered(reply, parts.Count);
        }

        [Fact]
        public void AQuickOrderAboveItsShippedThresholdIsSplitWithinItsShippedCountAndNumbered()
        {
            var secu = LoginTests.LogIn();
            List<int> parts = null;
            var reply = TradeDataTests.Run(() =>
            {
                // An order at the threshold goes out whole; above it, split, unless past the max count.
                int threshold = SettingService.Read<int>("<split-threshold-setting>");
                Assert.InRange(threshold, 1, Amount - 1);
                parts = Parts(SplitModeEnum.SecuSplit);
                Assert.InRange(parts.Count, 2, SettingService.Read<int>("<split-max-count-setting>"));
                TradeDataTests.Fund(secu.FundAccount, Amount * 10.5);
                return Send(secu, parts);
            });

            Numbered(reply, parts.Count);
        }
    }
}
