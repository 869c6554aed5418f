/*
 * Collects rows describing new stocks for an account through UFX function 362909: code, name, buy
 * and store units, price step, high and low amounts, last price and control string. Rows are
 * fetched page by page into one reply. PackerHandler sends the current position string with each
 * request. UnPackerHandler appends rows, keeps the last row's position_str and standby_flag_3, and
 * counts them, all through locals the lambdas share across rounds. Paging stops on an error, on a
 * flag other than '1', on an empty round, or on an empty position string.
 */
using System;
using Bribebex.Core;
using TORREBEX.Communication;
using TORREBEX.Log;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        public async System.Threading.Tasks.Task<Reply<NewStockQryResponse>> QueryNewStock(NewStockQryRequest request)
        {
            // Empty on the first request; then the position string of the last row received.
            string positionStr = "";
            char pageFlag = '1';
            Reply<NewStockQryResponse> reply = new Reply<NewStockQryResponse>();
            // A session already flagged for relogin gets an error reply and no request is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The page size only gates the first round: 0 or less skips the loop and returns an
            // empty reply. After each round, count holds that round's row count.
            int count = request.QueryRequestNum;
            // A page shorter than QueryRequestNum does not stop paging; only a round with 0 rows,
            // a flag other than '1' or an error does.
            while ((!reply.HasError) && pageFlag == '1' && count >= 1)
            {
                // Reset so the unpacker counts only this round's rows.
                count = 0;                
                await new UfxFunction(this.SysNodeId)
                {
                    FunctionNo = 362909,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // Values are added below in this same order; change both lists together.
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

                        packer.AddValue(request.OpEntrustWay);//委托方式
                        packer.AddValue(request.OpStation);//站点地址
                        packer.AddValue(request.UserToken);//会话标识
                        packer.AddValue(request.AssetProp);//资产属性
                        packer.AddValue(request.ClientId);//账户 
                        packer.AddValue(request.FundAccount);//资金账号
                        packer.AddValue(request.Password);//交易密码
                        // The resume point carried over from the previous round.
                        packer.AddValue(positionStr);//定位串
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
                            // Read on every row, so the last row of the page decides whether
                            // paging continues; a missing field counts as '1'.
                            pageFlag = unpacker.GetChar("standby_flag_3", '1');

                            var i = new NewStockQryResponse()
                            {
                                StockCode = unpacker.GetStr("stock_code", ""),
                                StockName = unpacker.GetStr("stock_name", ""),
                                BuyUnit = unpacker.GetInt("buy_unit", 0),
                                PriceStep = unpacker.GetInt("price_step", 0),
                                StoreUnit = unpacker.GetInt("store_unit", 0),
                                ParValue = unpacker.GetDouble("par_value", 0),
                                HighAmount = unpacker.GetInt("high_amount", 0),
                                LowAmount = unpacker.GetInt("low_amount", 0),
                                LastPrice = unpacker.GetDouble("last_price", 0),
                                ExchangeType = unpacker.GetStr("exchange_type", ""),
                                PositionStr = unpacker.GetStr("position_str", ""),
                                StockType = unpacker.GetStr("stock_type", ""),
                                StkcodeCtrlStr = unpacker.GetStr("stkcode_ctrl_str", ""),
                            };

                            // Each row overwrites it, so the next request resumes after the last
                            // row.
                            positionStr = i.PositionStr;
                            reply.Result.Add(i);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The recorded error fails the loop test, so no further page is requested;
                        // earlier rows stay in the reply.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // A page ending with an empty position string leaves no resume point, so paging
                // ends here even if the flag is '1'.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            return reply;
        }
    }
}
