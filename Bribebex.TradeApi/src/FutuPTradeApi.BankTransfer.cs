/*
 * Sends bank-related requests to the counter through UfxFunction calls and turns the replies into
 * Reply objects. Each method creates a Reply and configures a UfxFunction with a function number
 * and three handlers, then awaits Call and returns the reply. The packer handler declares the
 * field schema and then adds values in the same order. The unpacker handler copies returned fields
 * into the reply, and the exception handler records the exception message on it. The
 * transfer-history query repeats the call page by page, carrying the last row's position string
 * into the next request. The transfer call also reads the contract number from the error buffer
 * for one specific error number.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// U172 富途二代普通业务非事务调用实现
    /// 在此实现的，UI前置不在验证，由富途系统内验证
    /// </summary>
    public partial class FutuPTradeApi : IFutuApi, ITradeApi
    {
        /// <summary>
        /// 银行信息查询接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankInfoQryResponse>> BankInfoQry(BankInfoQryRequest request)
        {
            // Created before the function so the handler lambdas below can capture it and fill it
            // in; the same object is returned whether the call succeeded or failed.
            Reply<BankInfoQryResponse> reply = new Reply<BankInfoQryResponse>();
            UfxFunction function = new UfxFunction(this.Transport, this.SysNodeId)
            {
                FunctionNo = 331157,
                PackerHandler = packer =>
                {
                    // All fields are declared first and values are added afterward. AddValue takes
                    // no field name, so each value must sit at the same position as its
                    // declaration: the eighth value goes into asset_prop.
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddValue(request.BranchNo); //柜台帐户所属分支号
                    packer.AddValue(request.OpEntrustWay); //委托方式
                    packer.AddValue(request.OpStation); //站点地址
                    packer.AddValue(request.ClientId); //客户代码
                    packer.AddValue(request.FundAccount); //资金账号
                    packer.AddValue(request.Password); //密码
                    packer.AddValue(request.UserToken); //用户令牌
                    packer.AddValue(request.AssetProp); //资产属性
                },
                UnPackerHandler = unpacker =>
                {
                    // Each remaining row of the result set becomes one BankInfoQryResponse
                    // appended to reply.Result; an empty result set leaves the list as it was.
                    List<BankInfoQryResponse> list = reply.Result;
                    while (!unpacker.IsEOF)
                    {
                        BankInfoQryResponse item = new BankInfoQryResponse();
                        item.BankName = unpacker.GetStr("bank_name");//银行名称
                        item.MoneyType = unpacker.GetStr("money_type");//币种
                        item.BankNo = unpacker.GetStr("bank_no");//银行代码
                        list.Add(item);

                        // Next moves to the following row; without it IsEOF would not change and
                        // the loop would not end.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Only the message is kept, so the returned reply carries the error text
                    // rather than the exception itself.
                    reply.SetError(ex.Message);
                }
            };
            // The reply is returned only after Call completes, so it holds whatever the handlers
            // wrote during the call.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 获取最大流水
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<SerialNoQryResponse>> SerialNoQry(SerialNoQryRequest request)
        {
            Reply<SerialNoQryResponse> reply = new Reply<SerialNoQryResponse>();
            UfxFunction function = new UfxFunction(this.Transport, this.SysNodeId)
            {
                FunctionNo = 332253,
                PackerHandler = packer =>
                {
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    // Besides the common account fields, this query is narrowed by bank_no and
                    // money_type, which come last in both the field list and the value list.
                    packer.AddField("bank_no", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddValue(request.BranchNo); //柜台帐户所属分支号
                    packer.AddValue(request.OpEntrustWay); //委托方式
                    packer.AddValue(request.OpStation); //站点地址
                    packer.AddValue(request.ClientId); //客户代码
                    packer.AddValue(request.FundAccount); //资金账号
                    packer.AddValue(request.Password); //密码
                    packer.AddValue(request.UserToken); //用户令牌
                    packer.AddValue(request.AssetProp); //资产属性
                    packer.AddValue(request.BankNo); //银行代码
                    packer.AddValue(request.MoneyType); //币种
                },
                UnPackerHandler = unpacker =>
                {
                    // Reads serial_no from the current row only, without a row loop, so a single
                    // value is taken even if more rows were returned.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no");//流水号
                },
                ExceptionHandler = ex =>
                {
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }

        /// <summary>
        /// 银券转账流水查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankTransferQryResponse>> BankTransferQry(BankTransferQryRequest request)
        {
            Reply<BankTransferQryResponse> reply = new Reply<BankTransferQryResponse>();

            // Starting count at QueryRequestNum makes the loop condition true for the first call.
            int count = request.QueryRequestNum;
            // Stays empty until a page arrives; while it is empty, the request's own PositionStr
            // is sent, so the caller chooses where the first page starts.
            string positionStr = "";
            // Pages until a call fails or returns fewer rows than QueryRequestNum; a full page
            // means more may follow. For example, with QueryRequestNum 50, pages of 50, 50 and 12
            // rows take three calls. A call that returns no rows also ends the loop.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // Reset for each page so count reflects only this call's rows; the unpacker below
                // increments it once per row.
                count = 0;
                UfxFunction function = new UfxFunction(this.Transport, this.SysNodeId)
                {
                    FunctionNo = 332250,
                    PackerHandler = packer =>
                    {
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("entrust_no", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("action_in", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddValue(request.BranchNo); //柜台帐户所属分支号
                        packer.AddValue(request.OpEntrustWay); //委托方式
                        packer.AddValue(request.OpStation); //站点地址
                        packer.AddValue(request.ClientId); //客户代码
                        packer.AddValue(request.FundAccount); //资金账号
                        packer.AddValue(request.Password); //密码
                        packer.AddValue(request.UserToken); //用户令牌
                        packer.AddValue(request.AssetProp); //资产属性
                        packer.AddValue(request.EntrustNo); //委托编号
                        packer.AddValue(request.ActionIn); //输入明细标志
                        // The lambda reads positionStr when the packer runs, so the second and
                        // later calls resume after the last row of the previous page. If that
                        // row's position_str came back empty, the next call falls back to
                        // request.PositionStr.
                        packer.AddValue(string.IsNullOrEmpty(positionStr) ? request.PositionStr : positionStr); //定位串
                        // The page size stays fixed at QueryRequestNum for every call, and the
                        // loop compares each page's row count against it.
                        packer.AddValue(request.QueryRequestNum); //请求行数
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            BankTransferQryResponse item = new BankTransferQryResponse();
                            item.EntrustTime = unpacker.GetInt("entrust_time");//委托时间
                            item.BankName = unpacker.GetStr("bank_name");//银行名称
                            item.EntrustNo = unpacker.GetStr("entrust_no");//合同号
                            item.MoneyType = unpacker.GetStr("money_type");//币种
                            item.TransName = unpacker.GetStr("trans_name");//类型名称
                            item.OccurBalance = unpacker.GetDouble("occur_balance");//发生金额
                            item.BktransStatus = unpacker.GetChar("bktrans_status");//状态
                            item.CancelInfo = unpacker.GetStr("cancel_info");//撤单原因
                            item.BankErrorInfo = unpacker.GetStr("bank_error_info");//转账错误信息
                            item.PositionStr = unpacker.GetStr("position_str");//定位串
                            // Overwritten on every row, so after the page it holds the last row's
                            // position string, which the next request continues from.
                            positionStr = item.PositionStr;
                            // Rows from all pages build up in one Result list in the order they
                            // arrive.
                            reply.Result.Add(item);

                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Once reply.HasError reports this error, the loop makes no further call;
                        // rows from earlier pages stay in Result.
                        reply.SetError(ex.Message);
                    }
                };
                await function.Call();
                // This check is what ends paging when QueryRequestNum is zero or negative. In that
                // case count >= QueryRequestNum holds after every page, so only an error or an
                // empty page stops the loop.
                if (count == 0)
                {
                    break;
                }
            }
            return reply;
        }

        /// <summary>
        /// 银行转账资金
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransfer(BankSecuTransferRequest request)
        {
            // Holds either the contract number of the submitted transfer or the error, and in one
            // error case both.
            Reply<BankSecuTransferResponse> reply = new Reply<BankSecuTransferResponse>();
            UfxFunction function = new UfxFunction(this.Transport, this.SysNodeId)
            {
                FunctionNo = 332252,
                PackerHandler = packer =>
                {
                    packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);
                    // Two passwords are sent besides the account password: BankPassword goes into
                    // bank_pwd and FundPassword into fund_pwd, matched only by their position in
                    // the value list.
                    packer.AddField("bank_pwd", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fund_pwd", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bank_no", T2PackerFieldType.STRING, 16000000, 4);
                    // occur_balance is declared with the STRING field type, not a numeric one, and
                    // receives request.OccurBalance at the thirteenth value position.
                    packer.AddField("occur_balance", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("transfer_direction", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddValue(request.BranchNo); //柜台帐户所属分支号
                    packer.AddValue(request.OpEntrustWay); //委托方式
                    packer.AddValue(request.OpStation); //站点地址
                    packer.AddValue(request.ClientId); //客户代码
                    packer.AddValue(request.FundAccount); //资金账号
                    packer.AddValue(request.Password); //密码
                    packer.AddValue(request.UserToken); //用户令牌
                    packer.AddValue(request.AssetProp); //资产属性
                    packer.AddValue(request.BankPassword); //密码
                    packer.AddValue(request.FundPassword); //密码
                    packer.AddValue(request.MoneyType); //币种
                    packer.AddValue(request.BankNo); //银行代码
                    packer.AddValue(request.OccurBalance); //转账金额
                    packer.AddValue(request.TransferDirection); //转账方向
                },
                UnPackerHandler = unpacker =>
                {
                    // On success only entrust_no is read into the response.
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");//合同号
                },
                ExceptionHandler = ex =>
                {
                    // The error buffer is unpacked by hand to read fields that the exception
                    // message does not carry.
                    var buff = (ex as UfxException).Buffer;
                    IT2UnPacker unpacker = UcfContext.T2.GetT2UnPacker(buff);
                    var response = reply.Response;
                    var errorNo = unpacker.GetInt("error_no");
                    // With error_no -65 the response still gets entrust_no, so the caller receives
                    // both an error and a contract number; for any other error number EntrustNo is
                    // left unset.
                    if (errorNo == -65)
                    {
                        response.EntrustNo = unpacker.GetStr("entrust_no");//合同号
                    }
                    // Released only after both reads because the fields come from this unpacker.
                    // The error message is recorded in every case that reaches this point,
                    // including -65.
                    UcfContext.T2.ReleaseT2UnPacker(unpacker);
                    reply.SetError(ex.Message);
                }
            };
            await function.Call();
            return reply;
        }
    }
}
