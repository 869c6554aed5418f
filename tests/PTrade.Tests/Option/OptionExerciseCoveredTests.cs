using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The exercise panel and the covered-lock panel of an option account on the default counter
    // (HSCompany): the exercise goes out as an option order with EntrustOC 'X' and the lock panel's
    // available amount comes from the covered query. Through the option account that
    // LoginHelper.OptionLogin logs in (10003), the client's cash account 10001 and the T2 stand-in.
    public class OptionExerciseCoveredTests
    {
        private static OptionEntrustRequest Exercise(OptionUser option, int amount) => new OptionEntrustRequest(option)
        {
            ExchangeType = "1", StockCode = "510050", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'X', EntrustAmount = amount, EntrustPrice = 2.5, EntrustProp = "0"
        };

        // Two exercises of rights bought are numbered and listed, reported, in the exercise query; one of amount 0 is refused.
        [Fact]
        public void ExercisesAreListedInTheExerciseQueryAndAnAmountOfZeroIsRefused()
        {
            var option = Login.LoginTests.OptionLogIn();
            OptionExerciseTests.Open(option, 5);
            var company = CompanyService.Instance.GetCompany(option);
            var (replies, zero, listed) = Infrastructure.TradeDataTests.Run(() => (
                new[] { 2, 3 }.Select(n => Infrastructure.TradeDataTests.Answer(company.OptionExerciseEntrust(Exercise(option, n)))).ToList(),
                Infrastructure.TradeDataTests.Answer(company.OptionExerciseEntrust(Exercise(option, 0))),
                Infrastructure.TradeDataTests.Answer(option.Api.QueryUstExerciseEntrust(new OptionQryEntrustRequest(option)))));

            Assert.All(replies, r => Assert.False(r.HasError, r.ErrorInfo));
            Assert.True(zero.HasError);
            Assert.False(listed.HasError, listed.ErrorInfo);
            // The order's answer carries its number with the exchange type after it.
            Assert.Equal(new[] { ('2', 2), ('2', 3) }, replies.Select(r => listed.Result.Single(e => e.EntrustNo == new string(r.Response.EntrustNo.TakeWhile(char.IsDigit).ToArray())))
                .Select(e => (e.EntrustStatus, e.EntrustAmount)));
        }

        // Two locks of 10001's 000001 for the option account: the lock panel's available amount (what
        // the stock account holds) falls by both, the unlock panel's (what is locked) rises by both,
        // as the covered query screen lists it.
        [Fact]
        public void TheCoveredQueryGivesTheLockAndUnlockPanelsTheirAvailableAmounts()
        {
            var option = Login.LoginTests.OptionLogIn();
            var company = CompanyService.Instance.GetCompany(option);
            OptionCoveredTransRequest Lock(char direction, int amount) => new OptionCoveredTransRequest(option)
            {
                FundAccount = "10001", FundAccountOpt = option.FundAccount, ExchangeType = "2", StockCode = "000001", EntrustAmount = amount, LockDirection = direction
            };
            int Available(char direction, string exchange = "2")
            {
                var reply = (Reply<OptionQryCoveredResponse>)Infrastructure.TradeDataTests.Answer(company.QueryOptionCoveredAmount(new OptionQryCoveredRequest(option)
                {
                    FundAccount = "10001", FundAccountOpt = option.FundAccount, ExchangeType = exchange, StockCode = "000001", LockDirection = direction
                }));
                Assert.False(reply.HasError, reply.ErrorInfo);
                return reply.Result.Sum(c => c.EnableAmount);
            }
            var (before, after) = Infrastructure.TradeDataTests.Run(() =>
            {
                var held = (Available('1'), Available('2'));
                Assert.All(new[] { Lock('1', 100), Lock('1', 200) }, l => Assert.False(Infrastructure.TradeDataTests.Answer(option.Api.OptionCoveredTrans(l)).HasError));
                var locked = (Available('1'), Available('2'));
                // The covered query screen asks every exchange ("0").
                Assert.Equal(locked.Item2, Available('2', "0"));
                Assert.False(Infrastructure.TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('2', 300))).HasError);
                return (held, locked);
            });

            Assert.Equal((before.Item1 - 300, before.Item2 + 300), after);
        }
    }
}
