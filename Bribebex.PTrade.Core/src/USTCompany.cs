/*
 * Adjusts the trading behaviour inherited from HSCompany for one counter, overriding only the
 * queries and flags that differ. Most credit-account and multi-account overrides return a fixed
 * value or an empty Reply after a one-millisecond delay, so callers get a result without any
 * request being sent. The few real paths do one of three things: reuse the base stock lookup, read
 * positions cached on the user, or send option exercise through the user's API. Each method casts
 * the stored user to SecuUser or OptionUser, so it assumes the account type it needs.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Core
{
    public class USTCompany : HSCompany
    {
        /// <summary>
        /// The account this instance serves; methods cast it to SecuUser or OptionUser depending on
        /// the trading area.
        /// </summary>
        Bribebex.PBOXFAST.Infrastructure.User user;

        public USTCompany(Bribebex.PBOXFAST.Infrastructure.User user)
            : base(user)
        {
            this.user = user;
        }

        #region 普通交易

        /// <summary>
        /// UST要求适当性校验代码不能为空
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<InputConfirmResponse>> GetStockInfo(InputConfirmRequest request)
        {
            // Runs the code check first. Only on success is MarketCode set, to the first market
            // code mapped from the request's exchange type, or to the type's default when the
            // mapping yields none.
            var info = await CheckStockCode(request);
            if (!info.HasError)
                info.Response.MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(request.ExchangeType).FirstOrDefault();
            return info;
        }

        /// <summary>
        /// 获取可卖数量
        /// </summary>
        /// <param name="inputConfirmResult"></param>
        /// <returns></returns>
        public async override Task<int?> GetEnableSellAmount(InputConfirmResponse inputConfirmResult, double entrustPrice, string entrustProp)
        {
            // The delay is the only await. entrustProp is then tested as a substring of "0QRSTUV",
            // so any single character from it passes. Null, empty or other values return null with
            // no position lookup.
            await Task.Delay(1);
            //UST期权不显示可卖数量
            if (string.IsNullOrEmpty(entrustProp) || !"0QRSTUV".Contains(entrustProp))
                return null;
            int? result = null;

            if (inputConfirmResult != null)
            {
                var secuUser = user as SecuUser;
                // Finds the position whose stock code and exchange type both match the confirmed
                // code. When none matches, or the cache is null or empty, result stays null. If
                // several match, the first one's EnableAmount is returned.
                if (secuUser.TradeData.PositionInfos != null && secuUser.TradeData.PositionInfos.Count > 0 && secuUser.TradeData.PositionInfos.Any(p => p.StockCode == inputConfirmResult.StockCode && p.ExchangeType == inputConfirmResult.ExchangeType))
                {
                    result = secuUser.TradeData.PositionInfos.First(p => p.StockCode == inputConfirmResult.StockCode && p.ExchangeType == inputConfirmResult.ExchangeType).EnableAmount;
                }
            }
            return result;
        }

        /// <summary>
        /// 表示是否支持融券卖出反向买入
        /// </summary>
        /// <returns></returns>
        public override bool GetIsSupportBuyRepo()
        {
            return false;
        }

        public override char GetReverseAmountQueryBs(char entrustBs)
        {
            // The reverse-amount query keeps the buy/sell direction that was passed in, with no
            // swap.
            return entrustBs;
        }

        #endregion

        #region 期权交易

        public override bool IsCheckOptionExercisePrice()
        {
            return false;
        }

        public override async Task<Reply<OptionEntrustResponse>> OptionExerciseEntrust(OptionEntrustRequest request)
        {
            // Exercise goes through the UstExercise call on the user's option API, so the user
            // must be an OptionUser.
            return await (user as OptionUser).Api.UstExercise(request);
        }

        public override string GetOptionFundAccount()
        {
            return (user as OptionUser).FundAccount;
        }

        /// <summary>
        /// UST设置回信返回的资金账户 和期权返回的账户相同
        /// </summary>
        /// <returns></returns>
        public override string GetOptionFundAccountOpt()
        {
            return string.Empty;
        }

        /// <summary>
        /// Ust股指期货保值额度
        /// </summary>
        /// <param name="optionAccountInfos"></param>
        /// <param name="coveredInfos"></param>
        /// <returns></returns>
        public override List<OptionQryCoveredResponse> GetOptionCoveredDetail(List<StockAccountQryResponse> optionAccountInfos, List<OptionQryCoveredResponse> coveredInfos)
        {
            // Returns the covered list unchanged; the account list is not used to filter it.
            return coveredInfos;
        }

        #endregion

        #region 信用账号设置

        public override async Task<Reply<InputConfirmResponse>> GetMarglorneVexInfo(SecuCodeEnterRequest request)
        {
            await Task.Delay(1);
            // Reuses the synchronous QueryStockInfo with the request's code and exchange type.
            return QueryStockInfo(request.StockCode, request.ExchangeType);
        }

        /// <summary>
        /// 设置担保物账户冻结
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralFrozeResponse>> SetCollateralFroze(MarginCollateralFrozeRequest request)
        {
            await Task.Delay(1);
            // Returns a new empty Reply without sending any request; the unfreeze method below
            // does the same.
            return new Reply<MarginCollateralFrozeResponse>();
        }

        /// <summary>
        /// 设置担保物账户解冻
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginCollateralUnfrozeResponse>> SetCollateralUnfroze(MarginCollateralUnfrozeRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginCollateralUnfrozeResponse>();
        }

        #endregion

        /// <summary>
        /// 获取信用账户普通股可买量
        /// </summary>
        /// <param name="request">查询参数</param>
        /// <param name="secuUser">信用账户</param>
        /// <param name="secuStockAccount">资金账户</param>
        /// <returns></returns>
        public override async Task<int?> GetCrdtAssureEnable(CrdtAssureEnableRequest request, SecuUser secuUser, string secuStockAccount)
        {
            await Task.Delay(1);
            // Always null, so no buyable amount is produced.
            return null;
        }

        /// <summary>
        /// 信用账户可取/可用资金
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public override async Task<Reply<MarginEntransAmountQryResponse>> QueryMarginEntransAmount(MarginEntransAmountQryRequest request)
        {
            await Task.Delay(1);
            return new Reply<MarginEntransAmountQryResponse>();
        }


        public override string GetCollateraTranserUserToken(SecuUser secuUser, CreUser creUser)
        {
            // Uses the credit user's token for collateral transfer; secuUser is not read.
            return creUser.UserToken;
        }

        /// <summary>
        /// 获取多账号插件字典
        /// </summary>
        /// <param name="dics"></param>
        /// <returns></returns>
        public override List<IPlugin> GetMulAccountPlugins(Dictionary<string, IPlugin> dics)
        {
            // Only the "MulAccountTrade" plugin is returned. The indexer throws
            // KeyNotFoundException if the dictionary lacks that key.
            return new List<IPlugin>() { dics["MulAccountTrade"] };
        }

        /// <summary>
        /// 多账号卖出查询可卖数量
        /// </summary>
        /// <returns></returns>
        public async override Task<int> GetMulAccountEnableSellAmount(InputConfirmRequest request, double entrustPrice)
        {
            await Task.Delay(1);
            // Always 0, regardless of request or price.
            return 0;
        }

        public override bool IsVaildToolCode(string exchangeType)
        {
            // Exchange types "G" and "S" are rejected; any other value, null included, is
            // accepted.
            if (exchangeType == "G" || exchangeType == "S")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取大股东减持查询
        /// </summary>
        /// <param name="plugins"></param>
        public override void GetMajorShareholderReductionPlugins(System.Collections.ObjectModel.ObservableCollection<IQueryPlugin> plugins)
        {

        }

    }
}
