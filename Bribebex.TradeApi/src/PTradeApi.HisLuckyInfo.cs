/*
 * Collects history rows with IPO fields such as ipo_lucky_amount, issue_price and lucky_date for
 * one account by calling UFX function 362908 once per page and gathering every row into one reply.
 * In each round, PackerHandler sends positionStr as the resume point. UnPackerHandler then appends
 * the rows, overwrites positionStr and pageFlag from each row, and counts the rows. These locals
 * are shared with the lambdas and survive across rounds, so each request starts where the previous
 * page ended. Paging stops on an error, on a flag other than '1', on a round with no rows, or when
 * the position string is empty.
 */
using System;
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        public async System.Threading.Tasks.Task<Reply<HisLuckyInfoQryResponse>> QueryHisLuckyInfo(HisLuckyInfoQryRequest request)
        {
            // Empty on the first round, so the server starts from the beginning; after that it
            // holds the position_str of the last row received.
            string positionStr = "";
            char pageFlag = '1';
            var reply = new Reply<HisLuckyInfoQryResponse>();
            // When an earlier failure has flagged the session for relogin, ReplyWithError fills
            // the reply and no request is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The requested page size only gates the first round: a value of 0 or less means the
            // loop never runs and the reply comes back empty. After each round, count holds the
            // number of rows that round returned.
            int count = request.QueryRequestNum;
            // A short page does not end the loop by itself. With QueryRequestNum 50, a round
            // returning 30 rows with flag '1' and a non-empty position string leads to another
            // request, and the loop stops only when that request returns 0 rows.
            while ((!reply.HasError) && pageFlag == '1' && count >= 1)
            {
                // Reset before the call so the unpacker counts only this round's rows.
                count = 0;                
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362908,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // The AddValue calls below follow these declarations in the same order, so
                        // any field added, dropped or moved must change in both lists.
                        packer.AddField("op_entrust_way", T2PF.CHAR);
                        packer.AddField("op_station", T2PF.STRING);
                        packer.AddField("user_token", T2PF.STRING);
                        packer.AddField("asset_prop", T2PF.CHAR);
                        packer.AddField("client_id", T2PF.STRING);
                        packer.AddField("fund_account", T2PF.STRING);
                        packer.AddField("password", T2PF.STRING);
                        packer.AddField("position_str", T2PF.STRING);
                        packer.AddField("query_request_num", T2PF.INT);
                        packer.AddField("client_gd", T2PF.STRING);
                        packer.AddField("client_info", T2PF.STRING);
                        packer.AddField("client_ip", T2PF.STRING);
                        packer.AddField("client_mac", T2PF.STRING);
                        packer.AddField("sub_stock_type", T2PF.STRING);

                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay); //委托方式
                        packer.AddValue(request.OpStation); //站点地址
                        packer.AddValue(request.UserToken);//会话标识
                        packer.AddValue(request.AssetProp);//资产属性
                        packer.AddValue(request.ClientId);//账户 
                        packer.AddValue(request.FundAccount); //资金账号
                        packer.AddValue(request.Password); //交易密码
                        // The resume point carried over from the previous round.
                        packer.AddValue(positionStr);//定位串
                        // The same page size goes out on every round; it is not reduced by the
                        // rows already collected.
                        packer.AddValue(request.QueryRequestNum);//查询请求行数
                        packer.AddValue(request.ClientGuid);//客户端唯一GUID
                        packer.AddValue(request.ClientInfo);//终端号
                        packer.AddValue(request.ClientIP);//终端IP
                        packer.AddValue(request.ClientMAC);//网卡地址
                        packer.AddValue(request.SubStockType);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so the flag on the page's last row decides
                            // whether another round follows; a missing field counts as '1'.
                            pageFlag = unpacker.GetChar("standby_flag_3", '1');

                            var i = new HisLuckyInfoQryResponse()
                            {
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockAccount = unpacker.GetStr("stock_account", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                OccurAmount = unpacker.GetInt("occur_amount", 0),
                                BusinessPrice = unpacker.GetDouble("business_price", 0),
                                InitDate = unpacker.GetInt("init_date", 0),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                IpoLuckyAmount = unpacker.GetInt("ipo_lucky_amount", 0),
                                LuckyDate = unpacker.GetInt("lucky_date", 0),
                                IssuePrice = unpacker.GetDouble("issue_price", 0),
                                IpoAccancelAmount = unpacker.GetInt("ipo_accancel_amount", 0),
                                EntrustDate = unpacker.GetInt("entrust_date", 0),
                                IpoPacancelAmount = unpacker.GetInt("ipo_pacancel_amount", 0),
                                FxPrice = unpacker.GetDouble("fx_price", 0),
                                LuckyBalance = unpacker.GetDouble("lucky_balance", 0),
                                JkAmount = unpacker.GetInt("jk_amount", 0),
                                IpoShortBalance = unpacker.GetDouble("ipo_short_balance", 0),
                                BusinessBalance = unpacker.GetDouble("business_balance", 0),
                                BusinessDate = unpacker.GetInt("business_date", 0),
                                EntrustNo = unpacker.GetStr("entrust_no", ""),
                                BusinessId = unpacker.GetInt("business_id", 0),
                                PreLuckyDate = unpacker.GetInt("pre_lucky_date", 0),
                            };

                            // Each row overwrites it, which leaves the last row's position string
                            // as the next round's starting point.
                            positionStr = i.PositionStr;
                            // Rows from all rounds accumulate in this one reply, in the order
                            // received.
                            reply.Result.Add(i);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The error makes the loop test fail, so no further page is requested;
                        // rows from earlier rounds stay in reply.Result.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A page whose last row has an empty position string leaves nothing to resume
                // from, so paging stops here even when the flag is still '1'.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            return reply;
        }
    }
}
