/*
 * Collects purchase-match history rows for an account through UFX function 362919, narrowed by
 * branch, start and end date and stock code, and gathers every page into one reply. PackerHandler
 * sends the request fields plus the current position string. UnPackerHandler appends each row,
 * keeps the last row's position_str and standby_flag_3, and counts the rows. These locals are
 * shared with the lambdas across rounds. A do loop sends at least one request, then repeats only
 * while there is no error, the flag is '1', the last round returned rows and the position string
 * is non-empty.
 */
using System;
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.Log;


namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        public async System.Threading.Tasks.Task<Reply<HisPurchaseMatchQryResponse>> QueryHisPurchaseMatch(HisPurchaseMatchQryRequest request)
        {
            // Empty on the first request, which asks the server for the first page; later requests
            // send the last row's position string.
            string positionStr = "";
            // Seeded from '1' so that the exit test compares against the same constant. Rows
            // overwrite it with the server's standby_flag_3.
            char pageFlag = '1';
            var reply = new Reply<HisPurchaseMatchQryResponse>();
            // With the session flagged for relogin, the reply is filled by ReplyWithError and
            // returned without any request.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // This value is overwritten before it is ever tested, because the do loop always sends
            // a first request. A QueryRequestNum of 0 therefore still produces one call, unlike
            // the while-based queries.
            int count = request.QueryRequestNum;
            do
            {
                // Cleared so the end test sees only this round's row count.
                count = 0;                
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362919,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // Values below are added in exactly this declaration order; a field added,
                        // removed or moved must be mirrored in both lists.
                        packer.AddField("op_entrust_way", T2PF.CHAR);
                        packer.AddField("op_station", T2PF.STRING);
                        packer.AddField("branch_no", T2PF.INT);
                        packer.AddField("client_id", T2PF.STRING);
                        packer.AddField("fund_account", T2PF.STRING);
                        packer.AddField("password", T2PF.STRING);
                        packer.AddField("user_token", T2PF.STRING);
                        packer.AddField("asset_prop", T2PF.CHAR);
                        // The branch, date range and stock code are taken unchanged from the
                        // request on every round, so all pages share one filter.
                        packer.AddField("start_date", T2PF.INT);
                        packer.AddField("end_date", T2PF.INT);
                        packer.AddField("stock_code", T2PF.STRING);
                        packer.AddField("position_str", T2PF.STRING);
                        packer.AddField("query_request_num", T2PF.INT);
                        packer.AddField("client_gd", T2PF.STRING);
                        packer.AddField("client_info", T2PF.STRING);
                        packer.AddField("client_ip", T2PF.STRING);
                        packer.AddField("client_mac", T2PF.STRING);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay); //委托方式
                        packer.AddValue(request.OpStation); //站点地址
                        packer.AddValue(request.BranchNo);//营业部代码
                        packer.AddValue(request.ClientId);//账户 
                        packer.AddValue(request.FundAccount); //资金账号
                        packer.AddValue(request.Password); //交易密码
                        packer.AddValue(request.UserToken);//会话标识
                        packer.AddValue(request.AssetProp);//资产属性
                        packer.AddValue(request.StartDate);//起始日期
                        packer.AddValue(request.EndDate);//结束日期
                        packer.AddValue(request.StockCode);//证券代码
                        // The resume point from the previous round, or empty on the first.
                        packer.AddValue(positionStr);//定位串
                        // The page size stays the same on every round.
                        packer.AddValue(request.QueryRequestNum);//查询请求行数
                        packer.AddValue(request.ClientGuid);//客户端唯一GUID
                        packer.AddValue(request.ClientInfo);//终端号
                        packer.AddValue(request.ClientIP);//终端IP
                        packer.AddValue(request.ClientMAC);//网卡地址

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Defaults to '1' when the field is missing. Paging continues only
                            // while this equals '1'.
                            pageFlag = unpacker.GetChar("standby_flag_3", '1');

                            var i = new HisPurchaseMatchQryResponse()
                            {
                                SerialNo = unpacker.GetInt("serial_no", 0),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                EntrustDate = unpacker.GetInt("entrust_date", 0),
                                EntrustTime = unpacker.GetInt("entrust_time", 0),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                OccurAmount = unpacker.GetInt("occur_amount", 0),
                                BusinessPrice = unpacker.GetDouble("business_price", 0),
                                MatchaccBalance = unpacker.GetDouble("matchacc_balance", 0),
                                InitDate = unpacker.GetInt("init_date", 0),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                IpoMatchAmount = unpacker.GetInt("ipo_match_amount", 0),
                                CompactId = unpacker.GetStr("compact_id", ""),
                                BusinessTime = unpacker.GetInt("business_time", 0),
                                ClientName = unpacker.GetStr("client_name", ""),
                                DeliveryBalance = unpacker.GetDouble("delivery_balance", 0),
                                RateCount = unpacker.GetDouble("rate_count", 0),
                                KamatchChangeBalance = unpacker.GetDouble("kamatch_change_balance", 0),
                                BusiMarkAmount = unpacker.GetInt("busi_mark_amount", 0),
                                FundAccount = unpacker.GetStr("fund_account", ""),
                                ClientId = unpacker.GetStr("client_id", ""),
                            };

                            // Overwritten row by row, so only the page's last position string is
                            // carried into the next request.
                            positionStr = i.PositionStr;
                            // Rows from every round accumulate in this one reply.
                            reply.Result.Add(i);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Recording the error fails the end test below, so paging stops; rows
                        // already gathered stay in reply.Result.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
            } while ((!reply.HasError) && pageFlag == '1' && count >= 1 && !string.IsNullOrEmpty(positionStr));
            return reply;
        }

    }
}
