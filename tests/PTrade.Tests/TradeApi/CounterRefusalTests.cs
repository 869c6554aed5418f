using System.Collections.Generic;
using Bribebex.TradeApi;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using Xunit;

namespace PTrade.Tests.TradeApi
{
    // What the program reads of the orders that the counter (the T2 stand-in) refuses, through the
    // logged-in account's own order path.
    public class CounterRefusalTests
    {
        // The order panels' split order (SecuUser.BatchEntrust) of the cash account 10001: a code the
        // counter does not list and a sell beyond what the account holds are refused beside a numbered
        // part, and the reply counts them and names each refused part by its code and amount.
        [Fact]
        public void RefusedPartsOfASplitOrderAreCountedAndNamed()
        {
            var secu = LoginTests.LogIn();
            EntrustRequest Order(string code, char bs, int amount) => new EntrustRequest(secu)
            {
                ExchangeType = "1", StockCode = code, EntrustAmount = amount, EntrustPrice = 10.5, EntrustBs = bs, EntrustProp = "0"
            };
            var reply = TradeDataTests.Run(() => TradeDataTests.Answer(secu.BatchEntrust(new List<EntrustRequest>
            {
                Order("600000", EntrustBs.Buy, 100), Order("600570", EntrustBs.Buy, 100), Order("600000", EntrustBs.Sell, 1000000000)
            })));

            Assert.Equal((1, 2), (reply.Response.SuccessNum, reply.Response.FailNum));
            Assert.True(reply.HasError);
            Assert.StartsWith("共3笔交易，其中成功：1笔，失败：2笔", reply.ErrorInfo);
            Assert.Contains("600570 100股 错误：", reply.ErrorInfo);
            Assert.Contains("600000 1000000000股 错误：", reply.ErrorInfo);
        }
    }
}
