/*
 * Three OTC operations each build a UfxFunction for the SysNodeId node, set a function number and
 * pass three callbacks: one packs field definitions and then values into the request packet, one
 * reads the reply packet, and one records an exception message. A single Reply object is created
 * up front, captured by those callbacks and returned once the awaited Call completes, so failures
 * passed to ExceptionHandler reach the caller as reply state rather than as thrown exceptions. The
 * withdraw and audit calls send fixed field lists and read no fields back. The history query reads
 * every returned row into reply.Result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Bribebex.TradeApi
{
    /// <summary>
    /// OTC接口定义
    /// </summary>
    public partial class OTCApi : IOTCApi, ITradeApi
    {

        /// <summary>
        /// OTC申购撤单
        /// </summary>
        public async Task<Reply<OTCDirectWithdrawResponse>> OTCDirectWithdraw(
            OTCDirectWithdrawRequest request)
        {
            // Created before the UfxFunction so that the unpacker and exception callbacks can
            // capture it; the callbacks are the only code here that writes to it.
            Reply<OTCDirectWithdrawResponse> reply = new Reply<OTCDirectWithdrawResponse>();

            // The function number, the packer layout and the unpacker below are set together in
            // one initializer, and Call is awaited before the reply is returned, so the callbacks'
            // writes to reply are in place when the caller gets it.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_DIRECT_WITHDRAW,

                PackerHandler = packer =>
                {
                    // All field definitions are added first and all values afterwards, and values
                    // are matched to fields by position. The seventeen AddField calls here pair
                    // one for one with the seventeen AddValue calls below. A field added, removed
                    // or reordered in one list must be changed at the same position in the other,
                    // or each later value lands under the wrong name.
                    packer.AddField("委托方式", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("操作站点", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("网点号", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("客户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("资金账号", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("交易密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("token", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户标识", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户信息", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户IP", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户MAC地址", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("账户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("基金公司代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作员代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("申请日期", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("直销流水号", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);

                    // The values follow the field order exactly: the first value fills 委托方式, the
                    // sixteenth fills 申请日期 with InitDate, and the last fills 直销流水号 with DirectNo.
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
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.DirectNo);
                },

                UnPackerHandler = unpacker =>
                {
                    // No field of the reply packet is read. The callback only touches
                    // reply.Response, so the withdraw result carries no server data beyond what
                    // that property yields and any error set below.
                    _ = reply.Response;
                },

                ExceptionHandler = ex =>
                {
                    // Only the message text is kept, and the exception is not rethrown here, so
                    // callers have to check the returned reply for an error.
                    reply.SetError(ex.Message);
                }

            }.Call();

            return reply;
        }


        /// <summary>
        /// OTC申购审核
        /// </summary>
        public async Task<Reply<OTCDirectAuditResponse>> OTCDirectAudit(
            OTCDirectAuditRequest request)
        {
            // Same construction as the withdraw call, with its own Reply type and the audit
            // function number.
            Reply<OTCDirectAuditResponse> reply = new Reply<OTCDirectAuditResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_DIRECT_AUDIT,

                PackerHandler = packer =>
                {
                    // The first seventeen fields repeat the withdraw layout in the same order.
                    // 复核标志 and 备注 are appended at the end, so the packet differs only in its last
                    // two fields.
                    packer.AddField("委托方式", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("操作站点", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("网点号", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("客户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("资金账号", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("交易密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("token", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户标识", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户信息", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户IP", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户MAC地址", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("账户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("基金公司代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作员代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("申请日期", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("直销流水号", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    // These two trailing fields take OpFlag and Remark, which are added as the
                    // last two values below. Keeping them last preserves the shared positional
                    // pairing for the first seventeen entries.
                    packer.AddField("复核标志", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("备注", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);

                    // This list has nineteen values, matching the nineteen AddField calls above
                    // position for position.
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
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.InitDate);
                    packer.AddValue(request.DirectNo);
                    packer.AddValue(request.OpFlag);
                    packer.AddValue(request.Remark);
                },

                UnPackerHandler = unpacker =>
                {
                    // As with withdraw, the audit reply packet is not read field by field; only
                    // reply.Response is touched.
                    _ = reply.Response;
                },

                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }

            }.Call();

            return reply;
        }


        /// <summary>
        /// OTC历史委托
        /// </summary>
        public async Task<Reply<OTCHisDirectQryResponse>> OTCHisDirectQry(
            OTCHisDirectQryRequest request)
        {
            // The rows of the history query go into this reply's Result list rather than into a
            // single Response.
            Reply<OTCHisDirectQryResponse> reply = new Reply<OTCHisDirectQryResponse>();

            // The request's position string is copied into a local. The packer sends this copy,
            // and the unpacker later overwrites it with each row's own position string, so
            // request.PositionStr is never changed.
            string positionStr = request.PositionStr;
            // Incremented once per row read in the loop below.
            int count = 0;

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_HIS_DIRECT_QRY,

                PackerHandler = packer =>
                {
                    // The first fifteen fields match the withdraw and audit layouts. They are
                    // followed by the begin and end query dates, the requested row count and the
                    // position string, nineteen fields in all.
                    packer.AddField("委托方式", TORREBEX.Communication.T2PackerFieldType.C, 16000000, 4);
                    packer.AddField("操作站点", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("网点号", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("客户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("资金账号", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("交易密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("token", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户标识", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("客户信息", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户IP", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("获取的客户MAC地址", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("账户代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("基金公司代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作员代码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("操作密码", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);
                    packer.AddField("开始查询日期", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("结束查询日期", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("请求数目", TORREBEX.Communication.T2PackerFieldType.I, 16000000, 4);
                    packer.AddField("定位串", TORREBEX.Communication.T2PackerFieldType.S, 16000000, 4);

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
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.BeginDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.QueryRequestNum);
                    // The local positionStr is sent here, so at packing time it still equals
                    // request.PositionStr.
                    packer.AddValue(positionStr);
                },

                UnPackerHandler = unpacker =>
                {
                    // The list is fetched once and every row is appended to it. If the reply
                    // packet is already at EOF, the loop body never runs and the list gains
                    // nothing.
                    List<OTCHisDirectQryResponse> response = reply.Result;
                    // Each pass reads the current row and then calls Next. Without the Next call
                    // at the end of the body, IsEOF would never become true for a non-empty result
                    // and the loop would not finish.
                    while (!unpacker.IsEOF)
                    {
                        // Unlike packing, reads are by field name rather than by position, so the
                        // order of these assignments does not matter. Each name must match the
                        // name used in the reply packet.
                        OTCHisDirectQryResponse tradeOne = new OTCHisDirectQryResponse
                        {
                            InitDate = unpacker.GetInt("申请日期"),
                            DirectNo = unpacker.GetInt("直销流水号"),
                            DirectStatus = unpacker.GetChar("客户确认标志"),
                            DirectbusiType = unpacker.GetStr("业务类型"),
                            FundAccount = unpacker.GetStr("资金账号"),
                            OperatorNo = unpacker.GetStr("操作员代码"),
                            ProdtaNo = unpacker.GetStr("产品账户代码"),
                            ProdCode = unpacker.GetStr("基金代码"),
                            SwitchProdtaNo = unpacker.GetStr("转换入产品账户代码"),
                            SwitchProdCode = unpacker.GetStr("转换入基金代码"),
                            EntrustTime = unpacker.GetInt("委托时间"),
                            EntrustBalance = unpacker.GetDouble("委托金额"),
                            EntrustAmount = unpacker.GetInt("委托份额"),
                            DividendWay = unpacker.GetChar("分红方式"),
                            AllotNo = unpacker.GetStr("成交确认编号"),
                            AuditOperatorNoStr = unpacker.GetStr("复核员"),
                            AuditDate = unpacker.GetInt("复核日期"),
                            AuditTime = unpacker.GetInt("复核时间"),

                            Remark = unpacker.GetStr("备注")
                                .Replace($"{MsgPackUtil.StringFieldSplit}", string.Empty)
                                .Replace($"{MsgPackUtil.PackIndexSplit}", Configs.PacketSplit),

                            PositionStr = unpacker.GetStr("定位串")
                        };

                        // After the loop, positionStr holds the last row's position string. With
                        // three rows it ends as the third row's value, and with none it keeps the
                        // value copied from the request.
                        positionStr = tradeOne.PositionStr;

                        // The row is appended before the cursor moves, so rows keep the order in
                        // which the reply packet returns them.
                        response.Add(tradeOne);
                        // This advances to the next row. It must come after every Get call on the
                        // current row, because those calls read whichever row the cursor is on.
                        unpacker.Next();
                        ++count;
                    }
                },

                ExceptionHandler = ex =>
                {
                    // The error message is recorded on the same reply whose Result may already
                    // hold rows appended before the exception, so callers may see both an error
                    // and some rows.
                    reply.SetError(ex.Message);
                }

            }.Call();

            return reply;
        }
    }
}
