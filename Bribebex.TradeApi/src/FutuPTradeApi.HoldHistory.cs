/*
 * Runs three paged back-end queries (holdings, historical entrusts and historical deals) and
 * gathers every returned row into one Reply per call. For each page, a method builds a UfxFunction
 * with three handlers. Its packer handler writes the request fields plus a position cursor. Its
 * unpacker handler turns each row into a response object, appends it to reply.Result and moves the
 * cursor to that row's position string. Its exception handler records the error on the reply. The
 * do-while asks for another page while no error is set and the last page came back full, so the
 * next page's packer reads the cursor that the previous page's unpacker wrote.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TORREBEX.Communication;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.TradeApi
{
    public partial class FutuPTradeApi: IFutuApi, ITradeApi
    {
         /// <summary>
        /// 查询持仓
        /// </summary>
        public async Task<Reply<FutuQryHoldResponse>> QueryHold(FutuQryHoldRequest request)
        {
            // Rows from every page go into this single reply. If a later page fails, the rows from
            // earlier pages stay in it and are returned together with the error.
            Reply<FutuQryHoldResponse> reply = new Reply<FutuQryHoldResponse>();
            int requestNum = request.QueryRequestNum;

            // Paging cursor. It is empty for the first request and is then set by the unpacker to
            // the position string of the last row received. The packer and unpacker closures both
            // capture this local, which is how the cursor carries from one page to the next.
            string positionStr = "";
            do
            {
                // Reset for each page so the loop test sees only the row count of the page just
                // fetched, not the running total. Example: with QueryRequestNum 50, pages of 50,
                // 50 and 12 rows make three requests and collect 112 rows; the 12-row page is
                // below 50 and ends the loop. With QueryRequestNum 0 or less, Math.Max raises the
                // threshold to 1, so paging goes on until a page comes back empty.
                requestNum = 0;

                // A fresh UfxFunction is built and awaited for each page over the shared Transport
                // and SysNodeId. The while condition is evaluated after this await and reads the
                // row count and error state that the handlers left.
                await new UfxFunction(this.Transport, this.SysNodeId)
                {
                    FunctionNo = 362882,
                    PackerHandler = delegate(IT2Packer packer)
                    {
                        // Fields and values are paired by position: twelve declarations here and
                        // twelve AddValue calls below, in the same order. Adding, removing or
                        // moving one needs the matching change in the other. AssetProp is declared
                        // as CHAR in this query.
                        packer.AddField(SpecialFields.OpEntrustWay, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(SpecialFields.OpStation, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.ClientId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.FundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.Password, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.UserToken, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AssetProp, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(SpecialFields.QueryRequestNum, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.PositionStr, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AccountCode, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AssetNo, T2PackerFieldType.STRING, 16000000, 4);


                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Sent unchanged on every page. The loop treats a page with at least this
                        // many rows as full and requests the next one.
                        packer.AddValue(request.QueryRequestNum);
                        // Empty on the first page and the last row's position string afterwards.
                        // Only this value changes between requests.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate(IT2UnPacker unpacker)
                    {
                        // Reads rows until the unpacker reports end of data. An empty page adds
                        // nothing and leaves the cursor as it was. It also ends the paging loop,
                        // because requestNum stays 0.
                        while (!unpacker.IsEOF)
                        {
                            // Every row is appended to reply.Result, so the list covers all pages
                            // in the order the rows arrived.
                            List<FutuQryHoldResponse> list = reply.Result;
                            FutuQryHoldResponse response = new FutuQryHoldResponse();

                            // Each getter gets a default by type: 0, an empty string or '0'. Some
                            // properties come from differently named fields: InitDate from
                            // CurrDate, FutuCode from StockCode, CurrentAmount from CaptialBalance
                            // and EnableAmount from AvailableBanlance.
                            response.InitDate = unpacker.GetInt(UfxField.CurrDate, 0);
                            response.FundAccount = unpacker.GetStr(UfxField.FundAccount, "");
                            response.ClientName = unpacker.GetStr(UfxField.ClientName, "");
                            response.FuturesAccount = unpacker.GetStr(UfxField.FuturesAccount, "");
                            response.FutuCode = unpacker.GetStr(UfxField.StockCode, "");
                            response.MoneyType = unpacker.GetStr(UfxField.MoneyType, "");
                            response.HedgeType = unpacker.GetChar(UfxField.HedgeType, '0');
                            response.PositionStr = unpacker.GetStr(UfxField.PositionStr, "");
                            response.CurrentAmount = unpacker.GetInt(UfxField.CaptialBalance, 0);
                            response.CostPrice = unpacker.GetDouble(UfxField.CostPrice, 0);
                            response.MarketPrice = unpacker.GetDouble(UfxField.MarketPrice, 0);
                            response.MarketValue = unpacker.GetDouble(UfxField.MarketValue, 0);
                            response.FutuMargin = unpacker.GetDouble(UfxField.FutuMargin, 0);
                            response.AmountPerHand = unpacker.GetInt(UfxField.AmountPerHand, 0);
                            response.EnableAmount = unpacker.GetInt(UfxField.AvailableBanlance, 0);
                            response.FloatIncome = unpacker.GetDouble(UfxField.FloatIncome, 0);
                            response.KeepMargin = unpacker.GetDouble(UfxField.KeepMargin, 0);
                            response.ForcedropPrice = unpacker.GetDouble(UfxField.ForcedropPrice, 0);
                            response.PaidIncome = unpacker.GetDouble(UfxField.PaidIncome, 0);
                            response.ErrorMessage = unpacker.GetStr(UfxField.ErrorMessage, "");
                            response.FuturesDirection = unpacker.GetChar(UfxField.FuturesDirection, '0');
                            // The position string is stored both on the response and in the shared
                            // cursor. After the last row, the cursor holds that row's value and
                            // becomes the starting point of the next request.
                            positionStr = unpacker.GetStr(UfxField.PositionStr, "");

                            list.Add(response);

                            // Moves to the next row. Without this call IsEOF would not change and
                            // the same row would be read again.
                            unpacker.Next();

                            // Counts rows in this page only; the loop condition compares this
                            // count with the requested page size.
                            requestNum++;
                        }
                    },
                    ExceptionHandler = delegate(Exception ex)
                    {
                        // Only the exception message is kept. Setting the error also ends paging,
                        // because the loop checks HasError before asking for another page.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            } while (!reply.HasError && requestNum >= Math.Max(1, request.QueryRequestNum));

            // Holds the rows from all pages, with HasError set if any page failed.
            return reply;
        }

        /// <summary>
        /// 查询历史委托
        /// </summary>
        public async Task<Reply<FutuQryHisEntrustResponse>> QueryHisEntrust(FutuQryHisEntrustRequest request)
        {
            // Uses the same paging scheme as QueryHold: every page's rows gather in this reply,
            // and an error keeps the rows fetched before it.
            Reply<FutuQryHisEntrustResponse> reply = new Reply<FutuQryHisEntrustResponse>();
            int count = request.QueryRequestNum;
            // Cursor shared by the packer and unpacker closures. It starts empty and then follows
            // the last row of each page.
            string positionStr = "";
            do
            {
                // Cleared per page so that only a full page (count at least Math.Max(1,
                // QueryRequestNum)) leads to another request.
                count = 0;

                // Uses function number 362865. Unlike the holdings query, field lengths come from
                // SpecialFields constants, and the cursor field is declared with length 500.
                await new UfxFunction(this.Transport, this.SysNodeId)
                {
                    FunctionNo = 362865,
                    PackerHandler = delegate(IT2Packer packer)
                    {
                        // Fourteen declarations paired by position with the fourteen AddValue
                        // calls below. AssetProp, BeginDate and EndDate are declared as STRING in
                        // this query.
                        packer.AddField(SpecialFields.OpEntrustWay, T2PackerFieldType.CHAR, SpecialFields.OpEntrustWayLength);
                        packer.AddField(SpecialFields.OpStation, T2PackerFieldType.STRING, SpecialFields.OpStationLength);
                        packer.AddField(SpecialFields.BranchNo, T2PackerFieldType.INT, SpecialFields.BranchNoLength);
                        packer.AddField(SpecialFields.ClientId, T2PackerFieldType.STRING, SpecialFields.ClientIdLength);
                        packer.AddField(SpecialFields.FundAccount, T2PackerFieldType.STRING, SpecialFields.FundAccountLength);
                        packer.AddField(SpecialFields.Password, T2PackerFieldType.STRING, SpecialFields.PasswordLength);
                        packer.AddField(SpecialFields.UserToken, T2PackerFieldType.STRING, SpecialFields.UserTokenLength);
                        packer.AddField(SpecialFields.AssetProp, T2PackerFieldType.STRING, SpecialFields.AssetPropLength);
                        packer.AddField(SpecialFields.BeginDate, T2PackerFieldType.STRING, SpecialFields.BeginDateLength);
                        packer.AddField(SpecialFields.EndDate, T2PackerFieldType.STRING, SpecialFields.EndDateLength);
                        packer.AddField(SpecialFields.QueryRequestNum, T2PackerFieldType.INT, SpecialFields.QueryRequestNumLength);
                        packer.AddField(SpecialFields.PositionStr, T2PackerFieldType.STRING, 500);
                        packer.AddField(SpecialFields.AccountCode, T2PackerFieldType.STRING, SpecialFields.AccountCodeLength);
                        packer.AddField(SpecialFields.AssetNo, T2PackerFieldType.STRING, SpecialFields.AssetNoLength);



                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The date range is sent unchanged with every page; only the cursor
                        // advances between requests.
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate(IT2UnPacker unpacker)
                    {
                        // A page with no rows adds nothing, keeps the cursor and leaves count at
                        // 0, which ends the loop.
                        while (!unpacker.IsEOF)
                        {
                            List<FutuQryHisEntrustResponse> list = reply.Result;
                            FutuQryHisEntrustResponse response = new FutuQryHisEntrustResponse();

                            // InitDate is read from CurrDate and FutuCode from StockCode. Missing
                            // values fall back to the per-type defaults passed to each getter.
                            response.InitDate = unpacker.GetInt(UfxField.CurrDate, 0);
                            response.FundAccount = unpacker.GetStr(UfxField.FundAccount, "");
                            response.ClientName = unpacker.GetStr(UfxField.ClientName, "");
                            response.FuturesAccount = unpacker.GetStr(UfxField.FuturesAccount, "");
                            response.FutuCode = unpacker.GetStr(UfxField.StockCode, "");
                            response.MoneyType = unpacker.GetStr(UfxField.MoneyType, "");
                            response.ReportTime = unpacker.GetInt(UfxField.ReportTime, 0);
                            response.AmountPerHand = unpacker.GetInt(UfxField.AmountPerHand, 0);
                            response.ExchangeType = unpacker.GetStr(UfxField.ExchangeType, "");
                            response.EntrustNo = unpacker.GetStr(UfxField.EntrustNo, "");
                            response.HedgeType = unpacker.GetChar(UfxField.HedgeType, '0');
                            response.EntrustBS = unpacker.GetChar(UfxField.EntrustBs, '0');
                            response.FuturesDirection = unpacker.GetChar(UfxField.FuturesDirection, '0');
                            response.EntrustPrice = unpacker.GetDouble(UfxField.EntrustPrice, 0);
                            response.EntrustStatus = unpacker.GetChar(UfxField.EntrustStatus, '0');
                            response.BusinessAmount = unpacker.GetInt(UfxField.BusinessAmount, 0);
                            response.BusinessBalance = unpacker.GetDouble(UfxField.BusinessBalance, 0);
                            response.EntrustAmount = unpacker.GetInt(UfxField.EntrustAmount, 0);
                            response.WithdrawAmount = unpacker.GetInt(UfxField.WithdrawAmount, 0);
                            response.CurrEntrustMargin = unpacker.GetDouble(UfxField.CurrentEntrustMargin, 0);
                            response.EntrustType = unpacker.GetChar(UfxField.EntrustType, '0');
                            response.ConfirmId = unpacker.GetStr(UfxField.ConfirmId, "");
                            response.ForcedropReason = unpacker.GetChar(UfxField.ForcedropReason, '0');
                            response.BatchNo = unpacker.GetInt(UfxField.BatchNo, 0);
                            response.ErrorMessage = unpacker.GetStr(UfxField.ErrorMessage, "");
                            response.EntrustProp = unpacker.GetStr(UfxField.EntrustProp, "");
                            response.EntrustTime = unpacker.GetInt(UfxField.EntrustTime, 0);
                            response.PreBuyFrozenBalance = unpacker.GetDouble(UfxField.PreBuyFrozenBalance, 0);
                            response.PreSellBalance = unpacker.GetDouble(UfxField.PreSellBalance, 0);
                            response.AccountCode = unpacker.GetStr(UfxField.AccountCode, "");
                            // Last read of the row. After the final row of the page, this value is
                            // the cursor sent with the next request.
                            positionStr = unpacker.GetStr(UfxField.PositionStr, "");

                            list.Add(response);

                            // Advances to the next row; without this call the loop would never
                            // reach IsEOF.
                            unpacker.Next();

                            // Rows in this page. A page shorter than the requested size stops the
                            // paging.
                            count++;
                        }
                    },
                    ExceptionHandler = delegate(Exception ex)
                    {
                        // Recording the error stops further pages; rows already appended stay in
                        // the reply.
                        reply.SetError(ex.Message);
                    }
                }.Call();

            } while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum));

            // Returns all collected rows, plus the error state if any page failed.
            return reply;
        }

        /// <summary>
        /// 查询历史成交
        /// </summary>
        public async Task<Reply<FutuQryHisDealResponse>> QueryHisDeal(FutuQryHisDealRequest request)
        {
            // Same paging pattern: rows from all pages end up here in arrival order.
            Reply<FutuQryHisDealResponse> reply = new Reply<FutuQryHisDealResponse>();
            int count = request.QueryRequestNum;
            // Cursor shared by the closures. It is empty for the first request and then holds the
            // last row's position string.
            string positionStr = "";
            do
            {
                // Reset so the loop compares one page's row count, not the total, against
                // Math.Max(1, QueryRequestNum).
                count = 0;

                // Uses function number 362866, with the same request layout as the entrust history
                // query.
                await new UfxFunction(this.Transport, this.SysNodeId)
                {
                    FunctionNo = 362866,
                    PackerHandler = delegate(IT2Packer packer)
                    {
                        // Fourteen declarations paired by position with the values below. Here
                        // BeginDate and EndDate are declared as INT, while the entrust history
                        // query declares them as STRING.
                        packer.AddField(SpecialFields.OpEntrustWay, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(SpecialFields.OpStation, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.BranchNo, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.ClientId, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.FundAccount, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.Password, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.UserToken, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AssetProp, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(SpecialFields.BeginDate, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.EndDate, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.QueryRequestNum, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(SpecialFields.PositionStr, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AccountCode, T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(SpecialFields.AssetNo, T2PackerFieldType.STRING, 16000000, 4);



                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.BeginDate);
                        packer.AddValue(request.EndDate);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(positionStr);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = delegate(IT2UnPacker unpacker)
                    {
                        // Empty pages end paging, since count stays 0 and falls below the
                        // threshold of at least 1.
                        while (!unpacker.IsEOF)
                        {
                            List<FutuQryHisDealResponse> list = reply.Result;
                            FutuQryHisDealResponse response = new FutuQryHisDealResponse();

                            // Each deal row is mapped field by field. InitDate is read from
                            // CurrDate and FutuCode from StockCode, with type defaults for missing
                            // values.
                            response.InitDate = unpacker.GetInt(UfxField.CurrDate, 0);
                            response.SerialNo = unpacker.GetInt(UfxField.SerialNo, 0);
                            response.EntrustNo = unpacker.GetStr(UfxField.EntrustNo, "");
                            response.ExchangeType = unpacker.GetStr(UfxField.ExchangeType, "");
                            response.FuturesAccount = unpacker.GetStr(UfxField.FuturesAccount, "");
                            response.FutuCode = unpacker.GetStr(UfxField.StockCode, "");
                            response.MoneyType = unpacker.GetStr(UfxField.MoneyType, "");
                            response.FuturesDirection = unpacker.GetChar(UfxField.FuturesDirection, '0');
                            response.EntrustBS = unpacker.GetChar(UfxField.EntrustBs, '0');
                            response.BusinessPrice = unpacker.GetDouble(UfxField.BusinessPrice, 0);
                            response.AmountPerHand = unpacker.GetInt(UfxField.AmountPerHand, 0);
                            response.BusinessTime = unpacker.GetInt(UfxField.BusinessTime, 0);
                            response.BusinessAmount = unpacker.GetInt(UfxField.BusinessAmount, 0);
                            response.BusinessFare = unpacker.GetDouble(UfxField.BusinessFare, 0);
                            response.DropIncome = unpacker.GetDouble(UfxField.DropIncome, 0);
                            response.DropIncomeFloat = unpacker.GetDouble(UfxField.DropIncomeFloat, 0);
                            response.BusinessId = unpacker.GetStr(UfxField.BusinessId, "");
                            response.AccountCode = unpacker.GetStr(UfxField.AccountCode, "");
                            // The cursor moves to this row's position string, so the next request
                            // continues after the last deal of this page.
                            positionStr = unpacker.GetStr(UfxField.PositionStr, "");

                            list.Add(response);

                            // Advances the unpacker. IsEOF depends on this call, so skipping it
                            // would repeat the same row.
                            unpacker.Next();

                            // Page row count used by the while condition after the awaited call.
                            count++;
                        }
                    },
                    ExceptionHandler = delegate(Exception ex)
                    {
                        // The error message stops paging and is returned along with the rows
                        // gathered from earlier pages.
                        reply.SetError(ex.Message);
                    }
                }.Call();

            } while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum));

            // Returns the accumulated deals together with any error state.
            return reply;

        }
    }
}
