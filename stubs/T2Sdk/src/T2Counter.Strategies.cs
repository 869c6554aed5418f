// Stand-in for the trading counter (see T2Counter.cs): the strategies it offers (the data file's
// [strategies]), which the day-trade strategy list (362500, T2Counter.Option.cs), the algo strategy
// list and the T+0 scheme dialog's strategy list answer, that dialog's stock pool, the strategy mall's
// list, and the day-trade screen's actions on a T+0 scheme's details (pause, build, withdraw), each
// read under the names PTradeApi sends it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A strategy the counter offers: its number, algo type, name, provider and strategy class.</summary>
    public sealed class T2Strategy
    {
        public int No, ProviderId, Class;
        public string AlgoType, Name, ProviderName;
    }

    /// <summary>A strategy of the strategy mall: its id, name, status, pay flag and mark strategy type ('1' a follow one, '0' an ordinary one).</summary>
    public sealed class T2MallStrategy
    {
        public string Id, Name, Status, PayFlag;
        public char Mark;
    }

    public sealed partial class T2Counter
    {
        /// <summary>The data file's section of the strategies the counter offers.</summary>
        private const string StrategySection = "strategies";

        /// <summary>The strategies of the data file, in its order.</summary>
        private readonly List<T2Strategy> strategies = new List<T2Strategy>();

        /// <summary>The strategy mall's strategies of the data file, in its order.</summary>
        private readonly List<T2MallStrategy> mallStrategies = new List<T2MallStrategy>();

        /// <summary>A line of [strategies]: "number = algo type, name, provider id, provider name, strategy class",
        /// or a mall strategy's "mall.id = name, status, pay flag, mark strategy type".</summary>
        private void Offer(string key, string value)
        {
            var parts = value.Split(',').Select(p => p.Trim()).ToArray();
            if (key.StartsWith("mall."))
            {
                mallStrategies.Add(new T2MallStrategy { Id = key.Substring(5), Name = parts[0], Status = parts[1], PayFlag = parts[2], Mark = parts[3].FirstOrDefault() });
                return;
            }
            strategies.Add(new T2Strategy
            {
                No = int.Parse(key, CultureInfo.InvariantCulture), AlgoType = parts[0], Name = parts[1], ProviderId = int.Parse(parts[2], CultureInfo.InvariantCulture),
                ProviderName = parts[3], Class = int.Parse(parts[4], CultureInfo.InvariantCulture)
            });
        }

        private void AddStrategyFunctions()
        {
            // QueryStrategyInfos (018's algo bar and algo data centre, the algo order panel): the
            // strategies offered, in one list under the scene code asked, each with its provider.
            functions[5180332] = r =>
            {
                Account(r.Str("fund_account"));
                var list = strategies.Select(s => new T2Row
                {
                    { "strategy_provider_id", s.ProviderId }, { "strategy_provider_name", s.ProviderName }, { "strategy_id", s.No }, { "strategy_name", s.Name }, { "algo_tca_strategy_class", s.Class }
                }).ToList();
                return new[] { new T2Row { { "algo_scene_code", r.Str("algo_scene_code") }, { "strategy_list", T2StandInServer.Pack(list) } } };
            };
            // QueryStrategyMallMenu (025's mall trade screen and purchases list, the mall screens; the
            // fund account stands under accno): the mall strategies of the mark strategy type asked, the
            // ordinary ones ('0') when none is. The subscribed ('1') and collected ('2') lists are empty:
            // the counter takes no subscription or favourite.
            functions[362621] = r =>
            {
                Account(r.Str("accno"));
                return mallStrategies.Where(m => r.Str("QueryFlag") != "1" && r.Str("QueryFlag") != "2" && m.Mark == (r.Char("MarkStrategyType") == '\0' ? '0' : r.Char("MarkStrategyType")))
                    .Select(m => new T2Row { { "StrategyID", m.Id }, { "StrategyName", m.Name }, { "StrategyStatus", m.Status }, { "StrategyPayFlag", m.PayFlag }, { "MarkStrategyType", m.Mark } });
            };
            // StrategySignalMngQry and StrategySignalStockQry (063's T+0 scheme dialog): the day-trade
            // strategies offered (algo type "1", the kind 018's day-trade screen asks for; the one
            // asked, when one is), paged by the position string, and a strategy's stock pool: the
            // stocks of the data file, of the code and exchange type asked.
            functions[362533] = r =>
            {
                Account(r.Str(F(1032)));
                return Page(strategies.Where(s => s.AlgoType == "1" && (r.Int(F(1664)) == 0 || s.No == r.Int(F(1664)))), r, F(3536), F(6116),
                    (s, position) => new T2Row { { F(1664), s.No }, { F(47444), s.Name }, { F(3536), position } });
            };
            functions[362534] = r =>
            {
                Account(r.Str(F(1032)));
                return codes.Values.Where(c => c.Kind == "codes" && Match(r.Str(F(1712)), c.Code) && Match(r.Str(F(1002)), c.ExchangeType))
                    .Select(c => new T2Row { { F(1712), c.Code }, { F(1736), c.Name }, { F(1002), c.ExchangeType } });
            };
            // StrategySchemeDetailPause, StrategySchemeDetailBuild and StrategySchemeDetailWithdraw
            // (018's day-trade strategy screen and its dialogs): a running detail ('1') pauses ('2'),
            // a created or paused one ('0', '2') runs, a running or paused one is withdrawn ('6');
            // a detail in another status, or of no scheme of the account, is refused. Each change is
            // pushed on the detail topic, as the scheme's own are.
            functions[362506] = r => new[] { new T2Row { { "serial_no", Detail(r.Str("FundAccount"), r.Str("SchemeDetailNo"), "1", '2') } } };
            functions[362553] = r =>
            {
                Detail(r.Str("FundAccount"), r.Str("SchemeDetailNo"), "02", '1');
                return new[] { new T2Row { { "FundAccount", r.Str("FundAccount") }, { "ErrorInfo", "" } } };
            };
            functions[362505] = r =>
            {
                Detail(r.Str("fund_account"), r.Str("scheme_detail_no"), "12", '6');
                return new T2Row[0];
            };
        }

        /// <summary>Moves a detail of the account's schemes from one of the statuses given to another, and pushes it; the number answers.</summary>
        private int Detail(string fundAccount, string detailNo, string from, char to)
        {
            var account = Account(fundAccount);
            var found = Details(fundAccount, "").FirstOrDefault(d => d.Value.No.ToString() == detailNo);
            var detail = found.Value ?? throw new T2Refusal(ErrorNoOrder, $"No scheme detail {detailNo} of account {account.FundAccount}.");
            if (from.IndexOf(detail.Status) < 0) throw new T2Refusal(ErrorNoOrder, $"The scheme detail {detailNo} is in status {detail.Status}.");
            detail.Status = to;
            PushDetail(account, found.Key, detail);
            return NextNo();
        }
    }
}
