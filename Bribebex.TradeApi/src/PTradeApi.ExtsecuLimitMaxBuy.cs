/*
 * Three PTradeApi methods each send UFX requests on SysNodeId, identified by a function number. In
 * each request, a packer callback declares fields after HeaderPacker, runs RequestPacker, then
 * adds one value per field. An unpacker callback copies the returned fields into a Reply, and an
 * exception callback puts the exception message on that reply. QueryExtsecuLimitStock pages
 * through rows by sending the last row's position string back with the next request. SecuCodeEnter
 * and QuerySecuMaxBuy each read one record into reply.Response, and QuerySecuMaxBuy may first call
 * ExtstkInfoQryAsync to find a stock account when the request has none.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 证券模块接口PTrade
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 查询可用限价股信息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<ExtsecuLimitStockQryResponse>> QueryExtsecuLimitStock(ExtsecuLimitStockQryRequest request)
        {
            // The reply is created once and shared by every page. Rows from all pages are appended
            // to reply.Result, and an exception in any round stops further paging while keeping
            // the rows already gathered.
            var reply = new Reply<ExtsecuLimitStockQryResponse>();
            // Paging cursor: empty for the first request, then set to the PositionStr of the last
            // row read, and sent as the c3536 value so the next call can continue after it.
            string positionStr = "";
            // Starts as '1' so the first request is always attempted; afterwards it holds the
            // c17582 value of the last row unpacked.
            char pageFlag = '1';
            // Seeded with the requested page size so the loop runs at least once when
            // QueryRequestNum is 1 or more; a value of 0 or below skips every call and returns an
            // empty reply with no error.
            int count = request.QueryRequestNum;
            // Paging continues only while the last row's flag is '1', the previous page returned
            // at least one row and no error has been recorded. Example: with QueryRequestNum 50,
            // page one returns 50 rows ending with PositionStr "P50" and flag '1', so a second
            // call is sent with "P50"; if that call returns no rows, count stays 0 and the loop
            // ends.
            while (pageFlag == '1' && count >= 1 && !reply.HasError)
            {
                // Reset before each call so it counts only this page's rows; a short page with at
                // least one row does not end the loop by itself.
                count = 0;
                // A new UfxFunction is built and awaited for each page, and its callbacks capture
                // positionStr, pageFlag, count and reply from this method.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362989,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // Fourteen fields are declared and fourteen values follow; keeping the two
                        // sequences the same length and order lines each value up with its field.
                        packer.AddField(_F.c1690, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(_F.c5508, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(_F.c5540, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c3628, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c142, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c2732, T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(_F.c1032, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c94, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c3536, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c6116, T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(_F.c8686, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c8712, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c8418, T2PackerFieldType.STR, 16000000, 4);
                        packer.AddField(_F.c8440, T2PackerFieldType.STR, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Sends the cursor from the previous page, empty on the first round, under
                        // the same c3536 field that the unpacker reads back as PositionStr.
                        packer.AddValue(positionStr);
                        // The original page size is sent on every round, not the number of rows
                        // still to fetch.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // Rows are appended to reply.Result, so rows from earlier pages stay in
                        // the list.
                        var result = reply.Result;
                        while (!unpacker.IsEOF)
                        {
                            // Read and overwritten for every row, so only the last row's flag
                            // decides whether another page is requested.
                            pageFlag = unpacker.GetChar(_F.c17582, '1');
                            var item = new ExtsecuLimitStockQryResponse()
                            {
                                ExchangeType = unpacker.GetStr(_F.c1002),
                                StockAccount = unpacker.GetStr(_F.c4210),
                                StockCode = unpacker.GetStr(_F.c1712),
                                StockName = unpacker.GetStr(_F.c1736),
                                PositionStr = unpacker.GetStr(_F.c3536),
                                CurrentAmount = unpacker.GetInt(_F.c7028),
                                FrozenAmount = unpacker.GetInt(_F.c18882),
                                LimitSecuMarketValue = unpacker.GetDecimal(_F.c34716),
                                OcpusedAmount = unpacker.GetInt(_F.c34766),
                                SeatNo = unpacker.GetStr(_F.c8738),
                                SecuStockType = unpacker.GetStr(_F.c34798),
                                ShdcAuthorityType = unpacker.GetStr(_F.c34832),
                                ShdcCirculateType = unpacker.GetStr(_F.c34874),
                                ShdcStockType = unpacker.GetStr(_F.c34916),
                                StockProperty = unpacker.GetStr(_F.c33912),
                            };
                            // After the last row this holds that row's position, which becomes the
                            // cursor for the next page.
                            positionStr = item.PositionStr;
                            result.Add(item);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // The message goes into the shared reply, whose HasError the loop
                        // condition checks before requesting another page.
                        reply.SetError(ex.Message);
                    }
                }.Call();
                // An empty cursor ends paging even when pageFlag is '1'. This covers a first page
                // with no rows, where positionStr keeps its initial empty value, and a last row
                // whose PositionStr is empty.
                if (string.IsNullOrEmpty(positionStr))
                {
                    break;
                }
            }
            return reply;
        }
        /// <summary>
        /// 1.1.1.15代码输入确认接口
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<InputConfirmResponse>> SecuCodeEnter(SecuCodeEnterRequest request)
        {
            // Unlike the paged query, a single UFX call fills reply.Response directly.
            var reply = new Reply<InputConfirmResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362823,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    // Twenty-two fields are declared and twenty-two values follow. c1176 appears
                    // at two positions and EntrustType is supplied for both, which keeps the two
                    // counts equal.
                    packer.AddField(_F.c5508, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(_F.c5540, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1690, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(_F.c3628, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1032, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c94, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c142, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1002, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c4210, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1712, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1328, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c394, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(_F.c1176, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(_F.c2732, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(_F.c8686, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c8712, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c8418, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c8440, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c4346, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(_F.c612, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c4240, T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField(_F.c1176, T2PackerFieldType.CHAR, 16000000, 4);
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockAccount);
                    packer.AddValue(request.StockCode);
                    // The value for the c1328 field is the _F.c1784 member itself, not a property
                    // of the request.
                    packer.AddValue(_F.c1784);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustType);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.CashGroupProp);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.EntrustType);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Only the current record is read, with no loop or Next call, so one response
                    // row is copied into reply.Response.
                    var result = reply.Response;
                    result.StockCode = unpacker.GetStr(_F.c1712);
                    result.StockName = unpacker.GetStr(_F.c1736);
                    result.ExchangeType = unpacker.GetStr(_F.c1002);
                    result.StockType = unpacker.GetStr(_F.c1760);
                    result.MoneyType = unpacker.GetStr(_F.c3650);
                    result.UpPrice = unpacker.GetDouble(_F.c24486);
                    result.DownPrice = unpacker.GetDouble(_F.c24506);
                    result.LastPrice = unpacker.GetDouble(_F.c13388);
                    result.CostPrice = unpacker.GetDouble(_F.c13336);
                    result.EnableBalance = unpacker.GetDouble(_F.c5818);
                    result.EnableAmount = unpacker.GetInt(_F.c6768);
                    result.TransmitAmount = unpacker.GetInt(_F.c24584);
                    // The server's error number and text are stored on the response object rather
                    // than passed to SetError. Callers should therefore read ErrorNo and ErrorInfo
                    // from the response as well as checking the reply.
                    result.ErrorNo = unpacker.GetInt(_F.c838);
                    result.ErrorInfo = unpacker.GetStr(_F.c858);
                    result.EligRiskFlag = unpacker.GetChar(_F.c24618, '1');
                    result.EligInvestkindFlag = unpacker.GetChar(_F.c24650, '1');
                    result.EligTermFlag = unpacker.GetChar(_F.c24694, '1');
                    result.EnableFlag = unpacker.GetChar(_F.c14062, '1');
                    result.NeedVideoFlag = unpacker.GetChar(_F.c24726, '0');
                    result.BusiRiskLevel = unpacker.GetChar(_F.c24760, '0');
                    result.ConstractctrlStr = unpacker.GetStr(_F.c24918);
                    result.ConstractFlag = unpacker.GetChar(_F.c24956, '0');
                    result.DelistFlag = unpacker.GetChar(_F.c24828, '0');
                    result.DelistDate = unpacker.GetInt(_F.c24854);
                    result.StkcodeCtrlStr = unpacker.GetStr(_F.c24794);
                    result.SubStockType = unpacker.GetStr(_F.c25070);
                    result.PtradePromptType = unpacker.GetInt(_F.c25102);
                    result.RiskSignFlag = unpacker.GetChar(_F.c25142, '0');
                    result.FundSignFlag = unpacker.GetChar(_F.c25174, '0');
                    result.FundSignBusiness = unpacker.GetStr(_F.c25206);
                },
                ExceptionHandler = (ex) =>
                {
                    // An exception from the call becomes a reply error, and the method still
                    // returns the same reply object.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }
        /// <summary>
        /// 最大可买
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EnableBuyQryResponse>> QuerySecuMaxBuy(SecuMaxBuyQryRequest request)
        {
            // If no stock account is found, no call is made and this reply is returned without a
            // filled response or an error set in this method.
            var reply = new Reply<EnableBuyQryResponse>();
            // Local copy that the lookup below may replace; this value, not request.StockAccount,
            // is what gets sent.
            var stockAccount = request.StockAccount;
            // The account lookup runs only when the request has no stock account and
            // NeedAutoQueryStktInfo is '1'. With any other flag value, an empty account stays
            // empty and the max-buy call is skipped.
            if (string.IsNullOrEmpty(stockAccount) && request.NeedAutoQueryStktInfo == '1')
            {
                // Uses the request's account, credential and client fields to list stock-account
                // information for the same exchange type and stock code.
                var ExtstkInfoQryReply = await ExtstkInfoQryAsync(new ExtstkInfoQryRequest()
                {
                    AccountCode = request.AccountCode,
                    OpEntrustWay = request.OpEntrustWay,
                    FundAccount = request.FundAccount,
                    Password = request.Password,
                    ExchangeType = request.ExchangeType,
                    StockCode = request.StockCode,
                    BranchNo = request.BranchNo,
                    ClientId = request.ClientId,
                    AssetProp = request.AssetProp,
                    ClientIP = request.ClientIP,
                    ClientMAC = request.ClientMAC,
                    CashGroupProp = request.CashGroupProp,
                });
                // A failed lookup is not copied into this reply; stockAccount simply stays empty.
                if (!ExtstkInfoQryReply.HasError)
                {
                    var ExtstkInfoQryResponseList = ExtstkInfoQryReply.Result;
                    // Each item that is not skipped overwrites stockAccount, so the last
                    // qualifying item wins. Example: accounts A then B, neither skipped, gives B;
                    // an empty list leaves stockAccount empty.
                    foreach (var item in ExtstkInfoQryResponseList)
                    {
                        // An item is skipped only when its account equals request.StockAccount,
                        // which in this branch is null or empty, and its CannotEntrustFlag is '1'.
                        if (item.StockAccount == request.StockAccount && item.CannotEntrustFlag == '1')
                        {
                            continue;
                        }
                        stockAccount = item.StockAccount;
                    }
                }
            }
            // The max-buy call needs an account; without one the method returns the reply
            // untouched.
            if (!string.IsNullOrEmpty(stockAccount))
            {
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362903,
                    PackerHandler = (packer) =>
                    {
                        HeaderPacker(packer);
                        // Twenty-five fields are declared, several by literal name, and
                        // twenty-five values follow in the same order. The price field c1388 uses
                        // 1600 and 2 where every other field uses 16000000 and 4.
                        packer.AddField(_F.c1690, T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField(_F.c5508, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField(_F.c5540, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c3628, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c1032, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c94, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c142, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c5818, T2PackerFieldType.Double, 16000000, 4);
                        packer.AddField(_F.c1343, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c1002, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c4210, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c1712, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c1328, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c1388, T2PackerFieldType.Double, 1600, 2);
                        packer.AddField(_F.c394, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("trd_qua_ui", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c2732, T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("ext1", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("bail_amount", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("fund_order_id", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("etf_trans_fundamt", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("sh_bond_orderqty", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c8418, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField(_F.c8440, T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("net_delta_open_qty", T2PackerFieldType.String, 16000000, 4);
                        RequestPacker(packer, request);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.EnableBalance);
                        packer.AddValue(request.TradeAmount);
                        packer.AddValue(request.ExchangeType);
                        // Sends the resolved account, which may come from the lookup rather than
                        // from the request.
                        packer.AddValue(stockAccount);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.EntrustProp);
                        packer.AddValue(request.EntrustPrice);
                        packer.AddValue(request.EntrustBs);
                        packer.AddValue(request.TrdQuaUi);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.Ext1);
                        packer.AddValue(request.BailAmount);
                        packer.AddValue(request.FundOrderId);
                        packer.AddValue(request.EtfTransFundamt);
                        packer.AddValue(request.ShBondOrderqty);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.NetDeltaOpenQty);
                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // One record is read into reply.Response; ErrorNo and ErrorInfo are stored
                        // on the response object rather than going through SetError.
                        var result = reply.Response;
                        result.ExchangeType = unpacker.GetStr(_F.c1002);
                        result.ExhangeName = unpacker.GetStr(_F.c37790);
                        result.StockAccount = unpacker.GetStr(_F.c4210);
                        result.StockCode = unpacker.GetStr(_F.c1712);
                        result.StockName = unpacker.GetStr(_F.c1736);
                        result.StockType = unpacker.GetStr(_F.c1760);
                        result.EntrustPrice = unpacker.GetDouble(_F.c1388);
                        result.TradeAmount = unpacker.GetInt(_F.c1343);
                        result.EnableBalance = unpacker.GetDouble(_F.c5818);
                        result.FundBalance = unpacker.GetDouble(_F.c1404);
                        result.EnableAmount = unpacker.GetInt(_F.c6768);
                        result.PosiPrice = unpacker.GetDouble(_F.c24582);
                        result.SecuMarketvalue = unpacker.GetDouble(_F.c36106);
                        result.SellStandingFlg = unpacker.GetChar(_F.c37444);
                        result.StockOwner = unpacker.GetStr(_F.c34416);
                        result.FreezeAssetType = unpacker.GetInt(_F.c37488);
                        result.TradeStandingFlag = unpacker.GetChar(_F.c37510);
                        result.StockError = unpacker.GetInt(_F.c37530);
                        result.GtInFlag = unpacker.GetChar(_F.c37004);
                        result.ErrorNo = unpacker.GetInt(_F.c838);
                        result.ErrorInfo = unpacker.GetStr(_F.c858);
                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Exceptions from the max-buy call are recorded on the reply; errors from
                        // the earlier account lookup are not.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            return reply;
        }
    }
}
