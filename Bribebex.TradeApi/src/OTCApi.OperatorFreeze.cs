/*
 * Sends three OTC operator requests (password reset, freeze and unfreeze) to the node named by
 * SysNodeId, each as one UfxFunction call. Each method creates an empty Reply and builds a
 * UfxFunction with a function number and a packer callback. The callback declares the fields and
 * then appends the request values in the same order. The method then awaits Call and returns the
 * reply. The unpacker callbacks are empty, so no response data reaches the reply; the only write
 * to it is an error message from the exception handler.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi
    {






        /// <summary>
        /// 柜台操作员密码重置
        /// </summary>
        public async Task<Reply<OTCOperatorPwdResetResponse>> OTCOperatorPwdReset(OTCOperatorPwdResetRequest request)
        {
            // The reply is created before the call so the exception handler lambda below can
            // capture it and record an error in it. Callers get this same object back whether or
            // not an error was set.
            var reply = new Reply<OTCOperatorPwdResetResponse>();

            // The initializer sets the function number and all three callbacks before Call runs.
            // Awaiting it means this method returns only after the call has finished.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_PWD_RESET,
                PackerHandler = packer =>
                {

                    // Twelve common fields come first, the same as in the freeze and unfreeze
                    // calls. op_entrust_way is declared as Char and branch_no as Int, the rest as
                    // String, so the values passed for them must suit those types.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    // The fields after the blank line belong to this function alone. asset_no and
                    // operator_no identify the operator, and op_password carries the operator
                    // password from the request, making fifteen fields in all.
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    packer.AddField("op_password", T2PackerFieldType.String, 16000000, 4);/* 操作员密码   op_password   char(16)                                  是   */
                    // Values are added in the same order as the fields declared above, one per
                    // field, so the nth value fills the nth field. Inserting or moving a field
                    // without moving its value the same way would shift every later value into the
                    // wrong field.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    // sys_id is filled from ClientGuid, and the next two lines fill ip_address and
                    // mac_address from ClientIP and ClientMAC. The request property names differ
                    // from the field names at these positions.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    // OpPassword is the fifteenth value and pairs with op_password, the fifteenth
                    // declared field.
                    packer.AddValue(request.OpPassword);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // Only the exception message is kept in the reply, and this handler does not
                    // rethrow. Callers therefore need to check the reply for an error. With the
                    // unpacker handler empty, nothing else in this method writes to the reply.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            // The reply is returned once Call completes. On success it holds no response data,
            // because the unpacker handler reads nothing.
            return reply;

        }



        /// <summary>
        /// 柜台操作员冻结
        /// </summary>
        public async Task<Reply<OTCOperatorFreezeResponse>> OTCOperatorFreeze(OTCOperatorFreezeRequest request)
        {
            // The reply is created first, as in the password reset, so the exception handler can
            // capture it.
            var reply = new Reply<OTCOperatorFreezeResponse>();

            // FunctionNo is the only setting that sets this call apart from the unfreeze call
            // below; the packed fields and values are identical.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_FREEZE,
                PackerHandler = packer =>
                {

                    // These are the same twelve common fields as in the other two calls, with the
                    // same types and order. A change here has to be mirrored in both other methods
                    // to keep them in step.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    // Only asset_no and operator_no follow the common block, giving fourteen
                    // fields. Unlike the password reset, no op_password is sent.
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    // There are fourteen values, one per declared field and in the same order.
                    // ClientGuid goes to sys_id, ClientIP to ip_address and ClientMAC to
                    // mac_address.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    // OperatorNo is the last value and pairs with operator_no, the last declared
                    // field.
                    packer.AddValue(request.OperatorNo);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // As in the password reset, only the exception message is stored and the
                    // handler does not rethrow.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            // The reply goes back with no response fields filled, since the unpacker handler is
            // empty. An error message is the only content this method can add.
            return reply;

        }



        /// <summary>
        /// 柜台操作员解冻
        /// </summary>
        public async Task<Reply<OTCOperatorUnfreezeResponse>> OTCOperatorUnfreeze(OTCOperatorUnfreezeRequest request)
        {
            // The reply is created ahead of the call so the exception handler lambda can capture
            // it.
            var reply = new Reply<OTCOperatorUnfreezeResponse>();

            // This call uses the unfreeze function number; everything else matches the freeze
            // call.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_UNFREEZE,
                PackerHandler = packer =>
                {

                    // The same twelve common fields are declared again, with the types and order
                    // used in the other two methods.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);/* 操作方式       op_entrust_way           char(1)         default            否   */
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);/* 站点地址       op_station               char(30)                           否   */
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);/* 所属分支机构   branch_no                int             0                 否   */
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);/* 客户代码       client_id                char(8)                            是   */
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);/* 客户账户       fund_account             char(12)        ''                否   */
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);/* 交易密码       password                 char(16)                           是   */
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);/* 登陆令牌       user_token               char(32)                           是   */
                    packer.AddField("sys_id", T2PackerFieldType.String, 16000000, 4);//* 系统代码       sys_id                   char(8)                            是   */
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);//* 客户端信息     client_info              char(256)                          否   */
                    packer.AddField("ip_address", T2PackerFieldType.String, 16000000, 4);//* IP地址         ip_address               char(15)        ''                否   */
                    packer.AddField("mac_address", T2PackerFieldType.String, 16000000, 4);//* MAC地址        mac_address              char(20)                           否   */
                    packer.AddField("account_code", T2PackerFieldType.String, 16000000, 4);//* 资金账户       account_code             char(18)                           否   */

                    // These are the same two trailing fields as in the freeze call, so fourteen
                    // fields are declared here too.
                    packer.AddField("asset_no", T2PackerFieldType.String, 16000000, 4);/* 资产编号   asset_no   char(32)                                  是   */
                    packer.AddField("operator_no", T2PackerFieldType.String, 16000000, 4);/* 操作员代码   operator_no   char(8)                                   是   */
                    // Each of the fourteen values fills the field at its own position, so this
                    // order must follow the declarations above.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);




                },

                UnPackerHandler = unpacker =>
                {

                },
                ExceptionHandler = ex =>
                {
                    // The exception message is stored in the reply and is not rethrown by this
                    // handler.
                    reply.SetError($"{ex.Message}");

                }
            }.Call();

            // The reply is returned after Call finishes, carrying at most an error message.
            return reply;

        }

    }
}
