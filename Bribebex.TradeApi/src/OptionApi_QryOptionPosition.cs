/*
 * Fetches option holding records from the gateway with function 338024, page by page, and gathers
 * every row into one Reply. Each pass builds a fresh UfxFunction with three callbacks. The packer
 * sends sixteen fields, including the last row's position string. The unpacker maps and counts the
 * rows, and the exception callback records an error. The row count of each page decides whether
 * another page is requested.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class OptionApi
    {
        /// <summary>
        /// 期权持仓查询
        /// </summary>
        /// <param name="request">接口请求参数</param>
        /// <returns>期权持仓查询结果集合</returns>
        public async Task<Reply<OptionQryAssignResponse>> QueryOpitonAssign(OptionQryAssignRequest request)
        {

            // 实例化返回值
            Reply<OptionQryAssignResponse> reply = new Reply<OptionQryAssignResponse>();

            // count starts at QueryRequestNum (at least 1) so the first page is always requested.
            var count = Math.Max(request.QueryRequestNum, 1);
            // positionStr starts empty, so the first page is requested with an empty position_str.
            string positionStr = "";

            // Paging continues while each page returns at least QueryRequestNum records; a short
            // page, an empty page or an error ends it.
            while (!reply.HasError && count > 0 && count >= request.QueryRequestNum)
            {
                // count is reset per page so the while test sees only this page's rows. With
                // QueryRequestNum 50, a 50-row page requests another page and a 20-row page stops.
                // With QueryRequestNum 0, paging runs until a page comes back empty.
                count = 0;
                // A fresh UfxFunction is built for each page. Its packer reads positionStr when
                // invoked, so it sends the value left by the previous page.
                await new UfxFunction(this.dataHandler, this.SysNodeId)
                {
                    // 业务号
                    FunctionNo = 338024,
                    // 请求参数
                    PackerHandler = (packer =>
                    {
                        // Sixteen fields pair with sixteen values by position. unknown_field
                        // receives request.BranchNo, the first value, and BranchNo is added again
                        // at the fourth position for branch_no.
                        packer.AddField("unknown_field", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("op_entrust_way", T2PackerFieldType.CHAR, 16000000, 4);// 委托方式
                        packer.AddField("op_station", T2PackerFieldType.STRING, 16000000, 4);// 站点地址
                        packer.AddField("branch_no", T2PackerFieldType.INT, 16000000, 4);// 营业部代码
                        packer.AddField("client_id", T2PackerFieldType.STRING, 16000000, 4);// 客户代码
                        packer.AddField("fund_account", T2PackerFieldType.STRING, 16000000, 4);// 资金账户
                        packer.AddField("password", T2PackerFieldType.STRING, 16000000, 4);// 密码
                        packer.AddField("password_type", T2PackerFieldType.CHAR, 16000000, 4);// 密码类型
                        packer.AddField("user_token", T2PackerFieldType.STRING, 16000000, 4);// 会话标识
                        packer.AddField("asset_prop", T2PackerFieldType.CHAR, 16000000, 4);// 账户类型
                        packer.AddField("exchange_type", T2PackerFieldType.STRING, 16000000, 4);// 交易所类型
                        packer.AddField("option_account", T2PackerFieldType.STRING, 16000000, 4);// 期权账户
                        packer.AddField("hold_type", T2PackerFieldType.CHAR, 16000000, 4);// 持仓方向
                        packer.AddField("option_code", T2PackerFieldType.STRING, 16000000, 4);// 期权代码
                        packer.AddField("position_str", T2PackerFieldType.STRING, 16000000, 4);// 定位串
                        packer.AddField("query_request_num", T2PackerFieldType.INT, 16000000, 4);// 查询请求最大次数
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // password_type is sent as the fixed character '2' on every call, not
                        // taken from the request.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.HoldType);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(positionStr);
                        // query_request_num sends the raw request value, not the Math.Max-adjusted
                        // starting count. The while test compares each page's row count with this
                        // same raw value.
                        packer.AddValue(request.QueryRequestNum);
                    }),

                    // 响应结果处理
                    UnPackerHandler = (unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // hold_type and option_type are read as single characters.
                            // position_str is not kept in the response, only in positionStr.
                            OptionQryAssignResponse response = new OptionQryAssignResponse
                            {
                                FundAccount = unpacker.GetStr(/*id*/"fund_account"),// 资金账户
                                ExchangeType = unpacker.GetStr(/*id*/"exchange_type"),// 交易所类型
                                OptionAccount = unpacker.GetStr(/*id*/"option_account"),// 期权账户
                                HoldType = unpacker.GetChar(/*id*/"hold_type"),// 持仓方向
                                OptionCode = unpacker.GetStr(/*id*/"option_code"),// 期权代码
                                StockCode = unpacker.GetStr(/*id*/"stock_code"),// 证券代码
                                OptionName = unpacker.GetStr(/*id*/"option_name"),// 期权合约简称
                                OptionType = unpacker.GetChar(/*id*/"option_type"),// 期权类型
                                ExercisePrice = unpacker.GetDouble(/*id*/"exercise_price"),// 行权价格
                                ExerciseAmount = unpacker.GetInt(/*id*/"exercise_amount"),// 行权持仓量
                                ExefrozenBalance = unpacker.GetDouble(/*id*/"exefrozen_balance"),// 行权冻结金额
                                SettleAmount = unpacker.GetInt(/*id*/"settle_amount"),// 未结算持仓量
                                SettleBalance = unpacker.GetDouble(/*id*/"settle_balance")// 未结算金额
                            };
                            // positionStr is overwritten for each row, so after a page it holds
                            // the last row's value. An empty page leaves the previous value, but
                            // its count of 0 ends paging anyway.
                            positionStr = unpacker.GetStr("position_str");

                            // Rows from every page accumulate in the one reply.Result in the order
                            // received.
                            reply.Result.Add(response);

                            unpacker.Next();
                            count++;
                        }
                    }),

                    // 异常处理
                    ExceptionHandler = (ex =>
                    {
                        // Paging stops at the next while test if recording this error makes
                        // reply.HasError true. Rows from earlier pages stay in reply.Result.
                        reply.SetError(ex.Message);
                    })
                }
                .Call();
            }

            return reply;
        }
    }
}
