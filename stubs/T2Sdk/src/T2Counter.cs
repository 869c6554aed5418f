// Stand-in for the trading counter behind T2StandInServer: the accounts of its data file, and the
// orders, deals, holdings and funds that their requests change. Its functions (T2Counter.*.cs)
// answer each request by function number, under the field names that the calling API reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace T2Sdk
{
    /// <summary>A code the counter trades: its exchange type, name and last price.</summary>
    public sealed class T2Code
    {
        /// <summary>The data file's section: codes (stocks), options, futures or otc (OTC funds, their fund company under ExchangeType).</summary>
        public string Code, ExchangeType, Name, Kind;
        public double LastPrice;
        /// <summary>An option's exercise price.</summary>
        public double ExercisePrice;
        /// <summary>An option's or a futures contract's price tick and expiry date (yyyyMMdd).</summary>
        public double PriceTick;
        public string ExpireDate = "";
        /// <summary>An option's underlying, type (C a call, P a put), mode (E European, A American) and first exercise date (its last is its expiry).</summary>
        public string Underlying = "", OptionType = "", OptionMode = "", ExerciseDate = "";
        /// <summary>The units of one lot (an option's or a futures contract's multiplier).</summary>
        public int Unit = 1;
        /// <summary>A futures contract's margin rate: the share of its value that an open takes from the funds.</summary>
        public double Margin = 1;
        /// <summary>The stock type the code lookup answers ("204" a reverse repo's).</summary>
        public string StockType = "0";
        /// <summary>The days a reverse repo uses the funds it lends.</summary>
        public int Days;
        /// <summary>A convertible bond's stock and conversion price.</summary>
        public string ConvertCode;
        public double ConvertPrice;
    }

    public sealed class T2Holding
    {
        public string Code, ExchangeType;
        public long Amount;
        public double CostPrice;
    }

    public sealed class T2Order
    {
        public int No;
        public string Code, ExchangeType, Name, Prop;
        public char Bs;
        public long Amount, BusinessAmount, WithdrawAmount;
        public double Price, BusinessPrice;
        /// <summary>'2' reported, '6' cancelled, '8' filled.</summary>
        public char Status = '2';
        public int Date, Time;
        /// <summary>The kind of business: "" for stock, else the function family that sent it (credit, option, futures).</summary>
        public string Business = "";
        /// <summary>Open or close ('O'/'C') for options and futures, the credit type for margin orders.</summary>
        public char Flag;
        /// <summary>The cash group a margin order was sent with ('2' the urgent-trade screen's cash group).</summary>
        public char CashGroup;
    }

    public sealed class T2Deal
    {
        public int SerialNo;
        public T2Order Order;
        public long Amount;
        public double Price;
        public int Time;
        /// <summary>What of the deal the debt took instead of the funds: a financed buy's cost, a sell to repay's part repaid (negative).</summary>
        public double Debt;
        /// <summary>The shares of a buy to return ('7') that returned what the short sales owed.</summary>
        public long Returned;
    }

    /// <summary>A T+0 scheme: its strategy and a detail per stock, each with the amount it reports and its status.</summary>
    public sealed class T2Scheme
    {
        public string No, Name;
        public int StrategyNo, Date, ValidDate;
        /// <summary>Running '1', paused '3' or deleted '8'; and the plan's total quota.</summary>
        public char Status = '1';
        public double TotalQuota;
        public readonly List<T2Order> Details = new List<T2Order>();
        /// <summary>The orders its strategy placed for the details.</summary>
        public readonly List<T2Order> Orders = new List<T2Order>();
    }

    public sealed class T2Account
    {
        public string FundAccount, Password = "", ClientId, ClientName = "", Kind = "cash";
        public int BranchNo;
        public double Balance;
        /// <summary>A credit account's financing quota and what it owes on it.</summary>
        public double Quota, Debt;
        /// <summary>The holder account of each exchange type.</summary>
        public readonly Dictionary<string, string> StockAccounts = new Dictionary<string, string>();
        public readonly Dictionary<string, T2Holding> Holdings = new Dictionary<string, T2Holding>();
        public readonly List<T2Order> Orders = new List<T2Order>();
        public readonly List<T2Deal> Deals = new List<T2Deal>();
        public readonly List<T2Scheme> Schemes = new List<T2Scheme>();
        /// <summary>The OTC fund shares, by product code (the fund company under ExchangeType).</summary>
        public readonly Dictionary<string, T2Holding> Shares = new Dictionary<string, T2Holding>();
        /// <summary>The menu ids the account may use: each group with the ids under it, in the file's order.</summary>
        public readonly List<KeyValuePair<string, string[]>> Menus = new List<KeyValuePair<string, string[]>>();
        /// <summary>The notices of the account's user info (the PTrade shell's notice marquee), one a line of the data file.</summary>
        public readonly List<string> Notices = new List<string>();
        /// <summary>The account's other lines of the data file (its banks, credit lists and meetings), by key, which the functions that answer from them read.</summary>
        public readonly Dictionary<string, string> Lines = new Dictionary<string, string>();

        /// <summary>The account's "&lt;prefix&gt;.&lt;key&gt; = value" lines: each key after the prefix with its value.</summary>
        public IEnumerable<(string Key, string Value)> LinesOf(string prefix) =>
            Lines.Where(l => l.Key.StartsWith(prefix + ".")).Select(l => (l.Key.Substring(prefix.Length + 1), l.Value));
        /// <summary>The bank cards of the account's client (the data file's bank_cards: account, name, branch and big-payment number of each).</summary>
        public readonly List<string[]> BankCards = new List<string[]>();

        /// <summary>The asset property a login of this kind of account answers.</summary>
        public char AssetProp => Kind == "credit" ? '7' : Kind == "option" ? 'B' : Kind == "futures" ? 'F' : '0';

        public double MarketValue(T2Counter counter) => Holdings.Values.Sum(h => h.Amount * counter.LastPrice(h.Code) * counter.Code(h.Code).Unit);
    }

    /// <summary>A request the counter refuses: its error number and text go back to the caller.</summary>
    public sealed class T2Refusal : Exception
    {
        public T2Refusal(int errorNo, string text) : base(text)
        {
            ErrorNo = errorNo;
        }

        public int ErrorNo { get; }
    }

    /// <summary>The first row of a request's fields, read by name; a field it lacks reads as empty.</summary>
    public sealed class T2Request
    {
        private readonly T2UnPacker fields;
        private readonly int row;

        public T2Request(T2UnPacker fields, int row = 0)
        {
            this.fields = fields;
            this.row = row;
        }

        /// <summary>The value of the first of the fields that the request fills (callers of one function
        /// send it under several names).</summary>
        public string Str(params string[] names)
        {
            fields.Go(row);
            foreach (var name in names)
            {
                int column = fields.FindColIndex(name);
                if (column >= 0 && fields.GetStrByIndex(column) != "") return fields.GetStrByIndex(column);
            }
            return "";
        }

        public long Int(params string[] names) => (long)T2Packer.Convert(Str(names), 'I');

        /// <summary>The rows of a packet that a field carries (a list sent inside the request).</summary>
        public IEnumerable<T2Request> Rows(string name)
        {
            fields.Go(row);
            int column = fields.FindColIndex(name);
            var raw = column < 0 ? null : fields.GetRawByIndex(column);
            if (raw == null || raw.Length == 0) yield break;
            var rows = new T2UnPacker(raw);
            for (int i = 0; i < rows.RowCount; i++) yield return new T2Request(rows, i);
        }
        public double Number(params string[] names) => (double)T2Packer.Convert(Str(names), 'D');
        public char Char(params string[] names) => Str(names).FirstOrDefault();
    }

    /// <summary>One row of an answer: its fields by name, in order.</summary>
    public sealed class T2Row : List<KeyValuePair<string, object>>
    {
        public void Add(string name, object value) => Add(new KeyValuePair<string, object>(name, value));
    }

    public sealed partial class T2Counter
    {
        public const int ErrorLogin = 1005;
        public const int ErrorNoOrder = 1006;
        public const int ErrorNoAccount = 1007;
        public const int ErrorNoCode = 1008;
        /// <summary>The entrust properties of a reverse repo (the reverse-repo panel's, the auto reverse repo's), and the business its orders are booked under.</summary>
        private static readonly string[] ReverseRepoProps = { "100", "X" };
        private const string ReverseRepo = "reverse repo";
        /// <summary>The entrust properties of a money-market fund's purchase and redemption (074's money-market panel's).</summary>
        private static readonly string[] MoneyMarketProps = { "0I", "0V" };
        /// <summary>The data file that ships beside the stand-in.</summary>
        public const string DataFile = "T2StandIn.ini";
        private static readonly string[] CodeSections = { "codes", "options", "futures", "otc" };

        private readonly Dictionary<int, Func<T2Request, IEnumerable<T2Row>>> functions = new Dictionary<int, Func<T2Request, IEnumerable<T2Row>>>();
        private readonly Dictionary<string, T2Account> accounts = new Dictionary<string, T2Account>();
        private readonly Dictionary<string, T2Code> codes = new Dictionary<string, T2Code>();
        private int lastNo;
        private int lastSerialNo;

        /// <summary>Reads the accounts and codes of an ini file: sections [codes], [options], [futures] and [otc] of
        /// "code = exchange type, last price, name[, units of a lot[, price tick, expiry date[, an option's exercise price, underlying, type, mode, first exercise date]]]" (and "margin.code = rate" and "type.code = stock type", "days.code = days" and "convert.code = stock code, conversion price" after its code, "conversion_props = property, …" of a conversion, "ta.no = name" of a fund company, "intention.code = term rate; …" of a code the borrowing channel lends, "prompt.risk type = force flag, enable flag, text" of a risk prompt),
        /// [strategies] (T2Counter.Strategies.cs), [newshares] (T2Counter.NewShares.cs), [tools] (T2Counter.Tools.cs), [hkconnect] (T2Counter.HK.cs), [bond] (T2Counter.Bond.cs), and one section per fund account (password, kind, client_id, client_name, branch_no, balance,
        /// stock_accounts "exchange account; …", holdings "code amount cost price; …", notice lines, bank_cards "account name branch big-payment number; …",
        /// and menu.&lt;group&gt; = ids).</summary>
        public T2Counter(string file)
        {
            string section = null;
            // The sections of what the counter keeps beside the codes and the accounts, each with the reader of its lines.
            var readers = new Dictionary<string, Action<string, string>>
            {
                [StrategySection] = Offer, [NewShareSection] = Issue, [ToolSection] = Keep, [HKSection] = HKConnect, [BondSection] = Bond
            };
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                    if (!CodeSections.Contains(section) && !readers.ContainsKey(section)) accounts[section] = new T2Account { FundAccount = section, ClientId = section };
                    continue;
                }
                int equals = line.IndexOf('=');
                if (section == null || line.StartsWith(";") || equals <= 0) continue;
                string key = line.Substring(0, equals).Trim(), value = line.Substring(equals + 1).Trim();
                if (CodeSections.Contains(section) && key.StartsWith("margin.")) Code(key.Substring(7)).Margin = Number(value);
                else if (CodeSections.Contains(section) && key.StartsWith("type.")) Code(key.Substring(5)).StockType = value;
                else if (section == "codes" && key.StartsWith("days.")) Code(key.Substring(5)).Days = int.Parse(value, CultureInfo.InvariantCulture);
                else if (section == "otc" && key.StartsWith("ta.")) fundCompanies[key.Substring(3)] = value;
                else if (section == "codes" && key == "conversion_props") conversionProps.UnionWith(value.Split(',').Select(p => p.Trim()));
                else if (section == "codes" && key.StartsWith("convert.")) (Code(key.Substring(8)).ConvertCode, Code(key.Substring(8)).ConvertPrice) = (value.Split(',')[0].Trim(), Number(value.Split(',')[1]));
                else if (section == "codes" && key.StartsWith("intention.")) intentionRates[key.Substring(10)] = Standards(value);
                else if (section == "codes" && key.StartsWith("prompt.")) riskPrompts.Add(new[] { key.Substring(7) }.Concat(value.Split(new[] { ',' }, 3).Select(p => p.Trim())).ToArray());
                else if (CodeSections.Contains(section))
                {
                    var parts = value.Split(',').Select(p => p.Trim()).ToArray();
                    string Part(int i) => i < parts.Length ? parts[i] : "";
                    codes[key] = new T2Code { Code = key, ExchangeType = parts[0], LastPrice = Number(parts[1]), Name = parts[2], Unit = parts.Length > 3 ? int.Parse(parts[3], CultureInfo.InvariantCulture) : 1, Kind = section,
                        PriceTick = parts.Length > 4 ? Number(parts[4]) : 0, ExpireDate = Part(5), ExercisePrice = parts.Length > 6 ? Number(parts[6]) : 0, Underlying = Part(7), OptionType = Part(8),
                        OptionMode = Part(9), ExerciseDate = Part(10) };
                }
                else if (readers.TryGetValue(section, out var read)) read(key, value);
                else Set(accounts[section], key, value);
            }
            AddSecuritiesFunctions();
            AddOptionFunctions();
            AddCreditFunctions();
            AddFuturesFunctions();
            AddServiceFunctions();
            AddPTradeFunctions();
            AddAlgoFunctions();
            AddSwapFunctions();
            AddStrategyFunctions();
            AddNewShareFunctions();
            AddToolFunctions();
            AddSettingsFunctions();
            AddHKFunctions();
            AddBondFunctions();
            AddMarginQueryFunctions();
            AddAccountFunctions();
            AddOTCFunctions();
            AddBorrowSecuFunctions();
            AddOptionCombFunctions();
            AddRefinancingFunctions();
            AddBasketFunctions();
            AddShareholderFunctions();
        }

        /// <summary>Whether the counter answers a function number.</summary>
        public bool Answers(int functionNo) => functions.ContainsKey(functionNo);

        /// <summary>The rows that answer a request of a function the counter answers; a refusal throws T2Refusal.</summary>
        public List<T2Row> Answer(int functionNo, T2UnPacker fields)
        {
            lock (this) return functions[functionNo](new T2Request(fields)).ToList();
        }

        private static Func<int, string> fieldNames;

        /// <summary>
        /// The name under which the trade API sends and reads field n through its hidden lookup
        /// (FieldNameTable.FieldNames.Get): asked of that lookup at run time, never written here.
        /// </summary>
        public static string F(int n)
        {
            fieldNames = fieldNames ?? (Func<int, string>)Delegate.CreateDelegate(typeof(Func<int, string>),
                Type.GetType("FieldNameTable.FieldNames, Bribebex.TradeApi", true).GetMethod("Get", new[] { typeof(int) }));
            return fieldNames(n);
        }

        /// <summary>
        /// A page of items, as the callers page: those after the request's position string (the place
        /// of the last row it has, 1-based) and at most the number it asks for (all when it asks for
        /// none). Each row carries its own place as its position string.
        /// </summary>
        private static IEnumerable<T2Row> Page<T>(IEnumerable<T> items, T2Request request, string position, string count, Func<T, string, T2Row> row, string moreFlag = null)
        {
            var all = items.ToList();
            int.TryParse(request.Str(position), out var after);
            long take = request.Int(count);
            var page = all.Skip(after).Take(take > 0 ? (int)take : int.MaxValue).ToList();
            for (int i = 0; i < page.Count; i++)
            {
                var answer = row(page[i], (after + i + 1).ToString(CultureInfo.InvariantCulture));
                // The callers that read it ask again while the last row's flag is '1'.
                if (moreFlag != null) answer.Add(moreFlag, after + i + 1 < all.Count ? '1' : '0');
                yield return answer;
            }
        }

        /// <summary>Whether a request's filter (an exchange type, a code) lets a value through: an empty filter lets all through.</summary>
        private static bool Match(string filter, string value) => string.IsNullOrEmpty(filter) || filter == value;

        /// <summary>Answers a function that another request of the same number shares: the requests it tells
        /// apart (mine) here, the others as answered before, or refused as having no such function.</summary>
        private void Shared(int functionNo, Func<T2Request, bool> mine, Func<T2Request, IEnumerable<T2Row>> answer)
        {
            functions.TryGetValue(functionNo, out var other);
            functions[functionNo] = r => mine(r) ? answer(r)
                : other != null ? other(r) : throw new T2Refusal(T2StandInServer.ErrorNoFunction, $"The counter has no function {functionNo}.");
        }

        private void Set(T2Account account, string key, string value)
        {
            var items = value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(i => i.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToList();
            switch (key)
            {
                case "password": account.Password = value; break;
                case "kind": account.Kind = value; break;
                case "client_id": account.ClientId = value; break;
                case "client_name": account.ClientName = value; break;
                case "branch_no": account.BranchNo = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "balance": account.Balance = Number(value); break;
                case "quota": account.Quota = Number(value); break;
                case "notice": account.Notices.Add(value); break;
                case "bank_cards": account.BankCards.AddRange(items); break;
                case "stock_accounts":
                    foreach (var item in items) account.StockAccounts[item[0]] = item[1];
                    break;
                case "holdings":
                    foreach (var item in items) account.Holdings[item[0]] = new T2Holding { Code = item[0], ExchangeType = Code(item[0]).ExchangeType, Amount = long.Parse(item[1], CultureInfo.InvariantCulture), CostPrice = Number(item[2]) };
                    break;
                default:
                    if (!key.StartsWith("menu."))
                    {
                        account.Lines[key] = value;
                        break;
                    }
                    // A group named on more than one line holds the ids of all of them, under its
                    // first line's place.
                    var ids = value.Split(',').Select(i => i.Trim()).Where(i => i.Length > 0);
                    int group = account.Menus.FindIndex(m => m.Key == key.Substring(5));
                    if (group < 0) account.Menus.Add(new KeyValuePair<string, string[]>(key.Substring(5), ids.ToArray()));
                    else account.Menus[group] = new KeyValuePair<string, string[]>(account.Menus[group].Key, account.Menus[group].Value.Concat(ids).ToArray());
                    break;
            }
        }

        private static double Number(string text) => double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);

        public static int Today => int.Parse(DateTime.Now.ToString("yyyyMMdd"), CultureInfo.InvariantCulture);
        public static int Now => int.Parse(DateTime.Now.ToString("HHmmss"), CultureInfo.InvariantCulture);

        /// <summary>A code of the data file, or one the counter does not list (no exchange, no price).</summary>
        public T2Code Code(string code) => codes.TryGetValue(code ?? "", out var known) ? known : new T2Code { Code = code ?? "", ExchangeType = "", Name = code ?? "" };

        public double LastPrice(string code) => Code(code).LastPrice;

        /// <summary>The account of a known fund account and its password; refused otherwise.</summary>
        public T2Account Login(string fundAccount, string password)
        {
            if (!accounts.TryGetValue(fundAccount ?? "", out var account) || account.Password != password)
            {
                throw new T2Refusal(ErrorLogin, "The fund account or the password is wrong.");
            }
            return account;
        }

        /// <summary>The account a request names. One the data file does not list is opened empty on its first request.</summary>
        public T2Account Account(string fundAccount)
        {
            if (string.IsNullOrEmpty(fundAccount)) throw new T2Refusal(ErrorNoAccount, "The request names no fund account.");
            if (!accounts.TryGetValue(fundAccount, out var account)) accounts[fundAccount] = account = new T2Account { FundAccount = fundAccount, ClientId = fundAccount };
            return account;
        }

        /// <summary>The account a request names by its fund account, or else by one of its holder accounts.</summary>
        public T2Account Account(string fundAccount, string stockAccount)
        {
            var holder = accounts.Values.FirstOrDefault(a => string.IsNullOrEmpty(fundAccount) && a.StockAccounts.ContainsValue(stockAccount ?? ""));
            return holder ?? Account(fundAccount);
        }

        public int NextNo() => ++lastNo;

        /// <summary>
        /// Numbers and keeps an order. One whose price reaches the code's last price (a buy at or
        /// above it, a sell at or below it) fills at once at that price: a deal, and the holding and
        /// the funds change; any other stays reported. A code the data file does not list is refused,
        /// as the code lookup refuses it; a stock order (a cash one, or a credit one of type '0' or '9', a collateral one) that
        /// sells more than the holding's enable amount or buys more than the enable balance is too, and so is a sell to repay (credit type '6') beyond that amount.
        /// A reverse repo (a stock order's sell of entrust property "100" or "X", as the reverse-repo panel and the auto reverse repo send it)
        /// lends cash: it holds no shares, and its amount, each unit worth the code's units of a lot, is taken
        /// from the funds as a buy's cost is. A conversion (a sell of entrust property "W" of a convertible bond, at price 1 as
        /// 018's convertible tools send it) fills at that price, giving the bonds for their stock's shares; so does a money-market
        /// fund's purchase or redemption (entrust property "0I" or "0V", at 0.01 as 074's money-market panel sends them).
        /// What the caller keeps of a booked order (booked) is kept before its first push.
        /// </summary>
        public T2Order Entrust(T2Account account, string exchangeType, string code, char bs, long amount, double price, string prop, string business = "", char flag = '\0', Action<T2Order> booked = null)
        {
            if (amount <= 0) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The order amount must be positive.");
            var known = Listed(code, exchangeType, "");
            if (business == "" && bs == '2' && ReverseRepoProps.Contains(prop)) business = ReverseRepo;
            if ((business == "" || business == "credit" && (flag == '0' || flag == '9' || flag == '6' && bs == '2')) && (bs == '2' ? amount > Sellable(account, known.Code)
                : bs == '1' && OverBalance(account, new[] { (known, amount, price) })))
            {
                throw new T2Refusal(T2StandInServer.ErrorBadAmount, bs == '2' ? "The sell is more than the enable amount." : "The buy is more than the enable balance.");
            }
            if (business == ReverseRepo && OverBalance(account, new[] { (known, amount, 1d) })) throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The reverse repo is more than the enable balance.");
            // A futures close (any direction but an open, '1' or a basket's 'O') takes no more than the holding on the other
            // side: a sell closes the long one, a buy the short one.
            if (business == "futures" && flag != '1' && flag != 'O' && amount > (account.Holdings.TryGetValue(HoldingKey(known.Code, business, bs, flag), out var position) ? (bs == '2' ? position.Amount : -position.Amount) : 0))
            {
                throw new T2Refusal(T2StandInServer.ErrorBadAmount, "The close is more than the holding.");
            }
            var order = new T2Order
            {
                No = NextNo(), Code = code, ExchangeType = string.IsNullOrEmpty(exchangeType) ? known.ExchangeType : exchangeType, Name = known.Name,
                Bs = bs, Amount = amount, Price = price, Prop = prop ?? "0", Date = Today, Time = Now, Business = business, Flag = flag
            };
            account.Orders.Add(order);
            booked?.Invoke(order);
            PushReturns(account, order);
            double last = known.LastPrice;
            if (Conversion(order) || MoneyMarketProps.Contains(order.Prop)) Fill(account, order, price);
            else if (last > 0 && (bs == '1' ? price >= last : price <= last)) Fill(account, order, last);
            return order;
        }

        private void Fill(T2Account account, T2Order order, double price)
        {
            order.Status = '8';
            order.BusinessAmount = order.Amount;
            order.BusinessPrice = price;
            var deal = new T2Deal { SerialNo = ++lastSerialNo, Order = order, Amount = order.Amount, Price = price, Time = Now };
            account.Deals.Add(deal);
            if (order.Business == ReverseRepo)
            {
                account.Balance -= Turnover(order, price, order.Amount);
                PushReturns(account, order, deal);
                return;
            }
            // A money-market fund's purchase takes its money from the funds, a redemption its shares from the holding (the
            // shares and the money come at the counter's clearing, which the stand-in never reaches).
            if (MoneyMarketProps.Contains(order.Prop))
            {
                if (order.Bs == '1') account.Balance -= Turnover(order, price, order.Amount);
                else account.Holdings[order.Code].Amount -= order.Amount;
                PushReturns(account, order, deal);
                return;
            }
            var holding = Holding(account, HoldingKey(order.Code, order.Business, order.Bs, order.Flag), order.Code, order.ExchangeType);
            // A conversion gives the bonds for the shares of their stock, each bond's 100 of face value over the conversion
            // price (whole shares), at the bonds' cost, and moves no funds.
            if (Conversion(order))
            {
                var bond = Code(order.Code);
                var stock = Holding(account, bond.ConvertCode, bond.ConvertCode, Code(bond.ConvertCode).ExchangeType);
                long shares = (long)Math.Round(order.Amount * 100 / bond.ConvertPrice, 6);
                stock.CostPrice = (stock.CostPrice * stock.Amount + holding.CostPrice * order.Amount) / (stock.Amount + shares);
                stock.Amount += shares;
                holding.Amount -= order.Amount;
                PushReturns(account, order, deal);
                return;
            }
            long signed = order.Bs == '1' ? order.Amount : -order.Amount;
            // A buy to return ('7') first returns what the short sales owe of the code, oldest first, and holds only the rest; a short
            // sale ('7') sells borrowed shares: the own holding stays (their compacts: T2Counter.MarginQueries.cs).
            if (order.Business == "credit" && order.Flag == '7' && order.Bs == '1') deal.Returned = Math.Min(signed, ShortOwed(account, order.Code));
            long held = ShortSale(order) ? 0 : signed - deal.Returned;
            // A fill that adds to the holding's side (a buy to a long, a sell to a short) averages its price into the cost price.
            if (held != 0 && held * holding.Amount >= 0) holding.CostPrice = (holding.CostPrice * holding.Amount + price * held) / (holding.Amount + held);
            holding.Amount += held;
            // A futures open ('1', a basket's 'O') takes its margin from the funds and a close gives it back, not the contract's value.
            account.Balance -= order.Business == "futures" ? (order.Flag == '1' || order.Flag == 'O' ? 1 : -1) * Math.Abs(signed) * price * Code(order.Code).Unit * Code(order.Code).Margin : signed * price * Code(order.Code).Unit;
            // A financing buy ('6') pays with borrowed money: the debt grows instead of the funds falling. A sell to repay
            // ('6') pays the debt, up to what is owed, instead of the funds growing (its compacts: T2Counter.MarginQueries.cs).
            if (order.Business == "credit" && order.Flag == '6')
            {
                double debt = Math.Max(signed * price, -account.Debt);
                account.Debt += debt;
                account.Balance += debt;
                deal.Debt = debt;
            }
            PushReturns(account, order, deal);
        }

        /// <summary>The account's holding under a key, made (of no shares, of the code and exchange given) when it has none.</summary>
        private static T2Holding Holding(T2Account account, string key, string code, string exchangeType) =>
            account.Holdings.TryGetValue(key, out var holding) ? holding : account.Holdings[key] = new T2Holding { Code = code, ExchangeType = exchangeType };

        /// <summary>Whether an order is a conversion: a sell of entrust property "W" (018's convertible tools') of a convertible bond.</summary>
        private bool Conversion(T2Order order) => order.Bs == '2' && conversionProps.Contains(order.Prop) && Code(order.Code).ConvertCode != null;

        /// <summary>The order properties of a conversion ([codes] "conversion_props").</summary>
        private readonly HashSet<string> conversionProps = new HashSet<string>();

        /// <summary>Cancels a reported order; a filled, cancelled or unknown one is refused.</summary>
        public T2Order Withdraw(T2Account account, long no)
        {
            var order = account.Orders.FirstOrDefault(o => o.No == no);
            if (order == null) throw new T2Refusal(ErrorNoOrder, $"No order {no} of account {account.FundAccount}.");
            if (order.Status != '2') throw new T2Refusal(ErrorNoOrder, $"Order {no} is no longer open.");
            order.Status = '6';
            order.WithdrawAmount = order.Amount - order.BusinessAmount;
            PushReturns(account, order);
            return order;
        }
    }
}
