/*
 * Queries historical deals page by page, making one UFX function call per page and gathering every
 * returned row into a single reply. Each call packs a header, the request fields and a
 * position-string cursor. The unpacker turns each result row into a HisDealQryResponse and keeps
 * the last row's position string, which the next call sends so the query picks up from there.
 * Paging stops when a page's last row carries an is_last value other than '1', when a page returns
 * no rows, when the cursor comes back empty, or when the call raises an exception. A pending
 * relogin ends the query before anything is sent.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Returns one reply whose Result holds the rows of every page read, in the order they
        /// arrived.
        /// </summary>
        public async Task<Reply<HisDealQryResponse>> QueryHisDeal(HisDealQryRequest request)
        {
            // When ReloginRequired is set, no request is sent: a new reply is handed to
            // ReplyWithError and returned at once.
            if (ReloginRequired)
            {
                var replyLocal = new Reply<HisDealQryResponse>();
                ReplyWithError(replyLocal);
                return replyLocal;
            }
            // count seeds the loop with the requested page size, so the first pass runs only when
            // QueryRequestNum is at least 1. With 0 or a negative value, the loop is skipped and
            // the new reply is returned without any call.
            var count = request.QueryRequestNum;
            // positionStr is the paging cursor. It is empty for the first page, then holds the
            // PositionStr of the last row unpacked and is sent as position_str on the next call.
            var positionStr = "";
            var reply = new Reply<HisDealQryResponse>();
            // pageFlag starts at '1' so that the first iteration runs. After that, each unpacked
            // row overwrites it with that row's is_last value.
            var pageFlag = '1';
            while (pageFlag == '1' && count >= 1 && reply.HasError == false)
            {
                // count is reset before each call and incremented once per unpacked row, so a page
                // with no rows leaves it at 0 and ends the loop. Example: with QueryRequestNum 50,
                // a first page of 50 rows with is_last '1' gives count 50 and the loop repeats; a
                // second page of 0 rows gives count 0 and the loop stops.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362907,
                    PackerHandler = packer =>
                    {
                        // AddValue takes no field name, so each value lands in the field declared
                        // at the same position. The nineteen AddField calls here line up one for
                        // one with the nineteen AddValue calls that follow RequestPacker.
                        HeaderPacker(packer);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("start_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("end_date", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ipaddress", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_macaddress", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);

                        RequestPacker(packer, request);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.StartDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.StockCode);
                        // position_str is filled from the cursor, not from a request property, so
                        // each page continues after the previous one. request_num still sends the
                        // caller's QueryRequestNum on every page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of the page. Each row replaces pageFlag and positionStr,
                        // so only the last row's values decide whether another page is requested
                        // and where it starts.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("is_last", '1');
                            // Columns are read by name, and several feed more than one property:
                            // position_str feeds OrderId and PositionStr; entrust_amount feeds
                            // CurrTime, StandardFare0 and EntrustAmount; fare3 feeds
                            // ExchangeFare4, OccurBalance and OtherFare. OpAccount is read with
                            // request.FundAccount as its second argument.
                            var rep = new HisDealQryResponse
                            {
                                OpAccount = unpacker.GetStr("fund_account", request.FundAccount), //操作人帐户
                                SerialNo = unpacker.GetInt("cust_rights_flag", 0), //序号
                                ExchangeType = unpacker.GetStr("fund_share_type", ""), //交易类别
                                StockAccount = unpacker.GetStr("stock_character", ""), //股东帐号
                                StockCode = unpacker.GetStr("stock_code", ""), //证券代码
                                EntrustBS = unpacker.GetChar("entrust_bs", '0'), //买卖方向
                                BusinessPrice = unpacker.GetDouble("business_price", 0), //成交价格
                                BusinessTime = unpacker.GetInt("business_time", 0), //发生时间
                                BusinessTimes = unpacker.GetInt("business_times", 0), //成交次数
                                EntrustNo = unpacker.GetStr("client_id", ""), //委托编号
                                BusinessBalance = unpacker.GetDouble("business_balance"), //成交金额
                                StockName = unpacker.GetStr("stock_name", ""), //证券名称
                                ReportNo = unpacker.GetStr("contact_info", ""), //申报编号
                                OrderId = unpacker.GetStr("position_str", ""), //合同序号
                                BusinessId = unpacker.GetStr("reserve", ""), //成交编号
                                BusinessStatus = unpacker.GetChar("fund_occ_vol", '0'), //成交状态
                                ClearFare0 = unpacker.GetDouble("op_branch_no", 0), //财务费
                                CurrTime = unpacker.GetInt("entrust_amount", 0), //当前时间
                                ExchangeFare = unpacker.GetDouble("exchange_fare", 0), //交易费
                                ExchangeFare0 = unpacker.GetDouble("hold_amount", 0), //交易费0
                                ExchangeFare1 = unpacker.GetDouble("allot_amount", 0), //交易费1
                                ExchangeFare2 = unpacker.GetDouble("fare1", 0), //交易费2
                                ExchangeFare3 = unpacker.GetDouble("fare2", 0), //交易费3
                                ExchangeFare4 = unpacker.GetDouble("fare3", 0), //交易费4
                                ExchangeFare5 = unpacker.GetDouble("buy_out_amount", 0), //交易费5
                                ExchangeFare6 = unpacker.GetDouble("fare_total", 0), //交易费6
                                ExchangeFareX = unpacker.GetDouble("buy_cost", 0), //交易费X
                                ExchangeRate = unpacker.GetDouble("buy_date", 0), //折算比例
                                Fare0 = unpacker.GetDouble("post_amount", 0), //手续费0
                                Fare1 = unpacker.GetDouble("fare_sx", 0), //手续费1
                                Fare2 = unpacker.GetDouble("entrust_date", 0), //手续费2
                                Fare3 = unpacker.GetDouble("substitute_frozen_amount", 0), //手续费3
                                FareX = unpacker.GetDouble("tot_asset", 0), //手续费X
                                InitDate = unpacker.GetInt("init_date", 0), //初始日期
                                EntrustDate = unpacker.GetInt("entrust_time", 0), //委托日期
                                OccurAmount = unpacker.GetInt("voucher_no", 0), //发生数量
                                OccurBalance = unpacker.GetDouble("fare3", 0), //发生金额
                                PostAmount = unpacker.GetInt("tot_guarantee", 0), //结余数量
                                PostBalance = unpacker.GetDouble("reserve_ext", 0), //结余金额
                                Remark = unpacker.GetStr("reserve_text", ""), //备注
                                StandardFare0 = unpacker.GetDouble("entrust_amount", 0), //标准费
                                MoneyType = unpacker.GetStr("accout_code", ""), //货币类型
                                PositionStr = unpacker.GetStr("position_str", ""), //定位串
                                BusinessType = unpacker.GetStr("sub_entrust_bs", ""), //成交类别
                                BusinessAmount = unpacker.GetInt("fare0", 0), //成交数量
                                BusinessName = unpacker.GetStr("fare1", ""), //成交名称
                                AccountCode = unpacker.GetStr("account_code", ""),
                                AssetNo = unpacker.GetStr("asset_no", ""),
                                EntrustProp = unpacker.GetStr("entrust_prop", ""),
                                EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                                EntrustPrice = unpacker.GetDouble("entrust_price", 0),
                                BusinessDate = unpacker.GetInt("business_date", 0),
                                EntrustType = unpacker.GetChar("entrust_type", '0'),
                                OtherFare = unpacker.GetDouble("fare3", 0),
                                InterestBalance = unpacker.GetDouble("interest_balance", 0)
                            };
                            // The last row's PositionStr becomes the resume point; if it is empty,
                            // paging ends after this call.
                            positionStr = rep.PositionStr;
                            reply.Result.Add(rep);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error is recorded on the shared reply, and the loop condition reads
                        // reply.HasError before requesting another page. The message is also
                        // passed to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // An empty cursor after a call stops paging even when is_last and count would
                // allow another round. This happens when the first page returns no rows or when
                // the last row carries no position string.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Reached after any of the loop's exit conditions; Result holds the rows accumulated
            // across all pages read.
            return reply;
        }
    }
}
