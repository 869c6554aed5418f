/*
 * Sends synchronous quote requests over an H5 SDK ISession. The requests cover server info, market
 * info, snapshots, subscriptions, market code lists and daily K-line ranges. Every public query
 * follows the same path: build a request with CreateMessage, fill its fields and record groups,
 * send it with SyncCall using the shared timeout, then map the outcome onto an OperateReply. The
 * outcomes are a failed creation, a null response, a nonzero response ErrorNo, an
 * H5SessionException, or success. The request is disposed in the finally block. A successful
 * response is handed to the caller in OperateReply.HsCommMessage and is meant to be released
 * through ResponseDispose once it has been read.
 */
using System.Collections.Generic;
using Alnonex.H5.SDK;
using Bribebex.Core;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// H5SDK接口帮助数据
    /// </summary>
    public static class H5SdkHelper
    {
        /// <summary>
        /// Every SyncCall in this class passes this value as its timeout argument. It is a mutable
        /// static, so a change affects all later calls from every method here.
        /// </summary>
        private static int _requestTimeout = 30000; //请求响应超时时间
        /// <summary>
        /// 查询服务器日期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply QueryServerInfo(ISession h5Session)
        {
            // Each exit below sets HasError, ErrorNo and ErrorInfo explicitly. HsCommMessage is
            // assigned only on success, so callers should test HasError before reading it.
            var reply = new OperateReply();

            IHsCommMessage request = null;
            try
            {
                // No fields are written to this request before it is sent. Whatever the server
                // returns is passed back as the response.
                request = h5Session.CreateMessage(3, 1004, 0);
                // An ErrorNo of -1 marks failures found on this side, such as no request object or
                // no response. This keeps them apart from the server's own error number, which is
                // copied in the nonzero ErrorNo branch.
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.CreateMessageError);
                    return reply;
                }

                IHsCommMessage response = new HsCommMessage();
                // This call blocks until SyncCall returns. A null result is reported as
                // SyncCallError with ErrorNo -1, not as a server error.
                response = h5Session.SyncCall(request, _requestTimeout);
                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.SyncCallError);
                    return reply;
                }

                // A nonzero ErrorNo comes from the server. It is cast to int for the reply, and
                // both the number and the server text are formatted into the ResponseError
                // description.
                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), response.ErrorNo, response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    // The response is not disposed here. Ownership passes to the caller, which
                    // must release it after reading its fields, for example through
                    // ResponseDispose.
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                // Only H5SessionException is turned into a reply. Any other exception, such as a
                // NullReferenceException from a null session, propagates to the caller, although
                // the finally block still runs.
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                // This runs on every path, including the early returns and the catch, so the
                // request is released once per call. The null-conditional covers CreateMessage
                // having returned null.
                request?.Dispose();
            }
        }

        /// <summary>
        /// 查询行情市场信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply QueryMarketInfo(ISession h5Session, List<string> listMarkets)
        {
            var reply = new OperateReply();

            IHsCommMessage request = null;
            try
            {
                // The flow matches QueryServerInfo, except that a group of market records is added
                // before the call.
                request = h5Session.CreateMessage(3, 2002, 0);
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.CreateMessageError);
                    return reply;
                }

                // Each market string becomes one record holding field 20018. An empty list sends
                // the group with no records, and a null list throws in the foreach, outside what
                // the catch handles.
                IGroup groupMarket = request.SetGroup(30065);          //市场选择
                foreach (var item in listMarkets)
                {
                    groupMarket.AddRecord().GetItem(20018).SetString(item);
                }

                IHsCommMessage response = new HsCommMessage();
                response = h5Session.SyncCall(request, _requestTimeout);
                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.SyncCallError);
                    return reply;
                }

                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), response.ErrorNo, response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                request?.Dispose();
            }
        }

        /// <summary>
        /// 获取行情快照
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply QuerySnapshot(ISession h5Session, List<H5SdkQuoteCode> listCodes)
        {
            // QuerySnapshot and Subscribe fill identical code records, so one H5SdkQuoteCode list
            // can be passed to both.
            var reply = new OperateReply();

            IHsCommMessage request = null;
            try
            {
                request = h5Session.CreateMessage(3, 3001, 0);
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.CreateMessageError);
                    return reply;
                }

                request.GetItem(61).SetInt8(1);                 //是否查询最新品牌 1：查询
                IGroup groupCode = request.SetGroup(20030);     //多品种查询
                // One record is added per H5SdkQuoteCode, in list order. Duplicate entries are
                // sent as separate records, and a null item throws when its quoteCode is read.
                foreach (var item in listCodes)
                {
                    var iRecord = groupCode.AddRecord();
                    iRecord.GetItem(48).SetString(item.quoteCode);      //证券代码
                    iRecord.GetItem(167).SetString(item.quoteType);     //证券市场
                }

                IHsCommMessage response = new HsCommMessage();
                response = h5Session.SyncCall(request, _requestTimeout);
                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.SyncCallError);
                    return reply;
                }

                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), response.ErrorNo, response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                request?.Dispose();
            }
        }

        /// <summary>
        /// 订阅行情
        /// </summary>
        /// 订阅类型：0=订阅新行情|1=订阅新指数
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply Subscribe(ISession h5Session,List<H5SdkQuoteCode> listCodes,byte subType)
        {
            // This method differs from the query methods in two ways: subType is written into
            // field 13, and subType also picks the word placed into every error text.
            var reply = new OperateReply();

            IHsCommMessage request = null;
            try
            {
                request = h5Session.CreateMessage(3, 4001, 0);
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.CreateMessageError);
                    return reply;
                }

                request.GetItem(61).SetInt8(1);         //是否查询最新品牌 1：查询
                request.GetItem(13).SetInt8(subType);   //订阅类型：0=订阅新行情|1=订阅新指数

                IGroup groupCode = request.SetGroup(20030);     //多品种查询
                foreach (var item in listCodes)
                {
                    var iRecord = groupCode.AddRecord();
                    iRecord.GetItem(48).SetString(item.quoteCode);      //证券代码
                    iRecord.GetItem(167).SetString(item.quoteType);     //证券市场
                }

                IHsCommMessage response = new HsCommMessage();
                response = h5Session.SyncCall(request, _requestTimeout);
                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    // In this method the error templates get the code kind as their first
                    // argument, ahead of the error number and text. A subType of 1 inserts 指数, and
                    // any other value, including 0, inserts 代码.
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.SyncCallError), subType==1?"指数":"代码");
                    return reply;
                }

                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), subType == 1 ? "指数" : "代码", response.ErrorNo, response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    // Success means the synchronous reply carried ErrorNo 0. The response is still
                    // returned, so the caller has to read it and then dispose it.
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), subType == 1 ? "指数" : "代码", ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                request?.Dispose();
            }
        }

        /// <summary>
        /// 获取市场品种
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply QueryMarketCodes(ISession h5Session, string market)
        {
            var reply = new OperateReply();

            IHsCommMessage request = null;
            try
            {
                // Only the market field is set, so a single call covers one market.
                request = h5Session.CreateMessage(3, 2003, 0);
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = EnumHelper.GetDescription(OperateResult.CreateMessageError);
                    return reply;
                }

                // The market string is also passed into each error text below, so a failure names
                // the market that was asked for.
                request.GetItem(167).SetString(market, 0);

                IHsCommMessage response = new HsCommMessage();
                response = h5Session.SyncCall(request, _requestTimeout);
                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.SyncCallError), market);
                    return reply;
                }

                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), market, response.ErrorNo, response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format(EnumHelper.GetDescription(OperateResult.ResponseError), market, ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                request?.Dispose();
            }
        }

        /// <summary>
        /// 请求K线数据
        /// </summary>
        /// <param name="quoteCode">股票代码</param>
        /// <param name="preoid">复权类型： 0 不复权  1 前复权  </param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OperateReply QueryKLineByRange(ISession h5Session, H5SdkQuoteCode quoteCode, uint preoid, uint startDate, uint endDate)
        {
            // quoteCode must be non-null. The request fields and every error text below read its
            // quoteCode and quoteType, so a null argument throws a NullReferenceException that the
            // catch does not handle.
            var reply = new OperateReply();


            IHsCommMessage request = null;
            try
            {
                request = h5Session.CreateMessage(3, 6003, 0);
                if (request == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    // The error texts in this method are built inline from the code and market,
                    // not from OperateResult descriptions.
                    reply.ErrorInfo = string.Format("股票代码：{0} 市场{1} 获取历史数据构造请求对象失败", quoteCode.quoteCode, quoteCode.quoteType);
                    return reply;
                }

                request.GetItem(48).SetString(quoteCode.quoteCode);         //股票代码
                request.GetItem(167).SetString(quoteCode.quoteType);        //市场
                request.GetItem(20044).SetInt32(preoid);                    //复权类型： 0 不复权  1 前复权
                // Period and order are fixed at 0, so only preoid and the date range vary between
                // calls.
                request.GetItem(20061).SetInt8(0);                          //时间类型    0=日线| 1=周线 | 2=月线
                request.GetItem(23005).SetInt8(0);                          //0=从晚到早，升序| 1=从早到晚，降序  
                // The uint start and end dates go to SetInt32 exactly as the caller supplies them.
                request.GetItem(20048).SetInt32(startDate);                 //开始日期
                request.GetItem(20049).SetInt32(endDate);                   //结束日期

                IHsCommMessage response = new HsCommMessage();
                response = h5Session.SyncCall(request, _requestTimeout);

                if (response == null)
                {
                    reply.HasError = true;
                    reply.ErrorNo = -1;
                    reply.ErrorInfo = string.Format("股票代码：{0} 市场{1} 3#请求获取历史数据处理失败", quoteCode.quoteCode, quoteCode.quoteType);
                    return reply;
                }

                if (response.ErrorNo != 0)
                {
                    reply.HasError = true;
                    reply.ErrorNo = (int)response.ErrorNo;
                    reply.ErrorInfo = string.Format("股票代码：{0} 市场{1} 3#请求获取历史数据发生业务异常[错误号:{2} 错误信息:{3}]", quoteCode.quoteCode,quoteCode.quoteType,response.ErrorNo,response.ErrorInfo);
                    return reply;
                }
                else
                {
                    reply.HasError = false;
                    reply.ErrorNo = 0;
                    reply.ErrorInfo = string.Empty;
                    reply.HsCommMessage = response;
                }

                return reply;
            }
            catch (H5SessionException ex)
            {
                reply.HasError = true;
                reply.ErrorNo = ex.ErrorNo;
                reply.ErrorInfo = string.Format("股票代码：{0} 市场{1} 3#请求获取历史数据发生业务异常[错误号:{2} 错误信息:{3}]",quoteCode.quoteCode,quoteCode.quoteType, ex.ErrorNo, ex.ErrorInfo);
                return reply;
            }
            finally
            {
                request?.Dispose();
            }
        }

        /// <summary>
        /// response对象释放
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ResponseDispose(IHsCommMessage response)
        {
            // The null-conditional call ignores a null response, so the HsCommMessage of any reply
            // can be passed here without a check.
            response?.Dispose();
        }
    }
}
