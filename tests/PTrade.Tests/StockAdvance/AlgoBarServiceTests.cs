using System.Collections.Generic;
using System.Runtime.Serialization;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Advance;
using PTrade.Tests.Infrastructure;
using PTrade.Tests.Login;
using PTrade.Tests.PTradeCore;
using Xunit;

namespace PTrade.Tests.StockAdvance
{
    /// <summary>
    /// The algo bar's service reads its strategy list from the system config, under the item that
    /// AlgoDataCenter reads the same settings by: each strategy once, the first entry winning.
    /// </summary>
    public class AlgoBarServiceTests
    {
        [Fact]
        public void TheStrategyListGivesEachStrategyOnceWithTheFlagsOfItsFirstEntry()
        {
            var list = CoreGlobal.Global.SystemConfig[ConfigKey.Algo_StrategyList];
            var saved = new List<ConfigItem>(list.Items);
            try
            {
                list.Items.Clear();
                list.Items.Add(Strategy("101", "7", "true", "false"));
                list.Items.Add(Strategy("101", "8", "false", "true"));
                list.Items.Add(Strategy("102", "7", "false", "true"));
                // The constructor binds the logged-in users first; the config read alone needs none.
                var service = (AlgoBarService)FormatterServices.GetUninitializedObject(typeof(AlgoBarService));

                CoreGlobal.Run(() => { service.InitAlgoConfigInfo(); return 0; });

                var strategies = service.AlgoConfigInfo.DayTradeStrategyDic;
                Assert.Equal(2, strategies.Count);
                Assert.Equal("7", strategies[101].AlogType);
                Assert.True(strategies[101].IsSingleton);
                Assert.False(strategies[101].IsAutoDrop);
                Assert.True(strategies[102].IsAutoDrop);
            }
            finally
            {
                list.Items.Clear();
                saved.ForEach(list.Items.Add);
            }
        }

        // The algo bar and the algo day trade start their group's service on the logged-in
        // securities user's trade API, the one the shipped settings choose (UFTApi).
        [Fact]
        public void TheAlgoBarStartsOnTheLoggedInUsersTradeApi()
        {
            var secu = LoginTests.LogIn();
            // A group other than the multi-account one (175) takes the single securities user.
            var service = TradeDataTests.Run(() => AlgoBarService.GetAlgoBarServiceInstance(1));
            Assert.Same(secu.Api, service.CurrApi);
        }

        private static ConfigItem Strategy(string id, string provider, string singleton, string autoDrop)
        {
            var item = new ConfigItem { Key = id };
            item.SetAttribute(ConfigKey.Algo_StrategyProviderId, provider);
            item.SetAttribute(ConfigKey.Algo_IsSingleton, singleton);
            item.SetAttribute(ConfigKey.Algo_IsAutoDrop, autoDrop);
            return item;
        }
    }
}
