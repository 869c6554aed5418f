/*
 * Specialises HSCompany for one broker across cash, fund, margin and option trading, mostly by
 * turning shared requests into calls on the trading API of the stored user. That user is cast to
 * SecuUser, CreUser or OptionUser depending on the operation, so each method works only when the
 * constructor received the matching user type. Stock info combines the inherited QueryStockInfo
 * with CheckStockCode. Amount queries build an EnableBuyQryRequest or SecuMaxBuyQryRequest and
 * pick one field of the reply. Entrust and deal queries await a TradeData query call, then filter
 * and copy the cached records, and the filter methods supply predicates over EntrustProp codes for
 * such queries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;

namespace Bribebex.PTrade.Core
{
    public class HTSCompany : HSCompany
    {
        /// <summary>
        /// Cast per operation; a cast to the wrong user type yields null and the member access that
        /// follows throws.
        /// </summary>
        User user = null;
        public HTSCompany(User user) : base(user) { this.user = user; }

        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(TradeApi.InputConfirmRequest request)
        {
            // The code is resolved first; the delist check runs only when this lookup succeeds.
            Reply<InputConfirmResponse> reply = this.QueryStockInfo(request.StockCode, request.ExchangeType);
            if (!reply.HasError)
            {
                // Overwrites the caller's request with the exchange type the lookup resolved, so
                // CheckStockCode sees that market and the caller's request object is changed as
                // well.
                request.ExchangeType = reply.Response.ExchangeType;
                var replyChk = await this.CheckStockCode(request);
                // A failed check is not passed on: the stock info reply is returned without delist
                // data and without an error.
                if (!replyChk.HasError)
                {
                    reply.Response.DelistFlag = replyChk.Response.DelistFlag;
                    reply.Response.DelistDate = replyChk.Response.DelistDate;
                }
            }
            return reply;
        }

        public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // Stays null when no input result is given or the amount query fails.
            int? enableSellAmount = null;

            if (inputConfirmResult != null)
            {
                // Always a sell-side query (EntrustBs '2') for the stock account carried in the
                // input result.
                var request = new EnableBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = entrustProp,
                    EntrustBs = '2',
                    StockAccount = inputConfirmResult.StockAccount
                };
                Reply<TradeApi.EnableBuyQryResponse> reply;
                // Exchange types "G" and "S" go to QueryHKEnableBuy on the SecuUser API; every
                // other exchange type uses the inherited EnableBuyQuery.
                if (request.ExchangeType == "G" || request.ExchangeType == "S")
                {
                    //港股需要查询港币可买
                    reply = await (this.user as SecuUser).Api.QueryHKEnableBuy(request);
                }
                else
                {
                    reply = await EnableBuyQuery(request);
                }

                if (!reply.HasError)
                {
                    // Takes the larger of the two amounts, e.g. EnableSellAmount 300 and
                    // EnableAmount 500 give 500.
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
            }
            return enableSellAmount;
        }

        /// <summary>
        /// The direction is passed through unchanged, so a reverse amount query uses the same
        /// EntrustBs as the order.
        /// </summary>
        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            return entrustBs;
        }

        public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            // The request is sent as given; its EntrustBs decides which field of the reply is
            // read.
            var reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // EntrustBs '1' selects EnableBuyAmount; any other value, such as '2', selects
                // EnableSellAmount.
                enableAmount = enableBuyQryRequest.EntrustBs == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
        {
            // Subscribe maps to "P02" and every other mode to "N"; both codes are accepted by the
            // two ETF filters below, so orders placed with either prop are found by them.
            return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
        }

        public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
        {
            // Every object passed must be an EntrustQryResponse; any other type casts to null and
            // reading EntrustProp throws. Five prop codes match.
            return o => (o as EntrustQryResponse).EntrustProp == "P02" || (o as EntrustQryResponse).EntrustProp == "N" ||
                    (o as EntrustQryResponse).EntrustProp == "OFS" || (o as EntrustQryResponse).EntrustProp == "OFC" || (o as EntrustQryResponse).EntrustProp == "OFR";
        }

        public override Predicate<object> GetETFRedemptionDealQueryFilter()
        {
            // Same five codes as the entrust filter, applied to DealQryResponse objects under the
            // same casting rule.
            return o => (o as DealQryResponse).EntrustProp == "P02" || (o as DealQryResponse).EntrustProp == "N" ||
                    (o as DealQryResponse).EntrustProp == "OFS" || (o as DealQryResponse).EntrustProp == "OFC" || (o as DealQryResponse).EntrustProp == "OFR";
        }

        public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
        {
            double? enableAmount = null;
            var reply = await EnableBuyQuery(request);
            if (!reply.HasError)
            {
                // The buy amount from EnableBuyQuery is returned as the balance, widened to
                // double?; null when the query fails.
                enableAmount = reply.Response.EnableBuyAmount;
            }
            return enableAmount;
        }

        public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
        {
            int? enableAmount = null;
            var reply = await EnableBuyQuery(enableBuyQryRequest);
            if (!reply.HasError)
            {
                // The redeemable amount is the EnableSellAmount of the reply; null when the query
                // fails.
                enableAmount = reply.Response.EnableSellAmount;
            }
            return enableAmount;
        }

        public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
        {
            List<FundSplitMergeEntrustInfo> entrustInfos = new List<FundSplitMergeEntrustInfo>();
            // The TradeData query is awaited before GetEntrustInfos is called, so the filter runs
            // only after that query completes.
            await (user as SecuUser).TradeData.QueryEntrustInfo();
            (user as SecuUser).TradeData.GetEntrustInfos(filter).ForEach(e =>
            {
                // Each matching entrust is copied into a new FundSplitMergeEntrustInfo with
                // InfoType 0; no matches yield an empty list.
                entrustInfos.Add(new FundSplitMergeEntrustInfo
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
                    ReportTime=e.ReportTime
                });
            });
            return entrustInfos;
        }

        public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
        {
            // The request carries entrust number, prop and exchange type and is sent through the
            // SecuUser API.
            SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user) { EntrustNo = entrustNo, EntrustProp = entrustProp, ExchangeType = exchangeType };
            return await (user as SecuUser).Api.SecuprtWithdraw(request);
        }

        public override Predicate<object> GetSHLOFEntrustQueryFilter()
        {
            // Matches the same five codes as the open fund filters below.
            return o => (o as EntrustQryResponse).EntrustProp == "LFS" || (o as EntrustQryResponse).EntrustProp == "LFC" || (o as EntrustQryResponse).EntrustProp == "LFR" ||
                    (o as EntrustQryResponse).EntrustProp == "LFT" || (o as EntrustQryResponse).EntrustProp == "L";
        }

        public override Predicate<object> GetSHLOFDealQueryFilter()
        {
            return o => (o as DealQryResponse).EntrustProp == "LFS" || (o as DealQryResponse).EntrustProp == "LFC" || (o as DealQryResponse).EntrustProp == "LFR" ||
                (o as DealQryResponse).EntrustProp == "LFT" || (o as DealQryResponse).EntrustProp == "L";
        }

        public override Predicate<object> GetOpenFundEntrustQueryFilter()
        {
            // Identical code set to the SHLOF entrust filter, so the open fund and SHLOF views
            // select the same entrusts.
            return o => (o as EntrustQryResponse).EntrustProp == "LFS" || (o as EntrustQryResponse).EntrustProp == "LFC" || (o as EntrustQryResponse).EntrustProp == "LFR" ||
               (o as EntrustQryResponse).EntrustProp == "LFT" || (o as EntrustQryResponse).EntrustProp == "L";
        }

        public override Predicate<object> GetOpenFundDealQueryFilter()
        {
            return o => (o as DealQryResponse).EntrustProp == "LFS" || (o as DealQryResponse).EntrustProp == "LFC" || (o as DealQryResponse).EntrustProp == "LFR" ||
                 (o as DealQryResponse).EntrustProp == "LFT" || (o as DealQryResponse).EntrustProp == "L";
        }

        public override async Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<NewStockQryResponse>();
        }

        public override async Task<Reply<NewStockQryResponse>> QueryNewBond(NewStockQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<NewStockQryResponse>();
        }

        public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
        {
            // Unlike QuerySecuprtEntrust, no TradeData query is awaited first; the result is
            // whatever GetEntrustInfos returns for the filter at call time.
            await Task.Delay(1);
            return (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetEntrustInfos(entrustFilter);
        }

        public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
        {
            await Task.Delay(1);
            return (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetDealInfos(dealFilter);
        }

        public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
        {
            Reply<SecuprtEntrustQryResponse> reply = new Reply<SecuprtEntrustQryResponse>();
            // Awaited before the read so the copy below is taken after QueryEntrustInfo completes.
            await (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.QueryEntrustInfo();
            List<EntrustQryResponse> entrusts = (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetEntrustInfos(filter);
            // Each filtered entrust becomes a SecuprtEntrustQryResponse added to reply.Result;
            // with no matches nothing is added and this method sets no error.
            for (int i = 0; i < entrusts.Count; i++)
            {
                SecuprtEntrustQryResponse entrust = new SecuprtEntrustQryResponse
                {
                    InitDate = entrusts[i].InitDate,
                    FundAccount = entrusts[i].FundAccount,
                    StockAccount = entrusts[i].StockAccount,
                    EntrustNo = entrusts[i].EntrustNo,
                    EntrustTime = entrusts[i].EntrustTime,
                    EntrustStatus = entrusts[i].EntrustStatus,
                    BusinessAmount = entrusts[i].BusinessAmount,
                    BusinessPrice = entrusts[i].BusinessPrice,
                    EntrustPrice = entrusts[i].EntrustPrice,
                    EntrustProp = entrusts[i].EntrustProp,
                    StockCode = entrusts[i].StockCode,
                    StockName = entrusts[i].StockName,
                    ExchangeType = entrusts[i].ExchangeType,
                    BusinessBalance = entrusts[i].BusinessBalance,
                    CancelInfo = entrusts[i].CancelInfo,
                    EntrustType = entrusts[i].EntrustType,
                    EntrustBS = entrusts[i].EntrustBS,
                    EntrustAmount = entrusts[i].EntrustAmount,
                    WithdrawAmount = entrusts[i].WithdrawAmount,
                    AccountCode = entrusts[i].AccountCode,
                    AssetProp = entrusts[i].AssetProp
                };
                reply.Result.Add(entrust);
            }
            return reply;
        }

        public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
        {
            Reply<SecuprtDealQryResponse> reply = new Reply<SecuprtDealQryResponse>();
            // Same order as the entrust query: QueryDealInfo is awaited, then the filtered deals
            // are copied into reply.Result one by one.
            await (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.QueryDealInfo();
            List<DealQryResponse> deals = (user as Bribebex.PBOXFAST.Infrastructure.SecuUser).TradeData.GetDealInfos(filter);
            for (int i = 0; i < deals.Count; i++)
            {
                SecuprtDealQryResponse item = new SecuprtDealQryResponse
                {
                    InitDate = deals[i].InitDate,
                    EntrustNo = deals[i].EntrustNo,
                    BusinessId = deals[i].BusinessId,
                    StockCode = deals[i].StockCode,
                    StockName = deals[i].StockName,
                    EntrustBS = deals[i].EntrustBS,
                    FundAccount = deals[i].FundAccount,
                    StockAccount = deals[i].StockAccount,
                    BusinessPrice = deals[i].BusinessPrice,
                    BusinessAmount = deals[i].BusinessAmount,
                    BusinessBalance = deals[i].BusinessBalance,
                    BusinessTime = deals[i].BusinessTime,
                    ExchangeType = deals[i].ExchangeType,
                    RealStatus = deals[i].RealStatus,
                    RealType = deals[i].RealType,
                    EntrustProp = deals[i].EntrustProp,
                    EntrustType = deals[i].EntrustType,
                    AccountCode = deals[i].AccountCode
                };
                reply.Result.Add(item);
            }
            return reply;
        }

        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Both keys must exist in dics or the indexer throws KeyNotFoundException; the list
            // always holds these two plugins in this order.
            return new List<IPlugin>() { dics["MulAccountTrade"], dics["MulAccountOpenedFundTrade"] };
        }

        public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
        {
            // Four codes match here, without LFT, unlike the open fund entrust filter.
            return o => (o as EntrustQryResponse).EntrustProp == "L" || (o as EntrustQryResponse).EntrustProp == "LFS" ||
                 (o as EntrustQryResponse).EntrustProp == "LFC" || (o as EntrustQryResponse).EntrustProp == "LFR";
        }

        public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
        {
            // The deal filter also accepts prop "3", which the matching entrust filter does not.
            return o => (o as DealQryResponse).EntrustProp == "L" || (o as DealQryResponse).EntrustProp == "3" ||
                (o as DealQryResponse).EntrustProp == "LFS" || (o as DealQryResponse).EntrustProp == "LFC" || (o as DealQryResponse).EntrustProp == "LFR";
        }

        /// <summary>
        /// Leaves the collection unchanged, so no plugins are added.
        /// </summary>
        public override void GetMajorShareholderReductionPlugins(System.Collections.ObjectModel.ObservableCollection<IQueryPlugin> plugins)
        {
        }

        public override bool IsVaildToolCode(string exchangeType)
        {
            // Exchange types "G" and "S" are rejected; any other value, including null, is
            // accepted.
            if (exchangeType == "G" || exchangeType == "S")
                return false;
            else
                return true;
        }

        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            // Same QueryStockInfo lookup as GetStockInfo, without the delist check.
            return this.QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        #region 信用交易
        public override async Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
        {
            int? enableSellAmount = null;
            if (inputConfirmResult != null)
            {
                // Sell-side query ('2') against the credit account, with AssetProp taken from the
                // user and EntrustProp "0".
                var request = new SecuMaxBuyQryRequest(user)
                {
                    StockCode = inputConfirmResult.StockCode,
                    ExchangeType = inputConfirmResult.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustBs = '2',
                    EntrustType = entrustType,
                    AssetProp = user.AssetProp,
                    EntrustProp = "0",
                };
                // Requires the user to be a CreUser.
                var reply = await (user as CreUser).Api.QuerySecuMaxBuy(request);
                if (!reply.HasError)
                {
                    // Same larger-of-two rule as GetEnableSellAmount.
                    enableSellAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
                else
                {
                    // On error the message is shown in a box and null is returned, so callers get
                    // no amount.
                    Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "错误");
                }
            }
            return enableSellAmount;
        }
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Returns a newly built reply without calling the API; the unfreeze override below
            // does the same.
            return new Reply<MarginCollateralFrozeResponse>();
        }
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            await Task.Delay(1);
            // Returns null without any query.
            return null;
        }
        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // The transfer uses the credit user's token; the securities user passed in is not
            // read.
            return creUser.UserToken;
        }
        public override async Task<Reply<CapitalQryResponse>> QueryMarginUFTCapital()
        {
            return await (user as CreUser).Api.QueryMarginCapital(new CapitalQryRequest(user));
        }
        public override async Task<Reply<WithdrawResponse>> MarginWithdraw(MarginWithdrawRequest request)
        {
            var creUser = AssureCreUser();
            Bribebex.TradeApi.MarginEntrustQryResponse result;
            // If the entrust number is in the credit user's cached entrusts, its prop, type and
            // direction replace those on the request; otherwise the request is sent with the
            // caller's values.
            if (creUser.TradeData.EntrustDictionary.TryGetValue(request.EntrustNo, out result))
            {
                request.EntrustProp = result.EntrustProp;
                request.EntrustType = result.EntrustType;
                request.EntrustBS = result.EntrustBS;
            }
            return await creUser.Api.MarginWithdraw(request);
        }
        public override int MarginWithdrawAsync(MarginWithdrawRequest request, int requestId)
        {
            var creUser = AssureCreUser();
            Bribebex.TradeApi.MarginEntrustQryResponse result;
            // Same enrichment as MarginWithdraw, but nothing is awaited: the int from the API's
            // MarginWithdrawAsync is returned, with the caller's requestId passed through.
            if (creUser.TradeData.EntrustDictionary.TryGetValue(request.EntrustNo, out result))
            {
                request.EntrustProp = result.EntrustProp;
                request.EntrustType = result.EntrustType;
                request.EntrustBS = result.EntrustBS;

            }
            return creUser.Api.MarginWithdrawAsync(request, requestId);
        }
        #endregion

        #region 期权业务
        public override string GetOptionFundAccount()
        {
            // Both fund account getters return the same OptionUser FundAccount.
            return (user as OptionUser).FundAccount;
        }

        public override string GetOptionFundAccountOpt()
        {
            return (user as OptionUser).FundAccount;
        }
        public override async Task<Reply<OptionEntrustResponse>> OptionExerciseEntrust(OptionEntrustRequest request)
        {
            return await (user as OptionUser).Api.HTSExercise(request);
        }
        public override async Task<Reply<OptionWithdrawResponse>> GetOptionWithdraw(OptionWithdrawRequest optionWithdrawRequest)
        {
            // EntrustOC 'X' routes the cancel to HTSExerciseWithdraw; any other value uses the
            // ordinary Withdraw.
            if ((optionWithdrawRequest).EntrustOC == 'X')
            {
                return await (user as OptionUser).Api.HTSExerciseWithdraw(optionWithdrawRequest);
            }
            return await (user as OptionUser).Api.Withdraw((optionWithdrawRequest));
        }
        public override double GetExercisePrice(OptionQryPositionResponse positionItem)
        {
            // Falls back to 0 when the option code is not in AllOptionCodeDic, so callers cannot
            // tell a missing code from a zero price.
            double exercisePrice = 0;
            OptionQryOptionCodeResponse response;
            if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode, out response))
            {
                exercisePrice = response.ExercisePrice;
            }
            return exercisePrice;
        }
        #endregion
    }
}
