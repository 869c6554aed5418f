/*
 * Four async calls on the partial UFTApi class send requests to the remote service and turn the
 * answers into typed Reply objects: available balance, withdrawing an order, placing an order, and
 * querying orders. Each method creates its reply first, then builds a UfxFunction with a function
 * number and lambdas that capture that reply. The packer lambda declares every field before it
 * adds any value. The optional unpacker lambda fills the reply from the answer, and the exception
 * lambda records an error message on it. The method awaits Call and then returns the same reply
 * instance.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生UFT版API类
    /// </summary>
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 获取可用资金信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuprtEnableBalanceResponse>> UfxGetSecuprtEnableBalanceAsync(SecuprtEnableBalanceRequest request)
        {
            // The reply is created before the UfxFunction so that the unpacker and exception
            // lambdas can write into the instance that is returned afterwards.
            var reply = new Reply<SecuprtEnableBalanceResponse>();
            // Call is awaited, so the handlers have run or been skipped before the reply is
            // returned.
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUPRT_ENABLEBALANCE_GET,
                PackerHandler = (packer) =>
                {
                    // Fields are declared as a schema, each with its type and the same two numeric
                    // arguments; the values follow in a second pass.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                    // AddValue carries no field name, so values are paired with fields only by
                    // position. This list must keep the exact order and count of the AddField
                    // calls above, or each value lands in the wrong field.
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//委托站点
                    packer.AddValue(request.BranchNo);//分支机构
                    packer.AddValue(request.ClientId);//客户号
                    packer.AddValue(request.FundAccount);//资金账号
                    packer.AddValue(request.Password);//密码
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads the answer as a row set: each pass reads the current row, then
                    // advances. An answer with no rows leaves Result empty instead of failing.
                    while (!unpacker.IsEOF)
                    {
                        // Each row becomes one response object holding a currency field and its
                        // available balance, read by column name.
                        reply.Result.Add(new SecuprtEnableBalanceResponse
                        {
                            MoneyType = unpacker.GetStr("MoneyType"),
                            EnableBalance = unpacker.GetDouble("EnableBalance"),
                        });
                        // Without Next the loop would keep adding the same row and never reach
                        // EOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept, so the caller sees the error text but
                    // not the exception type or stack.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // After the await the reply holds either the rows that were read or the error set by
            // the handler.
            return reply;
        }

        /// <summary>
        /// 股转撤单函数
        /// </summary>
        /// <param name="request">撤单请求对象</param>
        /// <returns>业务返回信息</returns>
        public async Task<Reply<SecuprtWithdrawResponse>> UfxSecuprtWithdrawReplyAsync(SecuprtWithdrawRequest request)
        {
            // No unpacker is set for the withdraw call, so nothing from the answer is copied into
            // this reply; only an error set by the exception handler changes it.
            var reply = new Reply<SecuprtWithdrawResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUPRT_TRADE_WITHDRAW,
                PackerHandler = (Packer) =>
                {
                    // Nine fields are declared. Next to the account credentials, UserToken,
                    // EntrustNo and EntrustProp identify the order to withdraw.
                    Packer.AddField("OpEntrustWay", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("EntrustNo", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("EntrustProp", T2PackerFieldType.String, 16000000, 4);
                    // Values follow the nine declared fields in the same order; EntrustNo is sent
                    // in the slot declared as Int.
                    Packer.AddValue(request.OpEntrustWay);
                    Packer.AddValue(request.OpStation);
                    Packer.AddValue(request.BranchNo);
                    Packer.AddValue(request.ClientId);
                    Packer.AddValue(request.FundAccount);
                    Packer.AddValue(request.Password);
                    Packer.AddValue(request.UserToken);
                    Packer.AddValue(request.EntrustNo);
                    Packer.AddValue(request.EntrustProp);
                },
                ExceptionHandler = (ex) =>
                {
                    // Failures reach the caller only as the message stored on the reply.
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// 委托 函数
        /// </summary>
        /// <param name="request">   股转系统委托请求对象</param>
        ///  <returns>业务返回信息</returns>
        public async Task<Reply<EntrustResponse>> UfxSecuprtEntrustReplyAsync(SecuprtEntrustRequest request)
        {
            // The order call returns a single EntrustResponse filled from one field of the answer,
            // not a list.
            var reply = new Reply<EntrustResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUPRT_TRADE,
                PackerHandler = (Packer) =>
                {
                    // Fifteen fields are declared, covering credentials, market, security, price,
                    // amount, order type, direction, amount of money and a conference id, each
                    // with its own wire type.
                    Packer.AddField("OpEntrustWay", T2PackerFieldType.Char, 16000000, 4);
                    Packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("ExchangeType", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("StockAccount", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("StockCode", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("EntrustPrice", T2PackerFieldType.Double, 16000000, 4);
                    Packer.AddField("EntrustAmount", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("EntrustProp", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("EntrustBS", T2PackerFieldType.Char, 16000000, 4);
                    Packer.AddField("EntrustBalance", T2PackerFieldType.Double, 16000000, 4);
                    Packer.AddField("CbpconferId", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddValue(request.OpEntrustWay);
                    Packer.AddValue(request.OpStation);
                    Packer.AddValue(request.BranchNo);
                    Packer.AddValue(request.ClientId);
                    Packer.AddValue(request.FundAccount);
                    Packer.AddValue(request.Password);
                    Packer.AddValue(request.ExchangeType);
                    // The StockAccount slot is filled with an empty string, not a request value.
                    // It must still get a value so the later values stay in line with their
                    // fields.
                    Packer.AddValue(string.Empty);
                    Packer.AddValue(request.StockCode);
                    Packer.AddValue(request.EntrustPrice);
                    Packer.AddValue(request.EntrustAmount);
                    Packer.AddValue(request.EntrustProp);
                    Packer.AddValue(request.EntrustBS);
                    Packer.AddValue(request.EntrustBalance);
                    Packer.AddValue(request.CbpconferId);
                },

                UnPackerHandler = (unpacker)=>
                {
                    // Only the first row is read and no loop or Next is used; EntrustNo is taken
                    // as a string and stored on reply.Response.
                    reply.Response.EntrustNo = unpacker.GetStr("EntrustNo");
                },

                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();
            return reply;
        }

        /// <summary>
        /// 查询委托函数
        /// </summary>
        /// <param name="request">查询委托请求对象</param>
        /// <returns></returns>
        public async Task<Reply<SecuprtEntrustQryResponse>> UfxQueryEntrustFunction(SecuprtEntrustQryRequest request)
        {
            // The query returns one SecuprtEntrustQryResponse per row of the answer, collected in
            // reply.Result.
            var reply = new Reply<SecuprtEntrustQryResponse>();
            await new UfxFunction
            {
                FunctionNo = UFTFunctionKey.FUNC_ASSET_SECUPRT_TRADE_QRY,
                PackerHandler = (Packer) =>
                {
                    // Ten fields are declared; PositionStr and RequestNum go with the credentials
                    // and the order type filter EnEntrustProp.
                    Packer.AddField("OpEntrustWay", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("OpStation", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("BranchNo", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("ClientId", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("FundAccount", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("Password", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("UserToken", T2PackerFieldType.String, 16000000, 4);
                    // Each returned row also carries a PositionStr, the same field name that is
                    // sent here.
                    Packer.AddField("PositionStr", T2PackerFieldType.String, 16000000, 4);
                    Packer.AddField("RequestNum", T2PackerFieldType.Int, 16000000, 4);
                    Packer.AddField("EnEntrustProp", T2PackerFieldType.String, 16000000, 4);

                    // The values follow the ten declared fields in the same order, as the
                    // positional pairing requires.
                    Packer.AddValue(request.OpEntrustWay);
                    Packer.AddValue(request.OpStation);
                    Packer.AddValue(request.BranchNo);
                    Packer.AddValue(request.ClientId);
                    Packer.AddValue(request.FundAccount);
                    Packer.AddValue(request.Password);
                    Packer.AddValue(request.UserToken);
                    Packer.AddValue(request.PositionStr);
                    Packer.AddValue(request.RequestNum);
                    Packer.AddValue(request.EnEntrustProp);
                },

                UnPackerHandler = (unpacker)=>
                {
                    // Rows are read until EOF, one result per row; zero rows give an empty Result.
                    while (!unpacker.IsEOF)
                    {
                        // Each column is read with the getter for its type: counts and times as
                        // ints, direction, status and type as chars, price as double, and codes
                        // and names as strings.
                        reply.Result.Add(new SecuprtEntrustQryResponse
                        {
                            BusinessAmount = unpacker.GetInt("BusinessAmount"),
                            EntrustAmount = unpacker.GetInt("EntrustAmount"),
                            EntrustBS = unpacker.GetChar("EntrustBS"),
                            EntrustNo = unpacker.GetStr("EntrustNo"),
                            EntrustPrice = unpacker.GetDouble("EntrustPrice"),
                            EntrustProp = unpacker.GetStr("EntrustProp"),
                            EntrustStatus = unpacker.GetChar("EntrustStatus"),
                            EntrustType = unpacker.GetChar("EntrustType"),
                            ExchangeType = unpacker.GetStr("ExchangeType"),
                            FundAccount = unpacker.GetStr("FundAccount"),
                            InitDate = unpacker.GetInt("InitDate"),
                            EntrustTime = unpacker.GetInt("EntrustTime"),
                            ReportTime = unpacker.GetInt("ReportTime"),
                            RelationName = unpacker.GetStr("RelationName"),
                            RelationTel = unpacker.GetStr("RelationTel"),
                            StockAccount = unpacker.GetStr("StockAccount"),
                            StockCode = unpacker.GetStr("StockCode"),
                            StockName = unpacker.GetStr("StockName"),
                            PositionStr = unpacker.GetStr("PositionStr"),
                        });

                        // Advancing here is what lets the loop end; skipping it would repeat the
                        // first row forever.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // As in the other calls, only ex.Message is kept on the reply.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // The caller gets the same reply the lambdas filled, holding either the collected rows
            // or the error.
            return reply;
        }
    }
}
