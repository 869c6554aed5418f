using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// The handlers that every PTradeApi call shares: the sender field that opens each request
        /// (HeaderPacker), its value (RequestPacker), and the unpackers of replies that carry
        /// nothing the caller reads. Every caller runs HeaderPacker before its own fields and
        /// RequestPacker before its own values, in the same order as it declares them, so the two
        /// add one field and one value.
        /// </summary>
        private sealed class CachedHandlers
        {
            public static readonly CachedHandlers Instance = new CachedHandlers();

            /// <summary>Declares the sender field, before the function's own fields.</summary>
            internal void PackFundField(IT2Packer packer)
            {
                packer.AddField("is_encode", T2PackerFieldType.String, 16000000, 4);
            }

            /// <summary>Adds the sender field's value, before the function's own values.</summary>
            internal void PackEncodeFlag(IT2Packer packer, IRequest request)
            {
                packer.AddValue(request.IsEncode);
            }

            internal void SkipResponseF(IT2UnPacker unpacker)
            {
            }

            internal void SkipResponseD(IT2UnPacker unpacker)
            {
            }
        }

        /// <summary>
        /// Declares the six account fields whose values the strategy queries add first.
        /// </summary>
        private static void AddParam(IT2Packer packer)
        {
            packer.AddField("op_entrust_way", T2PackerFieldType.Char, 16000000, 4);
            packer.AddField("op_station", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("branch_no", T2PackerFieldType.Int, 16000000, 4);
            packer.AddField("client_id", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("user_token", T2PackerFieldType.String, 16000000, 4);
            packer.AddField("asset_prop", T2PackerFieldType.Char, 16000000, 4);
        }

        /// <summary>
        /// Sets the error that a reply row carries in error_no/error_info, if it carries one.
        /// </summary>
        private static void ParseCommonReply(Reply reply, IT2UnPacker unpacker)
        {
            var errorNo = unpacker.GetInt("error_no", 0);
            if (errorNo != 0)
            {
                reply.SetError(errorNo, unpacker.GetStr("error_info"));
            }
        }

        /// <summary>
        /// Packs the major shareholder filing (362607): the account fields, then the plan.
        /// </summary>
        private static void PackMajorShareholderAddRequest(IT2Packer packer, MajorShareholderAddRequest request)
        {
            HeaderPacker.Invoke(packer);
            foreach (var field in new[] { 5508, 5540, 1690, 3628, 1032, 94, 142, 2732, 1002, 1712, 394, 44422, 6448, 6472 })
            {
                var type = field == 5508 || field == 2732 || field == 394 ? T2PackerFieldType.Char
                    : field == 1690 || field == 44422 || field == 6448 || field == 6472 ? T2PackerFieldType.Int : T2PackerFieldType.String;
                packer.AddField(field, type, 16000000, 4);
            }
            RequestPacker.Invoke(packer, request);
            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            packer.AddValue(request.AssetProp);
            packer.AddValue(request.ExchangeType);
            packer.AddValue(request.StockCode);
            packer.AddValue(request.EntrustBS);
            packer.AddValue(request.PlanAmount);
            packer.AddValue(request.BeginDate);
            packer.AddValue(request.EndDate);
        }

        /// <summary>
        /// The holder accounts that the API holds for one exchange, as the stock information
        /// lookup of QuerySecuMaxBuy reads them.
        /// </summary>
        private Task<Reply<ExtstkInfoQryResponse>> ExtstkInfoQryAsync(ExtstkInfoQryRequest request)
        {
            var reply = new Reply<ExtstkInfoQryResponse>();
            foreach (var account in (StockAccountInfos ?? new List<StockAccountQryResponse>()).Where(a => a.ExchangeType == request.ExchangeType))
            {
                reply.Result.Add(new ExtstkInfoQryResponse { StockAccount = account.StockAccount, CannotEntrustFlag = account.HolderStatus == '0' ? '0' : '1' });
            }
            return Task.FromResult(reply);
        }

        /// <summary>
        /// Paging state of the repurchase amount query (362884) of QueryExtfinCbsBprBpt.
        /// </summary>
        private sealed class CbsQueryState
        {
            public ExtfinCbsBprBptQyrRequest request;
            public Reply<ExtfinCbsBprBptQyrResponse> reply;
            public string positionStr;
            public int count;

            /// <summary>
            /// The account fields, the paging position and size, then the exchange and code.
            /// </summary>
            internal void PackRequest(IT2Packer packer)
            {
                HeaderPacker.Invoke(packer);
                foreach (var field in new[] { 5508, 5540, 1690, 2732, 3628, 1032, 94, 142, 3536, 6116, 1002, 1712, 8686, 8712, 8418, 8440 })
                {
                    var type = field == 5508 || field == 2732 ? T2PackerFieldType.Char : field == 1690 || field == 6116 ? T2PackerFieldType.Int : T2PackerFieldType.String;
                    packer.AddField(field, type, 16000000, 4);
                }
                RequestPacker.Invoke(packer, request);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(positionStr);
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.ExchangeType);
                packer.AddValue(request.StockCode);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }

            /// <summary>
            /// One response per row; the last row's position is where the next page starts.
            /// </summary>
            internal void ReadCbsRows(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    var row = new ExtfinCbsBprBptQyrResponse
                    {
                        InitDate = unpacker.GetInt("init_date"),
                        SerialNo = unpacker.GetInt("serial_no"),
                        BranchNo = unpacker.GetInt("branch_no"),
                        FundAccount = unpacker.GetStr("fund_account"),
                        StockAccount = unpacker.GetStr("stock_account"),
                        EntrustNo = unpacker.GetStr("entrust_no"),
                        ExchangeType = unpacker.GetStr("exchange_type"),
                        StockCode = unpacker.GetStr("stock_code"),
                        StockName = unpacker.GetStr("stock_name"),
                        EntrustBS = unpacker.GetChar("entrust_bs", '0'),
                        EntrustDate = unpacker.GetInt("entrust_date"),
                        EntrustAmount = unpacker.GetInt("entrust_amount"),
                        EntrustBalance = unpacker.GetDouble("entrust_balance"),
                        ExpireYearRate = unpacker.GetDouble("expire_year_rate"),
                        BackBalance = unpacker.GetDouble("back_balance"),
                        DateBack = unpacker.GetInt("date_back"),
                        OrigReportID = unpacker.GetStr("orig_report_id"),
                        PositionStr = unpacker.GetStr("position_str"),
                    };
                    positionStr = row.PositionStr;
                    reply.Result.Add(row);
                    count++;
                    unpacker.Next();
                }
            }

            internal void OnError(Exception ex)
            {
                reply.SetError(ex.Message);
            }
        }
    }
}
