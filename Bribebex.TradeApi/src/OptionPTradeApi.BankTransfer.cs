/*
 * Wraps three bank-transfer operations as async UfxFunction calls with function numbers 362902,
 * 362903 and 362904: a serial-number query, a paged query of transfer records, and a transfer
 * between bank and securities account. Each method creates a Reply and runs a UfxFunction on the
 * shared t2DataHandler and SysNodeId. Its PackerHandler declares field names and types, then adds
 * values in the same order. Its UnPackerHandler copies result fields into the Reply, and its
 * ExceptionHandler records a failure as an error message on it. The record query repeats the call
 * page by page, carrying the last row's position string forward until a page signals the end.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.WPF.Core;

namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi:IOptionApi, ITradeApi
    {
        /// <summary>
        /// Returns the reply rather than throwing; a caller must check it for an error before
        /// trusting Response.SerialNo.
        /// </summary>
        public async Task<Reply<SerialNoQryResponse>> QrySerialNoAsync(SerialNoQryRequest request)
        {
            // The handlers below capture this reply and fill it during the awaited Call, so it is
            // complete once the await returns.
            var reply = new Reply<SerialNoQryResponse>();
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362902,

                PackerHandler = packer =>
                {
                    // packSender runs before the field list, and packRequestSender runs at the
                    // matching point before the value list, so their entries line up by position.
                    packSender(packer);

                    // Every field here is declared with the same two trailing arguments; only the
                    // name and the T2PackerFieldType differ from field to field.
                    packer.AddField("branch_no", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("bank_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                    // Values are added strictly in the order the fields were declared above;
                    // inserting or moving one on only one side shifts every later value under the
                    // wrong field name.
                    packRequestSender(packer, request);

                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // The serial number is read as an integer from the reserve1 field of the
                    // answer.
                    reply.Response.SerialNo = unpacker.GetInt("reserve1");
                },
                ExceptionHandler = ex => { reply.SetError(ex.Message); }
            }.Call();

            return reply;
        }

        /// <summary>
        /// Gathers every page of transfer records into one reply: Result holds all rows, and
        /// Response holds the first row.
        /// </summary>
        public async Task<Reply<BankTransferQryResponse>> QryBankTransferAsync(BankTransferQryRequest request)
        {
            

            var reply = new Reply<BankTransferQryResponse>();
            // Starting at '1' lets the first pass run; after that, the value comes from the last
            // row's action_out.
            char pageFlag = '1';
            var count = request.QueryRequestNum;
            // Local copy so each following page can ask to continue after the last row already
            // read, without changing the request object.
            string positionStr = request.PositionStr;

            do
            {
                // Counts only the rows of the current page; the loop condition compares this
                // against the page size.
                count = 0;
                await new UfxFunction(t2DataHandler, SysNodeId)
                 {
                     FunctionNo = 362903,

                     PackerHandler = packer =>
                     {
                         packSender(packer);

                         packer.AddField("branch_no", T2PackerFieldType.Integer, 16000000, 4);
                         packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                         packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                         packer.AddField("entrust_no", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("action_in", T2PackerFieldType.Integer, 16000000, 4);
                         packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("query_request_num", T2PackerFieldType.Integer, 16000000, 4);
                         packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                         packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);

                         packRequestSender(packer, request);

                         packer.AddValue(request.BranchNo);
                         packer.AddValue(request.OpEntrustWay);
                         packer.AddValue(request.OpStation);
                         packer.AddValue(request.ClientId);
                         packer.AddValue(request.FundAccount);
                         packer.AddValue(request.Password);
                         packer.AddValue(request.UserToken);
                         packer.AddValue(request.AssetProp);
                         packer.AddValue(request.EntrustNo);
                         packer.AddValue(request.ActionIn);
                         // Sends the carried-forward position rather than request.PositionStr, so
                         // pages after the first resume where the previous one ended.
                         packer.AddValue(positionStr);
                         packer.AddValue(request.QueryRequestNum);
                         packer.AddValue(request.ClientGuid);
                         packer.AddValue(request.ClientInfo);
                         packer.AddValue(request.ClientIP);
                         packer.AddValue(request.ClientMAC);
                     },
                     UnPackerHandler = unpacker =>
                     {

                         while (!unpacker.IsEOF)
                         {
                             // Read on every row, so after the page is read it holds the last
                             // row's flag, which decides whether the loop goes on.
                             pageFlag = unpacker.GetChar("action_out", '1');

                             var value = new BankTransferQryResponse()
                             {

                                 EntrustTime = unpacker.GetInt("entrust_time"),
                                 BankName = unpacker.GetStr("exchange_name"),
                                 EntrustNo = unpacker.GetStr("entrust_no"),
                                 MoneyType = unpacker.GetStr("money_type"),
                                 TransName = unpacker.GetStr("occur_type"),
                                 OccurBalance = unpacker.GetDouble("occur_balance"),
                                 BktransStatus = unpacker.GetChar("bktrans_status"),
                                 CancelInfo = unpacker.GetStr("cancel_info"),
                                 BankErrorInfo = unpacker.GetStr("bank_error_info"),
                                 PositionStr = unpacker.GetStr("position_str")
                             };

                             // Each row overwrites the position, leaving the last row's value for
                             // the next request.
                             positionStr = value.PositionStr;
                             // Rows from every page build up in the one reply (the first also as
                             // Response). On an error mid-way, the rows already read stay in Result.
                             if (reply.Result.Count == 0)
                             {
                                 reply.Response = value;
                             }
                             reply.Result.Add(value);
                             // Advances before counting; without Next the IsEOF loop would never
                             // end.
                             unpacker.Next();
                             ++count;

                         }
                     },
                     ExceptionHandler = ex => { reply.SetError(ex.Message); }
                 }.Call();

            } while (pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum) && !reply.HasError);

            // Example: QueryRequestNum 50, a first page of 50 rows with action_out '1' triggers a
            // second call; a second page of 20 rows stops the loop with 70 rows in Result. With
            // QueryRequestNum 0 the threshold becomes 1, so any non-empty flagged page asks again;
            // an empty page always stops.
            return reply;
        }

        /// <summary>
        /// Sends the bank password, fund password, amount and direction; on success only the
        /// entrust number is taken from the answer.
        /// </summary>
        public async Task<Reply<BankSecuTransferResponse>> BankSecuTransferAsync(BankSecuTransferRequest request)
        {
            var reply = new Reply<BankSecuTransferResponse>();
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362904,

                PackerHandler = packer =>
                {
                    packSender(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Integer, 16000000, 4);
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("bank_password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_password", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("money_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("bank_no", T2PackerFieldType.String, 16000000, 4);
                    // The amount goes out under a String field type, whatever type
                    // request.OccurBalance has.
                    packer.AddField("occur_balance", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("transfer_direction", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    packRequestSender(packer, request);

                    // Same ordering rule as the field list above: position, not name, ties each
                    // value to its field.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.BankPassword);
                    packer.AddValue(request.FundPassword);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.BankNo);
                    packer.AddValue(request.OccurBalance);
                    packer.AddValue(request.TransferDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },

                UnPackerHandler = unpacker =>
                {
                    reply.Response.EntrustNo = unpacker.GetStr("entrust_no");
                },
                ExceptionHandler = ex =>
                {
                    // The handler reads the raw error buffer carried by a UfxException to pull
                    // extra fields from the failed answer.
                    var errorPacket = (ex as UfxException).Buffer;
                    var unPacker = UcfContext.T2.GetT2UnPacker(errorPacket);
                        // errResponse is the reply's own Response object, so setting EntrustNo on
                        // it is visible to the caller alongside the error.
                        var errResponse = reply.Response;
                        // Only for error number -65 is an entrust number copied, so a caller can
                        // see which entrust the error refers to; other errors leave EntrustNo
                        // untouched.
                        if (unPacker.GetInt("error_no") == -65)
                            errResponse.EntrustNo = unPacker.GetStr("entrust_no");

                        // The unpacker comes from UcfContext.T2 and is handed back here once its
                        // fields are read, before the error message is set.
                        UcfContext.T2.ReleaseT2UnPacker(unPacker);
                        reply.SetError(ex.Message);
                   
                }
            }.Call();

            // On failure the reply carries ex.Message and, for error -65, the entrust number taken
            // from the error packet.
            return reply;
        }
    }
}
