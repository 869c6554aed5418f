using System;
using System.Threading.Tasks;

using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {        
        public async Task<Reply<SecuBatchEntrustResponse>> SecuBatchEntrustAsync(SecuBatchEntrustRequest request)
        {
            var api = this;
            var stockAccountStr = "";
            // ExchangeTypeStr holds one exchange code per order. EntrustNum orders need at least
            // that many characters, or Substring throws. The account list keeps a trailing
            // separator: for codes "12" it becomes "A|B|" when the holder codes are A and B.
            for (var i = 0; i < request.EntrustNum; i++)
            {
                var exchangeType = request.ExchangeTypeStr.Substring(i, 1);
                stockAccountStr += api.GetStockHolderCode(exchangeType) + "|";
            }

            var reply = new Reply<SecuBatchEntrustResponse>();
            var function = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362245,
                PackerHandler = packer =>
                {
                    // Fields are declared and then filled in the same order, so each AddValue
                    // below must stay in the same position as its AddField here. Adding, removing
                    // or moving a field on one side only misaligns every value after it.
                    packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("op_station", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("entrust_num", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("exchange_type_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("stock_account_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("entrust_bs_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("stock_code_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("entrust_price_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("entrust_amount_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("entrust_prop_str", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("batch_no", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("account_code", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("asset_no", T2PackerFieldType.Str, 16000000, 4);
                    packer.AddField("registe_sure_flag", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("pt_entrust_src", T2PackerFieldType.Int, 16000000, 4);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.EntrustNum);
                    packer.AddValue(request.ExchangeTypeStr);
                    packer.AddValue(stockAccountStr);
                    packer.AddValue(request.EntrustBsStr);
                    packer.AddValue(request.StockCodeStr);
                    packer.AddValue(request.EntrustPriceStr);
                    packer.AddValue(request.EntrustAmountStr);
                    packer.AddValue(request.EntrustPropStr);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = unpacker =>
                {
                    // On error the response fields are left unset and no order is recorded.
                    if (!reply.HasError)
                    {
                        var secu = reply.Response;
                        secu.InitDate = unpacker.GetInt("init_date", 0);
                        secu.BatchNo = unpacker.GetInt("batch_no", 0);
                        secu.SuccessNum = unpacker.GetInt("success_num", 0);
                        secu.FailNum = unpacker.GetInt("fail_num", 0);
                        secu.EntrustResult = unpacker.GetStr("entrust_result", "");
                        secu.EntrustErrinfoStr = unpacker.GetStr("entrust_errinfo_str", "");
                        secu.EntrustNoStr = unpacker.GetStr("entrust_no_str", "");
                        secu.ReportNoStr = unpacker.GetStr("report_no_str", "");
                        secu.SeatNoStr = unpacker.GetStr("seat_no_str", "");
                        secu.EntrustTimeStr = unpacker.GetStr("entrust_time_str", "");

                        // The codes and amounts are copied from the request, so callers see them
                        // beside the per-order results.
                        secu.StockCodeStr = request.StockCodeStr;
                        secu.EntrustAmountStr = request.EntrustAmountStr;
                        // EntrustResult holds one character per order, in request order. Index i
                        // therefore also picks the i-th entry of the pipe-separated number, code,
                        // amount and price lists and the i-th character of the exchange and
                        // property strings. A result of '0' marks an order the backend accepted,
                        // and only those are recorded locally.
                        for (var i = 0; i < secu.EntrustResult.Length; i++)
                        {

                            if (secu.EntrustResult[i] == '0')
                            {
                                var entrustNo = secu.EntrustNoStr.Split('|')[i];
                                var exchangeType = request.ExchangeTypeStr.Substring(i, 1);
                                var entrust_no = api.FormatMessage(entrustNo, exchangeType);
                                // Replace swaps every occurrence of the raw number in the list,
                                // not just the i-th entry. This keeps the returned list in the
                                // same formatted form as the locally recorded orders.
                                secu.EntrustNoStr = secu.EntrustNoStr.Replace(entrustNo, entrust_no);
                                // The local record is built from the request, not from a query.
                                // The whole amount is still open, status and type are '0', and the
                                // time is the local clock as HHmmss, so 14:05:09 becomes 140509.
                                var entrust = new EntrustQryResponse
                                {
                                    InitDate = secu.InitDate,
                                    EntrustNo = entrust_no,
                                    ExchangeType = exchangeType,
                                    StockCode = request.StockCodeStr.Split('|')[i],
                                    FundAccount = request.FundAccount,
                                    BatchNo = request.BatchNo,
                                    EntrustBS =
                                           char.Parse(request.EntrustBsStr.Substring(i, 1)),
                                    EntrustAmount =
                                           int.Parse(request.EntrustAmountStr.Split('|')[i]),
                                    EntrustingAmount =
                                           int.Parse(request.EntrustAmountStr.Split('|')[i]),
                                    EntrustPrice =
                                           double.Parse(request.EntrustPriceStr.Split('|')[i]),
                                    EntrustStatus = '0',
                                    EntrustType = '0',
                                    EntrustTime = int.Parse(DateTime.Now.ToString("HHmmss")),
                                    EntrustProp =
                                           request.EntrustPropStr.Substring(i, 1),
                                    IsUpdate = false,
                                    AccountCode = string.Empty
                                };
                                // Each accepted order is pushed as soon as it is parsed, before
                                // the call returns.
                                UfxCallback.PushEntrustData(entrust, true);
                            }
                        }
                    }
                },
                ExceptionHandler = error =>
                {
                    reply.SetError(error.Message);
                },
            };

            // Failures reach the caller only through reply.SetError, so the returned reply must be
            // checked with HasError.
            await function.Call();
            return reply;

        }

        public Task<Reply<EntrustQryResponse>> EntrustQryAsync(EntrustQryRequest request)
        {
            var reply = new Reply<EntrustQryResponse>();
            var positionStr = "";
            var pageFlag = '1';
            var count = 0;
            Action<IT2Packer> packerHandler = packer =>
            {
                // The header fields go first, and RequestPacker runs after all AddField calls and
                // before the values. This matches the order the packer is built in here.
                HeaderPacker(packer);

                packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_id", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("fund_account", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("user_token", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("stock_code", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("action_in", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("locate_entrust_no", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("position_str", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("query_request_num", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("client_guid", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("client_info", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("client_ip", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("client_mac", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("account_code", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("asset_no", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("en_entrust_prop", T2PackerFieldType.Str, 16000000, 4);
                packer.AddField("entrust_prop", T2PackerFieldType.Str, 16000000, 4);

                RequestPacker(packer, request);

                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ActionIn);
                packer.AddValue(request.LocateEntrustNo);
                // positionStr starts empty, which asks for the first page.
                packer.AddValue(positionStr);
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
                packer.AddValue(request.AccountCode);
                packer.AddValue(request.AssetNo);
                packer.AddValue(request.EnEntrustProp);
                packer.AddValue(request.EntrustProp);

            };

            Action<IT2UnPacker> unpackerHandler = unpacker =>
            {
                while (!unpacker.IsEOF)
                {
                    pageFlag = unpacker.GetChar("page_flag", '1');
                    var entrust = new EntrustQryResponse()
                    {
                        IsChecked = false,
                        ExchangeType = unpacker.GetStr("exchange_type", ""),
                        FundAccount = unpacker.GetStr("fund_account", request.FundAccount),
                        AssetProp = request.AssetProp,
                        StockAccount = unpacker.GetStr("stock_account", ""),
                        StockCode = unpacker.GetStr("stock_code", ""),
                        EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                        BusinessPrice = unpacker.GetDouble("business_price", 0),
                        BusinessAmount = unpacker.GetInt("business_amount", 0),
                        EntrustNo = unpacker.GetStr("entrust_no", ""),
                        StockName = unpacker.GetStr("stock_name", ""),
                        ReportNo = unpacker.GetInt("report_no", 0),
                        EntrustProp = unpacker.GetStr("entrust_prop", ""),
                        OrderId = unpacker.GetStr("order_id", ""),
                        OrigOrderId = unpacker.GetStr("orig_order_id", ""),
                        BatchNo = unpacker.GetInt("batch_no", 0),
                        CancelInfo = unpacker.GetStr("cancel_info", ""),
                        EntrustAmount = unpacker.GetInt("entrust_amount", 0),
                        EntrustDate = unpacker.GetInt("entrust_date", 0),
                        EntrustPrice = unpacker.GetDouble("entrust_price", 0),
                        EntrustStatus = unpacker.GetChar("entrust_status", '0'),
                        EntrustTime = unpacker.GetInt("entrust_time", 0),
                        EntrustType = unpacker.GetChar("entrust_type", '0'),
                        InitDate = unpacker.GetInt("init_date", 0),
                        PositionStr = unpacker.GetStr("position_str", ""),
                        ReportTime = unpacker.GetInt("report_time", 0),
                        WithdrawAmount = unpacker.GetInt("withdraw_amount", 0),
                        BusinessBalance = unpacker.GetDouble("business_balance", 0),
                        StockType = unpacker.GetStr("stock_type", ""),
                        ClientName = ClientName,
                        MeetingSeq = unpacker.GetStr("meeting_seq", ""),
                        CancelFlag = unpacker.GetInt("cancel_flag", 0),
                        AccountCode = unpacker.GetStr("account_code", ""),
                        AssetNo = unpacker.GetStr("asset_no", ""),
                        MaxPriceLevels = unpacker.GetInt("max_price_levels", 0),
                        EntrustNoPrefix = unpacker.GetStr("entrust_no_prefix", ""),
                        EntrustReference = unpacker.GetStr("entrust_reference", "").TrimEnd(),
                    };

                    entrust.EntrustNo = this.FormatMessage(entrust.EntrustNo, entrust.ExchangeType);
                    // The position string of the last row read is kept as the locate point for a
                    // following page. Rows dropped further down still move it forward.
                    positionStr = entrust.PositionStr;
                    // When the backend reports no fill price but some filled quantity, the average
                    // fill price is derived from the filled value. For example, a balance of 1000
                    // over 100 shares gives 10. The amount check also prevents a division by zero.
                    if (entrust.BusinessPrice == 0 && entrust.BusinessAmount > 0)
                    {
                        entrust.BusinessPrice = entrust.BusinessBalance / entrust.BusinessAmount;
                    }
                    // Rows with status '9' keep the default open quantity. Otherwise the open
                    // quantity is ordered minus filled minus withdrawn: 1000 - 300 - 200 = 500.
                    if (entrust.EntrustStatus != '9')
                    {
                        //撤单报错,剩余可撤数会维持原来的值不变,撤单失败的委托的剩余可撤数需要另行处理 
                        entrust.EntrustingAmount = entrust.EntrustAmount - entrust.BusinessAmount -
                                               entrust.WithdrawAmount;
                    }
                    // Type '2' rows are still counted and still advance the position string, but
                    // they are not returned.
                    if (entrust.EntrustType != '2') //去掉预约委托
                    {
                        reply.Result.Add(entrust);
                    }

                    unpacker.Next();
                    count++;
                }
            };

            Action<Exception> exceptionHandler = error =>
            {
                reply.SetError("委托查询出错:" + error.Message);
            };
            // The continuation returns the reply whether the call succeeded or not, so errors show
            // up only through SetError in the exception handler.
            return UfxFunction.Call(SysNodeId, 362238, packerHandler, unpackerHandler, exceptionHandler, null)
                .ContinueWith(task => reply);
        }
    }
}
