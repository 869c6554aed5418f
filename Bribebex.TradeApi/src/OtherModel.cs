/*
 * Defines message models for a trading API: a stock-code query request, batch withdraw and batch
 * entrust results, and challenge, client-auth and session responses. Constructors either stamp the
 * message with its ETradeMsgTypes code or start the batch detail lists empty. All other values
 * arrive later through property setters.
 */
using System.Collections.Generic;

namespace Bribebex.TradeApi
{
    public class StockCodeQryRequest : Request
    {
        public StockCodeQryRequest(IUser user)
            : base(user)
        {
            // The enum value is cast to the numeric message type code; the user goes to the base
            // Request constructor.
            TradeMsgType = (uint)ETradeMsgTypes.StockCodeQuery;
        }

        public char QueryType { get; set; }
        public string ExchangeType { get; set; }
        public char StockType { get; set; }
        public string StockCode { get; set; }
    }

    public class BatchWithdrawResponse : Response
    {
        public BatchWithdrawResponse()
        {
            // Starts as an empty list rather than null, so details can be appended directly.
            // SuccessNum and FailNum are set separately and are not computed from this list.
            Responses = new List<WithdrawResponse>();
        }

        /// <summary>
        /// 批量撤单成功数量
        /// </summary>
        public int SuccessNum { get; set; }

        /// <summary>
        /// 批量撤单失败数量
        /// </summary>
        public int FailNum { get; set; }

        /// <summary>
        /// 批量撤单明细返回
        /// </summary>
        public IList<WithdrawResponse> Responses { get; set; }
    }

    /// <summary>
    /// 批量交易响应
    /// </summary>
    public class BatchEntrustResponse : Response
    {
        public BatchEntrustResponse()
        {
            // All three detail lists start empty, so a list that is never filled reads as zero
            // entries instead of null.
            Responses = new List<EntrustResponse>();
            OptionResponses = new List<OptionEntrustResponse>();
            SchemeResponses = new List<SchemeOrderResponse>();
        }

        /// <summary>
        /// 批量委托成功数量
        /// </summary>
        public int SuccessNum { get; set; }

        /// <summary>
        /// 批量委托失败数量
        /// </summary>
        public int FailNum { get; set; }

        /// <summary>
        /// 批量委托明细返回
        /// </summary>
        public IList<EntrustResponse> Responses { get; set; }

        /// <summary>
        /// 期权批量委托明细返回
        /// </summary>
        public IList<OptionEntrustResponse> OptionResponses { get; set; }

        /// <summary>
        /// 计划买入明细返回
        /// </summary>
        public IList<SchemeOrderResponse> SchemeResponses { get; set; }
    }

    public class ChallengeResponse : Response
    {
        /// <summary>
        /// 挑战码
        /// </summary>
        public int ChallengeCode { get; set; }

        /// <summary>
        /// 算法map
        /// </summary>
        public int AlgoIndex { get; set; }

        /// <summary>
        /// 挑战次数
        /// </summary>
        public int ChallengeTimes { get; set; }

        public ChallengeResponse()
        {
            // Only the message type is fixed here; the challenge code, algorithm index and count
            // stay zero until set.
            TradeMsgType = (int) ETradeMsgTypes.ChallengeResponse;
        }
    }

    public class FutuClientAuthResponse : Response
    {
        public FutuClientAuthResponse()
        {
            // This response has no fields of its own, so the message type code is all that sets it
            // apart.
            TradeMsgType = (int)ETradeMsgTypes.FutuClientAuth;
        }
    }

    public class FutuGetSessionResponse : Response
    {
        public string SessionId { get; set; }

        public FutuGetSessionResponse()
        {
            // SessionId stays null until it is assigned.
            TradeMsgType = (int)ETradeMsgTypes.GetSession;
        }
    }
}
