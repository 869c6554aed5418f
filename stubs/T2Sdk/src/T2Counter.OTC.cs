// Stand-in for the trading counter (see T2Counter.cs): the OTC fund functions of 022's screens beside
// the order panel (OTCApi, and the client rights and dictionary that the securities API sends for
// them): the fund companies and products of the data file's [otc] section, the client's rights and
// OTC accounts, the conversion relations between the products, the agency's operators, their password
// resets and their stations, the direct orders that the operators enter, audit and execute, and the
// dividend ways. Each is read and answered under the names its API method uses: plain, PascalCase,
// Chinese, or the hidden lookup of the OTC API's field enumeration (A).
using System;
using System.Collections.Generic;
using System.Linq;

namespace T2Sdk
{
    public sealed partial class T2Counter
    {
        /// <summary>The fund companies of the data file's [otc] section (ta.no = name), by number.</summary>
        private readonly Dictionary<string, string> fundCompanies = new Dictionary<string, string>();
        /// <summary>The client rights of each fund account (the letters 362971 added).</summary>
        private readonly Dictionary<string, string> clientRights = new Dictionary<string, string>();
        /// <summary>The dividend way set for a product of a fund account.</summary>
        private readonly Dictionary<(string FundAccount, string Prod), char> dividendWays = new Dictionary<(string, string), char>();
        private readonly List<OTCOperator> operators = new List<OTCOperator>();
        private readonly List<OTCDirect> directs = new List<OTCDirect>();

        /// <summary>An operator of an agency's fund account: its number, name, password, kind, status ('0' normal, '1' frozen) and the
        /// stations bound to it.</summary>
        private sealed class OTCOperator
        {
            public string FundAccount, No, Name, Password;
            public char Kind, Status = '0';
            public List<(string Nick, string Ip, string Station, int Date)> Stations = new List<(string, string, string, int)>();
        }

        /// <summary>A direct order an operator entered: '0' waiting for its audit, '1' withdrawn, '2' refused, '3' passed (the one the
        /// direct list's execute takes, OTCApi's CanExcute), '4' executed.</summary>
        private sealed class OTCDirect
        {
            public string FundAccount, OperatorNo, BusiType, ProdtaNo, ProdCode, SwitchProdtaNo, SwitchProdCode, AllotNo = "", Auditor = "", Remark = "";
            public int Date, No, Time, AuditDate, AuditTime;
            public double Balance;
            public long Amount;
            public char Status = '0', DividendWay;
        }

        /// <summary>The name under which the OTC API reads a field of its field enumeration (TradeApiField), asked of its hidden lookup at run time.</summary>
        private static string A(string field) => F((int)Enum.Parse(Type.GetType("Bribebex.TradeApi.TradeApiField, Bribebex.TradeApi", true), field));

        /// <summary>The dividend way of a product of a fund account ('\0' before one is set).</summary>
        private char DividendWay(string fundAccount, string prod) => dividendWays.TryGetValue((fundAccount, prod), out var way) ? way : '\0';

        /// <summary>The OTC funds of the data file, of a fund company and code when they are named.</summary>
        private IEnumerable<T2Code> OTCProducts(string prodtaNo, string prodCode) => codes.Values.Where(c => c.Kind == "otc" && Match(prodtaNo, c.ExchangeType) && Match(prodCode, c.Code));

        /// <summary>An operator of the account by its number and password, not frozen; another is refused.</summary>
        private OTCOperator Operator(string fundAccount, string no, string password) =>
            OperatorsOf(fundAccount).FirstOrDefault(o => o.No == no && o.Password == password && o.Status == '0')
            ?? throw new T2Refusal(ErrorLogin, $"No operator {no} of account {fundAccount} with that password, or it is frozen.");

        /// <summary>A direct order of the account by its date and number, in a status that allows the action; another is refused.</summary>
        private OTCDirect Direct(string fundAccount, long date, long no, char status)
        {
            var account = Account(fundAccount).FundAccount;
            var direct = directs.FirstOrDefault(d => d.FundAccount == account && d.No == no && (date == 0 || d.Date == date))
                ?? throw new T2Refusal(ErrorNoOrder, $"No direct order {no} of account {account}.");
            if (direct.Status != status) throw new T2Refusal(ErrorNoOrder, $"The direct order {no} is in status {direct.Status}.");
            return direct;
        }

