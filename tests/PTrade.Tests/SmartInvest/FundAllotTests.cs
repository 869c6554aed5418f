using System;
using Bribebex.PTrade.SmartInvest;
using Xunit;

namespace PTrade.Tests.SmartInvest
{
    /// <summary>
    /// A strategy's fund allotment (收益目标分配) as it goes to the smart-invest server when the
    /// strategy is saved: each share under the server's name, an unset one as the default value.
    /// </summary>
    [Collection("SmartInvest")]
    public class FundAllotTests : IDisposable
    {
        private readonly SmartInvestListener server = new SmartInvestListener();

        public void Dispose()
        {
            server.Dispose();
        }

        private static StrategyFactorDetailInfo Strategy(decimal fundRatio, decimal perShare, decimal maxPosition)
        {
            var info = new StrategyFactorDetailInfo { factor_name = "低估值" };
            info.model_id_list.Add("3");
            info.model_id_list.Add("7");
            info.entrust.capital_use_ratio = fundRatio;
            info.entrust.capital_of_per_share = perShare;
            info.entrust.max_position = maxPosition;
            info.entrust.hold_days = AIRobotStatic.default_value_decimal;
            return info;
        }

        [Fact]
        public void TheAllotmentGoesOutWithTheStrategyAndItsIdComesBack()
        {
            AIRobotStatic.USER_ID = "tester";

            var ret = AIRobotStatic.Api.SaveFactorInfo(Strategy(30m, 20000m, 5m));

            Assert.Equal(0, ret.ErrorNo);
            Assert.Equal("f30", ret.Result.factor_id);
            var form = server.LastForm;
            Assert.Equal("3;7", form["model_id_list"]);
            Assert.Equal("30", form["fund_ratio"]);
            Assert.Equal("20000", form["fund_share"]);
            Assert.Equal("5", form["entr_max_lmt"]);
            Assert.Equal(AIRobotStatic.default_value_decimal.ToString(), form["entr_h_day"]);
        }

        [Fact]
        public void ARefusedSaveComesBackAsTheServersError()
        {
            AIRobotStatic.USER_ID = "nobody";

            var ret = AIRobotStatic.Api.SaveFactorInfo(Strategy(50m, 10000m, 3m));

            Assert.Equal(-10, ret.ErrorNo);
            Assert.Equal("用户未登录", ret.ErrorInfo);
            Assert.Null(ret.Result);
        }
    }
}
