/*
 * Answers a trading client's per-firm questions for one user, mostly from the cached account data
 * on that user's TradeData rather than through dedicated API calls. Many methods follow the same
 * path: refresh entrusts, deals, capital or positions through TradeData, read them back through a
 * filter, then copy each record field by field into the response type the caller expects. The
 * bond-trade queries call the user's Api directly and filter the reply on the client side. Some
 * lookups go through inherited helpers such as QueryStockInfo, EnableBuyQuery and
 * CrdtAssureEnableQuery. Several operations return fixed values or empty replies. All state is the
 * user passed to the constructor, which each method casts to the account subtype it needs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Each override either reads the user's TradeData, calls the user's Api, delegates to an
    /// inherited query or returns a constant, so behaviour differs sharply from method to method.
    /// </summary>
    public class JZ_UFXCompany: HSCompany
    {
        /// <summary>
        /// Holds the same user handed to the base constructor. Methods cast it to SecuUser, CreUser
        /// or OptionUser, so the caller must supply the subtype the invoked method expects; an
        /// explicit cast to the wrong subtype throws InvalidCastException.
        /// </summary>
        User user;

        public JZ_UFXCompany(User user):base(user)
        {
            this.user = user;
        }

        /// <summary>
        /// The one-millisecond delay is the only asynchronous step. The reply itself comes
        /// synchronously from QueryStockInfo with the request's code and exchange.
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            await Task.Delay(1);

            // Regular and margin stock lookups share the same QueryStockInfo path; see
            // GetMarglorneVexInfo.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// The direction used for the reverse amount query is the entrust direction itself,
        /// unchanged.
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            return entrustBs;
        }

        /// <summary>
        /// Reads the sellable amount from cached positions without refreshing them first, so the
        /// figure is only as current as the last position query.
        /// </summary>
        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            await Task.Delay(1);
            

            // The check is a substring test on the literal, not a membership test on single
            // characters. For example, "0" and "RS" pass, while "1" and the empty string return
            // null.
            if (string.IsNullOrEmpty(entrustProp) || !"0QRSTUV".Contains(entrustProp))
            {
                return null;
            }

            int? enableSellAmount = null;

            // With no confirm result, or with no matching position, the result stays null rather
            // than zero.
            if (inputConfirmResult != null)
            {
                // The user must be a SecuUser here; otherwise the explicit cast throws.
                SecuUser secuUser = (SecuUser)user;
                
                if (secuUser.TradeData.PositionInfos != null && secuUser.TradeData.PositionInfos.Count > 0 && secuUser.TradeData.PositionInfos.Any(p => p.StockCode == inputConfirmResult.StockCode && p.ExchangeType == inputConfirmResult.ExchangeType))
                {
                    // The Any check above guarantees First finds a match. If several positions
                    // share the code and exchange, the first one's EnableAmount is used.
                    enableSellAmount = secuUser.TradeData.PositionInfos.First(p => p.StockCode == inputConfirmResult.StockCode && p.ExchangeType == inputConfirmResult.ExchangeType).EnableAmount;
                }
            }

            return enableSellAmount;
        }

        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            await Task.Delay(1);
            // This counter reports no impawn-enable amount, so callers always receive null.
            return null;
        }

        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;

            // Delegates to the inherited EnableBuyQuery and takes its EnableBuyAmount as the
            // balance. An error reply yields null, not zero.
            Reply<EnableBuyQryResponse> enableBuyQryReply = await EnableBuyQuery(request);
            if (!enableBuyQryReply.HasError)
            {
                enableAmount = enableBuyQryReply.Response.EnableBuyAmount;
            }

            return enableAmount;
        }

        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            await Task.Delay(1);
            // The fund-redeem enable amount is always null for this counter.
            return null;
        }

        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();

            // Refreshes entrusts first, so the filter runs over fresh data. The filter then
            // receives the cached records as objects.
            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            ((SecuUser)user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                // Copies each entrust into the fund split/merge shape, marking every copy with
                // InfoType 0.
                entrustInfos.Add(new FundSplitMergeEntrustInfo()
                {
                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    EntrustBS = e.EntrustBS,
                    EntrustPrice = e.EntrustPrice,
                    EntrustAmount = e.EntrustAmount,
                    BusinessAmount = e.BusinessAmount,
                    BusinessBalance = e.BusinessBalance,
                    ExchangeType = e.ExchangeType,
                    EntrustProp = e.EntrustProp,
                    InfoType = 0,
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    ReportTime = e.ReportTime
                });
            });
            return entrustInfos;
        }

        /// <summary>
        /// Builds the reply locally without querying the counter. The stock type is fixed at "0",
        /// and the name comes from the market helper.
        /// </summary>
        public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
        {
            await Task.Delay(1);
            // The nested initializer `Response = { ... }` sets properties on the Response object
            // that Reply's constructor already created; it does not create a new one. If that
            // object were null, this would throw NullReferenceException.
            return new Reply<InputConfirmResponse>()
            {
                Response = 
                {
                    StockCode = stockCode,
                    ExchangeType = exchangeType,
                    StockType = "0",
                    StockName = MarketExchangeTypeHelper.GetStockName(stockCode,exchangeType)
                }
            };
        }

        /// <summary>
        /// Returns the lot size from the quote snapshot, falling back to 500.
        /// </summary>
        public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
        {
            int interval = 500;
            string _stockCode = inputConfirm.StockCode;
            string _marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
            // Only a callback that runs before GetSnapshot returns can change the value; otherwise
            // the caller gets 500. For example, a snapshot with SharesPerHand 100 delivered
            // synchronously yields 100.
            QuoteHelper.GetSnapshot(_stockCode, _marketCode, (snapshot) =>
            {
                interval = snapshot.SharesPerHand;
            });

            return interval;
        }

        public override double GetHKEntrustPriceInterval(List<HKPriceQryResponse> hkPriceInfos, double entrustPrice)
        {
            // The tick is a constant 0.001, whatever the price table or price passed in.
            return 0.001;
        }

        public override bool IsAutoQueryBondConsultReport()
        {
            return false;
        }

        /// <summary>
        /// Fields are checked in the order trader id, agreement number, stock code. The first empty
        /// one raises a warning box and returns false, so at most one warning appears per call.
        /// </summary>
        public override bool CheckQueryBondConsultReport(string traderId, string cbpConferId, string stockCode)
        {
            if (string.IsNullOrEmpty(traderId))
            {
                MessageBox.Warn("交易员编号不能为空", "警告");
                return false;
            }

            if (string.IsNullOrEmpty(cbpConferId))
            {
                MessageBox.Warn("约定号不能为空", "警告");
                return false;
            }

            if (string.IsNullOrEmpty(stockCode))
            {
                MessageBox.Warn("证券代码不能为空", "警告");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true exactly when bbpConferId is non-empty.
        /// </summary>
        public override bool CheckCbpConferId(string oppoBondInvestorType, string bbpConferId)
        {
            if (string.IsNullOrEmpty(bbpConferId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the own-side bond trader list from the local BondTraderInfo.xml config, not from
        /// a counter query.
        /// </summary>
        public override List<ExtuserBondTraderQryResponse> GetThisSideBondTraders()
        {
            List<ExtuserBondTraderQryResponse> _traderInfos = new List<ExtuserBondTraderQryResponse>();
            // The path is relative, so it resolves against the process's current directory.
            var _config = Config.Open("Config\\BondTraderInfo.xml");
            foreach (ConfigItem item in _config["BondTraderInfo"].Items)
            {
                // Convert.ToChar on a string needs exactly one character. A missing attribute
                // throws ArgumentNullException, and a longer value such as "10" throws
                // FormatException.
                _traderInfos.Add(new ExtuserBondTraderQryResponse()
                {
                    TraderId = item.GetAttribute("traderid"),
                    TraderName = item.GetAttribute("tradename"),
                    DefaultTraderFlag = Convert.ToChar(item.GetAttribute("defaulttraderflag"))
                });
            }
            return _traderInfos;
        }

        public override async Task<List<BondTradeEntrustQryResponse>> GetBondTradeEntrustInfos(string entrustProp)
        {
            // The predicate is typed on object and relies on contravariance to be passed to
            // List<BondTradeEntrustQryResponse>.FindAll. Matching needs EntrustProp to equal the
            // argument exactly.
            Predicate<object> Filter = o => (o as BondTradeEntrustQryResponse).EntrustProp == entrustProp;

            List<BondTradeEntrustQryResponse> infos = new List<BondTradeEntrustQryResponse>();
            BondTradeEntrustQryRequest request = new BondTradeEntrustQryRequest(user);
            Reply<BondTradeEntrustQryResponse> reply = await ((SecuUser)user).Api.BondTradeEntrustQry(request);
            // An error reply or an empty result both leave the empty list in place, so callers
            // cannot tell failure from no data.
            if (!reply.HasError && reply.Result.Count > 0)
            {
                infos = reply.Result.FindAll(Filter);
            }

            return infos;
        }

        public override async Task<List<SecuprtDealQryResponse>> GetBondTradeDealInfos(string entrustProp)
        {
            // Filters deals returned by the SECUPRT deal query down to those whose EntrustProp
            // equals the argument.
            Predicate<object> Filter = o => (o as SecuprtDealQryResponse).EntrustProp == entrustProp;

            List<SecuprtDealQryResponse> infos = new List<SecuprtDealQryResponse>();
            SecuprtDealQryRequest request = new SecuprtDealQryRequest(user);
            Reply<SecuprtDealQryResponse> reply = await ((SecuUser)user).Api.QuerySecuprtDeal(request);
            if (!reply.HasError && reply.Result.Count > 0)
            {
                infos = reply.Result.FindAll(Filter);
            }
            // An empty list is returned on both error and no matches.
            return infos;
        }

        public override async Task<List<BondTradeBtTransInfoQryResponse>> GetBondTradeBtTransInfos(BondTradeBtTransInfoQryRequest request)
        {
            // Filters on the request's own EnEntrustProp, after the counter has already received
            // the same request.
            Predicate<object> Filter = o => (o as BondTradeBtTransInfoQryResponse).EntrustProp == request.EnEntrustProp;

            List<BondTradeBtTransInfoQryResponse> infos = new List<BondTradeBtTransInfoQryResponse>();
            // Sends the caller's request object unchanged to the Api.
            Reply<BondTradeBtTransInfoQryResponse> reply = await ((SecuUser)user).Api.BondTradeBtTransInfoQry(request);
            if (!reply.HasError && reply.Result.Count > 0)
            {
                infos = reply.Result.FindAll(Filter);
            }

            return infos;
        }

        /// <summary>
        /// Reads entrusts already held in TradeData without refreshing them, unlike
        /// QuerySecuprtEntrust, which queries first.
        /// </summary>
        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            await Task.Delay(1);

            return ((SecuUser)user).TradeData.GetEntrustInfos(entrustFilter);
        }

        /// <summary>
        /// Same as the entrust variant: returns cached deals through the filter with no fresh
        /// query.
        /// </summary>
        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);

            return ((SecuUser)user).TradeData.GetDealInfos(dealFilter);
        }

        /// <summary>
        /// Refreshes entrusts, then maps each filtered record into a SECUPRT entrust response
        /// inside a new Reply.
        /// </summary>
        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            // The reply starts without an error and is never marked as failed here, so HasError
            // reflects only Reply's defaults.
            Reply<SecuprtEntrustQryResponse> result = new Reply<SecuprtEntrustQryResponse>();

            await ((SecuUser)user).TradeData.QueryEntrustInfo();
            List<EntrustQryResponse> _entrusts = ((SecuUser)user).TradeData.GetEntrustInfos(filter);
            for (int i = 0; i < _entrusts.Count; i++)
            {
                SecuprtEntrustQryResponse response = new SecuprtEntrustQryResponse()
                {
                    InitDate = _entrusts[i].InitDate,
                    FundAccount = _entrusts[i].FundAccount,
                    StockAccount = _entrusts[i].StockAccount,
                    EntrustNo = _entrusts[i].EntrustNo,
                    EntrustTime = _entrusts[i].EntrustTime,
                    EntrustStatus = _entrusts[i].EntrustStatus,
                    BusinessAmount = _entrusts[i].BusinessAmount,
                    BusinessPrice = _entrusts[i].BusinessPrice,
                    EntrustPrice = _entrusts[i].EntrustPrice,
                    EntrustProp = _entrusts[i].EntrustProp,
                    StockCode = _entrusts[i].StockCode,
                    StockName = _entrusts[i].StockName,
                    ExchangeType = _entrusts[i].ExchangeType,
                    BusinessBalance = _entrusts[i].BusinessBalance,
                    CancelInfo = _entrusts[i].CancelInfo,
                    EntrustType = _entrusts[i].EntrustType,
                    EntrustBS = _entrusts[i].EntrustBS,
                    EntrustAmount = _entrusts[i].EntrustAmount,
                    WithdrawAmount = _entrusts[i].WithdrawAmount,
                    AccountCode = _entrusts[i].AccountCode,
                    AssetProp = _entrusts[i].AssetProp
                };
                // Appends to the Result list that the new Reply supplies; records keep the order
                // GetEntrustInfos returned.
                result.Result.Add(response);
            }

            return result;
        }

        /// <summary>
        /// Mirrors QuerySecuprtEntrust for deals: it queries deal info first, then copies each
        /// filtered deal.
        /// </summary>
        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> result = new Reply<SecuprtDealQryResponse>();

            await ((SecuUser)user).TradeData.QueryDealInfo();
            List<DealQryResponse> _deals = ((SecuUser)user).TradeData.GetDealInfos(filter);
            for (int i = 0; i < _deals.Count; i++)
            {
                SecuprtDealQryResponse response = new SecuprtDealQryResponse()
                {
                    InitDate = _deals[i].InitDate,
                    EntrustNo = _deals[i].EntrustNo,
                    BusinessId = _deals[i].BusinessId,
                    StockCode = _deals[i].StockCode,
                    StockName = _deals[i].StockName,
                    EntrustBS = _deals[i].EntrustBS,
                    FundAccount = _deals[i].FundAccount,
                    StockAccount = _deals[i].StockAccount,
                    BusinessPrice = _deals[i].BusinessPrice,
                    BusinessAmount = _deals[i].BusinessAmount,
                    BusinessBalance = _deals[i].BusinessBalance,
                    BusinessTime = _deals[i].BusinessTime,
                    ExchangeType = _deals[i].ExchangeType,
                    RealStatus = _deals[i].RealStatus,
                    RealType = _deals[i].RealType,
                    EntrustProp = _deals[i].EntrustProp,
                    EntrustType = _deals[i].EntrustType,
                    AccountCode = _deals[i].AccountCode
                };
                // Each deal becomes one response, so the reply's count equals the number of
                // filtered deals.
                result.Result.Add(response);
            }

            return result;
        }

        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            // Margin stock info is served by the same QueryStockInfo lookup as regular stock info.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Freezing collateral sends nothing to the counter and returns a default reply.
            return new Reply<MarginCollateralFrozeResponse>();
        }

        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            // Unfreezing likewise returns a default reply without any request.
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            int? enableAmount = null;

            // Delegates to the inherited CrdtAssureEnableQuery. On error, it logs the error and
            // returns null.
            Reply<CrdtAssureEnableResponse> assureEnableReply = await CrdtAssureEnableQuery(request);
            if (assureEnableReply.HasError)
            {
                LogHelper.LogInfo(assureEnableReply.ErrorInfo, "GetCrdtAssureEnable");
            }
            else
            {
                enableAmount = assureEnableReply.Response.EnableAmount;
                // A negative amount is treated as unavailable. For example, -5 becomes null, while
                // 0 stays 0; a null amount also stays null, because null < 0 is false.
                enableAmount = enableAmount < 0 ? null : enableAmount;
            }

            return enableAmount;
        }

        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The transfer token is the credit user's token; the securities user is not consulted.
            return creUser.UserToken;
        }

        public override bool GetIsSupportRepayBelt(string repayBeltMode)
        {
            // Repayment belts are reported as unsupported for every mode.
            return false;
        }

        public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
        {
            List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();

            // Here the user must be a CreUser. The margin account's entrusts are refreshed before
            // filtering.
            await ((CreUser)user).TradeData.QueryEntrustInfo();
            ((CreUser)user).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                // Only a subset of entrust fields is copied; other properties of each response
                // keep their defaults.
                entrustInfos.Add(new SecuprtEntrustQryResponse()
                {
                    InitDate = e.InitDate,
                    FundAccount = e.FundAccount,
                    StockAccount = e.StockAccount,
                    StockCode = e.StockCode,
                    StockName = e.StockName,
                    ExchangeType = e.ExchangeType,
                    EntrustNo = e.EntrustNo,
                    EntrustTime = e.EntrustTime,
                    EntrustStatus = e.EntrustStatus,
                    EntrustBS = e.EntrustBS,
                    EntrustType = e.EntrustType,
                    EntrustProp = e.EntrustProp,
                    EntrustAmount = e.EntrustAmount,
                    EntrustPrice = e.EntrustPrice,
                    BusinessAmount = e.BusinessAmount
                });
            });

            return entrustInfos;
        }

        public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
        {
            List<SecuprtDealQryResponse> dealInfos = new List<SecuprtDealQryResponse>();

            // Refreshes the credit account's deals, then copies a subset of fields from each
            // filtered deal.
            await ((CreUser)user).TradeData.QueryDealInfo();
            ((CreUser)user).TradeData.GetDealInfos(filter).ForEach(d =>
            {
                dealInfos.Add(new SecuprtDealQryResponse()
                {
                    InitDate = d.InitDate,
                    FundAccount = d.FundAccount,
                    StockAccount = d.StockAccount,
                    StockCode = d.StockCode,
                    StockName = d.StockName,
                    ExchangeType = d.ExchangeType,
                    EntrustNo = d.EntrustNo,
                    BusinessId = d.BusinessId,
                    EntrustProp = d.EntrustProp,
                    EntrustBS = d.EntrustBS,
                    RealStatus = d.RealStatus,
                    RealType = d.RealType,
                    BusinessPrice = d.BusinessPrice,
                    BusinessAmount = d.BusinessAmount,
                    BusinessBalance = d.BusinessBalance
                });
            });

            return dealInfos;
        }

        /// <summary>
        /// Works on the user argument, not the stored field, and picks the query by the argument's
        /// runtime type.
        /// </summary>
        public override async Task<double?> GetBankTransferFetchBalance(User user)
        {
            // Starts at 0, so a user of none of the four listed types gets 0 rather than null.
            double? fetchBalance = 0;

            if ((user as SecuUser) != null)
            {
                SecuUser secuUser = user as SecuUser;
                // The capital query runs first, so FetchBalance reflects fresh data.
                await secuUser.TradeData.QueryCapitalInfo();
                fetchBalance = secuUser.TradeData.CapitalInfo.FetchBalance;

                return fetchBalance;
            }
            else if ((user as CreUser) != null)
            {
                CreUser creUser = user as CreUser;
                await creUser.TradeData.QueryCapitalInfo();
                fetchBalance = creUser.TradeData.CapitalInfo.FetchBalance;

                return fetchBalance;
            }
            else if ((user as OptionUser) != null)
            {
                OptionUser optionUser = user as OptionUser;
                await optionUser.TradeData.QueryAsset();
                // For option accounts, the first asset entry is used, so Asset must contain at
                // least one item after the query.
                fetchBalance = optionUser.TradeData.Asset[0].FetchBalance;

                return fetchBalance;
            }
            else if ((user as FutuUser) != null)
            {
                FutuUser futuUser = user as FutuUser;
                await futuUser.TradeData.QueryBalanceInfo();
                // For futures accounts, the first balance entry's withdrawable funds are reported;
                // its total asset also holds the occupied margin.
                fetchBalance = futuUser.TradeData.BalanceInfos[0].EnableBalance;

                return fetchBalance;
            }

            // Reached only when the user matches none of the four branches, and returns the
            // initial 0.
            return fetchBalance;
        }

        public override string GetOptionFundAccount()
        {
            // Assumes the stored user is an OptionUser; otherwise `as` yields null and reading
            // FundAccount throws NullReferenceException.
            return (user as OptionUser).FundAccount;
        }

        public override string GetOptionFundAccountOpt()
        {
            // The option fund account for this counter is always empty.
            return string.Empty;
        }

        public override List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> coveredInfos)
        {
            // Returns the same list instance it was given, without filtering by account.
            return coveredInfos;
        }

        public override async Task<Reply> QueryOptionCoveredAmount(OptionQryCoveredRequest request)
        {
            await Task.Delay(1);

            // Returns an empty generic reply, typed as the base Reply, without contacting the
            // counter.
            return new Reply<OptionQryCoveredResponse>();
        }

        /// <summary>
        /// Derives the option price tick as 10 to the power of minus the quote's price precision,
        /// defaulting to 0.0001.
        /// </summary>
        public override double GetOptionEntrustPriceInterval(List<OptionQryOptionCodeResponse> optionCodes, string stockCode, string exchangeType)
        {
            double entrustPriceInterval = 0.0001;

            // Takes the first market code mapped for the exchange with code type "option". With no
            // mapping, FirstOrDefault passes null to the snapshot lookup.
            string _marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodeByCodeType(exchangeType, "option").FirstOrDefault();
            QuoteHelper.GetSnapshot(stockCode,_marketCode, (snapshot) => 
            {
                double times = 1;

                // Builds 10^precision by repeated multiplication. For example, precision 3 gives
                // times 1000 and a tick of 0.001; precision 0 leaves times 1 and gives a tick of
                // 1.
                for (int i = 0; i < snapshot.MarketInfo.PricePrecision; i++)
                {
                    times *= 10;
                }

                entrustPriceInterval = 1 / times;
            });

            // Only a callback that has already run changes the result; otherwise 0.0001 is
            // returned.
            return entrustPriceInterval;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Both keys must exist in the dictionary, or the indexer throws KeyNotFoundException.
            // The plain trade plugin comes before the opened-fund one.
            return new List<IPlugin>()
            { 
                dics["MulAccountTrade"],
                dics["MulAccountOpenedFundTrade"]
            };
        }

        public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            await Task.Delay(1);

            // Reads cached positions without refreshing them. PositionInfos must be non-null here,
            // because FirstOrDefault does not accept null.
            PositionQryResponse response = ((user as SecuUser).TradeData.PositionInfos).FirstOrDefault(e => e.StockCode == request.StockCode && e.ExchangeType == request.ExchangeType);
            // A missing position gives 0, not null as in GetEnableSellAmount.
            return response?.EnableAmount ?? 0;
        }

        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            // Matches entrusts whose EntrustProp equals "L", "LFS", "LFC" or "LFR" exactly.
            return delegate (object o)
            {
                EntrustQryResponse response = o as EntrustQryResponse;
                // A non-EntrustQryResponse object becomes null under `as`, so reading EntrustProp
                // would throw.
                return response.EntrustProp == "L" || response.EntrustProp == "LFS" || response.EntrustProp == "LFC" || response.EntrustProp == "LFR";
            };
        }

        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            // The deal filter accepts the same values as the entrust filter plus "3", so a deal
            // with EntrustProp "3" passes here, while an entrust with "3" does not pass the
            // entrust filter.
            return delegate (object o)
            {
                DealQryResponse response = o as DealQryResponse;
                // Comparisons are exact and case-sensitive; "lfs" does not match.
                return response.EntrustProp == "L" || response.EntrustProp == "3" || response.EntrustProp == "LFS" || response.EntrustProp == "LFC" || response.EntrustProp == "LFR";
            };
        }
    }
}
