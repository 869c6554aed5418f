/*
 * Sends a password change to the gateway as function 331101, packing the account and session
 * fields together with the current and new passwords, and returns a Reply. Only a packer and an
 * exception callback are supplied. No response data is read, and the reply changes only if the
 * exception callback records an error.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi
    {
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="request">接口请求参数</param>
        /// <returns>返回修改密码结果</returns>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {

            // 实例化返回值
            Reply<ModifyPwdResponse> reply = new Reply<ModifyPwdResponse>();

            await new UfxFunction(this.dataHandler, this.SysNodeId)
            {
                // 业务号
                FunctionNo = 331101,
                // 请求参数
                PackerHandler = (packer =>
                {
                    // Field declarations and the AddValue calls below are matched by position, so
                    // the tenth value, NewPassword, is sent as new_password. Adding a field means
                    // adding its value at the same position.
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);// 营业部代码
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);// 站点地址
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);// 客户代码
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);// 资金账户
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);// 密码
                    packer.AddField("password_type", T2PackerFieldType.CHAR, 16000000, 4);// 密码类型
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);// 会话标识
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);// 账户类型
                    packer.AddField("new_password", T2PackerFieldType.STRING, 16000000, 4);// 新密码

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    // Password and NewPassword are told apart only by position, so swapping these
                    // two calls would swap the passwords sent.
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.NewPassword);
                }),

                // 异常处理
                ExceptionHandler = (ex =>
                {
                    // The exception message becomes the reply's error, and it is not rethrown
                    // here.
                    reply.SetError(ex.Message);
                })
            }
            .Call();

            return reply;
        }
    }
}
