/*
 * Sends three kinds of request to a back-end node through UfxFunction and maps each answer onto a
 * Reply object. Each method creates its Reply first, then gives UfxFunction a function number and
 * three callbacks. The packer callback declares the outgoing fields and then appends values from
 * the request in the same order. The unpacker copies named result fields into reply.Response, and
 * the exception callback records the message through SetError. After the awaited Call, the same
 * Reply is returned, so errors that reach the exception callback end up on the reply instead of
 * leaving the method.
 */
using System;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        /// <summary>
        /// 超级转账（核心柜员方式）
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumSuperTransfer(SecumSuperTransferRequest request)
        {
            // Created before the call so the callbacks below can capture it: the unpacker writes
            // into its Response, the exception callback writes its error, and this same object is
            // what the method returns.
            var reply = new Reply<SecumEntrustResponse>();
            // The initializer sets the function number and all callbacks before Call runs, and
            // Call is awaited, so the method returns only after whichever callbacks Call invokes
            // have acted on reply.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362954,	// 基金超转公用请求
                PackerHandler = packer =>
                {
                    // All fields are declared before any value is added, which fixes the column
                    // layout of the packet; every field passes the same two trailing numeric
                    // arguments. The eighteen AddValue calls below are matched to these eighteen
                    // fields by position.
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    packer.AddField("switch_prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//转换TA编号
                    packer.AddField("switch_prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//出让产品代码
                    // The last declared field, and the only one typed Integer besides
                    // op_branch_no; its value is the last AddValue call, request.EntrustAmount.
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//委托数量

                    // Values are paired with fields by order, not by name, so this first value
                    // fills operator_no, the second op_passwd and the third op_branch_no. Adding
                    // or removing a field above without the same change here shifts every later
                    // value into the wrong column.
                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    // From here on, each request property sits at the same position as the field
                    // whose name it matches.
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.SwitchProdtaNo);//转换TA
                    packer.AddValue(request.SwitchProdCode);//转换产品代码
                    // Eighteenth value, closing the row so the value count equals the field count.
                    packer.AddValue(request.EntrustAmount);//委托份额
                },
                UnPackerHandler = unpacker =>
                {
                    // reply.Response is the object returned at the end, so the values read here
                    // reach the caller with no further copying after Call.
                    var rr = reply.Response;
                    // Only three result fields are read: init_date and serial_no as integers and
                    // allot_no as a string, with no default argument passed, unlike the template
                    // query further down.
                    rr.InitDate = unpacker.GetInt("init_date");		// 初始日期
                    rr.SerialNo = unpacker.GetInt("serial_no");		// 委托序号
                    rr.AllotNo = unpacker.GetStr("allot_no");		// 配号 

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            // Returned in every case, whether the unpacker filled Response or the exception
            // callback recorded an error, so the caller has to inspect the reply to tell which
            // happened.
            return reply;
        }

        /// <summary>
        /// Builds the same packet layout, value order and reply mapping as SecumSuperTransfer; only
        /// the function number and the request type differ. Each method builds its own packet, so a
        /// layout change made in one is not picked up by the other.
        /// </summary>
        public async Task<Reply<SecumEntrustResponse>> SecumFastSuperTransfer(SecumFastSuperTransferRequest request)
        {
            // Same role as in SecumSuperTransfer: captured by the callbacks and returned after
            // Call.
            var reply = new Reply<SecumEntrustResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362955,	// 基金快速超转公用请求
                PackerHandler = packer =>
                {
                    // Eighteen fields again, identical in name, type and order to the ones in
                    // SecumSuperTransfer, declared before any value.
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    packer.AddField("switch_prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//转换TA编号
                    packer.AddField("switch_prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//出让产品代码
                    packer.AddField("entrust_amount", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);//委托数量



                    // First value lands in operator_no by position, exactly as in
                    // SecumSuperTransfer; the eighteen values below must stay in step with the
                    // eighteen fields above.
                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.SwitchProdtaNo);//转换TA
                    packer.AddValue(request.SwitchProdCode);//转换产品代码
                    // Last value, filling entrust_amount.
                    packer.AddValue(request.EntrustAmount);//委托份额
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads the same three result fields into the shared response object as
                    // SecumSuperTransfer does.
                    var rr = reply.Response;
                    rr.InitDate = unpacker.GetInt("init_date");		// 初始日期
                    rr.SerialNo = unpacker.GetInt("serial_no");		// 委托序号
                    rr.AllotNo = unpacker.GetStr("allot_no");		// 配号 

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            // Returned whether it holds a filled response or an error set by the exception
            // callback.
            return reply;
        }


        /// <summary>
        /// 电子合同类型查询
        /// </summary>
        public async Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request)
        {
            // The reply carries an ExteilgTemplateQryResponse, but the flow is the same as in the
            // transfer methods: the callbacks capture this object and it is returned after the
            // awaited Call.
            var reply = new Reply<ExteilgTemplateQryResponse>();
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362956,	// 基金公用请求
                PackerHandler = packer =>
                {
                    // Sixteen fields. The first fifteen match the transfer methods in name, type
                    // and order. The two switch fields and entrust_amount are dropped, and a
                    // single Char field, agree_type, is added in their place.
                    packer.AddField("operator_no", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);
                    packer.AddField("op_passwd", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("op_branch_no", TORREBEX.Communication.T2PackerFieldType.Integer, 16_000_000, 4);
                    packer.AddField("client_id", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);
                    packer.AddField("fund_account", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资金账号
                    packer.AddField("password", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//密码
                    packer.AddField("userToken", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//userToken
                    packer.AddField("clientGuid", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientGuid
                    packer.AddField("clientInfo", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//clientInfo
                    packer.AddField("clientIP", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端IP
                    packer.AddField("clientMAC", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//客户端MAC地址
                    packer.AddField("account_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//账户代码
                    packer.AddField("asset_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//资产编号
                    packer.AddField("prodta_no", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//TA描述
                    packer.AddField("prod_code", TORREBEX.Communication.T2PackerFieldType.String, 16_000_000, 4);//产品代码
                    // Last declared field; it takes the sixteenth value, request.AgreeType.
                    packer.AddField("agree_type", TORREBEX.Communication.T2PackerFieldType.Char, 16_000_000, 4);//协议类型


                    // Sixteen values in declaration order. The first again fills operator_no by
                    // position, and the list ends with request.AgreeType.
                    packer.AddValue(request.OpEntrustWay);//操作它途
                    packer.AddValue(request.OpStation);	//操作地点
                    packer.AddValue(request.BranchNo);	//操作网点
                    packer.AddValue(request.ClientId);	//客户代码
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//userToken
                    packer.AddValue(request.ClientGuid);//clientGuid
                    packer.AddValue(request.ClientInfo);//clientInfo
                    packer.AddValue(request.ClientIP);//clientIp
                    packer.AddValue(request.ClientMAC);//clientMac
                    packer.AddValue(request.AccountCode);//账户代码
                    packer.AddValue(request.AssetNo);//资产编号
                    packer.AddValue(request.ProdtaNo);//TA
                    packer.AddValue(request.ProdCode);//产品代码
                    packer.AddValue(request.AgreeType);//协议类型
                },
                UnPackerHandler = unpacker =>
                {
                    // The result fields read here are different from those read by the transfer
                    // methods, and they go into the template response type.
                    var rr = reply.Response;
                    // Unlike the transfer unpackers, each GetStr call here passes a default
                    // argument after the field name.
                    rr.AgreeModelNo = unpacker.GetStr("agree_model_no", "");		// 协议模板编号
                    rr.AcctExchType = unpacker.GetStr("acct_exch_type", "");		// 账户转换类型

                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }
            .Call();
            // Returned in every case, so callers check the reply for an error before reading
            // AgreeModelNo or AcctExchType.
            return reply;
        }

    }
}
