/*
 * Runs two paged history queries over a UFX connection, one for combined strategy schemes and one
 * for their per-instance details, and collects every returned row into a single Reply. Each method
 * builds a UfxFunction with three handlers: the PackerHandler writes the request fields, the
 * UnPackerHandler turns each reply row into a response object, and the ExceptionHandler records
 * failures on the reply. A local position string is read from the last row of each page and sent
 * back on the next call, so the backend continues where the previous page stopped. Paging ends on
 * an error or on a page with no rows, and the scheme query also ends on an empty position string.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;
using Bribebex.WPF.Core;
using Newtonsoft.Json;
using System.Text.RegularExpressions;



namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// Loops over pages. Each pass resets count, awaits one call, and continues only while the
        /// reply has no error and the pass read at least one row. Because the check sits at the
        /// top, a QueryRequestNum of 0 or less makes no call and returns an empty reply. Rows
        /// gathered on earlier pages stay in reply.Result when a later page fails.
        /// </summary>
        public async Task<Reply<QueryHisSchemeInfoResponse>> QueryHisSchemeInfo(QueryHisSchemeInfoRequest request)
        {
            Reply<QueryHisSchemeInfoResponse> reply = new Reply<QueryHisSchemeInfoResponse>();
            // Seeds the loop condition, then is reused as the row counter for each page.
            int count = request.QueryRequestNum;
            // Starts empty for the first call and is overwritten by the unpacker. The packer
            // lambda reads the current value each time it runs, so page two carries the last
            // position string of page one.
            string positionStr = "";
            while (!reply.HasError && count > 0)
            {
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 5180025,
                    PackerHandler = packer =>
                    {
                        HeaderPacker.Invoke(packer);
                        // These declarations fix the column order of the first dataset. The
                        // AddValue calls below supply values in the same order, so a field added
                        // here needs its value inserted at the matching position.
                        packer.AddField(TradeApiRequestField.OpStation, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.ExchangeType, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.FundAccount, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.AssetProp, T2PackerFieldType.@char, 16000000, 4);
                        packer.AddField(TradeApiRequestField.BeginDate, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.EndDate, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.QueryRequestNum, T2PackerFieldType.@int, 16000000, 4);
                        packer.AddField(TradeApiRequestField.PositionStr, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.SchemeCode, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.Password, T2PackerFieldType.varchar, 16000000, 4);


                        RequestPacker(packer, request);

                        packer.AddValue(request.OpStation); //站点
                        packer.AddValue(request.ExchangeType); //市场代码
                        packer.AddValue(request.FundAccount); //资金账号
                        packer.AddValue(request.AssetProp); //资产
                        packer.AddValue(request.BeginDate); //开始日期
                        packer.AddValue(request.EndDate); //结束日期
                        packer.AddValue(request.QueryRequestNum); //查询请求行数
                        // The captured cursor is sent here rather than a request property, which
                        // is what advances each page.
                        packer.AddValue(positionStr); //定位串
                        packer.AddValue(request.SchemeCode); //组合策略代码
                        packer.AddValue(request.Password); //资金密码

                        // Creates seven extra datasets named "2" through "8". All are empty except
                        // dataset "3", which carries SchemeCode when one is given. A non-empty
                        // SchemeCode is therefore sent twice: once in the first dataset and once
                        // in dataset "3".
                        for (var i = 2; i <= 8; i++)
                        {
                            packer.NewDataset(i.ToString());
                            if (i == 3 && !string.IsNullOrEmpty(request.SchemeCode))
                            {
                                packer.AddField(TradeApiRequestField.SchemeCode, T2PackerFieldType.varchar, 16000000, 4);
                                packer.AddValue(request.SchemeCode); //组合策略代码
                            }
                        }

                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each row read adds one response and increments count. A page with zero
                        // rows leaves count at 0, which ends the outer loop.
                        while (!unpacker.IsEOF)
                        {
                            QueryHisSchemeInfoResponse fund = new QueryHisSchemeInfoResponse();
                            // The request's FundAccount and AssetProp are passed as the second
                            // argument, the fallback for these reply fields.
                            fund.FundAccount = unpacker.GetStr(TradeApiReplyField.Brokeraccount, request.FundAccount);
                            fund.AssetProp = unpacker.GetChar(TradeApiReplyField.Isfundlock, request.AssetProp);
                            fund.SchemeCode = unpacker.GetStr(TradeApiReplyField.ReplySchemeCode);
                            fund.StrategyId = unpacker.GetInt(TradeApiReplyField.ReplyLongRange);
                            fund.StrategyName = unpacker.GetStr(TradeApiReplyField.ReplySchemeName);
                            fund.CreateDate = unpacker.GetInt(TradeApiReplyField.ReplyCreateDate);
                            fund.CreateTime = unpacker.GetInt(TradeApiReplyField.CreateTime);
                            fund.SchemeStatus = unpacker.GetChar(TradeApiReplyField.Replyschemestatus);
                            fund.RevokeCause = unpacker.GetStr(TradeApiReplyField.ReplySchemeResponse);
                            fund.SchemeStartTime = unpacker.GetStr(TradeApiReplyField.StartTime);
                            fund.SchemeEndTime = unpacker.GetStr(TradeApiReplyField.EndTime);
                            // Copied from the request, not read from the reply.
                            fund.ExchangeType = request.ExchangeType;
                            // The explicit null fallback lets the check below skip parameter
                            // parsing when no parameter string comes back.
                            string schemeParams = unpacker.GetStr(TradeApiReplyField.ParamValue, null);
                            fund.AlgostrategyParams = schemeParams;
                            fund.StrategyProviderId = unpacker.GetInt(TradeApiReplyField.ReplyProviderId);
                            fund.ProfitBalance = unpacker.GetDouble(TradeApiReplyField.CurrentAssets);
                            fund.Fee = unpacker.GetDouble(TradeApiReplyField.ReplyFee);
                            // For example, a ProfitBalance of 1050.5 and a Fee of 0.5 store
                            // 1050.0.
                            fund.ProfitBalanceContainFee = fund.ProfitBalance - fund.Fee;//收益净值(含费),由于报文增加 fee 字段改成 ProfitBalance - Fee
                            fund.BusinessDate = unpacker.GetInt(TradeApiReplyField.ReplyBusinessDate);
                            // SchemeAuthBalance is taken from the parameter string. The
                            // VariationBalance pattern is tried first, and VariationMoney only
                            // when it fails. The matched text has its delimiters removed and is
                            // cast with 0 as the fallback. If neither pattern matches,
                            // SchemeAuthBalance keeps its default.
                            if (schemeParams != null)
                            {
                                Match math = Regex.Match(schemeParams, TradeApiDefinition.VariationBalance);
                                if (math.Success)
                                {
                                    fund.SchemeAuthBalance =
                                        ObjectHelper.CastTo<double>(
                                            math.Value.Replace(TradeApiDefinition.LessThanGreater, "").Replace(";", ""), 0);
                                }
                                else
                                {
                                    math = Regex.Match(schemeParams, TradeApiDefinition.VariationMoney);
                                    if (math.Success)
                                    {
                                        fund.SchemeAuthBalance =
                                            ObjectHelper.CastTo<double>(
                                                math.Value.Replace(TradeApiDefinition.VariationMoneyPrefix, "").Replace(TradeApiDefinition.VariationMoneySuffix, ""),
                                                0);
                                    }
                                }

                                // Parsed independently of the balance result. The VariationEndDate
                                // match has its prefix and double quotes removed and is cast to
                                // int with 0 as the fallback.
                                math = Regex.Match(schemeParams, TradeApiDefinition.VariationEndDate);
                                if (math.Success)
                                {
                                    fund.EndDate =
                                        ObjectHelper.CastTo<int>(
                                            math.Value.Replace(TradeApiDefinition.VariationEndDatePrefix, "").Replace("\"", ""),
                                            0);
                                }
                            }

                            // Overwritten on every row, so after the page only the last row's
                            // position string remains for the next request.
                            positionStr = unpacker.GetStr(TradeApiReplyField.PositionStr);
                            reply.Result.Add(fund);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // A UfxException keeps its error code on the reply, while other exceptions
                        // record only the message. Either way HasError stops further pages.
                        if (ex is UfxException exception)
                        {
                            reply.SetError(exception.ExceptionCode, exception.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                    }
                }.Call();

                // Also stops paging when the last row gave an empty position string. If the first
                // call returns no rows, the string is still empty and the loop ends here too.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }

        /// <summary>
        /// Uses the same request and row-mapping pattern as the scheme query, but with a do-while
        /// loop. It always makes at least one call, even when QueryRequestNum is 0 or less, because
        /// count is reset before the condition is checked. It continues while there is no error and
        /// the last page returned rows. It does not stop on an empty position string, so unless an
        /// error occurs the last round trip is a page that returns nothing.
        /// </summary>
        public async Task<Reply<QueryHisSchemeDetailInfoResponse>> QueryHisSchemeDetailInfo(QueryHisSchemeDetailInfoRequest request)
        {
            Reply<QueryHisSchemeDetailInfoResponse> reply = new Reply<QueryHisSchemeDetailInfoResponse>();
            int count = request.QueryRequestNum;
            string positionStr = "";
            do
            {
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = TradeApiDefinition.Function.QueryHisSchemeDetailInfo,
                    PackerHandler = packer =>
                    {
                        HeaderPacker.Invoke(packer);
                        // Unlike the scheme query, the first dataset declares no SchemeCode field.
                        // The scheme filters go only into the numbered datasets below.
                        packer.AddField(TradeApiRequestField.OpStation, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.ExchangeType, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.FundAccount, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.AssetProp, T2PackerFieldType.@char, 16000000, 4);
                        packer.AddField(TradeApiRequestField.BeginDate, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.EndDate, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.QueryRequestNum, T2PackerFieldType.@int, 16000000, 4);
                        packer.AddField(TradeApiRequestField.PositionStr, T2PackerFieldType.varchar, 16000000, 4);
                        packer.AddField(TradeApiRequestField.Password, T2PackerFieldType.varchar, 16000000, 4);

                        
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpStation); //站点
                        packer.AddValue(request.ExchangeType); //市场代码
                        packer.AddValue(request.FundAccount); //资金账号
                        packer.AddValue(request.AssetProp); //资产
                        packer.AddValue(request.BeginDate); //开始日期
                        packer.AddValue(request.EndDate); //结束日期
                        packer.AddValue(request.QueryRequestNum); //查询请求行数
                        packer.AddValue(positionStr); //定位串
                        packer.AddValue(request.Password); //资金密码
                        // Sixteen extra datasets named "2" through "17" are created. Dataset "7"
                        // carries SchemeCode and dataset "8" carries SchemeInsCode, each only when
                        // non-empty, and the rest are sent empty. With only SchemeInsCode set,
                        // dataset "7" stays empty and "8" holds the code.
                        for (var i = 2; i <= 17; i++)
                        {
                            packer.NewDataset(i.ToString());
                            if (i == 7 && !string.IsNullOrEmpty(request.SchemeCode))
                            {
                                packer.AddField(TradeApiRequestField.SchemeCode, T2PackerFieldType.varchar, 16000000, 4);
                                packer.AddValue(request.SchemeCode); //组合策略代码
                            }
                            if (i == 8 && !string.IsNullOrEmpty(request.SchemeInsCode))
                            {
                                packer.AddField(TradeApiRequestField.SchemeInsCode, T2PackerFieldType.varchar, 16000000, 4);
                                packer.AddValue(request.SchemeInsCode); //组合子策略代码
                            }
                        }
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Counts rows the same way as the scheme query; a page with no rows ends
                        // the do-while.
                        while (!unpacker.IsEOF)
                        {
                            QueryHisSchemeDetailInfoResponse fund = new QueryHisSchemeDetailInfoResponse();
                            fund.SchemeCode = unpacker.GetStr(TradeApiReplyField.ReplySchemeCode);
                            fund.CommissionRate = unpacker.GetDouble(TradeApiReplyField.ReplyExcutrate);
                            fund.TransactionFee = unpacker.GetDouble(TradeApiReplyField.ReplyExecutefee);
                            fund.InstanceId = unpacker.GetInt(TradeApiReplyField.ReplyInstanceId);
                            fund.AlgoQuantity = unpacker.GetInt(TradeApiReplyField.ReplyAlgoQuantity);
                            fund.SchemeName = unpacker.GetStr(TradeApiReplyField.ReplySchemeName);
                            fund.CreateCause = unpacker.GetStr(TradeApiReplyField.ReplyCreateCause);
                            fund.CreateDate = unpacker.GetInt(TradeApiReplyField.ReplyCreateDate);
                            fund.CreateTime = unpacker.GetInt(TradeApiReplyField.ReplyCreateTime);
                            fund.SchemeStatus = unpacker.GetChar(TradeApiReplyField.ReplySchemestatus);
                            fund.RevokeCause = unpacker.GetStr(TradeApiReplyField.ReplySchemeResponse);
                            fund.SchemeStartTime = unpacker.GetStr(TradeApiReplyField.StartTime);
                            fund.SchemeEndTime = unpacker.GetStr(TradeApiReplyField.EndTime);
                            fund.ExchangeType = request.ExchangeType;
                            // Read without an explicit fallback and stored as is. No balance or
                            // end date is derived from it here.
                            fund.AlgostrategyParams = unpacker.GetStr(TradeApiReplyField.ParamValue);
                            fund.StrategyId = unpacker.GetInt(TradeApiReplyField.ReplyLongRange);
                            fund.FundAccount = unpacker.GetStr(TradeApiReplyField.Brokeraccount, request.FundAccount);
                            fund.AssetProp = unpacker.GetChar(TradeApiReplyField.Isfundlock, request.AssetProp);
                            fund.BuyScale = unpacker.GetDouble(TradeApiReplyField.ReplyBuyScale);
                            fund.PendingOrderCount = unpacker.GetInt(TradeApiReplyField.ReplyPendingOrderCount);

                            // Only the last row's value survives to become the next page's cursor.
                            positionStr = unpacker.GetStr(TradeApiReplyField.PositionStr);
                            reply.Result.Add(fund);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Handles errors the same way as the scheme query; once HasError is set
                        // the do-while condition fails and no further page is requested.
                        if (ex is UfxException exception)
                        {
                            reply.SetError(exception.ExceptionCode, exception.Message);
                        }
                        else
                        {
                            reply.SetError(ex.Message);
                        }
                    }
                }.Call();
            } while (!reply.HasError && count > 0);

            return reply;
        }
    }
}
