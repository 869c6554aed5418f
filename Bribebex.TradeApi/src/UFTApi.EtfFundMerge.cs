/*
 * Wraps four UFX function calls for the UFTApi trading client: ETF component query, ETF
 * merge/split query, withdrawal and basket merge entrust. Each method creates a Reply and
 * configures a UfxFunction with a function number and handlers. The packer handler declares fields
 * and then adds request values in the same order. The unpacker handler copies returned rows into
 * the reply, and the exception handler stores the exception message with SetError. The method
 * awaits Call and then returns the reply that those handlers filled.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class UFTApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// ETF成分查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFComponentQryResponse>> ETFComponentQry(ETFComponentQryRequest request)
        {
            // The reply is created before the UfxFunction so the handler lambdas can capture it
            // and write into it during Call.
            Reply<ETFComponentQryResponse> reply = new Reply<ETFComponentQryResponse>();
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_ETFCOMPONENT_QRY,
                PackerHandler = (packer) => {
                    // Six fields are declared here, and the six AddValue calls below follow the
                    // same order. A new field therefore needs both a declaration here and a value
                    // at the matching position.
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1012", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.StockCode);//证券代码
                    // Each returned row carries its own PositionStr, read back from "3536" below,
                    // so a caller can pass the last row's value here to request the next page.
                    packer.AddValue(request.PositionStr);//第一次查询为空，后续为上次请求的 PositionStr
                    packer.AddValue(request.RequestNum);//请求行数 2000
                },
                UnPackerHandler = (unpacker) => {
                    // Rows are appended to the reply's Result collection, so the reply returned by
                    // ETFComponentQry holds every row read before EOF.
                    var rspContent = reply.Result;

                    // Reads rows until the unpacker reports EOF. An empty result set adds nothing
                    // to Result and leaves the reply without an error.
                    while (!unpacker.IsEOF)
                    {
                        ETFComponentQryResponse etfComponent = new ETFComponentQryResponse()
                        {
                            ComponentCode = unpacker.GetStr("30588"),// 成分代码
                            ComponentName = unpacker.GetStr("30620"),// 成分名称
                            ReplaceFlag = unpacker.GetChar("30652"),// 替代标志
                            ReplaceRatio = unpacker.GetDouble("30680"),// 溢价比例
                            ReplaceBalance = unpacker.GetDouble("30710"),// 溢价金额
                            ComponentAmount = unpacker.GetInt("30744"),// 份额
                            ComponentMarket = unpacker.GetStr("30780"),// 所属市场
                            PositionStr = unpacker.GetStr("3536"),// 定位串
                        };

                        rspContent.Add(etfComponent);
                        // Advances the unpacker's row cursor. Without this call the loop would
                        // keep reading the same row and never reach IsEOF.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => {
                    // Only the message text is kept, so the caller sees the failure through the
                    // reply's error state, not as a thrown exception from this handler.
                    reply.SetError(ex.Message);
                }
            };

            // The handlers run inside Call, so by the time the await finishes the reply already
            // holds either the rows or the error.
            await ufx.Call();
            return reply;
        }

        /// <summary>
        /// ETF合并分拆查询
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ETFSubcribeQryResponse>> ETFSubcribeQry(ETFSubcribeQryRequest request)
        {
            Reply<ETFSubcribeQryResponse> reply = new Reply<ETFSubcribeQryResponse>();
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_ETF_SUB_QRY,
                PackerHandler = (packer) => {
                    // Nine fields are declared, in a different order from ETFComponentQry: entrust
                    // way and station come before branch number. The AddValue calls below match
                    // this order, not the other method's.
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1012", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.ClientId);//客户号
                    packer.AddValue(request.FundAccount);//资金账户
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.UserToken);//登录令牌
                    // Paging works as in ETFComponentQry: each returned row includes "3536", which
                    // can be sent back here to continue.
                    packer.AddValue(request.PositionStr);//第一次查询为空，后续为上次请求的 PositionStr
                    packer.AddValue(request.RequestNum);//请求行数 2000
                },
                UnPackerHandler = (unpacker) => {
                    // Rows go into reply.Result just as in ETFComponentQry, one
                    // ETFSubcribeQryResponse per row.
                    var rspContent = reply.Result;

                    while (!unpacker.IsEOF)
                    {
                        // Field "1032" is read back as the row's fund account, the same field id
                        // this request sends. BranchNo is taken from "1690" here, while the
                        // request sent it under "506".
                        ETFSubcribeQryResponse etfSubcribe = new ETFSubcribeQryResponse()
                        {
                            FundAccount = unpacker.GetStr("1032"),// 资金账户
                            BranchNo = unpacker.GetInt("1690"),// 营业部代码
                            ExchangeType = unpacker.GetStr("1002"),// 交易市场
                            StockAccount = unpacker.GetStr("4210"),// 股东代码
                            StockCode = unpacker.GetStr("1712"),// 证券代码
                            StockName = unpacker.GetStr("1736"),// 证券名称
                            EntrustAmount = unpacker.GetInt("456"),// 委托数量
                            EntrustDate = unpacker.GetInt("3222"),// 委托日期
                            EntrustStatus = unpacker.GetChar("518"),// 委托状态
                            EntrustWay = unpacker.GetChar("30816"),// 委托方式
                            ComponentCode = unpacker.GetStr("30588"),// 成分代码
                            PositionStr = unpacker.GetStr("3536"),// 定位串
                        };

                        rspContent.Add(etfSubcribe);
                        // Moves to the next row so the EOF check can eventually end the loop.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) => {
                    reply.SetError(ex.Message);
                }
            };

            // The reply holds all rows collected by the unpacker handler, or the error message set
            // by the exception handler.
            await ufx.Call();
            return reply;
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<AHFundWithdrawResponse>> FundWithdraw(AHFundWithdrawRequest request)
        {
            Reply<AHFundWithdrawResponse> reply = new Reply<AHFundWithdrawResponse>();
            // No UnPackerHandler is set for this call, so nothing from the returned data is copied
            // into the reply. Only the exception handler can change it.
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_AFOF_ENT_WITH,
                PackerHandler = (packer) => {
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    // "346" carries the entrust number to withdraw, the same field id FundMerge
                    // reads back as the contract number. A number returned by FundMerge can
                    // therefore be sent here.
                    packer.AddField("346", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("1328", T2PackerFieldType.String, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.ClientId);//客户号
                    packer.AddValue(request.FundAccount);//资金账户
                    packer.AddValue(request.Password);//密码
                    // EntrustNo is packed as the field declared Int. EntrustProp, packed next,
                    // goes into the String field "1328".
                    packer.AddValue(request.EntrustNo);//委托序号
                    packer.AddValue(request.EntrustProp);//委托属性
                },
                ExceptionHandler = (ex) => {
                    // A failure in the withdrawal call is reported only through this message on
                    // the reply.
                    reply.SetError(ex.Message);
                }
            };

            // The caller must check the reply's error state, because the reply carries no other
            // data from this call.
            await ufx.Call();
            return reply;
        }

        /// <summary>
        /// 一揽子股票合并
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> FundMerge(AHFundMergeRequest request)
        {
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            UfxFunction ufx = new UfxFunction()
            {
                FunctionNo = UFTFunctionKey.FUNC_SECU_OF_MERGE,
                PackerHandler = (packer) => {
                    packer.AddField("2091", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("2127", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("506", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    // Compared with the withdrawal request, this one adds exchange type, stock
                    // code and amount. The account and credential fields keep the same order as
                    // before.
                    packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("456", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);//委托方式
                    packer.AddValue(request.OpStation);//站点地址
                    packer.AddValue(request.BranchNo);//营业部代码
                    packer.AddValue(request.ClientId);//客户号
                    packer.AddValue(request.FundAccount);//资金账户
                    packer.AddValue(request.Password);//密码
                    packer.AddValue(request.ExchangeType);//交易市场
                    packer.AddValue(request.StockCode);//证券代码
                    // Sent under the Int field "456", which ETFSubcribeQry reads back as
                    // EntrustAmount.
                    packer.AddValue(request.EntrustAmount);//委托数量
                },
                UnPackerHandler = (unpacker) => {
                    // Reads a single value with no EOF loop and no Next. It is written to
                    // reply.Response, not appended to Result as in the query methods.
                    reply.Response.EntrustNo = unpacker.GetStr("346");//合同号
                },
                ExceptionHandler = (ex) => {
                    // Any exception during the merge call is recorded as an error message on the
                    // reply.
                    reply.SetError(ex.Message);
                }
            };

            // After Call completes, the reply holds either the returned contract number in
            // Response or the error message.
            await ufx.Call();
            return reply;
        }
    }
}
