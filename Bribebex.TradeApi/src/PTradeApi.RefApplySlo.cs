/*
 * Sends two requests to the counter through UfxFunction with function number 362241 and turns each
 * answer into a Reply. RefApplySloAsync sends the full application: mode, market, security, date
 * range, amount and term. When no error was recorded, it copies back the pre-acceptance contract
 * id and pushes a pending entrust record through UfxCallback.HandleEntrustReply. RefApplyExtAsync
 * is private; it sends account and terminal data plus a cash-system contract id and reads back
 * only the contract id. In both methods the lambdas capture the local reply, so the packer,
 * unpacker and exception handlers all work on the same object that is returned after Call.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// Declares every field column first and then adds the values in exactly the same order,
        /// because the packer matches values to fields by position; adding, removing or moving a
        /// field means moving its value as well. The exception handler shown records ex.Message on
        /// the reply rather than rethrowing it, so a failure surfaces to the caller as an error
        /// inside the returned Reply.
        /// </summary>
        public async Task<Reply<RefApplySloResponse>> RefApplySloAsync(RefApplySloRequest request)
        {
            // Created before the UfxFunction so that all three handler lambdas capture this one
            // instance, which is also what the method returns.
            Reply<RefApplySloResponse> reply = new Reply<RefApplySloResponse>();
            var fun = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362241,
                PackerHandler = packer =>
                {
                    // Eighteen columns are declared here, and the eighteen AddValue calls below
                    // fill one row in the same order; for example, the ninth field, exchange type,
                    // takes the ninth value, request.ExchangeType.
                    packer.AddField(SSFields.UFX_OP_ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(SSFields.UFX_OP_STATION, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_BRANCH_NO, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_ID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_FUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_PASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_USER_TOKEN, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_REFPREAPPLY_MODE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_EXCHANGE_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_STOCK_CODE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_BEGIN_DATE, T2PackerFieldType.STRING, 16000000, 4);  //起始日期
                    packer.AddField(SSFields.UFX_END_DATE, T2PackerFieldType.STRING, 16000000, 4);  //截止日期
                    packer.AddField(SSFields.UFX_ENTRUST_AMOUNT, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(SSFields.UFX_REF_TERM, T2PackerFieldType.INT, 16000000, 4);  // 期限
                    packer.AddField(SSFields.UFX_CLIENT_GUID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_INFO, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_IP, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_MAC, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.OpEntrustWay);  // 委托方式（投资端点传入）
                    packer.AddValue(request.OpStation); // 操作站点（投资端点传入）
                    packer.AddValue(request.BranchNo);// 营业部代码
                    packer.AddValue(request.ClientId);// 客户代码
                    packer.AddValue(request.FundAccount);// 资金账号
                    packer.AddValue(request.Password); // 密码
                    packer.AddValue(request.UserToken); // 用户令牌
                    packer.AddValue(request.RefpreapplyMode);// 操作方式（1：申报；2：撤消申报）
                    packer.AddValue(request.ExchangeType); // 交易所代码（报价所在市场 1:上交所 2:深交所，必须根据股票代码反查交易所代码）
                    packer.AddValue(request.StockCode);// 证券代码
                    // request.StartDate fills the UFX_BEGIN_DATE column declared above, and
                    // request.EndDate fills UFX_END_DATE, by position.
                    packer.AddValue(request.StartDate);// 有效开始日期（上交所时传入实际开始日，深圳传入转融通期限内部代码）
                    packer.AddValue(request.EndDate);// 有效结束日期（上交所时传入实际开始日，深圳传入转融通期限内部代码）
                    packer.AddValue(request.EntrustAmount);// 委托数量
                    packer.AddValue(request.RefTerm); // 期限
                    packer.AddValue(request.ClientGuid);// 终端编号： 主板驱动生成的唯一 ID，机构端（公链）可以为空
                    packer.AddValue(request.ClientInfo);//备注： 机构端（公链）可以为空
                    packer.AddValue(request.ClientIP);// 终端 IP
                    packer.AddValue(request.ClientMAC);// 终端 MAC   
                },
                UnPackerHandler = unpacker =>
                {
                    // Skips reading when an error is already recorded on the reply, so in that
                    // case Response is not filled and no entrust notification is sent.
                    if (!reply.HasError)
                    {
                        var rsp = reply.Response;
                        rsp.RefpreapplyId = unpacker.GetStr(SSFields.UFX_REFPREAPPLY_ID); // 预受理合同编号
                        // Reports the new application as a pending entrust record keyed by the
                        // returned contract id, with price 0, status character '0' and
                        // EntrustingAmount equal to the requested EntrustAmount. QuoteNo is taken
                        // from the request, not from the reply.
                        UfxCallback.HandleEntrustReply(new EntrustQryResponse
                        {
                            EntrustNo = rsp.RefpreapplyId,
                            ExchangeType = request.ExchangeType,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustAmount = request.EntrustAmount,
                            EntrustingAmount = request.EntrustAmount,
                            EntrustPrice = 0,
                            EntrustStatus = Convert.ToChar("0"),
                            EntrustTime = rsp.EntrustTime,
                            QuoteNo = request.QuoteNo
                        }, false);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message text is stored on the reply; the exception object itself is
                    // not kept.
                    reply.SetError(ex.Message);
                }
            };
            // Awaited so that the reply is returned only after the call and its handlers have
            // finished with it.
            await fun.Call();
            return reply;
        }

        /// <summary>
        /// Uses the same function number as RefApplySloAsync but a shorter field list that ends
        /// with the cash-system contract id. It reads back only the contract id and sends no
        /// entrust notification.
        /// </summary>
        private async Task<Reply<RefApplyExtResponse>> RefApplyExtAsync(RefApplyExtRequest request)
        {
            Reply<RefApplyExtResponse> reply = new Reply<RefApplyExtResponse>();
            var fun = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362241,
                PackerHandler = packer =>
                {
                    // Twelve columns, matched by position to the twelve AddValue calls below; the
                    // cash contract id comes last in both lists.
                    packer.AddField(SSFields.UFX_OP_ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(SSFields.UFX_OP_STATION, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_BRANCH_NO, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_ID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_FUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_PASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_USER_TOKEN, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_GUID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_INFO, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_IP, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_MAC, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CASH_COMPACT_ID, T2PackerFieldType.STRING, 16000000, 4);  // 资金系统合约编号

                    packer.AddValue(request.OpEntrustWay);  // 委托方式（投资端点传入）
                    packer.AddValue(request.OpStation); // 操作站点（投资端点传入）
                    packer.AddValue(request.BranchNo);// 营业部代码
                    packer.AddValue(request.ClientId);// 客户代码
                    packer.AddValue(request.FundAccount);// 资金账号
                    packer.AddValue(request.Password); // 密码
                    packer.AddValue(request.UserToken); // 用户令牌
                    packer.AddValue(request.ClientGuid);// 终端编号： 主板驱动生成的唯一 ID，机构端（公链）可以为空
                    packer.AddValue(request.ClientInfo);//备注： 机构端（公链）可以为空
                    packer.AddValue(request.ClientIP);// 终端 IP
                    packer.AddValue(request.ClientMAC);// 终端 MAC
                    packer.AddValue(request.CashcompactId);// 资金系统合约编号
                },
                UnPackerHandler = unpacker =>
                {
                    // Same guard as in RefApplySloAsync: when an error is already recorded, the
                    // contract id is not read.
                    if (!reply.HasError)
                    {
                        var rsp = reply.Response;
                        rsp.RefpreapplyId = unpacker.GetStr(SSFields.UFX_REFPREAPPLY_ID); // 预受理合同编号
                    }
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            };
            await fun.Call();
            return reply;
        }
    }
}
