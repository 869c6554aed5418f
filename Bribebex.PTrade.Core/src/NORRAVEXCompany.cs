using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
 public class NORRAVEXCompany : HSCompany
        {
            private User user;

            public NORRAVEXCompany(User user) : base(user)
            {
                this.user = user;
            }

            public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
            {
                await Task.Delay(1);
                return QueryStockInfo(request.StockCode, request.ExchangeType);
            } //get stock

            /// <summary>
            /// Returns null when inputConfirmResult is null or the query fails. Callers must tell
            /// null (unknown) apart from zero (nothing to sell).
            /// </summary>
            public override async Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
            {
                int? result = null;
                if (inputConfirmResult != null)
                {
                    EnableBuyQryRequest request = new EnableBuyQryRequest(user)
                    {
                        StockCode = inputConfirmResult.StockCode,
                        ExchangeType = inputConfirmResult.ExchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustProp = entrustProp,
                        EntrustBs = '2',
                        StockAccount = inputConfirmResult.StockAccount
                    };

                    Reply<EnableBuyQryResponse> reply; //港股

                    // Exchange types "G" and "S" use the Hong Kong enable-buy query on the
                    // SecuUser API. All other exchange types use the base EnableBuyQuery. The cast
                    // assumes the user is a SecuUser.
                    if (request.ExchangeType == "G" || request.ExchangeType == "S")
                    {
                        reply = await (user as SecuUser).Api.QueryHKEnableBuy(request);
                    }
                    else
                    {
                        reply = await this.EnableBuyQuery(request);
                    }

                    if (!reply.HasError)
                    {
                        // Takes the larger of EnableSellAmount and EnableAmount, so a zero in one
                        // field does not hide a quantity reported in the other. When the reply has
                        // an error the result stays null.
                        result = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                    }
                }
                return result;
            }

            public override int GetNewStockSubscribeAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
            {
                // Codes starting "688" or "689" on exchange type "1" use the StibEnableQuota.
                // Every other code, including those prefixes on other exchange types, uses
                // EnableAmount.
                if ((!(newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) || newStockInfo.ExchangeType != "1"))
                {
                    // The subscribable amount is the smaller of the HighAmount cap and the
                    // quota. For example, HighAmount 5000 and quota 3000 gives 3000.
                    return newStockInfo.HighAmount < newStockQuotaInfo.EnableAmount ? newStockInfo.HighAmount : newStockQuotaInfo.EnableAmount;
                }
                else
                {
                    return newStockInfo.HighAmount < newStockQuotaInfo.StibEnableQuota ? newStockInfo.HighAmount : newStockQuotaInfo.StibEnableQuota;
                }
            }

            public override int GetNewStockUseableAmount(NewStockQryResponse newStockInfo, PurchaseQuotaQryResponse newStockQuotaInfo)
            {
                // Uses the same code-prefix and exchange-type test as GetNewStockSubscribeAmount,
                // so both methods pick the same quota field.
                if ((!(newStockInfo.StockCode.StartsWith("688") || newStockInfo.StockCode.StartsWith("689")) || newStockInfo.ExchangeType != "1"))
                {
                    return newStockQuotaInfo.EnableAmount;
                }
                else
                {
                    return newStockQuotaInfo.StibEnableQuota;
                }
            }

            public override string GetETFRedemptionEntrustProp(EntrustMode entrustMode)
            {
                // Subscribe maps to "P02" and every other mode maps to "N". Both values must stay
                // in the ETF entrust and deal filters below.
                return entrustMode == EntrustMode.Subscribe ? "P02" : "N";
            }

            public override Predicate<object> GetETFRedemptionEntrustQueryFilter()
            {
                return new Predicate<object>(o =>
                {
                    // Uses an "as" cast, so an object that is not an EntrustQryResponse becomes
                    // null and the next line throws. Only pass entrust records to this filter.
                    var request = o as EntrustQryResponse;
                    return request.EntrustProp == "P02" || request.EntrustProp == "N" || request.EntrustProp == "OFS" || request.EntrustProp == "OFC" || request.EntrustProp == "OFR";
                });
            }

            public override Predicate<object> GetETFRedemptionDealQueryFilter()
            {
                return new Predicate<object>(o =>
                {
                    // Same cast rule as the entrust filter: this filter only accepts
                    // DealQryResponse objects.
                    var request = o as DealQryResponse;
                    return request.EntrustProp == "P02" || request.EntrustProp == "N" || request.EntrustProp == "OFS" || request.EntrustProp == "OFC" || request.EntrustProp == "OFR";
                });
            }

            public override async Task<double?> GetSHLOFEnableBalance(EnableBuyQryRequest request)
            {
                double? enableAmount = null;
                // The LOF figure is read from EnableBuyAmount, whatever buy/sell side the caller
                // set on the request.
                var response = await EnableBuyQuery(request);
                if (!response.HasError)
                {
                    enableAmount = response.Response.EnableBuyAmount;
                }
                return enableAmount;
            }

            public override async Task<List<FundSplitMergeEntrustInfo>> GetAHFundEntrustInfos(Predicate<object> filter)
            {
                var entrustInfos = new List<FundSplitMergeEntrustInfo>();
                // Refreshes the cached entrust records before filtering, so the list reflects the
                // latest query. The filter passed in must actually be a
                // Predicate<EntrustQryResponse>, or the cast throws.
                await (user as SecuUser).TradeData.QueryEntrustInfo();
                (user as SecuUser).TradeData.GetEntrustInfos(filter).ForEach(e => entrustInfos.Add(new FundSplitMergeEntrustInfo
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
                }));
                return entrustInfos;
            }

            public override async Task<int?> GetFundRedeemEnableAmount(EnableBuyQryRequest enableBuyQryRequest)
            {
                int? enableAmount = null;
                Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
                if (!reply.HasError)
                {
                    enableAmount = reply.Response.EnableSellAmount;
                }
                return enableAmount;
            }

            public override async Task<int?> GetImpawnEnableAmount(InputConfirmResponse inputConfirmResult, EnableBuyQryRequest enableBuyQryRequest)
            {
                int? enableAmount = null;
                Reply<EnableBuyQryResponse> reply = await EnableBuyQuery(enableBuyQryRequest);
                if (!reply.HasError)
                {
                    // A request with side '1' reads EnableBuyAmount. Any other side reads
                    // EnableSellAmount.
                    enableAmount = enableBuyQryRequest.EntrustBs == '1' ? reply.Response.EnableBuyAmount : reply.Response.EnableSellAmount;
                }
                return enableAmount;
            }

            public override char GetReverseAmountQueryBs(char entrustBs)
            {
                // The reverse-side query keeps the same buy/sell flag unchanged.
                return entrustBs;
            }

            public override async Task<Reply> MoneyMarketFundWithdraw(string entrustNo, string stockCode, string exchangeType, string entrustProp)
            {
                // The stockCode argument is not copied onto the withdraw request; only the entrust
                // number, entrust prop and exchange type are sent.
                SecuprtWithdrawRequest request = new SecuprtWithdrawRequest(user)
                {
                    EntrustNo = entrustNo,
                    EntrustProp = entrustProp,
                    ExchangeType = exchangeType
                };
                return await (user as SecuUser).Api.SecuprtWithdraw(request);
            }

            public override async Task<Reply<InputConfirmResponse>> GetHKStockInfo(string stockCode, string exchangeType, string entrustProp)
            {
                // No remote lookup is made. The reply is built locally, with stock type fixed at
                // "0" and the name taken from MarketExchangeTypeHelper.
                await Task.Delay(1);
                var confirm = new Reply<InputConfirmResponse>();
                confirm.Response.StockCode = stockCode;
                confirm.Response.ExchangeType = exchangeType;
                confirm.Response.StockType = "0";
                confirm.Response.StockName = MarketExchangeTypeHelper.GetStockName(stockCode, exchangeType);
                return confirm;
            }

            public override int GetHKEntrustAmountInterval(InputConfirmResponse inputConfirm, char entrustBs)
            {
                // 500 is the fallback lot size. It is kept if the snapshot callback does not run
                // before the method returns.
                int interval = 500;
                string stockCode = inputConfirm.StockCode;
                // The snapshot lookup expects a market code, so the exchange type is converted
                // first.
                string exchangeType = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(inputConfirm.ExchangeType);
                QuoteHelper.GetSnapshot(stockCode, exchangeType, snapshot => { interval = snapshot.SharesPerHand; });
                return interval;
            }

            public override async Task<List<EntrustQryResponse>> QuerySecuSecuprtCombEntrust(Predicate<EntrustQryResponse> entrustFilter, SecuprtEntrustQryRequest secuprtEntrustRequest)
            {
                await Task.Delay(1);
                List<EntrustQryResponse> Response = new List<EntrustQryResponse>();
                // Reads the cached entrust records without refreshing them. The request argument
                // is not used.
                Response = (user as SecuUser).TradeData.GetEntrustInfos(entrustFilter);
                return Response;
            }

            public override async Task<List<DealQryResponse>> QuerySecuSecuprtCombDeal(Predicate<DealQryResponse> dealFilter, SecuprtDealQryRequest secuprtDealRequest)
            {
                await Task.Delay(1);
                List<DealQryResponse> Response = new List<DealQryResponse>();
                // Reads the cached deal records without refreshing them. The request argument is
                // not used.
                Response = (user as SecuUser).TradeData.GetDealInfos(dealFilter);
                return Response;
            }

            public override async Task<Reply<SecuprtEntrustQryResponse>> QuerySecuprtEntrust(Predicate<object> filter, SecuprtEntrustQryRequest secuprtRequest)
            {
                var reply = new Reply<SecuprtEntrustQryResponse>();
                // Refreshes the entrusts first so the filtered copy is current. The filter must be
                // a Predicate<EntrustQryResponse>.
                await (user as SecuUser).TradeData.QueryEntrustInfo();
                var tmpList = (user as SecuUser).TradeData.GetEntrustInfos(filter);
                for (int i = 0; i < tmpList.Count; i++)
                {
                    var temp = new SecuprtEntrustQryResponse()
                    {
                        InitDate = tmpList[i].InitDate,
                        FundAccount = tmpList[i].FundAccount,
                        StockAccount = tmpList[i].StockAccount,
                        EntrustNo = tmpList[i].EntrustNo,
                        EntrustTime = (tmpList[i].EntrustTime),
                        EntrustStatus = tmpList[i].EntrustStatus,
                        BusinessAmount = tmpList[i].BusinessAmount,
                        BusinessPrice = tmpList[i].BusinessPrice,
                        EntrustPrice = tmpList[i].EntrustPrice,
                        EntrustProp = tmpList[i].EntrustProp,
                        StockCode = tmpList[i].StockCode,
                        StockName = tmpList[i].StockName,
                        ExchangeType = tmpList[i].ExchangeType,
                        BusinessBalance = tmpList[i].BusinessBalance,
                        CancelInfo = tmpList[i].CancelInfo,
                        EntrustType = tmpList[i].EntrustType,
                        EntrustBS = tmpList[i].EntrustBS,
                        EntrustAmount = tmpList[i].EntrustAmount,
                        WithdrawAmount = tmpList[i].WithdrawAmount,
                        AccountCode = tmpList[i].AccountCode,
                        AssetProp = tmpList[i].AssetProp,
                    };
                    reply.Result.Add(temp);
                }
                return reply;
            } //QuerySecuprtEntrust

            public override async Task<Reply<SecuprtDealQryResponse>> QuerySecuprtDeal(Predicate<object> filter, SecuprtDealQryRequest secuprtRequest)
            {
                var reply = new Reply<SecuprtDealQryResponse>();
                // Refreshes the deals first. The filter must be a Predicate<DealQryResponse>.
                await (user as SecuUser).TradeData.QueryDealInfo();
                var tmpList = (user as SecuUser).TradeData.GetDealInfos(filter);
                for (int i = 0; i < tmpList.Count; i++)
                {
                    var temp = new SecuprtDealQryResponse()
                    {
                        InitDate = tmpList[i].InitDate,
                        EntrustNo = tmpList[i].EntrustNo,
                        BusinessId = tmpList[i].BusinessId,
                        StockCode = tmpList[i].StockCode,
                        StockName = tmpList[i].StockName,
                        EntrustBS = tmpList[i].EntrustBS,
                        FundAccount = tmpList[i].FundAccount,
                        StockAccount = tmpList[i].StockAccount,
                        BusinessPrice = tmpList[i].BusinessPrice,
                        BusinessAmount = tmpList[i].BusinessAmount,
                        BusinessBalance = tmpList[i].BusinessBalance,
                        BusinessTime = tmpList[i].BusinessTime,
                        ExchangeType = tmpList[i].ExchangeType,
                        RealStatus = tmpList[i].RealStatus,
                        RealType = tmpList[i].RealType,
                        EntrustProp = tmpList[i].EntrustProp,
                        EntrustType = tmpList[i].EntrustType,
                        AccountCode = tmpList[i].AccountCode,
                    };
                    reply.Result.Add(temp);
                }
                return reply;
            } //QuerySecuprtDeal

            public override async Task<int> GetETFRedeemAmount(string etfCode, string etfExchangeType)
            {
                int etfRedeemAmount = 0;

                // The redeemable quantity is found by a sell-side ('2') enable query with entrust
                // prop "N" at a nominal price of 1. The price only has to be valid for the query.
                EnableBuyQryRequest request = new EnableBuyQryRequest(user)
                {
                    StockCode = etfCode,
                    ExchangeType = etfExchangeType,
                    EntrustPrice = 1,
                    EntrustProp = "N",
                    EntrustBs = '2'
                };

                var reply = await EnableBuyQuery(request);
                if (!reply.HasError)
                {
                    // A failed query returns 0, not null, so failure looks the same as having
                    // nothing to redeem.
                    etfRedeemAmount = reply.Response.EnableSellAmount;
                }
                return etfRedeemAmount;
            }

            /// <summary>
            /// Adds no plugins; the collection is left unchanged.
            /// </summary>
            public override void GetMajorShareholderReductionPlugins(ObservableCollection<IQueryPlugin> plugins)
            {
            }

            public override Predicate<object> GetMulAccountOpenFundEntrustQueryFilter()
            {
                return new Predicate<object>(o =>
                {
                    var response = o as EntrustQryResponse;
                    return response.EntrustProp == "L" || response.EntrustProp == "LFS" || response.EntrustProp == "LFC" || response.EntrustProp == "LFR";
                });
            }

            public override Predicate<object> GetMulAccountOpenFundDealQueryFilter()
            {
                return new Predicate<object>(o =>
                {
                    var response = o as DealQryResponse;
                    // The deal filter also accepts entrust prop "3". The entrust filter above does
                    // not.
                    return response.EntrustProp == "L" || response.EntrustProp == "3" || response.EntrustProp == "LFS" || response.EntrustProp == "LFC" || response.EntrustProp == "LFR";
                });
            }

            /// <summary>
            /// Returns 0 on a query error. It uses the same larger-of-two rule as
            /// GetEnableSellAmount.
            /// </summary>
            public override async Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
            {
                int enableAmount = 0;
                EnableBuyQryRequest enableBuyQryRequest = new EnableBuyQryRequest(user)
                {
                    StockCode = request.StockCode,
                    ExchangeType = request.ExchangeType,
                    EntrustPrice = entrustPrice,
                    EntrustProp = request.EntrustProp,
                    EntrustBs = '2'
                };

                var reply = await EnableBuyQuery(enableBuyQryRequest);
                if (!reply.HasError)
                {
                    enableAmount = reply.Response.EnableSellAmount > reply.Response.EnableAmount ? reply.Response.EnableSellAmount : reply.Response.EnableAmount;
                }
                return enableAmount;
            }

            public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
            {
                await Task.Delay(1);
                return QueryStockInfo(request.StockCode, request.ExchangeType);
            }

            public override async Task<int?> GetMarginEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, char entrustType)
            {
                int? result = null;
                if (inputConfirmResult != null)
                {
                    var request = new SecuMaxBuyQryRequest(user)
                    {
                        StockCode = inputConfirmResult.StockCode,
                        ExchangeType = inputConfirmResult.ExchangeType,
                        EntrustPrice = entrustPrice,
                        EntrustBs = '2',
                        EntrustType = entrustType,
                        EntrustProp = "0",
                        AssetProp = user.AssetProp
                    };
                    // Margin accounts use the credit user's max-buy query with EntrustProp "0" and
                    // the user's AssetProp. The cast assumes the user is a CreUser.
                    var response = await (user as CreUser).Api.QuerySecuMaxBuy(request);
                    if (!response.HasError)
                    {
                        result = response.Response.EnableSellAmount > response.Response.EnableAmount ? response.Response.EnableSellAmount : response.Response.EnableAmount;
                    }
                    else
                    {
                        // On a failed query the error is shown in a message box, the result stays
                        // null, and nothing is thrown.
                        Bribebex.WPF.Core.MessageBox.Error(response.ErrorInfo, "错误");
                    }
                }
                return result;
            }

            /// <summary>
            /// No request is sent. An empty reply is returned at once.
            /// </summary>
            public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
            {
                await Task.Delay(1);
                var reply = new Reply<MarginCollateralFrozeResponse>();
                return reply;
            }

            /// <summary>
            /// Like the freeze call, this only returns an empty reply.
            /// </summary>
            public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
            {
                await Task.Delay(1);
                var reply = new Reply<MarginCollateralUnfrozeResponse>();
                return reply;
            }

            public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
            {
                int? enableAmount = null;
                var reply = await CrdtAssureEnableQuery(request);
                if (reply.HasError)
                {
                    // The error is only logged and null is returned. The secuUser and
                    // secuStockAccount arguments are not used.
                    LogHelper.LogInfo(reply.ErrorInfo, "GetCrdtAssureEnable");
                    return enableAmount;
                }
                enableAmount = reply.Response.EnableAmount;
                // A negative enable amount from the query is turned into null, so callers see it
                // as no value.
                enableAmount = (enableAmount < 0 ? null : enableAmount);
                return enableAmount;
            }

            public override async Task<List<SecuprtEntrustQryResponse>> GetMarginAHStockEntrustInfos(Predicate<object> filter, string enEntrustProp)
            {
                var entrustInfos = new List<SecuprtEntrustQryResponse>();
                // Refreshes the credit user's entrusts before filtering. The filter must be a
                // Predicate<MarginEntrustQryResponse>, and enEntrustProp is not applied.
                await (user as CreUser).TradeData.QueryEntrustInfo();
                (user as CreUser).TradeData.GetEntrustInfos(filter).ForEach(e => entrustInfos.Add(new SecuprtEntrustQryResponse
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
                }));
                return entrustInfos;
            }

            public override async Task<List<SecuprtDealQryResponse>> GetMarginAHStockDealInfos(Predicate<object> filter)
            {
                var dealInfos = new List<SecuprtDealQryResponse>();
                // Refreshes the credit user's deals before filtering. The filter must be a
                // Predicate<MarginDealQryResponse>.
                await (user as CreUser).TradeData.QueryDealInfo();
                (user as CreUser).TradeData.GetDealInfos(filter).ForEach(d => dealInfos.Add(
                    new SecuprtDealQryResponse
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
                    }));
                return dealInfos;
            }

            public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
            {
                // The token for a collateral transfer always comes from the credit user.
                return creUser.UserToken;
            }

            public override double GetExercisePrice(OptionQryPositionResponse positionItem)
            {
                double exercisePrice = 0.0;
                OptionQryOptionCodeResponse option;
                // Codes missing from AllOptionCodeDic give an exercise price of 0.0.
                if ((user as OptionUser).TradeData.AllOptionCodeDic.TryGetValue(positionItem.OptionCode, out option))
                {
                    exercisePrice = option.ExercisePrice;
                }
                return exercisePrice;
            }

            public override string GetOptionFundAccount()
            {
                // Returns an empty string here, while GetOptionFundAccountOpt returns the
                // OptionUser's FundAccount.
                return string.Empty;
            }

            public override string GetOptionFundAccountOpt()
            {
                return (user as OptionUser).FundAccount;
            }

            public override List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> coveredInfos)
            {
                // The covered detail is returned unchanged; the account list is not used.
                return coveredInfos;
            }
        }
} 
