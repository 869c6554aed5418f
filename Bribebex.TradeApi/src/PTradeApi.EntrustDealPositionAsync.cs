/*
 * Runs three paged queries over the UFX gateway and collects the returned rows into a Reply:
 * orders (function 362800), fills (362801) and holdings (362802). Each method builds a UfxFunction
 * with three callbacks. PackerHandler writes the request fields, UnPackerHandler turns returned
 * rows into response objects, and ExceptionHandler records failures on the reply. The callbacks
 * share the locals pageFlag, count and positionStr with the enclosing while loop: the packer sends
 * the current positionStr, the unpacker overwrites all three from the rows, and the loop reads
 * them after the awaited Call to decide whether to ask for another page. A pending relogin makes
 * each method return at once without building a request.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 恒生UF2交易接口
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /**************** 查询接口 ****************/

        #region EntrustQryAsync

        /// <summary>
        /// 委托查询 
        /// </summary>
        public async Task<Reply<EntrustQryResponse>> EntrustQryAsync(EntrustQryRequest request)
        {
            // Starts at '1' so the first pass enters the loop. After that it holds the
            // continuation flag of the last row read, and any other value stops paging.
            var pageFlag = '1';
            var reply = new Reply<EntrustQryResponse>();
            // When a relogin is pending, ReplyWithError fills the reply and it is returned with no
            // rows and no request built.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The caller's request object is modified in place: LocateEntrustNo is replaced by
            // whatever GetFirstSegment returns, and that value is later sent in the OrderId slot.
            request.LocateEntrustNo = GetFirstSegment(request.LocateEntrustNo);
            // Seeds the loop counter with the page size. If QueryRequestNum is below 1 the loop
            // never runs and an empty reply comes back.
            var count = request.QueryRequestNum;

            string positionStr = "";
            // True when a stock code or locate number narrows the query. In that case the method
            // stops after the first request, even if the last row's flag asks for more.
            bool loop = !string.IsNullOrEmpty(request.StockCode) || !string.IsNullOrEmpty(request.LocateEntrustNo);
            // Another page is requested only while the previous page returned at least one row, no
            // error was recorded and the last row's flag was '1'. The break after Call adds the
            // cursor and narrowing checks.
            while (count >= 1 && reply.HasError == false && pageFlag == '1')
            {
                // Reset so that, after Call, count holds the number of rows the unpacker read in
                // this pass, filtered or not.
                count = 0;
                // The handlers below write into pageFlag, count, positionStr and reply, so the
                // awaited Call must complete before the loop condition reads them again.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362800,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxConst.Header.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.StockCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.PositionStrEn, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.RetHeader.EntrustTypeEn, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.RetHeader.EntrustBS, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AccountCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ExchangeTypeEn, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.StockAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.EntrustDate, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.OrderId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.OrigOrderId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetNo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.EntrustReference, T2PackerFieldType.String, 16000000, 4);


                        // RequestPacker is given the whole request between the field list and the
                        // values.
                        RequestPacker(packer, request);

                        // Values follow the order of the AddField list above. A field inserted or
                        // moved there needs its value at the same place here, or every later value
                        // shifts by one.
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.StockCode);
                        // The paging cursor: empty on the first request, then the PositionStr of
                        // the last row of the previous page.
                        packer.AddValue(positionStr);
                        // The same page size is asked for on every pass; it is not reduced by rows
                        // already received.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.EntrustType);
                        packer.AddValue(request.EntrustBS);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.StockAccount);
                        packer.AddValue(request.EntrustDate);
                        // Fills the OrderId slot with the locate number as shortened at the start
                        // of the method.
                        packer.AddValue(request.LocateEntrustNo);
                        packer.AddValue(request.OrigOrderId);
                        packer.AddValue(request.AssetNo);
                        // Empty value for EntrustReference, the last field declared above.
                        packer.AddValue("");
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Reads every row of this page. The filter further down only decides which
                        // rows are kept, not how many are read.
                        while (!unpacker.IsEOF)
                        {
                            // Overwritten on each row, so only the last row's flag counts for the
                            // next loop test. An absent flag reads as '1', which keeps paging on.
                            pageFlag = unpacker.GetChar(UfxConst.RetHeader.Flag, '1'); //续传标记
                            // InitDate and Date both come from the EntrustDate field. SerialNo is
                            // the integer reading of the EntrustNo field, whose text form goes to
                            // EntrustNo. SecuAccount and StockAccount read the same field with
                            // different defaults, and FundAccount, StockAccount and ExchangeType
                            // fall back to the request's values when absent. EntrustReference
                            // drops trailing NUL characters only, not spaces.
                            var entrust = new EntrustQryResponse
                            {
                                InitDate = unpacker.GetInt(UfxConst.RetHeader.EntrustDate, 0),
                                SerialNo = unpacker.GetInt(UfxConst.RetHeader.EntrustNo, 0),
                                Date = unpacker.GetInt(UfxConst.RetHeader.EntrustDate, 0),
                                SecuAccount = unpacker.GetStr(UfxConst.RetHeader.StockAccount, ""),
                                FundAccount = unpacker.GetStr(UfxConst.RetHeader.FundAccount, request.FundAccount),
                                StockAccount = unpacker.GetStr(UfxConst.RetHeader.StockAccount, request.StockAccount),
                                StockCode = unpacker.GetStr(UfxConst.RetHeader.StockCode, ""),
                                EntrustBS = unpacker.GetChar(UfxConst.RetHeader.EntrustBS, '0'),
                                EntrustPrice = unpacker.GetDouble(UfxConst.RetHeader.EntrustPrice, 0),
                                EntrustAmount = unpacker.GetInt(UfxConst.RetHeader.EntrustAmount, 0),
                                EntrustTime = unpacker.GetInt(UfxConst.RetHeader.EntrustTime, 0),
                                ExchangeType = unpacker.GetStr(UfxConst.RetHeader.ExchangeType, request.ExchangeType),
                                RealType = unpacker.GetChar(UfxConst.RetHeader.RealType, '0'),
                                RealStatus = unpacker.GetChar(UfxConst.RetHeader.RealStatus, '0'),
                                BusinessTimes = unpacker.GetInt(UfxConst.RetHeader.BusinessTimes, 0),
                                EntrustNo = unpacker.GetStr(UfxConst.RetHeader.EntrustNo, ""),
                                BusinessBalance = unpacker.GetDouble(UfxConst.RetHeader.BusinessBalance, 0),
                                StockName = unpacker.GetStr(UfxConst.RetHeader.StockName, ""),
                                ReportNo = unpacker.GetInt(UfxConst.RetHeader.ReportNo, 0),
                                EntrustProp = unpacker.GetStr(UfxConst.RetHeader.EntrustProp, ""),
                                BusinessNo = unpacker.GetInt(UfxConst.RetHeader.BusinessNo, 0),
                                FrontOrderId = unpacker.GetStr(UfxConst.RetHeader.OrderId,""),
                                OrigOrderId = unpacker.GetStr(UfxConst.RetHeader.OrigOrderId,""),
                                SerialNoGp = unpacker.GetStr(UfxConst.RetHeader.ConEntrustNo,""),
                                PositionStr = unpacker.GetStr(UfxConst.RetHeader.PositionStrEn, ""),
                                EntrustType = unpacker.GetChar(UfxConst.RetHeader.EntrustTypeEn, '0'),
                                AccountCode = unpacker.GetStr(UfxConst.Header.AccountCode, ""),
                                AssetNo = unpacker.GetStr(UfxConst.Header.AssetNo,""),
                                EntrustReference = unpacker.GetStr(UfxConst.Header.EntrustReference,"").TrimEnd('\u0000')
                            };
                            // EntrustNo is rewritten from its raw text and the row's ExchangeType,
                            // so this has to run after the initializer has read both.
                            entrust.EntrustNo = FormatMessage(entrust.EntrustNo,entrust.ExchangeType);
                            // Taken from every row, including rows the filter drops, so a page of
                            // skipped rows still moves the cursor forward.
                            positionStr = entrust.PositionStr;
                            // A row is kept only when neither RealType nor RealStatus is '2'.
                            if (entrust.RealType != '2' && entrust.RealStatus != '2')
                                reply.Result.Add(entrust);

                            unpacker.Next();
                            // Counts all rows read, kept or not, so a page made only of filtered
                            // rows still lets the loop continue.
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Errors are recorded on the reply rather than thrown, so callers must
                        // inspect the reply. The message also goes to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // Stops after this page when the last row had no cursor or when the query was
                // narrowed. For example, with StockCode set, one request is made however many rows
                // match.
                if (string.IsNullOrEmpty(positionStr) || loop)
                    break;
            }

            // reply.Result holds the kept rows of every page fetched, in the order the gateway
            // returned them.
            return reply;

        }
        #endregion

        #region DealQryAsync
        /// <summary>
        /// 成交查询
        /// </summary>
        public async Task<Reply<DealQryResponse>> DealQryAsync(DealQryRequest request)
        {
            // Same paging scheme as the order query: '1' lets the first pass in, then the last
            // row's flag decides.
            var pageFlag = '1';
            var reply = new Reply<DealQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // A QueryRequestNum below 1 skips the request entirely and returns an empty reply.
            var count = request.QueryRequestNum;

            string positionStr = "";
            // There is no narrowing guard here. Pages are fetched until a page is empty, an error
            // is recorded, the last flag isn't '1' or the cursor comes back empty.
            while (count >= 1 && reply.HasError == false && pageFlag == '1')
            {
                count = 0;
                // The field list carries no stock code or locate number, so each call pages
                // through every fill the gateway returns.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362801,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxConst.Header.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.PositionStrEn, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AccountCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetNo, T2PackerFieldType.String, 16000000, 4);

                        RequestPacker(packer, request);

                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Cursor slot: empty on the first pass, then the last PositionStr of the
                        // previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag wins, and an absent flag reads as '1'.
                            pageFlag = unpacker.GetChar(UfxConst.RetHeader.Flag, '1'); //续传标记
                            // InitDate and Date both read EntrustDate, and ClientName comes from
                            // this object rather than from the row. ExchangeType and StockAccount
                            // default to empty instead of to the request. EntrustReference is
                            // trimmed of trailing whitespace, not NUL characters.
                            var deal = new DealQryResponse
                            {
                                InitDate = unpacker.GetInt(UfxConst.RetHeader.EntrustDate, 0),
                                SerialNo = unpacker.GetInt(UfxConst.RetHeader.SerialNo, 0),
                                Date = unpacker.GetInt(UfxConst.RetHeader.EntrustDate, 0),
                                ExchangeType = unpacker.GetStr(UfxConst.RetHeader.ExchangeType, ""),
                                FundAccount = unpacker.GetStr(UfxConst.RetHeader.FundAccount, request.FundAccount),
                                StockAccount = unpacker.GetStr(UfxConst.RetHeader.StockAccount, ""),
                                StockCode = unpacker.GetStr(UfxConst.RetHeader.StockCode, ""),
                                EntrustBS = unpacker.GetChar(UfxConst.RetHeader.EntrustBS, '0'),
                                BusinessPrice = unpacker.GetDouble(UfxConst.RetHeader.BusinessPrice, 0),
                                BusinessAmount = unpacker.GetInt(UfxConst.RetHeader.BusinessAmount, 0),
                                BusinessTime = unpacker.GetInt(UfxConst.RetHeader.BusinessTime, 0),
                                RealType = unpacker.GetChar(UfxConst.RetHeader.RealType, '0'),
                                RealStatus = unpacker.GetChar(UfxConst.RetHeader.RealStatus, '0'),
                                BusinessTimes = unpacker.GetInt(UfxConst.RetHeader.BusinessTimes, 0),
                                EntrustNo = unpacker.GetStr(UfxConst.RetHeader.EntrustNo, ""),
                                BusinessBalance = unpacker.GetDouble(UfxConst.RetHeader.BusinessBalance, 0),
                                StockName = unpacker.GetStr(UfxConst.RetHeader.StockName, ""),
                                ReportNo = unpacker.GetInt(UfxConst.RetHeader.ReportNo, 0),
                                EntrustProp = unpacker.GetStr(UfxConst.RetHeader.EntrustProp, ""),
                                BusinessNo = unpacker.GetInt(UfxConst.RetHeader.BusinessNo, 0),
                                OrderId = unpacker.GetStr(UfxConst.RetHeader.OrderId,""),
                                OrigOrderId = unpacker.GetStr(UfxConst.RetHeader.OrigOrderId,""),
                                BusinessId = unpacker.GetStr(UfxConst.RetHeader.BusinessId, ""),
                                PositionStr = unpacker.GetStr(UfxConst.RetHeader.PositionStrEn, ""),
                                EntrustType = unpacker.GetChar(UfxConst.RetHeader.EntrustTypeEn, '0'),
                                ClientName = ClientName,
                                AccountCode = unpacker.GetStr(UfxConst.Header.AccountCode, ""),
                                AssetNo = unpacker.GetStr(UfxConst.Header.AssetNo,""),
                                EntrustReference = unpacker.GetStr(UfxConst.Header.EntrustReference,"").TrimEnd()
                            };
                            // Runs after the initializer, since it needs the row's ExchangeType.
                            deal.EntrustNo = FormatMessage(deal.EntrustNo, deal.ExchangeType);
                            // Updated for every row, filtered or not, so the next request always
                            // starts past the whole page.
                            positionStr = deal.PositionStr;
                            // Same '2' filter as the order query. Only kept rows get a missing
                            // BusinessBalance filled in.
                            if (deal.RealType != '2' && deal.RealStatus != '2')
                            {
                                //转股似乎没有成交金额
                                if (deal.BusinessBalance == 0.0)
                                {
                                    // A zero balance is derived from the amount. EntrustProp "j"
                                    // uses a fixed 100 per unit; every other value uses the trade
                                    // price.
                                    if (deal.EntrustProp == "j") //债券
                                    {
                                        // Example: BusinessAmount 30 gives 3000, whatever
                                        // BusinessPrice is. The product is computed in int
                                        // arithmetic before being stored as a double.
                                        deal.BusinessBalance = deal.BusinessAmount * 100;
                                    }
                                    else
                                    {
                                        // Example: 200 at 12.5 gives 2500.0. If the price is also
                                        // 0, the balance stays 0.
                                        deal.BusinessBalance = deal.BusinessAmount * deal.BusinessPrice;
                                    }
                                }
                                // Rows that arrived with a nonzero balance are added unchanged.
                                reply.Result.Add(deal);
                            }
                            

                            // Advances to the next row; count below includes filtered rows, so
                            // paging goes on even when a whole page was filtered out.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Errors are recorded on the reply rather than thrown, and the message
                        // also goes to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // An empty cursor from the last row ends paging, even if its flag was '1'.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }

            // reply.Result holds the kept, balance-filled fills of every page fetched.
            return reply;
        }
        #endregion


        #region PositionQryAsync

        /// <summary>
        /// 持仓查询
        /// </summary>
        public async Task<Reply<PositionQryResponse>> PositionQryAsync(PositionQryRequest request)
        {
            // Same paging scheme: starts at '1', then holds the last row's flag.
            var pageFlag = '1';
            var reply = new Reply<PositionQryResponse>();
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // With QueryRequestNum below 1, no request is made and the reply is empty.
            var count = request.QueryRequestNum;

            string positionStr = "";
            // This loop has no break after Call. It ends only when a page has no rows, an error is
            // recorded or the last row's flag isn't '1'; an empty cursor alone does not stop it.
            while (count >= 1 && reply.HasError == false && pageFlag == '1')
            {
                count = 0;
                // Holdings query. Here UserToken comes after Password in the field list, and the
                // values below follow that same order.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362802,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        packer.AddField(UfxConst.Header.OpEntrustWay, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.OpStation, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.BranchNo, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientId, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.FundAccount, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.Password, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.UserToken, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetProp, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(UfxConst.Header.StockCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.PositionStrEn, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.RequestNum, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientGuid, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientInfo, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientIP, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.ClientMAC, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AccountCode, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(UfxConst.Header.AssetNo, T2PackerFieldType.String, 16000000, 4);

                        // RequestPacker is given the request before the values are written, as in
                        // the other two queries.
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
                        // Cursor slot: empty on the first pass, then the last PositionStr of the
                        // previous page. StockCode is sent just before it.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // The last row's flag decides whether another page is asked for, and
                            // an absent flag reads as '1'.
                            pageFlag = unpacker.GetChar(UfxConst.RetHeader.Flag, '1'); //续传标记
                            // FundAccount, StockAccount and ExchangeType fall back to the
                            // request's values, and StockType defaults to the text "0". Holdings
                            // get no FormatMessage step.
                            var position = new PositionQryResponse
                            {
                                FundAccount = unpacker.GetStr(UfxConst.RetHeader.FundAccount, request.FundAccount),

                                StockAccount = unpacker.GetStr(UfxConst.RetHeader.StockAccount, request.StockAccount),
                                StockCode = unpacker.GetStr(UfxConst.RetHeader.StockCode, ""),
                                CurrentAmount = unpacker.GetInt(UfxConst.RetHeader.CurrentAmount, 0),
                                EnableAmount = unpacker.GetInt(UfxConst.RetHeader.EnableAmount, 0),
                                StockType = unpacker.GetStr(UfxConst.RetHeader.StockType, "0"),
                                StockName = unpacker.GetStr(UfxConst.RetHeader.StockName, ""),
                                RealType = unpacker.GetChar(UfxConst.RetHeader.RealType, '0'),
                                RealStatus = unpacker.GetChar(UfxConst.RetHeader.RealStatus, '0'),
                                FreezeAmount = unpacker.GetInt(UfxConst.RetHeader.FreezeAmount, 0),
                                CostPrice = unpacker.GetDouble(UfxConst.RetHeader.CostPrice, 0),
                                ExchangeType = unpacker.GetStr(UfxConst.RetHeader.ExchangeType, request.ExchangeType),
                                PositionStr = unpacker.GetStr(UfxConst.RetHeader.PositionStrEn, ""),
                                MarketValue = unpacker.GetDouble(UfxConst.RetHeader.MarketValue, 0),
                                AccountCode = unpacker.GetStr(UfxConst.Header.AccountCode,""),
                                AssetNo = unpacker.GetStr(UfxConst.Header.AssetNo,"")
                            };

                            // Set from every row, kept or not, so the cursor moves past filtered
                            // rows too.
                            positionStr = position.PositionStr;
                            // All three checks must pass. RealType must differ from
                            // REAL_TYPE_TRADE_SUCCESS, and RealStatus from both
                            // REAL_TYPE_WAIT_DONE and REAL_TYPE_SENDING.
                            if (position.RealType != Consts.REAL_TYPE_TRADE_SUCCESS &&
                                position.RealStatus != Consts.REAL_TYPE_WAIT_DONE &&
                                position.RealStatus != Consts.REAL_TYPE_SENDING) //过滤未成交委托
                                reply.Result.Add(position);
                            // Advances to the next row; count below includes filtered rows, so a
                            // page of only filtered rows still leads to another request.
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Errors are recorded on the reply rather than thrown, and the message
                        // also goes to DetectReloginRequired.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
            }

            // reply.Result holds the kept holdings of every page fetched.
            return reply;
        }

        #endregion
    }
}
