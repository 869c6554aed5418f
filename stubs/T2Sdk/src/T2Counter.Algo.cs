// Stand-in for the trading counter (see T2Counter.cs): the algo schemes of PTradeApi's algo functions
// (018's algo tools, their scheme lists and group services). The scheme order numbers and keeps a
// scheme with its parameters and a detail per stock; the scheme list (with the strategy's provider and
// the parameters), the detail list, the entrust list (a detail's algo order) and the history lists (the
// schemes made within the dates asked) answer the kept schemes; it fills no detail, so it keeps no algo
// deal; the force cancel, the stop, the pause and recover, and the detail and entrust cancels change a
// kept scheme's or detail's status; the modify dialogs' send gives a running one the stocks and parameters it sends. One of a scheme
// or detail it does not keep, or one its status forbids, is refused. The statuses are the codes the scheme lists
// read: a scheme runs ('1'), is force-cancelled ('4') or stopped ('5'), both of them ended, and is
// paused by its pause flag ('1', else '0'); a detail runs ('1') or is cancelled ('6'), its algo order
// then reported ('2') or cancelled ('5'), the codes the entrust lists read. Fields are read and
// answered under the names PTradeApi sends and reads them by.
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    /// <summary>An algo scheme: its account, strategy and its parameters, status, pause flag, a detail per stock and how often it was modified.</summary>
    public sealed class T2AlgoScheme
    {
        public long No, UpdateItemId;
        public string FundAccount, Params;
        public char AssetProp, Status = '1', StopFlag = '0';
        public int StrategyId, Date, Time;
        public readonly List<T2AlgoDetail> Details = new List<T2AlgoDetail>();
    }

    /// <summary>A stock of an algo scheme, numbered by its code (the scheme order's answer names it so),
    /// and its algo order's number.</summary>
    public sealed class T2AlgoDetail
    {
        public int No;
        public string Code, MarketNo, Direction;
        public double Amount, Price;
        public char Status = '1';
    }

    public sealed partial class T2Counter
    {
        /// <summary>The algo schemes that 5180999 numbered.</summary>
        private readonly Dictionary<long, T2AlgoScheme> algoSchemes = new Dictionary<long, T2AlgoScheme>();

        private void AddAlgoFunctions()
        {
            // SchemeOrder and SchemeOrderAsync (018's algo schemes and the algo bar's per-stock
            // orders): a scheme numbered with a detail per stock, whose codes come back under the
            // names each reader takes.
            functions[5180999] = r =>
            {
                var account = Account(r.Str("1032"));
                var stocks = r.Rows("50988").ToList();
                if (stocks.Count == 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The scheme names no stock.");
                var scheme = new T2AlgoScheme { No = NextNo(), FundAccount = account.FundAccount, AssetProp = r.Char("2732"), StrategyId = (int)r.Int("2558"), Params = r.Str("48504"), Date = Today, Time = Now };
                scheme.Details.AddRange(stocks.Select(AlgoDetail));
                algoSchemes[scheme.No] = scheme;
                var details = T2StandInServer.Pack(scheme.Details.Select(d => new T2Row { { "n_scheme_no", scheme.No }, { "scheme_details_no", d.Code } }).ToList());
                var codes = T2StandInServer.Pack(scheme.Details.Select(d => new T2Row { { "batch_stock_code", d.Code } }).ToList());
                return new[] { new T2Row { { "2370", scheme.No }, { "2532", Today }, { "4280", Now }, { "4490", details },
                    { "scheme_code", scheme.No }, { "create_date", Today }, { "create_time", Now }, { "stock_code_xml", codes } } };
            };
            // QuerySchemeInfos (the tools' scheme lists): the account's schemes, one page. Its values
            // stand each under the field declared before it: the fund account under request_num, the
            // scheme asked (none: all) under customer_type.
            functions[5180020] = r =>
            {
                var account = Account(r.Str("request_num"));
                long only = r.Int("customer_type");
                return AlgoSchemes(account).Where(s => only == 0 || s.No == only).Select(s => new T2Row
                {
                    { "生效批号", s.No }, { "源申请批号", s.No }, { "策略代码", s.StrategyId }, { "策略名称", StrategyName(s) },
                    { "委托日期", s.Date }, { "委托时间", s.Time }, { "方案状态", s.Status }, { "异常方案标志", '0' }, { "方案暂停标志", s.StopFlag },
                    { "方案总金额", s.Details.Sum(d => d.Amount * d.Price) }, { "已执行方案总金额", 0.0 }, { "策略提供方", Strategy(s.StrategyId)?.ProviderId ?? 0 }, { "方案参数", s.Params },
                    { "更新项编号", s.UpdateItemId }, { "定位串", "" }
                }).ToList();
            };
            // QuerySchemeInsInfos (the scheme lists' details, the algo bar's holdings and schedule):
            // a row per stock of the account's schemes (of the one asked), paged by position_str.
            functions[5180030] = r =>
            {
                var account = Account(r.Str("fund_account"));
                long only = r.Int("scheme_code");
                var details = AlgoSchemes(account).Where(s => only == 0 || s.No == only).SelectMany(s => s.Details.Select(d => new { s, d }));
                return Page(details, r, "position_str", "request_num", (x, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "asset_prop", x.s.AssetProp }, { "strategy_id", x.s.StrategyId }, { "scheme_ins_code", x.d.Code },
                    { "algo_status", x.d.Status }, { "market_no", x.d.MarketNo }, { "report_code", x.d.Code }, { "stock_name", Code(x.d.Code).Name },
                    { "entrust_direction", x.d.Direction }, { "ins_amount", x.d.Amount }, { "ins_price", x.d.Price }, { "scheme_code", x.s.No }, { "origin_no", x.s.No },
                    { "position_str", position }
                });
            };
            // SchemeForceCancel (the scheme lists' force cancel, the basket's cancels): each scheme
            // listed under 51018 that runs is cancelled; each comes back with its own error.
            functions[5180014] = r =>
            {
                var account = Account(r.Str("1032"));
                var rows = r.Rows("51018").Select(s =>
                {
                    string no = s.Str("SchemeBatchNo");
                    try
                    {
                        End(AlgoScheme(account, no, "1"), '4');
                        return new T2Row { { "838", 0 }, { "858", "" }, { "2370", no } };
                    }
                    catch (T2Refusal refusal)
                    {
                        return new T2Row { { "838", refusal.ErrorNo }, { "858", refusal.Message }, { "2370", no } };
                    }
                }).ToList();
                if (rows.Count == 0) throw new T2Refusal(ErrorNoOrder, "The force cancel names no scheme.");
                return new[] { new T2Row { { "51046", T2StandInServer.Pack(rows) } } };
            };
            // SchemeTerminate (the scheme list's stop): a running scheme of the account is stopped.
            functions[404230] = r =>
            {
                End(AlgoScheme(Account(r.Str("1032")), r.Str("2498"), "1"), '5');
                return new[] { new T2Row { { "838", 0 }, { "858", "" } } };
            };
            // SchemeRecoverOrPause: the running schemes listed under SchemeId are paused (Status '2',
            // as the screens' operate type) or paused ones recovered ('1'); the answer stands under
            // the names its reader takes.
            functions[5181237] = r =>
            {
                char status = r.Char("Status");
                var schemes = r.Rows("SchemeId").Select(e => AlgoScheme(null, e.Str("SchemeBatchNo"), "1")).ToList();
                if (status != '1' && status != '2' || schemes.Count == 0) throw new T2Refusal(ErrorNoOrder, $"No pause or recover: status {status}, {schemes.Count} schemes.");
                char from = status == '2' ? '0' : '1';
                var wrong = schemes.FirstOrDefault(s => s.StopFlag != from);
                if (wrong != null) throw new T2Refusal(ErrorNoOrder, $"The algo scheme {wrong.No} is {(from == '0' ? "already paused" : "not paused")}.");
                schemes.ForEach(s => s.StopFlag = status == '2' ? '1' : '0');
                return schemes.Select(s => new T2Row { { "CrossMarketStran", s.No }, { "StockAccount", r.Int("AlgoOrdid") }, { "TimeLimitIns", status - '0' }, { "VarifyCode", Now }, { "RetCode", 0 }, { "RetMsg", "" } }).ToList();
            };
            // SchemeUpdate (the algo scheme modify dialogs' send): a running scheme named under SchemeId takes the
            // parameters and the stocks (its whole list, each a new detail) sent as the scheme order sends them,
            // and counts the update; answered under the names its reader takes.
            functions[5180997] = r =>
            {
                var scheme = AlgoScheme(null, r.Str("SchemeId"), "1");
                var stocks = r.Rows("50988").ToList();
                if (stocks.Count > 0)
                {
                    scheme.Details.Clear();
                    scheme.Details.AddRange(stocks.Select(AlgoDetail));
                }
                scheme.Params = r.Str("48504");
                scheme.UpdateItemId++;
                return new[] { new T2Row { { "CrossMarketStran", scheme.No }, { "StockAccount", r.Int("AlgoOrdid") }, { "RetCode", 0 }, { "RetMsg", "" } } };
            };
            // SchemeDetailCancel and SchemeDetailCancelH5 (018's scheme detail screens): the running
            // details listed of a kept scheme are cancelled.
            functions[5180996] = DetailCancel;
            functions[5180998] = DetailCancel;
            // QueryAlgoEntrusts (the scheme entrust lists): a detail's algo order per stock of the
            // account's schemes (of the scheme, stock, market and order asked), paged by entrust_position;
            // it names its detail as the withdraw takes it (scheme_id, scheme_ins_serial_no).
            functions[402052] = r =>
            {
                var entrusts = AlgoSchemes(Account(r.Str("fund_account"))).Where(s => Match(r.Str("scheme_code"), s.No.ToString())).SelectMany(s => s.Details.Select(d => new { s, d }))
                    .Where(x => Match(r.Str("stock_code"), x.d.Code) && Match(r.Str("market_no"), x.d.MarketNo) && Match(r.Str("entrust_no"), x.d.No.ToString()));
                return Page(entrusts, r, "entrust_position", "request_num", (x, position) => new T2Row
                {
                    { "entrust_no", x.d.No }, { "entrust_no_s", x.d.No }, { "market_no", x.d.MarketNo }, { "stock_code", x.d.Code }, { "stock_name", Code(x.d.Code).Name },
                    { "entrust_status", x.d.Status == '1' ? '2' : '5' }, { "entrust_price", x.d.Price }, { "entrust_direction", x.d.Direction }, { "entrust_date", x.s.Date },
                    { "entrust_time", x.s.Time }, { "entrust_amount", x.d.Amount }, { "withdraw_amount", x.d.Status == '1' ? 0 : x.d.Amount }, { "scheme_code", x.s.No },
                    { "strategy_id", x.s.StrategyId }, { "strategy_name", StrategyName(x.s) }, { "scheme_id", x.s.No }, { "scheme_ins_serial_no", x.d.Code }, { "algo_ordid", x.d.No },
                    { "entrust_position", position }
                });
            };
            // QueryAlgoDeals (the scheme deal lists): the account's algo deals, of which it keeps none.
            functions[402053] = r => NoneOf(r.Str("1032"));
            // QueryHisSchemeInfos (the algo tools' history): the account's schemes (the one asked)
            // made within the dates asked, paged by position_str.
            functions[5180025] = r => Page(HisSchemes(r), r, "position_str", "query_request_num", (s, position) => new T2Row
            {
                { "reply_scheme_code", s.No }, { "reply_long_range", s.StrategyId }, { "reply_scheme_name", StrategyName(s) }, { "reply_create_date", s.Date },
                { "create_time", s.Time }, { "replyschemestatus", s.Status }, { "reply_business_date", s.Date }, { "position_str", position }
            });
            // QueryHisSchemeDetailInfos (the history's details): a row per stock (the one asked) of those
            // schemes, paged by position_str.
            functions[5180026] = r => Page(HisSchemes(r).SelectMany(s => s.Details.Where(d => Match(r.Str("scheme_ins_code"), d.Code)).Select(d => new { s, d })), r, "position_str", "query_num",
                (x, position) => new T2Row
                {
                    { "strategy_id", x.s.StrategyId }, { "strategy_name", StrategyName(x.s) }, { "scheme_ins_code", x.d.Code }, { "algo_status", x.d.Status },
                    { "market_no", x.d.MarketNo }, { "report_code", x.d.Code }, { "stock_name", Code(x.d.Code).Name }, { "entrust_direction", x.d.Direction },
                    { "ins_amount", x.d.Amount }, { "entrust_amount", x.d.Amount }, { "scheme_code", x.s.No }, { "create_date", x.s.Date }, { "business_date", x.s.Date },
                    { "position_str", position }
                });
            // AlgoEntrustWithdraw (the scheme entrust lists' withdraw): each entry names a running
            // detail of a kept scheme (SchemeInsSerialNo, its code), all of which are cancelled. The
            // strategy front id query of the same number (no entries) is no function it answers.
            functions[5180993] = r =>
            {
                var entries = r.Rows("SchemeInfoItem").ToList();
                if (entries.Count == 0) throw new T2Refusal(T2StandInServer.ErrorNoFunction, "The counter keeps no strategy front id.");
                var found = entries.Select(e => new { e, d = RunningDetail(AlgoScheme(null, e.Str("SchemeId"), "1"), e.Str("SchemeInsSerialNo")) }).ToList();
                found.ForEach(x => x.d.Status = '6');
                return found.Select(x => new T2Row
                {
                    { "SchemeId", x.e.Int("SchemeId") }, { "SchemeInsSerialNo", x.e.Int("SchemeInsSerialNo") }, { "AlgoOrdid", x.e.Int("AlgoOrdid") },
                    { "OriginAlgoOrdid", x.e.Int("OriginAlgoOrdid") }, { "ReportCode", x.d.Code }, { "RetMessage", "" }
                }).ToList();
            };
        }

        /// <summary>A running detail of a stock as the scheme order and the modify send it, numbered.</summary>
        private T2AlgoDetail AlgoDetail(T2Request s) => new T2AlgoDetail
        {
            No = NextNo(), Code = s.Str("report_code"), MarketNo = s.Str("market_no"), Direction = s.Str("entrust_direction"), Amount = s.Number("entrust_amount"), Price = s.Number("entrust_price")
        };

        private IEnumerable<T2AlgoScheme> AlgoSchemes(T2Account account) => algoSchemes.Values.Where(s => s.FundAccount == account.FundAccount);

        /// <summary>The schemes a history query asks for: the account's (the one asked) made within its dates.</summary>
        private IEnumerable<T2AlgoScheme> HisSchemes(T2Request r) => AlgoSchemes(Account(r.Str("fund_account")))
            .Where(s => Match(r.Str("scheme_code"), s.No.ToString()) && Between(s.Date, r.Int("begin_date"), r.Int("end_date")));

        /// <summary>The strategy the counter offers under a number; none when it offers none.</summary>
        private T2Strategy Strategy(long no) => strategies.FirstOrDefault(t => t.No == no);

        private string StrategyName(T2AlgoScheme scheme) => Strategy(scheme.StrategyId)?.Name ?? "";

        /// <summary>A kept scheme (of the account, when one is named) in one of the statuses given; refused otherwise.</summary>
        private T2AlgoScheme AlgoScheme(T2Account account, string no, string statuses)
        {
            long.TryParse(no, out var number);
            if (!algoSchemes.TryGetValue(number, out var scheme) || account != null && scheme.FundAccount != account.FundAccount)
            {
                throw new T2Refusal(ErrorNoOrder, $"No algo scheme {no}.");
            }
            if (statuses.IndexOf(scheme.Status) < 0) throw new T2Refusal(ErrorNoOrder, $"The algo scheme {no} is in status {scheme.Status}.");
            return scheme;
        }

        /// <summary>A running detail of a scheme, named by its number (its code); refused otherwise.</summary>
        private static T2AlgoDetail RunningDetail(T2AlgoScheme scheme, string no) =>
            scheme.Details.FirstOrDefault(d => d.Status == '1' && long.TryParse(d.Code, out var code) && long.TryParse(no, out var asked) && code == asked)
            ?? throw new T2Refusal(ErrorNoOrder, $"No running detail {no} of algo scheme {scheme.No}.");

        /// <summary>Ends a scheme in a status, cancelling its running details.</summary>
        private static void End(T2AlgoScheme scheme, char status)
        {
            scheme.Status = status;
            scheme.Details.Where(d => d.Status == '1').ToList().ForEach(d => d.Status = '6');
        }

        /// <summary>A detail cancel: the listed details, all running, are cancelled, each answered. A row
        /// names its detail by SchemeBatchNo (of the scheme SchemeId), or its scheme so and its StockCode.</summary>
        private IEnumerable<T2Row> DetailCancel(T2Request r)
        {
            var entries = r.Rows("SchemeDetailCancelItem").ToList();
            var found = entries.Select(e => new { e, d = e.Str("StockCode") == "" ? RunningDetail(AlgoScheme(null, r.Str("SchemeId"), "1"), e.Str("SchemeBatchNo"))
                : RunningDetail(AlgoScheme(null, e.Str("SchemeBatchNo"), "1"), e.Str("StockCode")) }).ToList();
            found.ForEach(x => x.d.Status = '6');
            return found.Select(x => new T2Row
            {
                { "SchemeBatchNo", x.e.Int("SchemeBatchNo") }, { "StockCode", x.d.Code }, { "MarketNo", x.e.Char("MarketNo") }, { "CancelStatus", x.d.Status.ToString() }, { "RetCode", 0 }, { "RetMsg", "" }
            }).ToList();
        }
    }
}