        private void AddOTCFunctions()
        {
            // OTCApi.QueryExtProdProdArg (OTCFundViewModel as it opens; the fund company converter):
            // the fund companies, paged.
            functions[362963] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(fundCompanies.Where(t => Match(r.Str("prodta_no"), t.Key)), r, "position_str", "query_request_num", (t, position) => new T2Row
                {
                    { "prodta_no", t.Key }, { "prod_type", '0' }, { "ta_name", t.Value }, { "ta_shortname", t.Value }, { "ta_status", '0' }, { "init_date", Today }, { "position_str", position }
                });
            };
            // The client rights query and add (OTCFundViewModel's client rights, OTCFundService before an
            // account is opened), the account under zjzh: the letters of the rights held; an add keeps
            // those it names (none is refused).
            functions[362970] = r => new[] { new T2Row { { "khqx", clientRights.TryGetValue(Account(r.Str("zjzh")).FundAccount, out var rights) ? rights : "" } } };
            functions[362971] = r =>
            {
                var account = Account(r.Str("zjzh")).FundAccount;
                if (r.Str("khqx") == "") throw new T2Refusal(ErrorNoOrder, "The request names no right.");
                clientRights.TryGetValue(account, out var rights);
                clientRights[account] = string.Concat((rights ?? "") + string.Concat(r.Str("khqx").Where(c => !(rights ?? "").Contains(c))));
                return new T2Row[0];
            };
            // The agency's operators (OperatorMngViewModel, OTCApi.QueryOTCOperator; OperatorQryAsync under
            // other names), and the add, change and delete of its dialogs: an operator needs a name and a
            // password and is numbered. 362964 is also the bond platform's order list (T2Counter.Bond.cs), which
            // names its account under i_fund_acc.
            Shared(362964, r => r.Str("i_fund_acc") == "", r => OperatorsOf(r.Str("fund_account")).Select(o => new T2Row
            {
                { "init_date", Today }, { "operator_code", o.No }, { "operator_name", o.Name }, { "otc_op_type", o.Kind }, { "operator_status", o.Status }
            }));
            functions[362624] = r => OperatorsOf(r.Str("fund_account")).Select(o => new T2Row
            {
                { "operator_no", o.No }, { "operator_name", o.Name }, { "operator_kind", o.Kind }, { "oper_status", o.Status }
            });
            functions[362625] = r =>
            {
                if (r.Str("operator_name") == "" || r.Str("oper_password") == "") throw new T2Refusal(ErrorNoAccount, "An operator needs a name and a password.");
                var added = new OTCOperator { FundAccount = Account(r.Str("fund_account")).FundAccount, No = NextNo().ToString(), Name = r.Str("operator_name"), Password = r.Str("oper_password"), Kind = r.Char("operator_kind") };
                operators.Add(added);
                return new[] { new T2Row { { "operator_no", added.No } } };
            };
            functions[362626] = r =>
            {
                OperatorOf(r).Name = r.Str("operator_name");
                return new T2Row[0];
            };
            functions[362627] = r =>
            {
                operators.Remove(OperatorOf(r));
                return new T2Row[0];
            };
            // OTCApi.FreezeOTCOperator and UnfreezeOTCOperator (OperatorStatusSetViewModel, the operator under
            // opt_code): a normal operator is frozen, a frozen one unfrozen; a frozen one logs in and acts no more.
            functions[362639] = r => SetOperatorStatus(r, '0', '1');
            functions[362640] = r => SetOperatorStatus(r, '1', '0');
            // OTCApi.ResetOTCOperatorPwd (OperatorSetViewModel's password reset, the operator under operator_no): the
            // operator takes the password sent at its next login; an empty one is refused. 362638 is also PTradeApi's
            // buyable amount (T2Counter.NewShares.cs), which names no operator.
            Shared(362638, r => r.Str("operator_no") != "", r =>
            {
                if (r.Str("op_password") == "") throw new T2Refusal(ErrorNoAccount, "An operator needs a password.");
                OperatorOf(r).Password = r.Str("op_password");
                return new T2Row[0];
            });
            // OTCApi.QueryOTCOperatorStation and SetOTCOperatorStation (OperatorStationConfigViewModel): the
            // stations bound to an operator, which a set replaces with the list it sends.
            functions[362628] = r => Page(OperatorOf(r).Stations, r, "position_str", "query_request_num", (s, position) => new T2Row
            {
                { "nick_name", s.Nick }, { "auth_bind_station", s.Station }, { "pt_auth_bind_ip_address", s.Ip }, { "bind_date", s.Date }, { "position_str", position }
            });
            functions[362629] = r =>
            {
                OperatorOf(r).Stations = r.Rows("station_info").Select(s => (s.Str("nick_name"), s.Str("pt_auth_bind_ip_address"), s.Str("auth_bind_station"), Today)).ToList();
                return new T2Row[0];
            };
            // OTCApi.OTCOperatorLogin (the login panel's operator login): the agency's fund account and
            // password that the program then logs in, and the operator's kind and name.
            functions[362630] = r =>
            {
                var found = operators.FirstOrDefault(o => o.No == r.Str("operator_no") && o.Password == r.Str("op_password"))
                    ?? throw new T2Refusal(ErrorLogin, "The operator number or the password is wrong.");
                if (found.Status != '0') throw new T2Refusal(ErrorLogin, $"The operator {found.No} is frozen.");
                var account = Account(found.FundAccount);
                return new[] { new T2Row { { "fund_account", account.FundAccount }, { "password", account.Password }, { "operator_kind", found.Kind }, { "operator_name", found.Name } } };
            };
            // OTCApi.OTCOperatorModPwd (the password page in OTC direct mode): the operator of the agency's
            // account, checked against the old password sent, takes the new one at its next login.
            functions[362631] = r =>
            {
                Operator(r.Str("FundAccount"), r.Str("OperatorNo"), r.Str("OpPassword")).Password = r.Str("NewPassword");
                return new T2Row[0];
            };
            // OTCApi.QuerySecumAcct (QueryOTCAccountViewModel, and the order panel before a subscription):
            // the OTC account a cash account holds at each fund company, paged.
            functions[362947] = r =>
            {
                var account = Account(r.Str("fund_account"));
                return Page(account.Kind == "cash" ? fundCompanies.Keys.ToList() : new List<string>(), r, "position_str", "query_request_num", (ta, position) => new T2Row
                {
                    { "fund_account", account.FundAccount }, { "branch_no", account.BranchNo }, { "asset_no", ta + account.FundAccount }, { "open_brh_name", fundCompanies[ta] },
                    { "enable_balance", EnableBalance(account).ToString("0.00") }, { "position_str", position }
                });
            };
            // OTCApi.QuerySecumProCode (QueryOTCProdCodeViewModel, the order panel's code): the OTC funds,
            // of a fund company and code when they are named, paged; the control string that the panel's risk
            // check reads (45 flags at least) sets none, so no fund asks for documents before an order.
            functions[362938] = r =>
            {
                Account(r.Str("fund_account"));
                return Page(OTCProducts(r.Str("prodta_no"), r.Str("prod_code")), r, "position_str", "query_request_num", (c, position) => new T2Row
                {
                    { "prodta_no", c.ExchangeType }, { "prod_code", c.Code }, { "prod_name", c.Name }, { "prod_type", '0' }, { "prodcompany_name", fundCompanies.TryGetValue(c.ExchangeType, out var ta) ? ta : c.ExchangeType },
                    { "prod_status", '0' }, { "prodrisk_level", 1 }, { "issue_price", 1d }, { "nav", c.LastPrice }, { "nav_date", Today }, { "min_share", 1d }, { "prodcode_ctrlstr", new string('0', 45) },
                    { "position_str", position }
                });
            };
            // OTCApi.QryOfEcontract (the order panel's risk check before an order): the electronic contracts the
            // account signed; the counter keeps none, as no fund's control string asks for one to be signed.
            functions[362962] = r =>
            {
                Account(r.Str("FUND_ACCOUNT"));
                return new T2Row[0];
            };
            // OTCApi.QuerySecumHisDealInfo (QueryOTCHisDealViewModel): the OTC orders of the dates asked, each
            // dealt at 1.00 a share, under the names of the API's field enumeration.
            functions[362951] = r => Page(OTCOrders(r),
                r, "position_str", "query_request_num", (o, position) => new T2Row
                {
                    { A("INIT_DATE"), o.Order.Date }, { A("ALLOT_NO"), o.Order.No.ToString() }, { A("BUSINESS_FLAG"), o.Flag }, { A("PRODTA_NO"), o.Order.ExchangeType },
                    { A("PROD_CODE"), o.Order.Code }, { A("PROD_NAME"), Code(o.Order.Code).Name }, { A("ENTRUST_DATE"), o.Order.Date }, { A("ENTRUST_BALANCE"), o.Order.Bs == '1' ? o.Order.Price : 0d },
                    { A("ENTRUST_AMOUNT"), o.Order.Bs == '1' ? 0L : o.Order.Amount }, { A("BUSINESS_AMOUNT"), o.Order.Amount }, { A("BUSINESS_BALANCE"), o.Order.Price }, { A("BUSINESS_PRICE"), 1d },
                    { A("PROD_ENTRUSTSRC_TYPE"), '9' }, { A("POSITION_STR"), position }
                });
            // OTCApi.QuerySecumEntrust (QueryOTCEntrustViewModel, the OTC screens' order tab): the account's
            // OTC orders made within the dates it names (initdate, enddate), paged, a conversion with the fund it goes into.
            functions[362949] = r => Page(OTCOrders(r), r, "position_str", "query_request_num", (o, position) => new T2Row
                {
                    { "prodta_no", o.Order.ExchangeType }, { "allotno", o.Order.No.ToString() }, { "prod_code", o.Order.Code }, { "prod_name", Code(o.Order.Code).Name },
                    { "business_flag", o.Flag }, { "business_name", OTCBusinessNames[o.Flag] }, { "switch_prod_code", o.SwitchCode }, { "initdate", o.Order.Date }, { "entrust_time", o.Order.Time },
                    { "entrust_balance", o.Order.Bs == '1' ? o.Order.Price : 0d }, { "entrust_amount", o.Order.Bs == '1' ? 0L : o.Order.Amount }, { "entrust_price", 1d },
                    { "entrust_no", o.Order.No }, { "prod_entrustsrc_type", '9' }, { "position_str", position }
                });
            // OTCApi.QueryExtProdTransRela (the order panel's conversions, QueryOTCTransRelaViewModel's list)
            // and QueryExtProdSuperTransRela (QueryOTCSuperTransRelaViewModel, the order panel): a fund converts
            // to each other fund of its company, and to each fund of another company by a super conversion.
            functions[362959] = r =>
            {
                Account(r.Str("FUND_ACCOUNT"));
                return Page(OTCProducts(r.Str("PRODTA_NO"), r.Str("PROD_CODE")).SelectMany(c => OTCProducts(c.ExchangeType, r.Str("SWITCH_PROD_CODE")).Where(s => s != c).Select(s => (c, s))),
                    r, "POSITION_STR", "QUERY_REQUEST_NUM", (p, position) => new T2Row
                    {
                        { "PRODTA_NO", p.c.ExchangeType }, { "PROD_CODE", p.c.Code }, { "SWITCH_PROD_CODE", p.s.Code }, { "POSITION_STR", position }
                    });
            };
            functions[362953] = r =>
            {
                Account(r.Str(A("FUND_ACCOUNT")));
                return OTCProducts(r.Str(A("PRODTA_NO")), r.Str(A("PROD_CODE"))).SelectMany(c => OTCProducts(r.Str(A("SWITCH_PRODTA_NO")), r.Str(A("SWITCH_PROD_CODE")))
                    .Where(s => s.ExchangeType != c.ExchangeType).Select(s => new T2Row
                    {
                        { A("PRODTA_NO"), c.ExchangeType }, { A("PROD_CODE"), c.Code }, { A("SWITCH_PRODTA_NO"), s.ExchangeType }, { A("SWITCH_PROD_CODE"), s.Code },
                        { A("SUPER_SWITCH_MODE"), '1' }, { A("CONVERT_STATUS"), '0' }
                    }));
            };
            // QueryDict (SetDividendWayViewModel, of either securities API): the fund company's name in the
            // dictionary entry prodta-no; the counter keeps no other entry.
            functions[362960] = r => fundCompanies.Where(t => r.Str("dict_entry") == "prodta-no" && Match(r.Str("subentry"), t.Key))
                .Select(t => new T2Row { { "dict_entry", "prodta-no" }, { "subentry", t.Key }, { "dict_Prompt", t.Value } });
            // OTCApi.AddSecumBonustpe (the dividend-way dialog outside the direct mode): the way of a product
            // held, which the share query then shows; none for a product not held, nor of no way.
            functions[362945] = r =>
            {
                var account = Account(r.Str("fund_account"));
                if (!account.Shares.ContainsKey(r.Str("prod_code"))) throw new T2Refusal(ErrorNoCode, $"The account holds no shares of {r.Str("prod_code")}.");
                if (r.Char("dividend_way") == '\0') throw new T2Refusal(ErrorNoOrder, "The request names no dividend way.");
                dividendWays[(account.FundAccount, r.Str("prod_code"))] = r.Char("dividend_way");
                int no = NextNo();
                return new[] { new T2Row { { "init_date", Today }, { "serial_no", no }, { "allot_no", no.ToString() } } };
            };
            // OTCApi.OTCDirectEntrust (the order panel and the dividend-way dialog in the direct mode): a
            // direct order of an operator of the account, of an OTC fund of the data file, waiting for its
            // audit; a dividend way (business type 10) names its way, another an amount or a balance.
            functions[362633] = r =>
            {
                var entered = Operator(r.Str("FundAccount"), r.Str("OperatorNo"), r.Str("OpPassword"));
                if (!OTCProducts(r.Str("ProdtaNo"), r.Str("ProdCode")).Any()) throw new T2Refusal(ErrorNoCode, $"No OTC fund {r.Str("ProdCode")} of company {r.Str("ProdtaNo")}.");
                if (r.Str("DirectbusiType") == "10" ? r.Char("DividendWay") == '\0' : r.Number("EntrustBalance") <= 0 && r.Int("EntrustAmount") <= 0)
                {
                    throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The direct order names no amount, balance or dividend way.");
                }
                var direct = new OTCDirect
                {
                    FundAccount = entered.FundAccount, OperatorNo = entered.No, BusiType = r.Str("DirectbusiType"), ProdtaNo = r.Str("ProdtaNo"), ProdCode = r.Str("ProdCode"),
                    SwitchProdtaNo = r.Str("SwitchProdtaNo"), SwitchProdCode = r.Str("SwitchProdCode"), Balance = r.Number("EntrustBalance"), Amount = r.Int("EntrustAmount"),
                    DividendWay = r.Char("DividendWay"), Date = Today, No = NextNo(), Time = Now
                };
                directs.Add(direct);
                return new[] { new T2Row { { "DirectNo", direct.No } } };
            };
            // OTCApi.OTCDirectQry (QueryOTCDirectViewModel) and OTCHisDirectQry (QueryOTCHisDirectViewModel):
            // the account's direct orders of the day, and of the dates asked, paged, asked by one of its operators.
            functions[362632] = r =>
            {
                var asking = Operator(r.Str("FundAccount"), r.Str("OperatorNo"), r.Str("OpPassword"));
                return Page(directs.Where(d => d.FundAccount == asking.FundAccount && d.Date == Today), r, "PositionStr", "QueryRequestNum", (d, position) => new T2Row
                {
                    { "InitDate", d.Date }, { "DirectNo", d.No }, { "DirectStatus", d.Status }, { "DirectbusiType", d.BusiType }, { "FundAccount", d.FundAccount }, { "OperatorNo", d.OperatorNo },
                    { "OperatorName", operators.FirstOrDefault(o => o.No == d.OperatorNo)?.Name ?? "" }, { "ProdtaNo", d.ProdtaNo }, { "ProdCode", d.ProdCode }, { "SwitchProdtaNo", d.SwitchProdtaNo },
                    { "SwitchProdCode", d.SwitchProdCode }, { "EntrustTime", d.Time }, { "EntrustBalance", d.Balance }, { "EntrustAmount", d.Amount }, { "DividendWay", d.DividendWay },
                    { "AllotNo", d.AllotNo }, { "AuditOperatorNoStr", d.Auditor }, { "AuditDate", d.AuditDate }, { "AuditTime", d.AuditTime }, { "Remark", d.Remark }, { "PositionStr", position }
                });
            };
            functions[362636] = r =>
            {
                var asking = Operator(r.Str("资金账号"), r.Str("操作员代码"), r.Str("操作密码"));
                return Page(directs.Where(d => d.FundAccount == asking.FundAccount && Between(d.Date, r.Int("开始查询日期"), r.Int("结束查询日期"))), r, "定位串", "请求数目", (d, position) => new T2Row
                {
                    { "申请日期", d.Date }, { "直销流水号", d.No }, { "客户确认标志", d.Status }, { "业务类型", d.BusiType }, { "资金账号", d.FundAccount }, { "操作员代码", d.OperatorNo },
                    { "产品账户代码", d.ProdtaNo }, { "基金代码", d.ProdCode }, { "转换入产品账户代码", d.SwitchProdtaNo }, { "转换入基金代码", d.SwitchProdCode }, { "委托时间", d.Time },
                    { "委托金额", d.Balance }, { "委托份额", d.Amount }, { "分红方式", d.DividendWay }, { "成交确认编号", d.AllotNo }, { "复核员", d.Auditor }, { "复核日期", d.AuditDate },
                    { "复核时间", d.AuditTime }, { "备注", d.Remark }, { "定位串", position }
                });
            };
            // OTCApi.OTCDirectWithdraw and OTCDirectAudit (QueryOTCDirectViewModel's withdraw, pass '0' and
            // refuse '1'): a direct order waiting for its audit is withdrawn, or passed or refused.
            functions[362634] = r =>
            {
                Operator(r.Str("资金账号"), r.Str("操作员代码"), r.Str("操作密码"));
                Direct(r.Str("资金账号"), r.Int("申请日期"), r.Int("直销流水号"), '0').Status = '1';
                return new T2Row[0];
            };
            functions[362635] = r =>
            {
                var auditor = Operator(r.Str("资金账号"), r.Str("操作员代码"), r.Str("操作密码"));
                var direct = Direct(r.Str("资金账号"), r.Int("申请日期"), r.Int("直销流水号"), '0');
                direct.Status = r.Char("复核标志") == '0' ? '3' : '2';
                (direct.Auditor, direct.AuditDate, direct.AuditTime, direct.Remark) = (auditor.No, Today, Now, r.Str("备注"));
                return new T2Row[0];
            };
            // OTCApi.OTCDirectExcute (QueryOTCDirectViewModel's execute, the order named by order_no): a
            // passed direct order is carried out as the OTC orders are (a subscription by its balance, a
            // redemption, or a conversion to its switch fund, of its amount, or its dividend way) and executed ('4').
            functions[362637] = r =>
            {
                var account = Account(r.Str("fund_account"));
                var direct = Direct(account.FundAccount, 0, r.Int("order_no"), '3');
                if (direct.BusiType == "10") dividendWays[(account.FundAccount, direct.ProdCode)] = direct.DividendWay;
                else if (direct.Balance > 0) direct.AllotNo = Subscribe(account, direct.ProdtaNo, direct.ProdCode, direct.Balance).No.ToString();
                else
                {
                    direct.AllotNo = Redeem(account, direct.ProdtaNo, direct.ProdCode, direct.Amount).No.ToString();
                    if (direct.SwitchProdCode != "") Subscribe(account, direct.SwitchProdtaNo == "" ? direct.ProdtaNo : direct.SwitchProdtaNo, direct.SwitchProdCode, direct.Amount);
                }
                direct.Status = '4';
                return new[] { new T2Row { { "otc_txacc_serial_no", direct.AllotNo }, { "msg", "" } } };
            };
        }

