// Stand-in for the trading counter (see T2Counter.cs): the strategies it offers (the data file's
// [strategies]), which the day-trade strategy list (362500, T2Counter.Option.cs), the algo strategy
// list and the T+0 scheme dialog's strategy list answer, that dialog's stock pool, the strategy mall's
// list, the day-trade screen's actions on a T+0 scheme's details (pause, build, withdraw), and the
// scheme screens' pause, resume, delete, modify (of one not started) and holdings check of a T+0 scheme, each read under the
// names PTradeApi sends it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A strategy the counter offers: its number, algo type, name, provider and strategy class, and its
    /// parameters (each its name, display name, control and default value).</summary>
    public sealed class T2Strategy
    {
        public int No, ProviderId, Class;
        public string AlgoType, Name, ProviderName;
        public readonly List<string[]> Parameters = new List<string[]>();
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
        /// a mall strategy's "mall.id = name, status, pay flag, mark strategy type", or a parameter of a strategy
        /// above it, "param.number.name = display name, control, default value".</summary>
        private void Offer(string key, string value)
        {
            var parts = value.Split(',').Select(p => p.Trim()).ToArray();
            if (key.StartsWith("param."))
            {
                var name = key.Split(new[] { '.' }, 3);
                strategies.First(s => s.No.ToString() == name[1]).Parameters.Add(new[] { name[2] }.Concat(parts).ToArray());
                return;
            }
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
            // QueryStrategyParameters (018's algo T0 bar order panel and algo scheme dialogs, on a strategy's
            // pick): the parameters of a strategy offered, in their order, each shown and edited, none offering
            // a choice or linking another; a strategy not offered is refused.
            functions[5180333] = r =>
            {
                Account(r.Str("fund_account"));
                var strategy = Strategy(r.Int("strategy_id")) ?? throw new T2Refusal(ErrorNoCode, $"The counter offers no strategy {r.Str("strategy_id")}.");
                var list = strategy.Parameters.Select((p, i) => new T2Row
                {
                    { "param_name", p[0] }, { "display_name", p[1] }, { "control_define", p[2] }, { "default_value", p[3] }, { "mandatory_flag", '1' }, { "visible_flag", '1' },
                    { "editor_flag", '1' }, { "display_order", (double)i }
                }).ToList();
                return new[] { new T2Row { { "strategy_param_list", T2StandInServer.Pack(list) } } };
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
            // StrategySchemePause, StrategySchemeBuild and StrategySchemeDelete (018's smart algo scheme list,
            // 063's scheme tab): a running T+0 scheme ('1') of the account pauses ('3'), a paused one runs
            // again, and a running (018's 终结) or paused one is deleted ('8'), each change pushed on the status
            // topic as a new scheme's is; a scheme in another status, or of no scheme of the account, is refused.
            functions[362535] = r => SchemeStatus(r, "1", '3');
            functions[362536] = r => SchemeStatus(r, "3", '1');
            functions[362537] = r => SchemeStatus(r, "13", '8');
            // StrategySchemeUpdate (063's scheme dialog on a scheme not started or failed to start, '0' or '4', as its
            // 设置 sends it): the scheme takes the name, valid date and total quota sent, and each stock of its list the
            // amount sent (one sent hidden, 'h', is hidden), a stock it lacks becoming a detail in the scheme's status
            // (its strategy places no order for it); answered with its details, as the scheme's entrust is. A stock of no
            // amount not hidden, or of a code the counter does not list, is refused before the scheme changes. One that failed
            // to start is then taken up again as a new one is (TakeUp): started, or kept failed to start.
            functions[362544] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var scheme = T0Scheme(account, r.Str("pt_scheme_no"), "04");
                var stocks = r.Rows("message_clob").ToList();
                if (stocks.Any(d => d.Char("scheme_detail_status") != 'h' && d.Int("report_amount") <= 0)) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The report amount of each stock must be positive.");
                stocks.ForEach(d => Listed(d.Str("scheme_code"), d.Str("exchange_type"), ""));
                scheme.Name = r.Str("pt_scheme_name");
                scheme.ValidDate = (int)r.Int("valid_date");
                scheme.TotalQuota = r.Number("total_quota");
                foreach (var stock in stocks)
                {
                    var detail = scheme.Details.FirstOrDefault(d => d.Code == stock.Str("scheme_code"));
                    if (detail == null) scheme.Details.Add(detail = new T2Order { No = NextNo(), Code = stock.Str("scheme_code"), ExchangeType = stock.Str("exchange_type"), Status = scheme.Status, Date = Today });
                    if (stock.Char("scheme_detail_status") == 'h') detail.Status = 'h';
                    else detail.Amount = stock.Int("report_amount");
                }
                if (scheme.Status == '4') TakeUp(account, scheme);
                var details = scheme.Details.Select(d => new T2Row { { "scheme_code", d.Code }, { "exchange_type", d.ExchangeType }, { "pt_scheme_detail_no", d.No.ToString() }, { "scheme_detail_status", d.Status } });
                return new[] { new T2Row { { "message_clob", T2StandInServer.Pack(details.ToList()) } } };
            };
            // StrategyStockCheck (063's holdings check): each running or paused detail of the account's schemes
            // not deleted whose code the account holds fewer shares of than the detail reports.
            functions[362547] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return account.Schemes.Where(s => s.Status != '8').SelectMany(s => s.Details.Where(d => "12".IndexOf(d.Status) >= 0
                    && (account.Holdings.TryGetValue(d.Code, out var held) ? held.Amount : 0) < d.Amount).Select(d => new T2Row
                {
                    { "pt_scheme_no", s.No }, { "scheme_code", d.Code }, { "pt_strategy_name", Strategy(s.StrategyNo)?.Name ?? "" }
                })).ToList();
            };
        }

        /// <summary>A T+0 scheme of the account in one of the statuses given; refused otherwise.</summary>
        private static T2Scheme T0Scheme(T2Account account, string no, string statuses)
        {
            var scheme = account.Schemes.FirstOrDefault(s => s.No == no) ?? throw new T2Refusal(ErrorNoOrder, $"No scheme {no} of account {account.FundAccount}.");
            if (statuses.IndexOf(scheme.Status) < 0) throw new T2Refusal(ErrorNoOrder, $"The scheme {no} is in status {scheme.Status}.");
            return scheme;
        }

        /// <summary>Moves the T+0 scheme a request names from one of the statuses given to another, and pushes it; a serial number answers.</summary>
        private IEnumerable<T2Row> SchemeStatus(T2Request r, string from, char to)
        {
            var account = Account(r.Str("fund_account", "FundAccount"));
            var scheme = T0Scheme(account, r.Str("scheme_no", "SchemeNo"), from);
            scheme.Status = to;
            PushStatus(account, scheme);
            return new[] { new T2Row { { "serial_no", NextNo() } } };
        }

        /// <summary>T0TradeService.HandleStrategySchemeStatusReturn: a scheme's status, pushed on the status topic.</summary>
        private void PushStatus(T2Account account, T2Scheme scheme) => Push(SchemeStatusTopic, account, new T2Row
        {
            { "fund_account", account.FundAccount }, { "scheme_no", scheme.No }, { "strategy_no", scheme.StrategyNo }, { "scheme_status", scheme.Status }
        });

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
