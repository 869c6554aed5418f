using System;
using System.Collections.Generic;
using System.Threading;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    // The algo data centre subscribes each logged-in account to the algo topics named in the settings,
    // on the program's shared T2 connection (here pointed at the T2 stand-in), and merges the schemes
    // pushed on the scheme-state topic into its store: a new origin is added and announced, a later state
    // of the same scheme updates the stored row, an older one is dropped.
    public class AlgoDataCenterTests
    {
        private static byte[] Scheme(string account, long schemeCode, int updateItemId, char status)
        {
            var packer = new TORREBEX.Communication.T2Packer();
            packer.BeginPack();
            packer.AddField("fund_account");
            packer.AddField("asset_prop", T2PackerFieldType.Char);
            packer.AddField("scheme_code", T2PackerFieldType.Int);
            packer.AddField("strategy_id", T2PackerFieldType.Int);
            packer.AddField("scheme_status", T2PackerFieldType.Char);
            packer.AddField("update_item_id", T2PackerFieldType.Int);
            packer.AddValue(account); packer.AddValue('0'); packer.AddValue(schemeCode); packer.AddValue(101); packer.AddValue(status); packer.AddValue(updateItemId);
            packer.EndPack();
            return packer.PackerBuffer;
        }

        [Fact]
        public void APushedSchemeIsAddedOnceAndALaterStateUpdatesIt()
        {
            var server = Infrastructure.TradeDataTests.Connect();
            var global = PTradeCore.CoreGlobal.Global;
            var events = new EventAggregator();
            var before = IoC.GetInstance;
            IoC.GetInstance = (service, key) => service == typeof(IGlobal) ? global : service == typeof(IEventAggregator) ? events : before(service, key);
            var settings = global.UserConfig;
            settings.SetItem(CommTopic.ALGO_STRATEGY_MODIFY_NEW, "algo.scheme");
            settings.SetItem("SchemeStateChanged", "algo.scheme");
            var announced = new List<long>();
            events.GetEvent<PubSubEvent<SchemeDataChangedMessage>>().Subscribe(m => { lock (announced) announced.Add(m.SchemeCode); });
            try
            {
                var user = new SecuUser { FundAccount = "71520", ClientId = "71520", AssetProp = '0' };
                MultiAccountService.AddUser(UserType.Secu, user);
                var center = new AlgoDataCenter();
                var account = new Dictionary<string, string> { ["dim_cust_code"] = "71520", ["asset_prop"] = "0" };

                Assert.Equal(1, server.Publish("algo.scheme", account, Scheme("71520", 9001, 1, '1')));
                Assert.True(SpinWait.SpinUntil(() => center.GetSchemeInfo("71520", '0', 9001) != null, 20000));
                server.Publish("algo.scheme", account, Scheme("71520", 9001, 3, '3'));
                server.Publish("algo.scheme", account, Scheme("71520", 9001, 2, '2'));

                Assert.True(SpinWait.SpinUntil(() => center.GetSchemeInfo("71520", '0', 9001).UpdateItemId == 3, 20000));
                Thread.Sleep(200);
                var scheme = center.GetSchemeInfo("71520", '0', 9001);
                Assert.Equal('3', scheme.SchemeStatus);
                Assert.Equal(101, scheme.StrategyId);
                Assert.Single(center.GetSchemeInfoList("71520", '0'));
                lock (announced) Assert.Equal(new long[] { 9001 }, announced);
            }
            finally
            {
                settings.Modules.RemoveAll(m => m.Key == "CommTopic" || m.Key == "SchemeStateChanged");
                IoC.GetInstance = before;
            }
        }
    }
}