        /// <summary>The operators of a fund account.</summary>
        private List<OTCOperator> OperatorsOf(string fundAccount)
        {
            var account = Account(fundAccount).FundAccount;
            return operators.Where(o => o.FundAccount == account).ToList();
        }

        /// <summary>Sets the status of the operator a freeze or unfreeze names (fund_account, opt_code); one the account lacks, or one
        /// not in the status the change starts from, is refused.</summary>
        private T2Row[] SetOperatorStatus(T2Request r, char from, char to)
        {
            var found = OperatorsOf(r.Str("fund_account")).FirstOrDefault(o => o.No == r.Str("opt_code"))
                ?? throw new T2Refusal(ErrorNoAccount, $"No operator {r.Str("opt_code")} of account {r.Str("fund_account")}.");
            if (found.Status != from) throw new T2Refusal(ErrorNoAccount, $"The operator {found.No} is in status {found.Status}.");
            found.Status = to;
            return new T2Row[0];
        }

        /// <summary>The operator a request of the operator dialogs names (fund_account, operator_no); one the account lacks is refused.</summary>
        private OTCOperator OperatorOf(T2Request r) =>
            OperatorsOf(r.Str("fund_account")).FirstOrDefault(o => o.No == r.Str("operator_no"))
            ?? throw new T2Refusal(ErrorNoAccount, $"No operator {r.Str("operator_no")} of account {r.Str("fund_account")}.");
    }
}
