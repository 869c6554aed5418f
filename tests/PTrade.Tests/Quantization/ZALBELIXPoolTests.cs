using System.Collections.Generic;
using System.Linq;
using System.Net;
using BackTestServer;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Quantization;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.Quantization
{
    // 025's ZALBELIX strategy pool (ZALBELIXStrategyPoolViewModel, a WPF plug-in) adds a custom
    // strategy through the quant query-server client and lists the common strategies and the user's
    // checked ones with the same requests the screen sends; here against the quant server stand-in.
    public class ZALBELIXPoolTests
    {
        private static readonly IEventAggregator events = new EventAggregator();

        [Fact]
        public void AnAddedCustomStrategyIsListedInThePoolButNotAmongTheCheckedOnes()
        {
            using (var server = new BackTestStandInServer().Start())
            {
                var global = CoreGlobal.Global;
                var before = IoC.GetInstance;
                IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : before(service, key);
                try
                {
                    if (global.SecuUser == null)
                        global.SecuUser = new SecuUser { FundAccount = "10001" };
                    QuantizationStatic.Server = server.Host;
                    QuantizationStatic.SvrContainer = new CookieContainer();
                    var api = new QuantizationHttpRequestApiV2();

                    // The pool's new-strategy command, for the first free id.
                    var added = api.TradeTemplateParamsAdd(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_STORE, new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("CUSTOM_TYPE", "2"),
                        new KeyValuePair<string, string>("TRADE_TEMPLATE_TYPE", "1"),
                        new KeyValuePair<string, string>("ID", "a"),
                        new KeyValuePair<string, string>("NAME", "自定义策略a"),
                        new KeyValuePair<string, string>("CONTENT", "自定义因子"),
                    });
                    Assert.True(added.ErrorNo == 0, added.ErrorInfo);

                    // The pool's refresh: the strategy list, then the strategies the user has checked.
                    var pool = api.TradeTemplateParamsQuery(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_COMMON_STRATEGY, "zh-cn", null, null);
                    Assert.True(pool.ErrorNo == 0, pool.ErrorInfo);
                    var strategy = Assert.Single(pool.Result.zalbelix_common_strategy_list);
                    Assert.Equal("a", strategy.id);
                    Assert.Equal("自定义策略a", strategy.name);
                    Assert.Equal("自定义因子", strategy.content);

                    var checkedOnes = api.TradeTemplateParamsQuery(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_USER_STRATEGY, "CUSTOM_TYPE=1", null, null);
                    Assert.True(checkedOnes.ErrorNo == 0, checkedOnes.ErrorInfo);
                    Assert.Empty(checkedOnes.Result.zalbelix_factor_params);
                }
                finally
                {
                    IoC.GetInstance = before;
                }
            }
        }
    }
}
