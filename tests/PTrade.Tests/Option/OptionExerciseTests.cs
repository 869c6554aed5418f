using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Xunit;

namespace PTrade.Tests.Option
{
    // The subscription counter's exercise and covered screens (023's UST exercise and covered
    // queries, 028's USTCompany) send the exercise, the queries and the cancel through the option
    // user's trade API.
    public class OptionExerciseTests
    {
        /// <summary>A buy to open of rights of 10004001, filled at its last price, so that they may be exercised.</summary>
        internal static void Open(OptionUser option, int amount) => Assert.Equal(1, Infrastructure.TradeDataTests.Call(() => option.BatchEntrust(new[] { new OptionEntrustRequest(option)
        {
            ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', CoveredFlag = '0', EntrustAmount = amount, EntrustPrice = 0.12, EntrustProp = "0"
        } })).Response.SuccessNum);

        // Through the option account that LoginHelper.OptionLogin logs in, against the stand-in's
        // account 10003 (holder account A000010003): an exercise of rights bought is numbered and listed as
        // reported, freezing its rights out of the positions tab's available amount, and the query screen's cancel takes it back.
        [Fact]
        public void AnExerciseIsListedReportedAndItsCancelShowsInTheExerciseQuery()
        {
            var option = Login.LoginTests.OptionLogIn();
            Open(option, 2);
            OptionQryEntrustResponse Listed(string no) => Infrastructure.TradeDataTests.Run(() =>
                Infrastructure.TradeDataTests.Answer(option.Api.QueryUstExerciseEntrust(new OptionQryEntrustRequest(option))).Result.Single(e => e.EntrustNo == no));
            int Free() => Infrastructure.TradeDataTests.Run(() => ((Reply<OptionQryPositionResponse>)Infrastructure.TradeDataTests.Query(() => option.TradeData.QueryPositions()))
                .Result.Single(p => p.OptionCode == "10004001" && p.HoldType == '0').EnableAmount);
            int free = Free();

            var exercise = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(option.Api.UstExercise(new OptionEntrustRequest(option)
            {
                StockAccount = "A000010003", ExchangeType = "1", OptionCode = "10004001", EntrustBS = '1', EntrustOC = 'O', EntrustAmount = 2, EntrustPrice = 0.12
            })));
            Assert.False(exercise.HasError, exercise.ErrorInfo);
            var no = exercise.Response.EntrustNo;
            Assert.Equal(('2', 2), (Listed(no).EntrustStatus, Listed(no).EntrustAmount));
            Assert.Equal(free - 2, Free());

            var cancel = Infrastructure.TradeDataTests.Run(() => Infrastructure.TradeDataTests.Answer(option.Api.UstExerciseWithdraw(new OptionWithdrawRequest(option) { EntrustNo = no, ExchangeType = "1" })));

            Assert.False(cancel.HasError, cancel.ErrorInfo);
            Assert.Equal('6', Listed(no).EntrustStatus);
        }

        // The exercise screen's exercisable-units tab (OptionExerciseViewModel asks for OptionQryOptionOrderPlugin:
        // QueryOptionExerciseUnitViewModel) asks, for a right held, what may be exercised as the exercise panel asks it
        // (through HSCompany), and shows the right's exercise price: after a buy to open of 2, at least those 2.
        [Fact]
        public void TheExercisableUnitsTabGivesTheRightHeldAndItsExercisePrice()
        {
            Assert.Equal(new[] { "Bribebex.PTrade.Option.ViewModels.QueryOptionExerciseUnitViewModel" }, Menu.Exports.ByContract["OptionQryOptionOrderPlugin"]);
            var option = Login.LoginTests.OptionLogIn();
            Open(option, 2);
            var (strike, held) = Infrastructure.TradeDataTests.Run(() =>
            {
                // The rows that QueryPositions puts in the tab's Positions (a timed refresh that joins the query may empty those again).
                var position = ((Reply<OptionQryPositionResponse>)Infrastructure.TradeDataTests.Query(() => option.TradeData.QueryPositions())).Result.Single(p => p.OptionCode == "10004001" && p.HoldType == '0');
                var company = CompanyService.Instance.GetCompany(option);
                // The tab's request, and the exercise panel's order (its InitialValues and Entrust).
                int Exercisable() => ((Reply<OptionQryEnAmountResponse>)Infrastructure.TradeDataTests.Answer(company.QueryOptionEnableAmount(new OptionQryEnAmountRequest(option)
                {
                    ExchangeType = position.ExchangeType, OptionCode = position.OptionCode, EntrustPrice = company.GetExercisePrice(position), EntrustBS = '2', EntrustOC = 'X',
                    EntrustProp = Constant.DICT_ENTRUST_PROP_0, EnAmountType = '1'
                }))).Response.EnableAmount;
                return (position.ExercisePrice, Exercisable());
            });

            Assert.Equal(2.5, strike);
            Assert.True(held >= 2);
        }

        // The covered-lock query screen lists the option account's locks: a lock of the client's
        // cash account's 000001 (account 10001) for the option account comes back under its number
        // (and is unlocked again).
        [Fact]
        public void ACoveredLockIsListedInTheCoveredQuery()
        {
            var option = Login.LoginTests.OptionLogIn();
            var (locked, listed) = Infrastructure.TradeDataTests.Run(() =>
            {
                OptionCoveredTransRequest Lock(char direction) => new OptionCoveredTransRequest(option)
                {
                    FundAccount = "10001", FundAccountOpt = option.FundAccount, ExchangeType = "2", StockCode = "000001", EntrustAmount = 100, LockDirection = direction
                };
                var lockReply = Infrastructure.TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('1')));
                var query = Infrastructure.TradeDataTests.Answer(option.Api.QueryUstCoveredEntrust(new OptionQryEntrustRequest(option)));
                Assert.False(Infrastructure.TradeDataTests.Answer(option.Api.OptionCoveredTrans(Lock('2'))).HasError);
                return (lockReply, query);
            });

            Assert.False(locked.HasError, locked.ErrorInfo);
            Assert.Equal(100, listed.Result.Single(e => e.EntrustNo == locked.Response.EntrustNo).EntrustAmount);
        }
    }
}
