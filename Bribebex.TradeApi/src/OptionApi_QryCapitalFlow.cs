/*
 * Requests capital-flow records from the gateway with function 332252 and turns each returned row
 * into a CapitalFlowQryResponse added to reply.Result. The packer callback sends twelve account,
 * session and client-environment fields. The unpacker walks the rows until EOF, and the exception
 * callback records the error message. The callbacks share reply, count and positionStr with the
 * method through closure, and the loop runs its body at most once.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi
    {
        /// <summary>
        /// Queries the capital flow in one call and collects its records into one reply; a gateway
        /// error is returned in the reply.
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> QueryOptionCapitalFlow(CapitalFlowQryRequest request)
        {

            // 实例化返回值
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();

            // Starting count at QueryRequestNum makes the while condition true on entry whatever
            // that number is, so a request is sent unless reply already reports an error.
            var count = request.QueryRequestNum;
            string positionStr = "";

            // The request carries no position string, so a further call would only return the
            // same records again: the loop ends after the first call.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // count is reset so it counts only the rows read from this response.
                count = 0;
                await new UfxFunction(this.dataHandler, this.SysNodeId)
                {
                    // 业务号
                    FunctionNo = 332252,
                    // 请求参数
                    PackerHandler = (packer =>
                    {
                        // The twelve fields here pair with the twelve AddValue calls below by
                        // position, starting with op_entrust_way, so the values must keep this
                        // exact order.
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);// 站点地址
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);// 营业部代码
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);// 客户代码
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);// 会话标识
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);// 账户类型
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);// 资金账户
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);// 密码
                        packer.AddField("client_guid", T2PackerFieldType.STRING, 16000000, 4);// 客户端唯一标识
                        packer.AddField("client_info", T2PackerFieldType.STRING, 16000000, 4);// 环境标识
                        packer.AddField("client_ip", T2PackerFieldType.STRING, 16000000, 4);// 客户端IP地址
                        packer.AddField("client_mac", T2PackerFieldType.STRING, 16000000, 4);// 客户端MAC地址
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    }),

                    // 响应结果处理
                    UnPackerHandler = (unpacker =>
                    {
                        // The loop relies on Next() at its end to move toward IsEOF. An empty
                        // response adds nothing to reply.Result.
                        while (!unpacker.IsEOF)
                        {
                            // Only occur_no is read with an explicit empty-string default.
                            // business_date and business_time are kept as integers and not
                            // converted to a date.
                            CapitalFlowQryResponse response = new CapitalFlowQryResponse()
                            {
                                SerialNo = unpacker.GetStr(/*id*/"occur_no", ""),// 发生序号
                                BusinessName = unpacker.GetStr(/*id*/"business_name"),// 业务名称
                                MoneyType = unpacker.GetStr(/*id*/"money_type"),// 币种
                                BusinessDate = unpacker.GetInt(/*id*/"business_date"),// 业务日期
                                BusinessTime = unpacker.GetInt(/*id*/"business_time"),// 业务时间
                                BusinessFlag = unpacker.GetStr(/*id*/"business_flag"),// 业务标志
                                OccurBalance = unpacker.GetDouble(/*id*/"occur_balance"),// 发生金额
                                PostBalance = unpacker.GetDouble(/*id*/"post_balance"),// 资金余额
                                Remark = unpacker.GetStr(/*id*/"fund_remark"),// 备注
                                PositionStr = unpacker.GetStr(/*id*/"position_str")
                            };

                            // After the loop, positionStr holds the last row's position string, or
                            // stays empty when no row came back. Each response also keeps its own
                            // copy in PositionStr.
                            positionStr = response.PositionStr;

                            reply.Result.Add(response);

                            unpacker.Next();
                            count++;
                        }
                    }),

                    // 异常处理
                    ExceptionHandler = (ex =>
                    {
                        // Rows added before the exception stay in reply.Result alongside the
                        // recorded error.
                        reply.SetError(ex.Message);
                    })
                }
                .Call();
                // The unconditional break ends the loop here, so the count just computed never
                // reaches the while test.
                break;
            }

            return reply;
        }
    }
}
