/*
 * Queries option combination entrust records and option combination holdings page by page,
 * collecting every row into one reply. Each method repeats a UfxFunction call in a loop. The
 * packer callback sends the request fields and the current position string. The unpacker callback
 * appends rows, keeps the last row's position_str and counts the rows. The loop variables are
 * captured by these callbacks, so each page's result decides whether the loop asks for another
 * page. An exception from any call records an error on the reply and ends the loop, keeping any
 * rows already collected.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using DataType = TORREBEX.Communication.T2PackerFieldType;
//期权业务
namespace Bribebex.TradeApi
{
    public partial class OptionApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Pages through combination entrust records until a page comes back short or a call fails.
        /// The rows from all pages are accumulated into one reply.
        /// </summary>
        public async Task<Reply<OptionQryCombEntrustFlowResponse>> QueryOpitonCombEntrustFlow(OptionQryCombEntrustFlowRequest request)
        {
            var reply = new Reply<OptionQryCombEntrustFlowResponse>();
            // The stock account is looked up once from the exchange type and reused for every page
            // request.
            var stockAccount = FindStockAccount(request.ExchangeType);
            // The count is seeded with the page threshold so the loop condition holds on the first
            // pass. With QueryRequestNum 50, count starts at 50; with 0 or a negative value, it
            // starts at 1.
            int count = Math.Max(1, request.QueryRequestNum);
            // This cursor is sent with every request and updated from the rows returned, so each
            // page continues from where the previous one ended.
            string positionStr = "";
            // Another page is fetched only while no error is recorded and the last page filled the
            // threshold. For example, with a threshold of 50, pages of 50, 50 and 12 rows give
            // three calls and 112 results. With a threshold of 1, the loop runs until a page
            // returns no rows.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // The count is reset before each call because the unpacker callback increments
                // this same captured variable for the page it reads.
                count = 0;
                await new UfxFunction(this.dataHandler, this.SysNodeId)
                {
                    FunctionNo = OptionFunctionKey.FUNC_OPTCOMB_ENTRUST_QRY,
                    PackerHandler = packer =>
                    {
                        // The fields are declared here, and the values below follow the same
                        // order, one value for each field. Adding, removing or moving a field
                        // needs a matching change at the same position in the value list.
                        packer.AddField("branch_no", DataType.Int, 16000000, 4);
                        packer.AddField("oee", DataType.Char, 16000000, 4);
                        packer.AddField("op_station", DataType.String, 16000000, 4);
                        packer.AddField("branch_no", DataType.Int, 16000000, 4);
                        packer.AddField("client_id", DataType.String, 16000000, 4);
                        packer.AddField("fund_account", DataType.String, 16000000, 4);
                        packer.AddField("password", DataType.String, 16000000, 4);
                        packer.AddField("money_type", DataType.Char, 16000000, 4);
                        packer.AddField("user_token", DataType.String, 16000000, 4);
                        packer.AddField("asset_prop", DataType.Char, 16000000, 4);
                        packer.AddField("exchange_type", DataType.String, 16000000, 4);
                        packer.AddField("stock_account", DataType.String, 16000000, 4);
                        packer.AddField("option_comb_code", DataType.String, 16000000, 4);
                        packer.AddField("option_comb_id", DataType.String, 16000000, 4);
                        packer.AddField("sort_direction", DataType.Char, 16000000, 4);
                        packer.AddField("comb_b_s", DataType.Char, 16000000, 4);
                        packer.AddField("position_str", DataType.String, 16000000, 4);
                        packer.AddField("query_request_num", DataType.Int, 16000000, 4);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // This is a fixed character sent for money_type, whatever the request
                        // holds.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.OptCombCode);
                        packer.AddValue(request.OptCombId);
                        packer.AddValue(request.SortDirection);
                        packer.AddValue(request.CombBS);
                        // This is the cursor from the last row of the previous page.
                        packer.AddValue(positionStr);
                        // The page size is sent exactly as given. The loop threshold clamps it to
                        // at least 1, but the value sent here is not clamped.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // The unpacker reads every row of the returned result set and turns each
                        // row into one response object.
                        while (!unpacker.IsEOF)
                        {
                            var obj = new OptionQryCombEntrustFlowResponse
                            {
                                InitDate = unpacker.GetInt("init_date"),
                                EntrustNo = unpacker.GetStr("entrust_no"),
                                EntrustTime = unpacker.GetInt("entrust_time"),
                                EntrustStatus = unpacker.GetChar("entrust_status"),
                                EntrustProp = unpacker.GetStr("entrust_prop"),
                                OptCombId = unpacker.GetStr("option_comb_id"),
                                FirstOptionCode = unpacker.GetStr("first_option_code"),
                                FirstOptionName = unpacker.GetStr("first_option_name"),
                                FirstOptholdType = unpacker.GetChar("first_opthold_type"),
                                SecondOptionCode = unpacker.GetStr("second_option_code"),
                                SecondOptionName = unpacker.GetStr("second_option_name"),
                                SecondOptholdType = unpacker.GetChar("second_opthold_type"),
                                CombBS = unpacker.GetChar("comb_b_s"),
                                OptCombCode = unpacker.GetStr("option_comb_code"),
                                EntrustAmount = unpacker.GetInt("entrust_amount"),
                                BusinessAmount = unpacker.GetInt("business_amount"),
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                CancelInfo = unpacker.GetStr("cancel_info")
                            };
                            // This is overwritten on every row, so after the page it holds the
                            // last row's position_str, which the next request sends.
                            positionStr = unpacker.GetStr("position_str");
                            reply.Result.Add(obj);
                            // The unpacker moves to the next row, and the row count feeds the
                            // loop's continue test.
                            unpacker.Next(); ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Recording the error makes HasError true, which stops the loop. Rows
                        // added by earlier pages, or earlier in the same page, stay in the result.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The reply may carry both the rows gathered so far and an error message.
            return reply;
        }

        /// <summary>
        /// Pages through combination holdings with the same loop and cursor scheme as the entrust
        /// query above. It sends different filter fields and reads holding rows.
        /// </summary>
        public async Task<Reply<OptionQryCombHoldResponse>> QueryOpitonCombHold(OptionQryCombHoldRequest request)
        {
            var reply = new Reply<OptionQryCombHoldResponse>();
            // The stock account is resolved once for all pages.
            var stockAccount = FindStockAccount(request.ExchangeType);
            // The count starts at the threshold so the first call always happens. A
            // QueryRequestNum of zero or below gives a threshold of 1.
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";
            // The loop stops on an error or when a page returns fewer rows than max(1,
            // QueryRequestNum).
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // The count is reset per page because the unpacker callback below increments it.
                count = 0;
                await new UfxFunction(this.dataHandler, this.SysNodeId)
                {
                    FunctionNo = OptionFunctionKey.FUNC_OPTCOMB_HOLD_QRY,
                    PackerHandler = packer =>
                    {
                        // The values below must stay in the same positional order as this field
                        // list, one value per field.
                        packer.AddField("branch_no", DataType.Int, 16000000, 4);
                        packer.AddField("oee", DataType.Char, 16000000, 4);
                        packer.AddField("op_station", DataType.String, 16000000, 4);
                        packer.AddField("branch_no", DataType.Int, 16000000, 4);
                        packer.AddField("client_id", DataType.String, 16000000, 4);
                        packer.AddField("fund_account", DataType.String, 16000000, 4);
                        packer.AddField("password", DataType.String, 16000000, 4);
                        packer.AddField("money_type", DataType.Char, 16000000, 4);
                        packer.AddField("user_token", DataType.String, 16000000, 4);
                        packer.AddField("asset_prop", DataType.Char, 16000000, 4);
                        packer.AddField("exchange_type", DataType.String, 16000000, 4);
                        packer.AddField("stock_account", DataType.String, 16000000, 4);
                        packer.AddField("option_comb_code", DataType.String, 16000000, 4);
                        packer.AddField("option_comb_id", DataType.String, 16000000, 4);
                        // These two leg codes and query_mode are the filters this query adds
                        // compared with the entrust query.
                        packer.AddField("first_option_code", DataType.String, 16000000, 4);
                        packer.AddField("second_option_code", DataType.String, 16000000, 4);
                        packer.AddField("query_mode", DataType.Char, 16000000, 4);
                        packer.AddField("position_str", DataType.String, 16000000, 4);
                        packer.AddField("query_request_num", DataType.Int, 16000000, 4);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.OptCombCode);
                        packer.AddValue(request.OptCombId);
                        packer.AddValue(request.FirstOptionCode);
                        packer.AddValue(request.SecondOptionCode);
                        packer.AddValue(request.QueryMode);
                        // The cursor carried over from the previous page's last row is sent here.
                        packer.AddValue(positionStr);
                        // The raw page size is sent. Only the loop test clamps it to at least 1.
                        packer.AddValue(request.QueryRequestNum);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            var obj = new OptionQryCombHoldResponse
                            {
                                ExchangeType = unpacker.GetStr("exchange_type"),
                                OptCombId = unpacker.GetStr("option_comb_id"),
                                FirstOptionCode = unpacker.GetStr("first_option_code"),
                                FirstOptionName = unpacker.GetStr("first_option_name"),
                                FirstOptionType = unpacker.GetChar("first_option_type"),
                                FirstOptholdType = unpacker.GetChar("first_opthold_type"),
                                FirstOptAmount = unpacker.GetInt("first_opt_amount"),
                                SecondOptionCode = unpacker.GetStr("second_option_code"),
                                SecondOptionName = unpacker.GetStr("second_option_name"),
                                SecondOptionType = unpacker.GetChar("second_option_type"),
                                SecondOptholdType = unpacker.GetChar("second_opthold_type"),
                                SecondOptAmount = unpacker.GetInt("second_opt_amount"),
                                OptCombCode = unpacker.GetStr("option_comb_code"),
                                OptCombName = unpacker.GetStr("option_comb_name"),
                                EnableAmount = unpacker.GetInt("enable_amount"),
                                RealCombAmount = unpacker.GetInt("real_comb_amount"),
                                RealSplitAmount = unpacker.GetInt("real_split_amount"),
                                EntrustSplitAmount = unpacker.GetInt("entrust_split_amount"),
                                CombBailBalance = unpacker.GetDouble("comb_bail_balance")
                            };
                            // Only the last row's position_str survives the page and becomes the
                            // next request's cursor.
                            positionStr = unpacker.GetStr("position_str");
                            reply.Result.Add(obj);
                            // This count decides whether another page is requested.
                            unpacker.Next(); ++count;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error stops further paging, and rows already collected are kept.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // The reply is returned with every accumulated holding row and any recorded error.
            return reply;
        }

    }
}
