/*
 * Sends account queries to a UFX back end: history entrusts, merge and split amounts, bank info, a
 * serial number and bank transfers, each as a UfxFunction with its own function number on
 * SysNodeId. Every method follows one path: create a Reply, then build a function. Its
 * PackerHandler declares fields and then adds values in the same order, its UnPackerHandler copies
 * result fields into the reply, and its ExceptionHandler stores the exception message as the
 * reply's error. The handlers close over the reply, so after Call is awaited the method returns
 * that same object, filled or carrying an error. In each packer HeaderPacker runs before the field
 * list, and RequestPacker runs between the field list and the value list.
 */
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Sends function 362912 with the request's account, stock, date range, position_str,
        /// request_num and query_direction values. Only two values are read back: a position string
        /// from ex1 and a row count from c1.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Reply<AHFundHisEntrustQryResponse>> QueryAHFundHisEntrust(AHFundHisEntrustQryRequest request)
        {
            var reply = new Reply<AHFundHisEntrustQryResponse>();
            // When ReloginRequired is set, ReplyWithError marks the reply and it is returned at
            // once, so no function is built and nothing is sent.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // FunctionNo selects the service. The three handlers are the only places where results
            // or failures are written into the reply.
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362912,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // The AddValue calls below carry no field names, so the nth value goes with
                    // the nth declared field. Adding, removing or reordering a field needs the
                    // same change in the value list, or values end up under the wrong names.
                    packer.AddField("operway", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cpuid", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("passwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("start_date", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("end_date", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("direction", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("query_direction", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    // RequestPacker sits after the last field declaration and before the first
                    // value, the same position it has in every method here.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.StartDate);
                    packer.AddValue(request.EndDate);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.Direction);
                    packer.AddValue(request.PositionStr);
                    packer.AddValue(request.RequestNum);
                    packer.AddValue(request.QueryDirection);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // No loop over rows runs here. Position and AvailableRows come from the record
                    // the unpacker is on when the handler starts.
                    var response = reply.Response;
                    response.Position = unpacker.GetStr("ex1");
                    response.AvailableRows = unpacker.GetInt("c1");
                },
                ExceptionHandler = ex =>
                {
                    // The exception's message becomes the reply's error, so callers find failures
                    // on the returned reply.
                    reply.SetError(ex.Message);
                }
            };

            // Call is awaited so that whatever the handlers write into reply is in place before it
            // is returned.
            await function.Call();
            return reply;
        }

        /// <summary>
        /// Resolves the stock account for the request's exchange type and sends it with function
        /// 362816. It reads sum_7 into MergeAmount and sum_8 into SplitAmount.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Reply<FundMergeSplitAmountQryResponse>> QueryFundMergeSplitAmount(FundMergeSplitAmountQryRequest request)
        {
            var reply = new Reply<FundMergeSplitAmountQryResponse>();
            // The stock account is looked up once, before the function is built, from ExchangeType
            // rather than read from the request. The closure then sends it as the eighth value,
            // under stock_account.
            var stockAccount = GetStockAccount(request.ExchangeType);
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362816,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    // This field list uses its own order and, for some names, other types than
                    // QueryAHFundHisEntrust (operway is Char here, String there). Each field list
                    // pairs only with the value list in its own method.
                    packer.AddField("operway", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("cpuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("passwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("exchange_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("stock_code", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("entrust_bs", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.Password);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    // Both sums are read as ints from the current record, and nothing else from
                    // the answer is used.
                    response.MergeAmount = unpacker.GetInt("sum_7");
                    response.SplitAmount = unpacker.GetInt("sum_8");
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
        /// Sends function 362901 and builds one BankInfoQryResponse per result row. The rows are
        /// appended to the reply's Result collection instead of filling a single Response.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Reply<BankInfoQryResponse>> QueryBankInfo(BankInfoQryRequest request)
        {
            var reply = new Reply<BankInfoQryResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362901,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("operway", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("cpuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("passwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // response is the reply's Result collection here, not a single object.
                    var response = reply.Result;
                    // Rows are read until IsEOF. Next must run at the end of each pass or the loop
                    // never ends. With zero rows the collection stays empty and this handler sets
                    // no error.
                    while (!unpacker.IsEOF)
                    {
                        // Each missing column falls back to the empty string given as the second
                        // argument, so a row with blank columns is still added. BankNo is read
                        // from f_date0, the same name QuerySerialNo sends BankNo under.
                        var item = new BankInfoQryResponse
                        {
                            BankName = unpacker.GetStr("zjzh", ""),
                            MoneyType = unpacker.GetStr("currency_type", ""),
                            BankNo = unpacker.GetStr("f_date0", ""),
                            BankAccount = unpacker.GetStr("account", "")
                        };
                        response.Add(item);
                        unpacker.Next();
                    }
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
        /// Sends account, bank and currency values plus the bank password with function 362902, and
        /// reads one serial_no back into SerialNo.
        /// </summary>
        public async global::System.Threading.Tasks.Task<Reply<SerialNoQryResponse>> QuerySerialNo(SerialNoQryRequest request)
        {
            var reply = new Reply<SerialNoQryResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362902,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("operway", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("cpuid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("op_branch_no", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("passwd", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
                    // f_date0 and currency_type carry BankNo and MoneyType, the same names
                    // QueryBankInfo reads those two values from.
                    packer.AddField("f_date0", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("currency_type", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                    // bank_password is the last declared field, so BankPasswork must stay the last
                    // value added.
                    packer.AddField("bank_password", T2PackerFieldType.String, 16000000, 4);
                    RequestPacker(packer, request);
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
                    packer.AddValue(request.BankPasswork);
                },
                UnPackerHandler = unpacker =>
                {
                    // -1 is passed as the fallback, so an answer without serial_no leaves SerialNo
                    // at -1.
                    reply.Response.SerialNo = unpacker.GetInt("serial_no", -1);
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
        /// Sends function 362905 with position_str, request_num and nextpage fields. Like
        /// QueryAHFundHisEntrust, it reads ex1 into Position and c1 into AvailableRows.
        /// </summary>
        private async global::System.Threading.Tasks.Task<Reply<BankTransferQryResponse>> BankTransferQryAsync(BankTransferQryRequest request)
        {
            var reply = new Reply<BankTransferQryResponse>();
            // positionStr starts empty and is the value the packer sends as position_str. pageFlag
            // controls the while loop below.
            var positionStr = string.Empty;
            var pageFlag = '0';
            var count = 0;

            // pageFlag starts at '0', so the body runs at least once, and it is set to 'c' after
            // each Call.
            while (pageFlag == '0')
            {
                // A new UfxFunction is built on each pass. Its closures read positionStr and reply
                // when the packer and unpacker run, not when the function is created.
                var function = new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362905,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);
                        packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("operway", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("cpuid", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("op_branch_no", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("fund_account", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("passwd", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("assetprop", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("client_guid", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_info", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_ip", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("client_mac", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("position_str", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("request_num", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("nextpage", T2PackerFieldType.Char, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.RequestNum);
                        // nextpage is sent as the literal '0', not as pageFlag.
                        packer.AddValue('0');
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every pass writes into the same reply.Response, so a later pass replaces
                        // the Position and AvailableRows set by an earlier one.
                        var response = reply.Response;
                        response.Position = unpacker.GetStr("ex1");
                        response.AvailableRows = unpacker.GetInt("c1");
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                };

                await function.Call();

                pageFlag = 'c';
            }

            // The single reply, filled by the unpacker or marked by the exception handler, is
            // returned after the loop ends.
            return reply;
        }
    }
}
