/*
 * Queries combination-trading schemes from the trading back end through two paged UFX calls. One
 * call reads rows straight from the reply, and the other reads them from a nested result set. Each
 * method builds one UfxFunction whose packer, unpacker and exception handler are closures over a
 * shared reply, a row counter and a position string. It calls that function repeatedly until the
 * back end returns an empty page, returns an empty position string, or reports an error. Rows
 * become QuerySchemeInfoResponse objects with progress, fee-adjusted profit and amounts parsed
 * from the strategy parameter text, and each page keeps only the highest-numbered version of each
 * originating batch.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using TORREBEX.WPF.Core;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易终端接口实现
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        #region 组合交易

        /// <summary>
        /// 查询组合交易信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QuerySchemeInfoResponse>> QuerySchemeInfos(QuerySchemeInfoRequest request)
        {
            Reply<QuerySchemeInfoResponse> reply = new Reply<QuerySchemeInfoResponse>();
            // When a relogin is pending, ReplyWithError fills the reply and it is returned before
            // any packing or call is made.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // count is both the loop gate and the per-page row tally. The request size only
            // decides whether the first call runs, so a QueryRequestNum of 0 or less returns an
            // empty reply without calling. After that, count holds the rows read. positionStr
            // starts empty for the first call and is then overwritten by the unpacker.
            var count = request.QueryRequestNum;
            var positionStr = "";

            /*打包请求*/
            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180020,
                PackerHandler = new Action<TORREBEX.Communication.IT2Packer>(packer =>
                {
                    HeaderPacker(packer);
                    //记录集-1
                    packer.AddField("operation_no", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //请求条数
                    packer.AddField("request_num", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //定位串
                    packer.AddField("position_str", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //客户类型
                    packer.AddField("customer_type", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //方案编号
                    packer.AddField("scheme_code", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //方案状态
                    packer.AddField("scheme_status", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);

                    // RequestPacker runs between the field declarations and the values. The six
                    // AddValue calls that follow are positional, so inserting or reordering one
                    // shifts every later value.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.SchemeCode);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.LastFlag);

                }),

                UnPackerHandler = new Action<IT2UnPacker>(unpacker =>
                {
                    //组合交易数据集
                    Dictionary<long, QuerySchemeInfoResponse> schemeDct = new Dictionary<long, QuerySchemeInfoResponse>();
                    /*解析返回数据*/
                    while (!unpacker.IsEOF)
                    {
                        // Fund account, asset property and exchange type are copied from the
                        // request rather than read from the row. Every other property comes from
                        // the current row, using the given defaults when a field is absent.
                        QuerySchemeInfoResponse queryschemeinfo = new QuerySchemeInfoResponse();
                        queryschemeinfo.FundAccount = request.FundAccount;
                        queryschemeinfo.AssetProp = request.AssetProp;
                        queryschemeinfo.SchemeCode = unpacker.GetInt64(T2Consts.FN_生效批号, 0);
                        // A row without a source batch number falls back to its own SchemeCode as
                        // its origin, so it forms its own group below.
                        queryschemeinfo.OriginNo = unpacker.GetInt64(T2Consts.FN_源申请批号, queryschemeinfo.SchemeCode);
                        queryschemeinfo.StrategyId = unpacker.GetInt(T2Consts.FN_策略代码);
                        queryschemeinfo.StrategyName = unpacker.GetStr(T2Consts.FN_策略名称, ""); ;
                        queryschemeinfo.CreateDate = unpacker.GetInt(T2Consts.FN_委托日期, 0);
                        queryschemeinfo.CreateTime = unpacker.GetInt(T2Consts.FN_委托时间, 0);
                        queryschemeinfo.SchemeStatus = unpacker.GetChar(T2Consts.FN_方案状态, ' ');
                        queryschemeinfo.SchemeAbnormalFlag = unpacker.GetChar(T2Consts.FN_异常方案标志, '\0');
                        queryschemeinfo.RevokeCause = unpacker.GetStr(T2Consts.FN_撤单原因, "");
                        queryschemeinfo.SchemeStartTime = unpacker.GetStr(T2Consts.FN_方案执行起始时间, "");
                        queryschemeinfo.SchemeEndTime = unpacker.GetStr(T2Consts.FN_方案执行结束时间, "");
                        queryschemeinfo.ExchangeType = request.ExchangeType;
                        var algostrategyParam = unpacker.GetStr(T2Consts.FN_方案参数, null);
                        queryschemeinfo.AlgostrategyParams = algostrategyParam;
                        queryschemeinfo.StrategyProviderId = unpacker.GetInt(T2Consts.FN_策略提供方, 0);
                        queryschemeinfo.SchemeStopFlag = unpacker.GetChar(T2Consts.FN_方案暂停标志, ' ');
                        queryschemeinfo.ProfitBalance = unpacker.GetDouble(T2Consts.FN_止盈止损金额, 0);
                        queryschemeinfo.Fee = unpacker.GetDouble(T2Consts.FN_计费金额, 0);
                        // Net profit is profit minus fee; for example, 1200 profit and 30 fee give
                        // 1170.
                        queryschemeinfo.ProfitBalanceContainFee = queryschemeinfo.ProfitBalance - queryschemeinfo.Fee;
                        queryschemeinfo.TotalInsAmount = unpacker.GetDouble(T2Consts.FN_方案总金额, 0);

                        queryschemeinfo.TotalDealAmount = unpacker.GetDouble(T2Consts.FN_已执行方案总金额, 0);

                        // Progress is set only when both totals are positive, so a zero total is
                        // never divided by and Schedule otherwise keeps its default. For example,
                        // 2500 executed of 10000 gives 25, and 1 of 3 gives 33.33.
                        if (queryschemeinfo.TotalInsAmount > 0 && queryschemeinfo.TotalDealAmount > 0)
                        {
                            var schedule = queryschemeinfo.TotalDealAmount / queryschemeinfo.TotalInsAmount * 100;
                            queryschemeinfo.Schedule = Math.Round(schedule, 2);
                        }

                        queryschemeinfo.UpdateItemId = unpacker.GetInt(T2Consts.FN_更新项编号, 0);

                        // The parameter text is searched for base_amount first in key=value form,
                        // then, if that fails, in a form where the key sits inside
                        // backslash-escaped quotes followed by a colon. In both cases the value
                        // runs up to the next comma, and the word subject and quote characters are
                        // removed before the cast.
                        if (algostrategyParam != null)
                        {
                            var base_amount = Regex.Match(algostrategyParam, @"(?<=base_amount=)[^,]*");
                            if (base_amount.Success)//预期组合维度数据
                            {
                                queryschemeinfo.SchemeAuthBalance = ObjectHelper.CastTo<double>((base_amount.Value.Replace("subject", "").Replace("\"", "")));
                            }
                            else//止盈组合维度数据
                            {
                                // This pattern requires a literal backslash before each quote
                                // around base_amount, so the matched value can still carry
                                // backslashes; these are stripped as well before casting to
                                // double.
                                base_amount = Regex.Match(algostrategyParam, @"(?<=\\""base_amount\\"":)[^,]*");
                                if (base_amount.Success)
                                {
                                    queryschemeinfo.SchemeAuthBalance = ObjectHelper.CastTo<double>(base_amount.Value.Replace("subject", "").Replace("\\", "").Replace("\"", ""));
                                }
                            }

                            // end_date is looked for only in key=value form, whichever base_amount
                            // form matched, and goes through the same stripping before an int
                            // cast.
                            var end_date = Regex.Match(algostrategyParam, @"(?<=end_date=)[^,]*");
                            if (end_date.Success)
                            {
                                queryschemeinfo.EndDate = ObjectHelper.CastTo<int>((end_date.Value.Replace("subject", "").Replace("\"", "")));
                            }
                        }



                        // Each row overwrites positionStr, so only the last row's value of the
                        // page is sent on the next call.
                        positionStr = unpacker.GetStr(T2Consts.FN_定位串, "");

                        // Versions of one scheme share OriginNo, and the dictionary keeps the row
                        // whose SchemeCode, cast to int, is larger; on a tie the first row stays.
                        // For example, rows 101 and then 105 with origin 100 leave 105.
                        if (!schemeDct.ContainsKey(queryschemeinfo.OriginNo))
                        {
                            schemeDct.Add(queryschemeinfo.OriginNo, queryschemeinfo);
                        }
                        else
                        {

                            if (ObjectHelper.CastTo<int>(schemeDct[queryschemeinfo.OriginNo].SchemeCode, 0) <
                                ObjectHelper.CastTo<int>(queryschemeinfo.SchemeCode, 0))
                            {
                                schemeDct[queryschemeinfo.OriginNo] = queryschemeinfo;
                            }
                        }

                        // This status change happens after the row was stored, and the dictionary
                        // holds the same object, so a kept abnormal row shows status 'h'. A row
                        // that lost the version comparison is dropped either way.
                        if (queryschemeinfo.SchemeAbnormalFlag == '1')
                        {
                            queryschemeinfo.SchemeStatus = 'h';//异常方案状态置为已撤单

                        }

                        unpacker.Next();
                        // count tallies rows read in this page; a page with no rows leaves it at
                        // 0, which ends the outer loop.
                        count++;
                    }

                    // schemeDct is created anew for each page, so the newest-version rule applies
                    // within a page and each page's survivors are appended to reply.Result in
                    // turn.
                    if (schemeDct.Values.ToList().Count > 0)
                    {
                        reply.Result.AddRange(schemeDct.Values.ToList());
                    }
                }),

                ExceptionHandler = new Action<Exception>(ex =>
                {
                    // A UfxException keeps its code in the reply, while any other exception sets
                    // only its message. In both cases the message is then passed to the relogin
                    // check.
                    var ifcEx = ex as UfxException;
                    if (ifcEx != null)
                    {
                        reply.SetError(ifcEx.ExceptionCode, ifcEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }

                    DetectReloginRequired(ex.Message);
                }),
            };

            // Each pass resets count, calls once, and stops on error, on an empty page, or on an
            // empty position string. For example, with QueryRequestNum 50, a first page of 50 rows
            // ending with position string p1 leads to a second call carrying p1. If that call
            // returns 0 rows, the loop ends.
            while (!reply.HasError && count >= 1)
            {
                count = 0;
                // The same function object is reused; each call re-runs the packer, which sends
                // the position string of the last page read.
                await function.Call();

                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }

        /// <summary>
        /// 查询组合交易信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<QuerySchemeInfoResponse>> QueryH5SchemeInfos(QuerySchemeInfoRequest request)
        {
            // Follows the same flow as QuerySchemeInfos but calls function 5180905, sends
            // SchemeBatchNo in the slot where the other method sends SchemeCode, and reads rows
            // from a nested result set.
            Reply<QuerySchemeInfoResponse> reply = new Reply<QuerySchemeInfoResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // As above, a QueryRequestNum of 0 or less skips the call entirely, and count is later
            // reused as the row tally of each page.
            var count = request.QueryRequestNum;
            var positionStr = "";

            /*打包请求*/
            UfxFunction function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 5180905,
                PackerHandler = new Action<TORREBEX.Communication.IT2Packer>(packer =>
                {
                    // Several fields are declared with type S here where the other method uses C.
                    // The values after RequestPacker stay positional in the same six slots.
                    HeaderPacker(packer);
                    //记录集-1
                    packer.AddField("operation_no", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    //请求条数
                    packer.AddField("request_num", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    //定位串
                    packer.AddField("position_str", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    //客户类型
                    packer.AddField("customer_type", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    //方案编号
                    packer.AddField("scheme_code", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    //方案状态
                    packer.AddField("scheme_status", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);

                    RequestPacker(packer, request);

                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(positionStr);
                    packer.AddValue(request.SchemeBatchNo);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.LastFlag);

                }),

                UnPackerHandler = new Action<IT2UnPacker>(unpacker =>
                {
                    //组合交易数据集
                    Dictionary<long, QuerySchemeInfoResponse> schemeDct = new Dictionary<long, QuerySchemeInfoResponse>();
                    /*解析返回数据*/
                    var rs = unpacker.GetRaw("result_set");
                    // The rows arrive as a raw result_set blob opened with a second unpacker. The
                    // outer unpacker is read only for that blob, so every row field and the
                    // position string come from rsUnpacker.
                    var rsUnpacker = UcfContext.T2.GetT2UnPacker(rs);
                    while (!rsUnpacker.IsEOF)
                    {
                        QuerySchemeInfoResponse queryschemeinfo = new QuerySchemeInfoResponse();
                        queryschemeinfo.FundAccount = request.FundAccount;
                        queryschemeinfo.AssetProp = request.AssetProp;
                        queryschemeinfo.SchemeCode = rsUnpacker.GetInt64(T2Consts.FN_生效批号, 0);
                        // OriginNo is read per row from rsUnpacker (or its own SchemeCode as the
                        // fallback), which affects the newest-version grouping below.
                        queryschemeinfo.OriginNo = rsUnpacker.GetInt64(T2Consts.FN_源申请批号, queryschemeinfo.SchemeCode);
                        // Unlike the other method, StrategyId falls back to 0 when the field is
                        // absent.
                        queryschemeinfo.StrategyId = rsUnpacker.GetInt(T2Consts.FN_策略代码, 0);
                        queryschemeinfo.StrategyName = rsUnpacker.GetStr(T2Consts.FN_策略名称, "");
                        queryschemeinfo.SchemeStatus = rsUnpacker.GetChar(T2Consts.FN_方案状态, ' ');
                        queryschemeinfo.SchemeStopFlag = rsUnpacker.GetChar(T2Consts.FN_方案暂停标志, ' ');
                        var algostrategyParam = rsUnpacker.GetStr(T2Consts.FN_方案参数, null);
                        queryschemeinfo.AlgostrategyParams = algostrategyParam;
                        queryschemeinfo.CreateDate = rsUnpacker.GetInt(T2Consts.FN_委托日期, 0);
                        queryschemeinfo.CreateTime = rsUnpacker.GetInt(T2Consts.FN_委托时间, 0);
                        queryschemeinfo.SchemeAbnormalFlag = rsUnpacker.GetChar(T2Consts.FN_异常方案标志, '\0');
                        queryschemeinfo.RevokeCause = rsUnpacker.GetStr(T2Consts.FN_撤单原因, "");
                        queryschemeinfo.SchemeStartTime = rsUnpacker.GetStr(T2Consts.FN_方案执行起始时间, "");
                        queryschemeinfo.SchemeEndTime = rsUnpacker.GetStr(T2Consts.FN_方案执行结束时间, "");
                        queryschemeinfo.ExchangeType = request.ExchangeType;
                        queryschemeinfo.StrategyProviderId = rsUnpacker.GetInt(T2Consts.FN_策略提供方, 0);

                        queryschemeinfo.ProfitBalance = rsUnpacker.GetDouble(T2Consts.FN_止盈止损金额, 0);
                        queryschemeinfo.Fee = rsUnpacker.GetDouble(T2Consts.FN_计费金额, 0);
                        // Net profit is profit less fee, as in the other method.
                        queryschemeinfo.ProfitBalanceContainFee = queryschemeinfo.ProfitBalance - queryschemeinfo.Fee;

                        queryschemeinfo.TotalInsAmount = rsUnpacker.GetDouble(T2Consts.FN_方案总金额, 0);

                        queryschemeinfo.TotalDealAmount = rsUnpacker.GetDouble(T2Consts.FN_已执行方案总金额, 0);

                        // Progress percentage is set only when both totals are positive, rounded
                        // to two decimals.
                        if (queryschemeinfo.TotalInsAmount > 0 && queryschemeinfo.TotalDealAmount > 0)
                        {
                            var schedule = queryschemeinfo.TotalDealAmount / queryschemeinfo.TotalInsAmount * 100;
                            queryschemeinfo.Schedule = Math.Round(schedule, 2);
                        }

                        queryschemeinfo.UpdateItemId = rsUnpacker.GetInt(T2Consts.FN_更新项编号, 0);

                        if (algostrategyParam != null)
                        {
                            // The same two-form base_amount search applies: key=value first,
                            // escaped-quote key with colon second, each value ending at the next
                            // comma.
                            var base_amount = Regex.Match(algostrategyParam, @"(?<=base_amount=)[^,]*");
                            if (base_amount.Success)//预期组合维度数据
                            {
                                queryschemeinfo.SchemeAuthBalance = ObjectHelper.CastTo<double>(base_amount.Value.Replace("subject", "").Replace("\"", ""));
                            }
                            else//止盈组合维度数据
                            {
                                base_amount = Regex.Match(algostrategyParam, @"(?<=\\""base_amount\\"":)[^,]*");
                                if (base_amount.Success)
                                {
                                    // The escaped quotes are stripped with their backslashes
                                    // before the cast.
                                    queryschemeinfo.SchemeAuthBalance = ObjectHelper.CastTo<double>(base_amount.Value.Replace("subject", "").Replace("\\", "").Replace("\"", ""));
                                }
                            }

                            var end_date = Regex.Match(algostrategyParam, @"(?<=end_date=)[^,]*");
                            if (end_date.Success)
                            {
                                queryschemeinfo.EndDate = ObjectHelper.CastTo<int>(end_date.Value.Replace("subject", "").Replace("\"", ""));
                            }
                        }

                        // The last row of the nested set decides the position string sent on the
                        // next call.
                        positionStr = rsUnpacker.GetStr(T2Consts.FN_定位串, "");

                        // Within this page, the row with the larger int-cast SchemeCode wins for
                        // each OriginNo, and ties keep the first row.
                        if (!schemeDct.ContainsKey(queryschemeinfo.OriginNo))
                        {
                            schemeDct.Add(queryschemeinfo.OriginNo, queryschemeinfo);
                        }
                        else
                        {

                            if (ObjectHelper.CastTo<int>(schemeDct[queryschemeinfo.OriginNo].SchemeCode, 0) <
                                ObjectHelper.CastTo<int>(queryschemeinfo.SchemeCode, 0))
                            {
                                schemeDct[queryschemeinfo.OriginNo] = queryschemeinfo;
                            }
                        }
                        // The kept object is shared with the dictionary, so this late status
                        // change still shows in the reply for stored rows.
                        if (queryschemeinfo.SchemeAbnormalFlag == '1')
                        {
                            queryschemeinfo.SchemeStatus = 'h';//异常方案状态置为已撤单

                        }

                        rsUnpacker.Next();
                        // Rows are counted from the nested set; an empty result_set leaves count
                        // at 0.
                        count++;
                    }

                    // The dictionary is per page, so each page's survivors are appended
                    // separately.
                    if (schemeDct.Values.ToList().Count > 0)
                    {
                        reply.Result.AddRange(schemeDct.Values.ToList());
                    }
                }),

                ExceptionHandler = new Action<Exception>(ex =>
                {
                    // Error handling matches the other method: a UfxException keeps its code, and
                    // every message goes to the relogin check.
                    var ifcEx = ex as UfxException;
                    if (ifcEx != null)
                    {
                        reply.SetError(ifcEx.ExceptionCode, ifcEx.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }

                    DetectReloginRequired(ex.Message);
                }),
            };

            // This is the same paging loop. Because positionStr is only set while reading the
            // nested set, an empty result_set leaves count at 0 and ends the loop even if an
            // earlier page left a position string.
            while (!reply.HasError && count >= 1)
            {
                count = 0;
                await function.Call();

                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }

            return reply;
        }

        #endregion
    }
}
