using System;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The quick order (QuickEntrustViewModel, a plug-in view model Mono cannot load) confirms the code
    // of an order, then sends it, on the logged-in cash account: its confirm goes through 018's
    // TradeProcessor as the input confirm of the account's company (the T2 stand-in's data file lists
    // no 600570, so the counter refuses the code), TradeHelper decides whether the screen
    // keeps its input. Its order of more than the split threshold is cut by the per-order maximum and
    // sent as one batch of cash orders (SubmitEntrust, BatchEntrust; of 600000, which a transfer in pays
    // for), which the stand-in numbers. (A
    // single order goes through PTradeApi.Entrust, whose time default is read through a hidden format
    // string and cannot be parsed, so it is not sent here.)
    public class QuickEntrustTests
    {
        [Fact]
        public void TheConfirmReachesTheCounterARefusalKeepsTheInputAndTheOrderIsNumbered()
        {
            InputConfirmResponse confirmed = null;
            Exception refused = null;
            bool? keepInput = null, keepRefused = null;
            bool passwordHeld = false, passwordMissing = true;
            int[] amounts = null;
            var limits = new ConfigItem { Key = "SHA" };
            limits.SetAttribute("STOCK_TYPE", "0");
            limits.SetAttribute("EXCHANGE_TYPE", "1");
            limits.SetAttribute("amount_max", "100000");
            limits.SetAttribute("amount_min", "100");
            limits.SetAttribute("amount_step", "100");
            PTradeCore.CoreGlobal.Global.SystemConfig["TradeParams"].Items.Add(limits);
            var sent = TradeDataTests.Run(() =>
            {
                var global = PTradeCore.CoreGlobal.Global;
                var before = global.SecuUser;
                var user = new SecuUser { FundAccount = "100018", NodeType = NodeType.UF20, Password = "18", Api = new PTradeApi() };
                global.SecuUser = user;
                try
                {
                    passwordHeld = TradeHelper.ValidateCashAccountPassword(0, null, false);
                    var rehearsal = new ParallelRehearsalRequest(TradeHelper.Delegate, null, "0", null, TradeHelper.DataRight, "1", null,
                        TradeServerContext.ClientEntrustMethod, TradeServerContext.ClientEntrustSite, ValueSource.NewOrder.ToDescription(),
                        TradeServerContext.EMPCode, null, TradeHelper.CorporatePositionFlag, TradeServerContext.ClientMac, null, TradeHelper.UseTimeFlag)
                    {
                        StockInfos = new[] { new StockInfo(null, null, null, null, null, FrozenType.Normal, "600570", null, 0, null, null, null, null, null, null, null, null) { Price = 12.5 } }
                    };
                    TradeProcessor.HandleInputConfirmResponse(TradeDataTests.Answer(TradeProcessor.InputConfirm(rehearsal)), r => confirmed = (InputConfirmResponse)r, e => refused = e);

                    bool tip = true;
                    keepInput = TradeHelper.ProcessInputConfirmResult(new InputConfirmResponse(), false, ref tip);
                    keepRefused = TradeHelper.ProcessInputConfirmResult(new InputConfirmResponse { ErrorNo = -1153 }, false, ref tip);

                    amounts = TradeHelper.GetSplitAmountList(SplitTypeEnum.NoSplit, SplitModeEnum.SecuSplit, "0", "1", "0", 250000, true, user.NodeType).ToArray();
                    TradeDataTests.Fund(user.FundAccount, 250000 * 12.5);
                    var orders = amounts.Select(amount => new EntrustRequest(user)
                    {
                        OpEntrustWay = user.OpEntrustWay, ExchangeType = "1", StockCode = "600000", EntrustPrice = 12.5,
                        EntrustAmount = amount, EntrustBs = '1', EntrustProp = "0", StockAccount = "A100018"
                    }).ToList();
                    return TradeDataTests.Answer(user.BatchEntrust(orders));
                }
                finally
                {
                    global.SecuUser = null;
                    passwordMissing = TradeHelper.ValidateCashAccountPassword(0, null, false);
                    global.SecuUser = before;
                    global.SystemConfig["TradeParams"].Items.Remove(limits);
                }
            });

            Assert.Null(confirmed);
            Assert.Equal("No stock 600570 of exchange type 1.", refused.Message);
            Assert.False(keepInput);
            Assert.True(keepRefused);
            Assert.True(passwordHeld);
            Assert.False(passwordMissing);
            Assert.Equal(250000, amounts.Sum());
            Assert.All(amounts, a => Assert.True(a <= 100000));
            Assert.False(sent.HasError, sent.ErrorInfo);
            Assert.Equal(amounts.Length, sent.Response.SuccessNum);
            Assert.All(sent.Response.Responses, r => Assert.False(string.IsNullOrEmpty(r.EntrustNo)));
        }
    }
}
