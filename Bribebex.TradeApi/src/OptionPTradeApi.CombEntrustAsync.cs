/*
 * Queries capital flow and submits option-combination requests by issuing numbered function calls
 * through UfxFunction. Each method follows one pattern: a packer callback declares the fields,
 * runs the shared packSender and packRequestSender hooks, then adds values in the same order as
 * the fields; an unpacker callback copies response columns into a Reply; an exception handler
 * records the message on that Reply. The capital-flow query repeats the call page by page and
 * gathers all rows into one result list, while the two combination calls run once and fill a
 * single response object. Each method returns its Reply after the awaited call, so callers check
 * it for a recorded error.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    partial class OptionPTradeApi
    {
        /// <summary>
        /// 查询资金流水
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> GetCapitalFlowAsync(CapitalFlowQryRequest request)
        {
            // A single Reply collects the rows of every page, so results from later calls are
            // appended after earlier ones rather than replacing them.
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();
            // Starts at '1' so the first pass of the loop runs. After that it holds the page_flag
            // read from the most recent row.
            char pageFlag = '1';
            // Set to the page size up front so the count test passes on the first pass. Math.Max
            // turns a QueryRequestNum of zero or less into 1.
            int count = Math.Max(1, request.QueryRequestNum);
            // Paging cursor: empty on the first call, then the position string of the last row
            // received, sent back so the next call continues from there.
            string positionStr = "";
            // Paging stops on the first recorded error, a page_flag other than '1', or a short
            // page. Example: with QueryRequestNum 50, a page of 50 rows asks for another, while a
            // page of 20 rows ends the loop. With QueryRequestNum 0 the page size is 1, so the
            // loop goes on while each page has at least one row.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the count reflects only the rows of the page about to
                // be read; a page with no rows leaves it at 0 and ends the loop.
                count = 0;
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362928,
                    PackerHandler = (packer =>
                    {
                        packSender.Invoke(packer);
                        packer.AddField(UFXDictionary.entrust_way, T2PackerFieldType.Char);
                        packer.AddField(UFXDictionary.op_station, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.identity_type, T2PackerFieldType.Int);
                        packer.AddField(UFXDictionary.identity_type_desc, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.user_token, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.asset_prop, T2PackerFieldType.Char);
                        packer.AddField(UFXDictionary.fund_account, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.password, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.client_guid, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.client_info, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.client_ip, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.client_mac, T2PackerFieldType.String);
                        packer.AddField(UFXDictionary.position_str, T2PackerFieldType.String);
                        // 请求信息
                        packRequestSender.Invoke(packer, request);

                        // Values pair with the fields declared above only by position. Adding,
                        // removing or reordering a field requires the same change here.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // Sends the cursor taken from the previous page; it is empty on the first
                        // call.
                        packer.AddValue(positionStr);
                    }),
                    UnPackerHandler = (unpacker =>
                    {
                        // Reads every row of the page. The flag and cursor are overwritten on each
                        // row, so the values from the last row are the ones that drive the next
                        // pass.
                        while (!unpacker.IsEOF)
                        {
                            // A missing page_flag column defaults to '1', which lets the loop keep
                            // paging as long as pages come back full.
                            pageFlag = unpacker.GetChar(UFXDictionary.page_flag, '1');
                            // Only serial_no has an explicit empty default here. Remark is filled
                            // from the encrypt_str column.
                            CapitalFlowQryResponse response = new CapitalFlowQryResponse()
                            {
                                SerialNo = unpacker.GetStr(UFXDictionary.serial_no, ""),
                                BusinessName = unpacker.GetStr(UFXDictionary.business_name),
                                MoneyType = unpacker.GetStr(UFXDictionary.money_type),
                                BusinessDate = unpacker.GetInt(UFXDictionary.business_date),
                                BusinessTime = unpacker.GetInt(UFXDictionary.business_time),
                                BusinessFlag = unpacker.GetStr(UFXDictionary.business_flag),
                                OccurBalance = unpacker.GetDouble(UFXDictionary.occur_balance),
                                PostBalance = unpacker.GetDouble(UFXDictionary.post_balance),
                                Remark = unpacker.GetStr(UFXDictionary.encrypt_str),
                                PositionStr = unpacker.GetStr(UFXDictionary.position_str),
                            };
                            // Keeps the latest row's position string as the cursor for the next
                            // request.
                            positionStr = response.PositionStr;
                            reply.Result.Add(response);
                            unpacker.Next();
                            // Counts the rows of this page for the full-page test in the while
                            // condition.
                            count++;
                        }
                    }),
                    ExceptionHandler = (ex =>
                    {
                        // Stores the message on the Reply rather than rethrowing. The HasError
                        // check in the loop condition is what stops paging after a failure.
                        reply.SetError(ex.Message);
                    }),
                }.Call();
            }
            // Holds every row gathered before paging stopped, including rows from pages read
            // before a failure.
            return reply;
        }
        /// <summary>
        /// 新合约交易 (期权组合)
        /// </summary>
        public async Task<Reply<OptionCombEntrustCodeEnterResponse>> OptCombEntrustCodeEnterAsync(OptionCombEntrustCodeEnterRequest request)
        {
            // One Reply carries the single response object filled below, or the recorded error.
            Reply<OptionCombEntrustCodeEnterResponse> reply = new Reply<OptionCombEntrustCodeEnterResponse>();
            // The stock account is looked up from the exchange type and not read from the request,
            // then sent in the stock_account slot.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362874,
                PackerHandler = (packer =>
                {
                    packSender.Invoke(packer);
                    packer.AddField(UFXDictionary.op_branch_no, T2PackerFieldType.Int);
                    packer.AddField(UFXDictionary.entrust_way, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.op_station, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.identity_type, T2PackerFieldType.Int);
                    packer.AddField(UFXDictionary.identity_type_desc, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.fund_account, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.password, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.validate_id, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.user_token, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.asset_prop, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.stock_account, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.exchange_type, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.opt_comb_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.opt_comb_id, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.opt_comb_bs, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.first_option_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.first_opt_hold_type, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.second_option_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.second_opt_hold_type, T2PackerFieldType.String);
                    // 请求信息
                    packRequestSender.Invoke(packer, request);

                    // BranchNo is added twice, at the first and fourth positions, so it fills two
                    // of the declared field slots.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // A fixed '2' fills the validate_id slot for every request, whatever the
                    // request holds.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptCombCode);
                    packer.AddValue(request.OptCombId);
                    packer.AddValue(request.CombBS);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.FirstOptHoldType);
                    packer.AddValue(request.SecondOptionCode);
                    packer.AddValue(request.SecondOptHoldType);
                }),
                UnPackerHandler = (unpacker =>
                {
                    // Writes into the Reply's existing Response object instead of creating a new
                    // one. With no loop over rows, only the current row is read.
                    OptionCombEntrustCodeEnterResponse response = reply.Response;
                    response.OptCombCode = unpacker.GetStr(UFXDictionary.opt_comb_code, "");
                    response.OptCombId = unpacker.GetStr(UFXDictionary.opt_comb_id, "");
                    response.FirstOptionCode = unpacker.GetStr(UFXDictionary.first_option_code, "");
                    // Hold types and the buy/sell flag fall back to '0', codes fall back to "",
                    // and enable_amount falls back to 0 when the column is absent.
                    response.FirstOptHoldType = unpacker.GetChar(UFXDictionary.first_opt_hold_type, '0');
                    response.SecondOptionCode = unpacker.GetStr(UFXDictionary.second_option_code, "");
                    response.SecondOptHoldType = unpacker.GetChar(UFXDictionary.second_opt_hold_type, '0');
                    response.CombBS = unpacker.GetChar(UFXDictionary.opt_comb_bs, '0');
                    response.EnableAmount = unpacker.GetInt(UFXDictionary.enable_amount, 0);
                }),
                ExceptionHandler = (ex =>
                {
                    // As in the paging query, the failure is recorded on the Reply and the method
                    // still returns normally.
                    reply.SetError(ex.Message);
                }),
            }.Call();
            // The caller gets the filled response or the recorded error on the same Reply object.
            return reply;
        }
        /// <summary>
        /// 新合约交易
        /// </summary>
        public async Task<Reply<OptionCombEntrustResponse>> OptCombEntrustAsync(OptionCombEntrustRequest request)
        {
            // Single-call counterpart of the combination request above. It sends the same
            // identifying fields plus entrust_amount, and opt_comb_bs is placed last.
            Reply<OptionCombEntrustResponse> reply = new Reply<OptionCombEntrustResponse>();
            // Same exchange-based account lookup as the previous method, used for the
            // stock_account slot.
            string stockAccount = GetMalorneVexAccount(request.ExchangeType);

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362806,
                PackerHandler = (packer =>
                {
                    packSender.Invoke(packer);
                    packer.AddField(UFXDictionary.op_branch_no, T2PackerFieldType.Int);
                    packer.AddField(UFXDictionary.entrust_way, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.op_station, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.identity_type, T2PackerFieldType.Int);
                    packer.AddField(UFXDictionary.identity_type_desc, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.fund_account, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.password, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.validate_id, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.user_token, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.asset_prop, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.stock_account, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.exchange_type, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.opt_comb_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.opt_comb_id, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.first_option_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.first_opt_hold_type, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.second_option_code, T2PackerFieldType.String);
                    packer.AddField(UFXDictionary.second_opt_hold_type, T2PackerFieldType.Char);
                    packer.AddField(UFXDictionary.entrust_amount, T2PackerFieldType.Int);
                    packer.AddField(UFXDictionary.opt_comb_bs, T2PackerFieldType.Char);

                    // 请求信息
                    packRequestSender.Invoke(packer, request);

                    // Values mirror the field list position by position, including BranchNo at
                    // both the first and fourth positions.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The validate_id slot again receives the fixed '2'.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptCombCode);
                    packer.AddValue(request.OptCombId);
                    packer.AddValue(request.FirstOptionCode);
                    packer.AddValue(request.FirstOptHoldType);
                    packer.AddValue(request.SecondOptionCode);
                    packer.AddValue(request.SecondOptHoldType);
                    // entrust_amount was declared as an Int field, so this value is written
                    // against that type. It is followed by the buy/sell flag, matching the
                    // declared order.
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.CombBS);
                }),
                UnPackerHandler = (unpacker =>
                {
                    // Fills the Reply's existing response from the current row only. None of these
                    // reads pass an explicit default, unlike the previous method.
                    OptionCombEntrustResponse response = reply.Response;
                    response.RealStockCode = unpacker.GetStr(UFXDictionary.real_stock_code);
                    response.ExchangeType = unpacker.GetChar(UFXDictionary.exchange_type);
                    response.DateType = unpacker.GetInt(UFXDictionary.date_type);
                    response.OptEntrustProp = unpacker.GetChar(UFXDictionary.opt_entrust_prop);
                    response.ClientId = unpacker.GetStr(UFXDictionary.client_id);
                    response.StockAccount = unpacker.GetStr(UFXDictionary.stock_account);
                    response.EntrustDirection = unpacker.GetChar(UFXDictionary.entrust_direction);
                    response.OptHoldType = unpacker.GetChar(UFXDictionary.opt_hold_type);
                    response.OptCombCode = unpacker.GetStr(UFXDictionary.opt_comb_code);
                    response.OptCombId = unpacker.GetStr(UFXDictionary.opt_comb_id);
                    response.FirstOptionCode = unpacker.GetStr(UFXDictionary.first_option_code);
                    response.FirstOptHoldType = unpacker.GetChar(UFXDictionary.first_opt_hold_type);
                    response.SecondOptionCode = unpacker.GetStr(UFXDictionary.second_option_code);
                    response.SecondOptHoldType = unpacker.GetChar(UFXDictionary.second_opt_hold_type);
                    // entrust_price is read as a string, not a number, and is stored in that form.
                    response.EntrustPrice = unpacker.GetStr(UFXDictionary.entrust_price);
                    response.EntrustStatus = unpacker.GetChar(UFXDictionary.entrust_status);
                    response.CombBS = unpacker.GetChar(UFXDictionary.opt_comb_bs);
                    // The entrust number comes back as a string and is the last column copied into
                    // the response.
                    response.EntrustNo = unpacker.GetStr(UFXDictionary.entrust_no);
                }),
                ExceptionHandler = (ex =>
                {
                    // Any exception routed here becomes an error message on the Reply, so callers
                    // must check it rather than rely on catching.
                    reply.SetError(ex.Message);
                }),
            }.Call();
            // Returns the same Reply, which holds either the filled response or the recorded
            // error.
            return reply;
        }
    }
}
