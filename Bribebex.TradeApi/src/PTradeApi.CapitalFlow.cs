/*
 * Reads account capital and capital-flow records from a UFX back end and gathers the returned rows
 * into a Reply. Each request declares its T2 fields and then adds the matching values, and the
 * unpacked rows are appended to reply.Result. Both methods return an error reply without any call
 * when ReloginRequired is set, and both pass exception messages to DetectReloginRequired.
 * CapitalQry makes a single call to function 362803 and fills in some derived values.
 * QueryCapitalFlow calls 362804 repeatedly, sending the last row's position string of each page as
 * the cursor for the next request.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Returns a reply whose Result holds one CapitalQryResponse for each row the back end
        /// sends. On failure, the reply carries the error, with its code when the exception is a
        /// UfxException.
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> CapitalQry(CapitalQryRequest request)
        {
            // The reply is created before the call because the packer, unpacker and exception
            // lambdas all capture it and write into it.
            var reply = new Reply<CapitalQryResponse>();
            // When relogin is pending, no request is built and ReplyWithError fills the reply
            // instead.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // Call is awaited, but the method's result comes only through the captured reply. That
            // reply is returned whether the handlers recorded rows or an error.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362803,
                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);
                    // Every field is declared with the same two numeric arguments. Only the name
                    // and T2 type change between lines.
                    packer.AddField(UfxFields.OpEntrustWayAttribute, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(UfxFields.OpStationAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.BranchNoAttribute, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(UfxFields.ClientIdAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.UserTokenAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.AssetPropAttribute, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(UfxFields.FundAccountAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.PasswordAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.ClientGuidAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.ClientInfoAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.ClientIPAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.ClientMACAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(UfxFields.AccoutAttribute, T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker.Invoke(packer, request);
                    // Values are added in the same order as the fields declared above, so adding,
                    // removing or moving a field means changing both lists together. The
                    // AccountCode value fills the AccoutAttribute column.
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
                    packer.AddValue(request.AccountCode);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are appended straight into reply.Result, so any rows read before a
                    // failure stay in the reply.
                    var list = reply.Result;
                    // Each pass reads the current row and then moves on. The second argument of
                    // each getter is the fallback value. Note that ExchangeType falls back to "1",
                    // while the other strings fall back to empty.
                    while (!unpacker.IsEOF)
                    {
                        // FundAccount is copied from the request and ClientName from this
                        // instance, not read from the row, so every row carries the same values
                        // for both.
                        var content = new CapitalQryResponse
                        {
                            CurrentBalance = unpacker.GetDouble(UfxFields.CurrentBalanceAttribute, 0),
                            EnableBalance = unpacker.GetDouble(UfxFields.EnableBalanceAttribute, 0),
                            FetchBalance = unpacker.GetDouble(UfxFields.FetchBalanceAttribute, 0),
                            MoneyType = unpacker.GetStr(UfxFields.MoneyTypeAttribute, ""),
                            MarketValue = unpacker.GetDouble(UfxFields.MarketValueAttribute, 0),
                            AssetBalance = unpacker.GetDouble(UfxFields.AssetBalanceAttribute, 0),
                            FundBalance = unpacker.GetDouble(UfxFields.FundBalanceAttribute, 0),
                            ExchangeType = unpacker.GetStr(UfxFields.ExchangeTypeAttribute, "1"),
                            FundAccount = request.FundAccount,
                            ClientName = ClientName,
                            FrozenBalance = unpacker.GetDouble(UfxFields.FrozenBalanceAttribute, 0),
                            BeginBalance = unpacker.GetDouble(UfxFields.BeginBalanceAttribute, 0),
                            NetAsset = unpacker.GetDouble(UfxFields.NetAssetAttribute, 0),
                            FutuAsset = unpacker.GetDouble(UfxFields.FutuAssetAttribute, 0),
                            StockAsset = unpacker.GetDouble(UfxFields.StockAssetAttribute, 0),
                            BondAsset = unpacker.GetDouble(UfxFields.BondAssetAttribute, 0),
                            FundAsset = unpacker.GetDouble(UfxFields.FundAssetAttribute, 0),
                            RepoAsset = unpacker.GetDouble(UfxFields.RepoAssetAttribute, 0),
                            OptionAsset = unpacker.GetDouble(UfxFields.OptionAssetAttribute, 0),
                            OtherAsset = unpacker.GetDouble(UfxFields.OtherAssetAttribute, 0),
                            AccountCode = unpacker.GetStr(UfxFields.AccoutAttribute, ""),
                            AssetNo = unpacker.GetStr(UfxFields.AssetNoAttribute, ""),
                            UnFrozenBalance = unpacker.GetDouble(UfxFields.UnFrozenBalanceAttribute, 0),
                            EntrustBuyBalance = unpacker.GetDouble(UfxFields.EntrustBuyBalanceAttribute, 0),
                            CashAsset = unpacker.GetDouble(UfxFields.CashAssetAttribute, 0),
                            CsfcSloBalance = unpacker.GetDouble(UfxFields.CsfcSloBalanceAttribute, 0),
                            ClearBalance = unpacker.GetDouble(UfxFields.ClearBalanceAttribute, 0),
                            T2FrozenBalance = unpacker.GetDouble(UfxFields.T2FrozenBalanceAttribute, 0),
                            T2EnableBalance = unpacker.GetDouble(UfxFields.T2EnableBalanceAttribute, 0),
                            DebtAmt = unpacker.GetDouble(UfxFields.DebtAmtAttribute, 0),
                            CreditQuota = unpacker.GetDouble(UfxFields.CreditQuotaAttribute, 0),
                            CreditQuotaAvl = unpacker.GetDouble(UfxFields.CreditQuotaAvlAttribute, 0),
                            HtsMiniUncomeBalance = unpacker.GetDouble(UfxFields.HtsMiniUncomeBalanceAttribute, 0),
                            DateProfit = unpacker.GetDouble(UfxFields.DateProfitAttribute, 0),
                            UnclearProfit = unpacker.GetDouble(UfxFields.UnClearProfitAttribute, 0),
                            DiluteUnclearProfit = unpacker.GetDouble(UfxFields.DiluteUnClearProfitAttribute, 0),
                            FundBuyAmount = unpacker.GetDouble(UfxFields.FundBuyAmountAttribute, 0),
                            FundBuyFee = unpacker.GetDouble(UfxFields.FundBuyFeeAttribute, 0),
                            FundSellAmount = unpacker.GetDouble(UfxFields.FundSellAmountAttribute, 0),
                            FundSellFee = unpacker.GetDouble(UfxFields.FundSellFeeAttribute, 0),
                            FundOrderDataCharges = unpacker.GetDouble(UfxFields.FundOrderDataChargesAttribute, 0),
                            FundCancelDataCharges = unpacker.GetDouble(UfxFields.FundCancelDataChargesAttribute, 0),
                            HkEnableBalance = unpacker.GetDouble(UfxFields.HkEnableBalanceAttribute, 0),
                            EnableBalanceT0 = unpacker.GetDouble(UfxFields.EnableBalanceT0Attribute, 0),
                            EnableBalanceT1 = unpacker.GetDouble(UfxFields.EnableBalanceT1Attribute, 0),
                            EnableBalanceT2 = unpacker.GetDouble(UfxFields.EnableBalanceT2Attribute, 0),
                            EnableBalanceT3 = unpacker.GetDouble(UfxFields.EnableBalanceT3Attribute, 0),
                            AvailableTall = unpacker.GetDouble(UfxFields.AvailableTallAttribute, 0),
                        };
                        // EnableOutBalance is set after the initializer because its fallback is
                        // the row's own FetchBalance. For example, with FetchBalance 500 and no
                        // EnableOutBalance value returned, EnableOutBalance becomes 500.
                        content.EnableOutBalance = unpacker.GetDouble(UfxFields.EnableOutBalanceAttribute, content.FetchBalance);
                        // A zero AssetBalance is replaced by EnableBalance plus MarketValue, for
                        // example 1000 + 2500 = 3500. An account whose total really is zero is
                        // recomputed the same way.
                        if (content.AssetBalance == 0)
                        {
                            content.AssetBalance = content.EnableBalance + content.MarketValue;
                        }
                        list.Add(content);
                        // Next advances to the following row. Without it, IsEOF would never change
                        // and the loop would not end.
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
               {
                   // A UfxException keeps its error code in the reply. Any other exception keeps
                   // only its message.
                   var cex = ex as UfxException;
                   if (cex != null)
                   {
                       reply.SetError(cex.ExceptionCode, cex.Message);
                   }
                   else
                   {
                       reply.SetError(ex.Message);
                   }
                   // The message goes to DetectReloginRequired after the error has been recorded,
                   // whatever the exception type.
                   DetectReloginRequired(ex.Message);
               },

            }.Call();
            // Callers must check the reply's error state, because this returns normally on
            // success, on failure and in the relogin case alike.
            return reply;
        }

        /// <summary>
        /// Collects capital-flow rows across as many pages as the back end returns, all into one
        /// reply.Result. QueryRequestNum is sent as the page size with each request.
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> QueryCapitalFlow(CapitalFlowQryRequest request)
        {
            // A single reply accumulates every page, so an error on a later page leaves the
            // earlier pages' rows in Result alongside the error.
            var reply = new Reply<CapitalFlowQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // pageFlag starts at '1' and count starts at QueryRequestNum, so the first request is
            // sent only if QueryRequestNum is at least 1. With 0 or less, an empty reply comes
            // back without any call. The empty positionStr asks for the first page.
            char pageFlag = '1';
            int count = request.QueryRequestNum;
            var positionStr = "";
            // Paging continues only while the last row read had page flag '1', the previous page
            // returned at least one row, and no error has been recorded.
            while (pageFlag == '1' && count >= 1 && !reply.HasError)
            {
                // count is reset so that it counts only this page's rows. A page with no rows
                // leaves it at 0 and ends the loop.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362804,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker.Invoke(packer);

                        packer.AddField(UfxFields.OpEntrustWayAttribute, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(UfxFields.OpStationAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.BranchNoAttribute, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(UfxFields.ClientIdAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.UserTokenAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.AssetPropAttribute, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(UfxFields.FundAccountAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.PasswordAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        // QueryRequestNum is sent unchanged on every page. Only the position
                        // string changes between requests.
                        packer.AddField(UfxFields.QueryRequestNumAttribute, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(UfxFields.ClientGuidAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.ClientInfoAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.ClientIPAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.ClientMACAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.PositionStrAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(UfxFields.AccoutAttribute, T2PackerFieldType.STRING, 16000000, 4);
                        RequestPacker.Invoke(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        // positionStr is empty on the first request and afterwards holds the
                        // PositionStr of the previous page's last row.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // pageFlag is overwritten on every row, so the last row of the page
                            // decides whether paging goes on. When the field is absent, the
                            // fallback '1' keeps the loop going.
                            pageFlag = unpacker.GetChar(UfxFields.PageFlagAttribute, '1');
                            var content = new CapitalFlowQryResponse
                            {
                                SerialNo = unpacker.GetStr(UfxFields.SerialNoAttribute, ""),
                                BusinessName = unpacker.GetStr(UfxFields.BusinessNameAttribute, ""),
                                MoneyType = unpacker.GetStr(UfxFields.MoneyTypeAttribute, ""),

                                BusinessDate = unpacker.GetInt(UfxFields.BusinessDateAttribute, 0),
                                BusinessTime = unpacker.GetInt(UfxFields.BusinessTimeAttribute, 0),
                                BusinessFlag = unpacker.GetStr(UfxFields.BusinessFlagAttribute, ""),
                                OccurBalance = unpacker.GetDouble(UfxFields.OccurBalanceAttribute, 0),
                                PostBalance = unpacker.GetDouble(UfxFields.PostBalanceAttribute, 0),
                                Remark = unpacker.GetStr(UfxFields.RemarkAttribute, ""),
                                PositionStr = unpacker.GetStr(UfxFields.PositionStrAttribute, ""),
                                FundAccount = request.FundAccount,
                                InitDate = unpacker.GetInt(UfxFields.InitDateAttribute, 0),
                                DateBack = unpacker.GetInt(UfxFields.DateBackAttribute, 0),
                                ExchangeType = unpacker.GetStr(UfxFields.ExchangeTypeAttribute, ""),
                                PostAmount = unpacker.GetInt(UfxFields.PostAmountAttribute, 0),
                                StockCode = unpacker.GetStr(UfxFields.StockCodeAttribute, ""),
                                StockName = unpacker.GetStr(UfxFields.StockNameAttribute, ""),
                                EntrustBS = unpacker.GetChar(UfxFields.EntrustBSAttribute, '0'),
                                BusinessPrice = unpacker.GetDouble(UfxFields.BusinessPriceAttribute, 0),
                                BusinessAmount = unpacker.GetInt(UfxFields.BusinessAmountAttribute, 0),
                                OccurAmount = unpacker.GetInt(UfxFields.OccurAmountAttribute, 0),
                                BusinessBalance = unpacker.GetDouble(UfxFields.BusinessBalanceAttribute, 0),
                                ContractId = unpacker.GetInt(UfxFields.ContractIdAttribute, 0),
                                BankNo = unpacker.GetStr(UfxFields.BankNoAttribute, ""),
                                CancelInfo = unpacker.GetStr(UfxFields.CancelInfoAttribute, ""),
                                AccountCode = unpacker.GetStr(UfxFields.AccoutAttribute, ""),
                                RealAction = unpacker.GetChar(UfxFields.RealActionAttribute, ' '),
                                CurrTime = unpacker.GetInt(UfxFields.CurrentTimeAttribute, 0),
                                BankName = unpacker.GetStr(UfxFields.BankNameAttribute, ""),
                                BankBalance = unpacker.GetDouble(UfxFields.BankBalanceAttribute, 0),
                            };
                            // The last row's PositionStr becomes the cursor for the next request.
                            // For example, a page of 50 rows whose final row has a non-empty
                            // position leads to another call that starts from that position.
                            positionStr = content.PositionStr;
                            reply.Result.Add(content);
                            unpacker.Next();
                            // count ends up as this page's row count and is checked by the while
                            // condition before the next request.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Unlike CapitalQry, only the message is kept, with no error code. The
                        // error also sets HasError, which stops the paging loop.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    },
                }.Call();
                // An empty cursor after a page ends paging even when pageFlag is still '1'. If a
                // page returns no rows, positionStr keeps its earlier value, and the zero count is
                // what stops the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // The reply holds every row from every page fetched, plus any error met along the way.
            return reply;
        }
    }
}
