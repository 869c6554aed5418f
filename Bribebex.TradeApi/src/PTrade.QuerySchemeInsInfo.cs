/*
 * Pages through two broker back-end queries for scheme instruction records and gathers the rows
 * into one reply. Each public method loops on one UFX function call per page. Its pack delegate
 * sends the request fields and a position string, and its unpack delegate turns the returned rows
 * into response objects. The delegates share the local row counter and position string with the
 * loop, so a page's results decide whether another call is made. Errors from any call are stored
 * on the reply, which ends the loop and is passed to the relogin check.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Returns the rows gathered across all pages, or a reply holding only an error. Within
        /// each page, only the rows with the highest SchemeCode in each OriginNo group are kept.
        /// </summary>
        public async Task<Reply<QuerySchemeInsInfoResponse>> QuerySchemeInsInfos(QuerySchemeInsInfoRequest request)
        {
            var reply = new Reply<QuerySchemeInsInfoResponse>();
            // When a relogin is pending, no call is made and the reply just carries the error set
            // by ReplyWithError.
            if(ReloginRequired)
            {
                ReplyWithError(reply);
            }
            else
            {
                // Seeding count with the page size lets the first pass run. A QueryRequestNum of
                // zero or less skips the loop and returns an empty reply with no error.
                int count = request.QueryRequestNum;
                // An empty position string asks for the first page. Later passes send the position
                // string of the last row read on the previous page.
                var positionStr = "";
                // The loop goes on while no error is set and the last page returned at least one
                // row. The loop also ends when a call leaves positionStr empty.
                while (!reply.HasError && count >= 1)
                {
                    // Reset so that count ends up as the number of rows the unpack delegate reads
                    // on this call. If no rows come back it stays 0 and the loop stops.
                    count = 0;
                    await new UfxFunction(SysNodeId)
                    {
                        FunctionNo = 5180030,
                        PackerHandler = delegate(IT2Packer packer)
                        {
                            HeaderPacker(packer);

                            packer.AddField("op_branch_no", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                            packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                            packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("scheme_code", T2PackerFieldType.String, 16000000, 4);//PB+

                            packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                            
                            // Values are added after the field list in the same order the fields
                            // were declared. Any change to one list needs the same change in the
                            // other.
                            RequestPacker(packer, request);
                            packer.AddValue(request.OpStation);
                            packer.AddValue(request.ExchangeType);
                            packer.AddValue(request.FundAccount);
                            packer.AddValue(request.AssetProp);
                            // The same page size is sent on every pass. Only the position string
                            // changes between calls.
                            packer.AddValue(request.QueryRequestNum);
                            packer.AddValue(positionStr);
                            packer.AddValue(request.SchemeCode);//PB+
                            packer.AddValue(request.Password);

                            // Adds empty datasets named "2" to "15" after the main one. Only
                            // dataset "7" gets a field, and only when a positive scheme code is
                            // requested.
                            for (int i = 2; i <= 15; i++)
                            {
                                packer.NewDataset(i.ToString());

                                if (i == 7 && request.SchemeCode > 0)
                                {
                                    packer.AddField("scheme_code", T2PackerFieldType.String, 16000000, 4);//PB+
                                    packer.AddValue(request.SchemeCode);
                                }
                            }
                        },
                        UnPackerHandler = delegate (IT2UnPacker unpacker)
                        {
                            // Rows are first gathered here so they can be filtered by group before
                            // they are added to the reply.
                            var queryArray = new List<QuerySchemeInsInfoResponse>();
                            while (!unpacker.IsEOF)
                            {
                                var m = new QuerySchemeInsInfoResponse();
                                m.FundAccount = unpacker.GetStr("fund_account", request.FundAccount);
                                m.AssetProp = unpacker.GetChar("asset_prop", request.AssetProp);
                                m.StrategyId = unpacker.GetInt("strategy_id", 0);
                                m.SchemeInsCode = unpacker.GetStr("scheme_ins_code", "");
                                m.AlgoStatus = unpacker.GetChar("algo_status", ' ');
                                m.MarketNo = unpacker.GetStr("market_no", "");
                                m.ReportCode = unpacker.GetStr("report_code", "");
                                m.StockName = unpacker.GetStr("stock_name", "");
                                m.EntrustDirection = unpacker.GetStr("entrust_direction", "");
                                m.InsAmount = unpacker.GetDouble("ins_amount", 0);
                                m.InsPrice = unpacker.GetDouble("ins_price", 0);
                                m.EntrustAmount = unpacker.GetDouble("entrust_amount", 0);
                                m.DealAmount = unpacker.GetDouble("deal_amount", 0);
                                m.DealBalance = unpacker.GetDouble("deal_balance", 0);
                                m.DealAvgPrice = unpacker.GetDouble("deal_avg_price", 0);
                                m.EntrustTimes = unpacker.GetInt("entrust_times", 0);
                                m.CanceledTimes = unpacker.GetInt("canceled_times", 0);
                                m.Message = unpacker.GetStr("message", "");
                                m.SchemeCode = unpacker.GetInt64("scheme_code", 0);//PB+
                                // When origin_no is missing, the row's own scheme code is used.
                                // Such a row then forms its own group, unless another row shares
                                // that value.
                                m.OriginNo = unpacker.GetInt64("origin_no", m.SchemeCode);//PB+
                                m.ProfitBalance = unpacker.GetDouble("profit_balance", 0);
                                m.Fee = unpacker.GetDouble("fee", 0);
                                // Fee is taken off profit here. For example, profit_balance 100
                                // and fee 3 give 97.
                                m.ProfitBalanceContainFee = m.ProfitBalance - m.Fee;

                                // Overwritten on every row, so after the loop it holds the last
                                // row's value. The next call uses it as its paging position.
                                positionStr = unpacker.GetStr("position_str");

                                m.UpdateItemId = unpacker.GetInt("update_item_id", 0);//PB+
                                m.MessageId = unpacker.GetInt("message_id", 0);//PB+

                                queryArray.Add(m);

                                unpacker.Next();
                                count++;//根据返回的为空格数处理判断条件
                            }
                            if (queryArray.Count > 0)
                            {
                                // Grouping covers only the rows of this page. Rows of one OriginNo
                                // that arrive on different pages are filtered separately, page by
                                // page.
                                var groupSchemeCodes = queryArray.GroupBy(i => i.OriginNo);
                                foreach (var schemeCodes in groupSchemeCodes)
                                {
                                    if (schemeCodes != null)
                                    {
                                        // Sorted so that the first element carries the group's
                                        // largest SchemeCode.
                                        var schemeInfos = schemeCodes.OrderByDescending(i => i.SchemeCode).ToList();
                                        if (schemeInfos != null && schemeInfos.Count > 0)
                                        {
                                            var schemeCode = schemeInfos.First().SchemeCode;
                                            // Keeps every row that ties with that largest code.
                                            // For example, codes 10, 12 and 12 under one OriginNo
                                            // keep both rows with 12.
                                            var queryArray2 = schemeInfos.Where(i => i.SchemeCode == schemeCode).ToList();
                                            reply.Result.AddRange(queryArray2);
                                        }
                                    }
                                }
                            }
                        },
                        ExceptionHandler = delegate (Exception ex)
                        {
                            // A UfxException keeps its error code on the reply. Any other
                            // exception stores only its message.
                            if (ex is UfxException ufxEx)
                            {
                                reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                            }
                            else
                            {
                                reply.SetError(ex.Message);
                            }
                            // Every error message is passed on so a relogin need can be flagged
                            // for later calls.
                            this.DetectReloginRequired(ex.Message);
                        }
                    }.Call();
                    // An empty position string after a call ends paging even when rows came back.
                    // A page with no rows leaves the previous position string unchanged, so that
                    // case is ended by the while condition instead.
                    if (string.IsNullOrEmpty(positionStr))
                    {
                        break;
                    }
                }
            }
            return reply;
        }

        /// <summary>
        /// Works like QuerySchemeInsInfos with a different function number, but reads its rows from
        /// a nested packet. It keeps every returned row instead of filtering by OriginNo.
        /// </summary>
        public async Task<Reply<QuerySchemeInsInfoResponse>> QueryH5SchemeInsInfos(QuerySchemeInsInfoRequest request)
        {
            var reply = new Reply<QuerySchemeInsInfoResponse>();
            if(ReloginRequired)
            {
                ReplyWithError(reply);
            }
            else
            {
                int count = request.QueryRequestNum;
                var positionStr = "";
                while (!reply.HasError && count >= 1)
                {
                    count = 0;
                    await new UfxFunction(SysNodeId)
                    {
                        FunctionNo = 5180917,
                        PackerHandler = delegate(IT2Packer packer)
                        {
                            HeaderPacker(packer);

                            packer.AddField("op_branch_no", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                            packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                            packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                            packer.AddField("scheme_code", T2PackerFieldType.String, 16000000, 4);//PB+

                            packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                            
                            RequestPacker(packer, request);
                            packer.AddValue(request.OpStation);
                            packer.AddValue(request.ExchangeType);
                            packer.AddValue(request.FundAccount);
                            packer.AddValue(request.AssetProp);
                            packer.AddValue(request.QueryRequestNum);
                            packer.AddValue(positionStr);
                            packer.AddValue(request.SchemeCode);//PB+
                            packer.AddValue(request.Password);

                            for (int i = 2; i <= 15; i++)
                            {
                                packer.NewDataset(i.ToString());

                                if (i == 7 && request.SchemeCode > 0)
                                {
                                    packer.AddField("scheme_code", T2PackerFieldType.String, 16000000, 4);//PB+
                                    packer.AddValue(request.SchemeCode);
                                }
                            }
                        },
                        UnPackerHandler = delegate (IT2UnPacker unpacker)
                        {
                            var queryArray = new List<QuerySchemeInsInfoResponse>();
                            // The rows sit in a raw nested packet under message_str, which is read
                            // from the current position of the outer result.
                            var count_ = unpacker.GetRaw("message_str");
                            if(count_ != null)
                            {
                                // Every field below is read from this inner unpacker, and the
                                // outer unpacker is not advanced.
                                var countUnpack = UcfContext.T2.GetT2UnPacker(count_);
                                while (!countUnpack.IsEOF)
                                {
                                    // If message_str is null, no row is read, count stays 0 and
                                    // the loop ends after this call.
                                    var m = new QuerySchemeInsInfoResponse();
                                    // Fund account and asset property are copied from the request
                                    // rather than read from the response.
                                    m.FundAccount = request.FundAccount;
                                    m.AssetProp = request.AssetProp;
                                    m.SchemeInsCode = countUnpack.GetStr("scheme_ins_code", "");
                                    m.MarketNo = countUnpack.GetStr("market_no", "");
                                    m.ReportCode = countUnpack.GetStr("report_code", "");
                                    m.StockName = countUnpack.GetStr("stock_name", "");
                                    m.EntrustDirection = countUnpack.GetStr("entrust_direction", "");
                                    m.InsAmount = countUnpack.GetDouble("ins_amount", 0);
                                    m.DealBalance = countUnpack.GetDouble("deal_balance", 0);
                                    m.AlgoStatus = countUnpack.GetChar("algo_status", ' ');
                                    m.SchemeCode = countUnpack.GetInt64("scheme_code", 0);//PB+
                                    m.Message = countUnpack.GetStr("message", "");
                                    // As in the other query, a missing origin_no falls back to the
                                    // row's own scheme code.
                                    m.OriginNo = countUnpack.GetInt64("origin_no", m.SchemeCode);//PB+
                                    m.BuyDealBalance = countUnpack.GetDouble("buy_deal_balance", 0);
                                    m.SellDealBalance = countUnpack.GetDouble("sell_deal_balance", 0);
                                    m.BuyDealAmount = countUnpack.GetInt("buy_deal_amount", 0);
                                    m.SellDealAmount = countUnpack.GetInt("sell_deal_amount", 0);
                                    m.StrategyId = countUnpack.GetInt("strategy_id", 0);
                                    m.InsPrice = countUnpack.GetDouble("ins_price", 0);
                                    m.EntrustAmount = countUnpack.GetDouble("entrust_amount", 0);
                                    m.DealAmount = countUnpack.GetDouble("deal_amount", 0);
                                    m.DealAvgPrice = countUnpack.GetDouble("deal_avg_price", 0);
                                    m.EntrustTimes = countUnpack.GetInt("entrust_times", 0);
                                    m.CanceledTimes = countUnpack.GetInt("canceled_times", 0);
                                    m.ProfitBalance = countUnpack.GetDouble("profit_balance", 0);
                                    m.Fee = countUnpack.GetDouble("fee", 0);
                                    m.ProfitBalanceContainFee = m.ProfitBalance - m.Fee;
                                    m.UpdateItemId = countUnpack.GetInt("update_item_id", 0);//PB+
                                    m.MessageId = countUnpack.GetInt("message_id", 0);//PB+
                                    // As in the other query, each row overwrites the paging
                                    // position, so the last row's value drives the next call.
                                    positionStr = countUnpack.GetStr("position_str");
                                    queryArray.Add(m);
                                    countUnpack.Next();
                                    count++;//根据返回的为空格数处理判断条件
                                }
                            }
                            // No grouping is applied here, so every decoded row of the page is
                            // appended in the order it arrived.
                            reply.Result.AddRange(queryArray);
                        },
                        ExceptionHandler = delegate (Exception ex)
                        {
                            if (ex is UfxException ufxEx)
                            {
                                reply.SetError(ufxEx.ExceptionCode, ufxEx.Message);
                            }
                            else
                            {
                                reply.SetError(ex.Message);
                            }
                            this.DetectReloginRequired(ex.Message);
                        }
                    }.Call();
                    // Same stop rule as the first query: an empty position string after a call
                    // ends paging.
                    if (string.IsNullOrEmpty(positionStr))
                    {
                        break;
                    }
                }
            }
            // The reply holds the rows of all pages read so far. If an error occurred, it also
            // holds that error, and the rows gathered before the error stay in place.
            return reply;
        }
    }
}
