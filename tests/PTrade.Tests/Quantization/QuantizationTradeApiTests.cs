using System;
using System.Net;
using BackTestServer;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Quantization
{
    // The quant screens' request client (QuantizationHttpRequestApi) against the quant server stand-in,
    // with the session that the quant login leaves in Global.QuantizationContext.
    public class QuantizationTradeApiTests
    {
        private static readonly IEventAggregator events = new EventAggregator();

        private static T WithSession<T>(BackTestStandInServer server, Func<QuantizationHttpRequestApi, T> job)
        {
            var global = CoreGlobal.Global;
            global.QuantizationContext.Server = server.Host;
            global.QuantizationContext.CookieContainer = new CookieContainer();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : before(service, key);
            try
            {
                if (global.SecuUser == null)
                    global.SecuUser = new SecuUser { FundAccount = "10001" };
                return job(new QuantizationHttpRequestApi());
            }
            finally
            {
                IoC.GetInstance = before;
            }
        }

        [Fact]
        public void AddsATradeThenListsRenamesAndDeletesIt()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                WithSession(server, api =>
                {
                    var added = api.AddTrade("均线策略", "1", "bt7", "stock", "1d", "100", null, "0");
                    Assert.Equal(ApiStatus.Ok, added.Status);

                    var list = api.QueryTradeInfos("stock");
                    Assert.Equal(0, list.ErrorNo);
                    var trade = Assert.Single(list.Result.trade_info);
                    Assert.Equal(added.Message, trade.id);
                    Assert.Equal("bt7", trade.backtestContentId);

                    Assert.Equal(ApiStatus.Ok, api.ModifyTradeName(trade.id, "新名").Status);
                    Assert.Equal("新名", Assert.Single(api.QueryTradeInfos().Result.trade_info).name);

                    var deleted = api.DeleteTrade(trade.id);
                    Assert.Equal((int)ApiError.Success, deleted.ErrorNo);
                    Assert.Equal(trade.id, deleted.Result.id);
                    Assert.Empty(api.QueryTradeInfos().Result.trade_info);
                    return 0;
                });
            }
        }

        [Fact]
        public void RefusedAndFailedRequestsComeBackAsErrors()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                WithSession(server, api =>
                {
                    // The server refuses a trade without a business type and says why.
                    var refused = api.AddTrade("无类型", "1", "bt1", "", "1d", "100", null, "0");
                    Assert.Equal(ApiStatus.Fail, refused.Status);
                    Assert.Contains("business_type", refused.Message);

                    // Deleting what is not there leaves the failure number.
                    Assert.Equal((int)ApiError.ResponseException, api.DeleteTrade("99").ErrorNo);

                    // A resource the server lacks gives the HTTP error and its status.
                    var missing = api.ZALBELIXTemplateParamsQuery("stock", "trade", "all");
                    Assert.Equal(-1, missing.ErrorNo);
                    Assert.Equal(ApiStatus.HttpStatus + "404", missing.ErrorInfo);
                    return 0;
                });
            }
        }

        [Fact]
        public void TheQueryServerClientNamesAnHttpErrorFromItsMessages()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                WithSession(server, api =>
                {
                    // The query-server client takes the session from QuantizationStatic, as the quant login leaves it.
                    var before = Bribebex.PTrade.Quantization.QuantizationStatic.Server;
                    Bribebex.PTrade.Quantization.QuantizationStatic.Server = server.Host;
                    try
                    {
                        // The stand-in has no fund query: the reply is the HTTP error read from Languages.resx.
                        var fund = new QuantizationHttpRequestApiV2().TemplateQueryAccountFund();
                        Assert.Equal(-1, fund.ErrorNo);
                        Assert.Equal("HTTP错误-404", fund.ErrorInfo);
                    }
                    finally
                    {
                        Bribebex.PTrade.Quantization.QuantizationStatic.Server = before;
                    }
                    return 0;
                });
            }
        }
    }
}
