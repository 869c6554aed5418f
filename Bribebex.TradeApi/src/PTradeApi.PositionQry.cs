/*
 * Runs a paged position query against a trading back end and gathers every returned row into a
 * single reply. PositionQry first refuses to run if a re-login is pending. Otherwise it calls one
 * remote function per page through UfxFunction, whose three callbacks share the method's locals.
 * The packer callback writes the request fields, the unpacker callback turns each result row into
 * a PositionQryResponse and updates the paging state, and the exception callback marks the reply
 * as failed. After each call, the loop decides from that shared state whether to request another
 * page.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.Debug;
using TORREBEX.Log;

#pragma warning disable CS1591

namespace Bribebex.TradeApi
{
    using TORREBEX.Communication;

    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Returns every position row received across all pages in reply.Result, or an error reply.
        /// The awaited calls run in sequence, so the callbacks below never overlap with the loop
        /// test that reads pageFlag, count and positionStr.
        /// </summary>
        public async Task<Reply<PositionQryResponse>> PositionQry(PositionQryRequest request)
        {
            // Starts at '1' so the first pass of the loop is allowed. After each call it holds the
            // flag from the last row unpacked, because every row overwrites it.
            char pageFlag = '1';
            // One reply object is shared by all pages. Rows from every page are appended to the
            // same Result, and any error recorded in it ends the loop.
            Reply<PositionQryResponse> reply = new Reply<PositionQryResponse>();
            // No request is sent while a re-login is pending. ReplyWithError fills in the reply
            // and it is returned at once, before any paging state is set up.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            // Seeds the row counter from the caller's requested page size, which only matters for
            // the first loop test. If QueryRequestNum is 0 or negative, no call is made and an
            // empty reply with no error is returned.
            int count = request.QueryRequestNum;
            // Holds the PositionStr of the last row unpacked. The empty initial value means a call
            // that yields no rows leaves it empty on the first page.
            string positionStr = "";
            // Continues only while three things hold: no error has been recorded, the last row's
            // page flag is '1', and the previous call returned at least one row. A short page, say
            // 12 rows when 50 were requested, does not stop the loop by itself.
            while (!reply.HasError && (pageFlag == '1' && count >= 1))
            {
                // Reset before each call so that count afterwards is exactly the number of rows in
                // this page. A page with zero rows leaves it at 0 and fails the loop test.
                count = 0;

                // Each pass sends one call of function 362802 to SysNodeId. The three handlers are
                // lambdas that capture request, reply, pageFlag, positionStr and count, which is
                // how the page's results reach the loop.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362802,
                    PackerHandler = packer =>
                    {
                        // Field declarations come first. HeaderPacker runs before the
                        // query-specific fields are added, and RequestPacker runs after them but
                        // before the values.
                        HeaderPacker(packer);
                        // Each AddField gives a field name, a packer type and the same two sizing
                        // arguments. The type chosen here must match the value later added in the
                        // same position, for example Char for the first field and Int for the
                        // third.
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(17582), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(17612), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1690), T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3628), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(94), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(2732), T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8686), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8712), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8418), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(8440), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(142), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), T2PackerFieldType.Str, 16000000, 4);
                        packer.AddField(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), T2PackerFieldType.Str, 16000000, 4);
                        // RequestPacker is called between the field list and the value list.
                        // Anything it writes sits between them in the packet.
                        RequestPacker(packer, request);
                        // The fifteen values follow the fifteen fields declared above, in the same
                        // order. This order must be kept when adding or removing a field. The
                        // fifth and seventh field names are also the ones read back into
                        // FundAccount and PositionStr in the response.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The caller's PositionStr is sent unchanged on every page. The
                        // positionStr tracked from the response is only used to decide whether to
                        // stop.
                        packer.AddValue(request.PositionStr);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads rows until the unpacker reports end of data. An empty result set
                        // skips the body, so count stays 0 and pageFlag and positionStr keep their
                        // earlier values.
                        while (!unpacker.IsEOF)
                        {
                            // Taken fresh for each row. Every row is appended to the same Result
                            // collection of the shared reply.
                            var res = reply.Result;

                            // Read from the same field name as the first request field. The
                            // default of '1' means a response without that column never stops the
                            // paging on its own, so the loop then relies on the row count or an
                            // empty PositionStr.
                            pageFlag = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(17582), '1');
                            // Most fields fall back to 0, "" or '0' when missing. FundAccount
                            // defaults to the requested account, while ExchangeType, StockCode,
                            // CurrentAmount and EnableAmount use the unpacker's own default.
                            // ClientName comes from this class's property, not from the row.
                            // ProfitRatio is read from a second column when the first column is
                            // absent from the result set.
                            PositionQryResponse resRow = new PositionQryResponse()
                            {
                                FundAccount = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1032), request.FundAccount),
                                ExchangeType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1002)),
                                StockAccount = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(4210), ""),
                                StockCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1712)),
                                StockName = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1736), ""),
                                StockType = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(1760), ""),
                                HoldAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(16054), 0),
                                CurrentAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(7028)),
                                EnableAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(6768)),
                                RealBuyAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(7224), 0),
                                RealSellAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(7258), 0),
                                UncomeBuyAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(7112), 0),
                                UncomeSellAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(7150), 0),
                                EntrustSellAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26226), 0),
                                LastPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13388), 0),
                                CostPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13336), 0),
                                KeepCostPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26268), 0),
                                HandFlag = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(26302), '0'),
                                MarketValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13360), 0),
                                AvBuyPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26324), 0),
                                AvIncomeBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26352), 0),
                                CostBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(16112), 0),
                                BuyCost = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26390), 0),
                                PositionStr = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(3536), ""),
                                DelistFlag = unpacker.GetChar(FieldNameTable.FieldNames.yqHGJ2SXdjj(24828), '0'),
                                DelistDate = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(24854), 0),
                                ParValue = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26408), 0),
                                IncomeBalanceNofare = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26430), 0),
                                FrozenAmount = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(18882), 0),
                                ProfitRatio = unpacker.FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(26476)) == -1 ? unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26512), 0) : unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26476), 0),
                                AssetPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13438), 0),
                                ClientName = ClientName,
                                CurrIncomeBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26540), 0),
                                PreBuyBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(7190), 0),
                                PreSellBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(6642), 0),
                                TodayBuyBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26582), 0),
                                TodaySellBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26620), 0),
                                AccountCode = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(612), ""),
                                AssetNo = unpacker.GetStr(FieldNameTable.FieldNames.yqHGJ2SXdjj(4240), ""),
                                ProfitCost = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26660), 0),
                                TotalIncome = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26686), 0),
                                AvCostPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26714), 0),
                                OpenDate = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(13256), 0),
                                InterestPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26744), 0),
                                TradeUnit = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26776), 0),
                                SubscribableQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26800), 0),
                                RedeemableQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26836), 0),
                                DateProfit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26868), 0),
                                DividendAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26894), 0),
                                UncomeQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26922), 0),
                                AllotmentQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26946), 0),
                                SubscribeQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(26976), 0),
                                DilutekeepCostPrice = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27006), 0),
                                DiluteUnclearProfit = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27052), 0),
                                RealSubsQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27098), 0),
                                RealRedeQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27128), 0),
                                TotalSellQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27158), 0),
                                TotalBuyQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27190), 0),
                                TotalSellAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27220), 0),
                                TotalBuyAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27252), 0),
                                AllotmentAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27282), 0),
                                RealBuyBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27312), 0),
                                RealSellBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(7332), 0),
                                PurchaseRedeemableQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27348), 0),
                                BuyCostBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(20108), 0),
                                ETFRedemptionQty = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27398), 0),
                                FirstDayPos = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27438), 0),
                                TodayAvailPrVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27468), 0),
                                BuyVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27514), 0),
                                SellVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27536), 0),
                                SellFrozenVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27560), 0),
                                ETFPurchaseFrozenVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27596), 0),
                                AbnormalFrozenVolume = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27646), 0),
                                PreTotalVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27690), 0),
                                ETFRtnVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27716), 0),
                                ETFLeftVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27738), 0),
                                AvailYesterdayBal = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27762), 0),
                                SellFrzUndoneVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27800), 0),
                                OrderLockVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27836), 0),
                                UnlockedVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27864), 0),
                                ETFOrderFrozenVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27890), 0),
                                CurCostAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(27928), 0),
                                DTrinBal = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27952), 0),
                                DTroutBal = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27972), 0),
                                DUncomeBuyVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(27994), 0),
                                DUncomeSellVol = unpacker.GetInt(FieldNameTable.FieldNames.yqHGJ2SXdjj(28024), 0),
                                DCurBuyAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28056), 0),
                                DCurSellAmt = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(28080), 0),
                            };
                            // Overwritten by every row, so after the call it reflects only the
                            // final row of the page.
                            positionStr = resRow.PositionStr;
                            // For one fixed stock code, a blank name is replaced with a fixed
                            // name. A non-empty name from the back end is kept as is.
                            if (resRow.StockCode == FieldNameTable.FieldNames.yqHGJ2SXdjj(28106) && string.IsNullOrEmpty(resRow.StockName))
                                resRow.StockName = FieldNameTable.FieldNames.yqHGJ2SXdjj(28122);
                            // IncomeBalance is resolved through a fallback chain. The preferred
                            // column is used when present. If it is absent, the column that also
                            // feeds AvIncomeBalance is used. If that is absent too, the value is
                            // 0.
                            if (unpacker.FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(13464)) == -1)
                                resRow.IncomeBalance = unpacker.FindColIndex(FieldNameTable.FieldNames.yqHGJ2SXdjj(26352)) == -1 ? 0 : unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(26352), 0);
                            else
                                resRow.IncomeBalance = unpacker.GetDouble(FieldNameTable.FieldNames.yqHGJ2SXdjj(13464), 0);
                            // The row is added only after its fix-ups above, so callers never see
                            // the unadjusted StockName or IncomeBalance.
                            res.Add(resRow);
                            // Moves to the next row, which eventually makes IsEOF true. Without
                            // this call the loop would keep reading the same row.
                            unpacker.Next();
                            // Counts rows in this page only. This count is what the outer loop
                            // checks against 1.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Setting the error makes reply.HasError true, which stops the outer loop
                        // after the current call returns.
                        reply.SetError(ex.Message);
                        // The exception message is also passed to DetectReloginRequired, so the
                        // re-login check sees the same text that goes into the reply.
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();

                // An empty PositionStr on the last row ends paging even if the page flag is still
                // '1'. For example, a 50-row page whose final row has PositionStr "" stops here.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            // Returns whatever has been accumulated. This is either all rows from every page
            // fetched, or a reply carrying the error from the call that failed.
            return reply;
        }
    }
}
