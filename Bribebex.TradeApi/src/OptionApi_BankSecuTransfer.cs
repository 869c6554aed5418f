/*
 * Submits a bank-securities transfer to the gateway as function 332200 and returns the outcome in
 * a Reply. A UfxFunction is given three callbacks that all write into the same reply through
 * closure. The packer sends ten account, session and password fields. The unpacker calls ConvertTo
 * and checks result set 0 for an empty result. The exception callback records the error message.
 * The reply is returned only after Call() has been awaited.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi
    {
        /// <summary>
        /// 银证转账
        /// </summary>
        /// <param name="request">接口请求参数</param>
        /// <returns>委托回执信息</returns>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // 实例化返回值
            Reply<BankSecuTransferResponse> reply = new Reply<BankSecuTransferResponse>();
            await new UfxFunction(this.dataHandler, this.SysNodeId)
            {
                // 业务号
                FunctionNo = 332200,
                // 请求参数
                PackerHandler = (packer =>
                {
                    // Ten fields are declared here and ten values are added below, starting with
                    // BranchNo. Values are matched to fields by position, so each value is
                    // packed under its own label.
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);// 营业部号
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);// 站点地址
                    packer.AddField("client_id", T2PackerFieldType.INT, 16000000, 4);// 客户代码
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);// 资金账户
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);// 密码
                    packer.AddField("password_type", T2PackerFieldType.STRING, 16000000, 4);// 密码类型
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);// 会话标识
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);// 账户类型
                    packer.AddField("new_password", T2PackerFieldType.STRING, 16000000, 4);// 新密码
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.NewPassword);
                }),

                // 响应结果处理
                UnPackerHandler = (unpacker =>
                {
                    // The response passed to ConvertTo has no properties set, and this handler
                    // reads no unpacker field before or after the call.
                    reply.ConvertTo(new BankSecuTransferResponse
                    {

                    });

                    // 查找特定的预制结果集，作为后续的数据解析的游标位置之用
                    unpacker.FindSet(0);

                    // FindSet(0) runs first, so this record match looks in set 0. A match marks
                    // the reply as an error even though ConvertTo has already been called above.
                    if (unpacker.LocateRecord("count=0"))
                    {
                        reply.SetError("没有取到相关的数据");
                    }
                }),

                // 异常处理
                ExceptionHandler = (ex =>
                {
                    // The message is recorded on the reply, and the exception is not rethrown
                    // here.
                    reply.SetError(ex.Message);
                })
            }
            .Call();

            // Success and failure both return this same reply, so callers tell them apart by its
            // error state.
            return reply;
        }
    }
}
