using System;
using System.Threading.Tasks;

using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {        
        public async Task<Reply<SecuBatchEntrustResponse>> SecuBatchEntrust(SecuBatchEntrustRequest request)
        {
            var api = this;
            var stockAccountStr = "";
            // ExchangeTypeStr holds one exchange code per order. EntrustNum orders need at least
            // that many characters, or Substring throws. The account list keeps a trailing
            // separator: for codes "12" it becomes "A|B|" when the holder codes are A and B.
            for (var i = 0; i < request.EntrustNum; i++)
            {
                var exchangeType = request.ExchangeTypeStr.Substring(i, 1);
                stockAccountStr += api.GetStockAccount(exchangeType) + "|";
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
                                var entrustNos = secu.EntrustNoStr.Split('|');
                                var entrustNo = entrustNos[i];
                                var exchangeType = request.ExchangeTypeStr.Substring(i, 1);
                                var entrust_no = api.FormatMessage(entrustNo, exchangeType);
                                // Only the i-th entry of the list is swapped for its formatted
                                // number. This keeps the returned list in the same formatted form
                                // as the locally recorded orders.
                                entrustNos[i] = entrust_no;
                                secu.EntrustNoStr = string.Join("|", entrustNos);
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
                                UfxCallback.HandleEntrustReply(entrust, true);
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
    }
}
