/*
 * Sends stock orders, order cancellations and same-day order queries through awaited UfxFunction
 * calls. Each call builds its request in PackerHandler and reads the answer in UnPackerHandler.
 * The request is built in a fixed order: the shared header from HeaderPacker, the field
 * declarations, RequestPacker with the request, and then the values in the same positions as the
 * declared fields. Risk-check failures and exceptions are written into a Reply object instead of
 * being thrown, and that Reply is returned once the call completes. An accepted order is also
 * handed to UfxCallback.HandleEntrustReply as an EntrustQryResponse record. The query repeats its
 * call page by page, carrying a position string from one page to the next.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// 股票委托
        /// </summary>
        public async Task<Reply<EntrustResponse>> HKEntrust(EntrustRequest request)
        {
            // The handlers below are lambdas that capture this reply and write the response or the
            // error into it, so the same object is returned whether the call succeeds or fails.
            var reply = new Reply<EntrustResponse>();

            // The stock account is resolved from the exchange type before the packer is built, and
            // this value is sent in place of anything the request carries.
            string stockAccount = GetStockAccount(request.ExchangeType);

            // The object initializer sets the function number and all three handlers before Call
            // is invoked and awaited.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362211,
                PackerHandler = (packer) =>
                {
                    // The shared header is packed first, ahead of every field declaration.
                    HeaderPacker(packer);

                    // AddValue below takes no field name, so each value pairs with these
                    // declarations by position: 23 declarations here and 23 values after
                    // RequestPacker. Adding or moving a field means moving its value to the same
                    // slot.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(456), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(488), T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(394), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4378), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.INT, 16000000, 4);
  
                    // RequestPacker runs between the declarations and the values, so anything it
                    // adds comes before the first value.
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    // The fifth value is the stock account resolved above, not a field of the
                    // request.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.MaxPriceLevels);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                   
                },
                UnPackerHandler = (unpacker) =>
                {
                    string errMsg;
                    // The reply is checked against the same function number 362211 that was sent.
                    // On failure only the error text is stored, and no response fields or cached
                    // record are produced.
                    bool isOk = UfxCallback.CheckRiskReply(unpacker, 362211,out errMsg);

                    if (!isOk)
                    {
                        reply.SetError(errMsg);
                        return; 
                    }

                    //委托成功
                    EntrustResponse r = reply.Response;
                    // The extracted number is passed through FormatMessage with the exchange type,
                    // the same step QueryHKEntrust applies, so cached and queried entrust numbers
                    // take the same form.
                    r.EntrustNo = ExtractEntrustNo(unpacker);
                    r.EntrustNo = FormatMessage(r.EntrustNo, request.ExchangeType);
                    r.InitDate = unpacker.GetInt("initdate", 0);
                    // If the reply has no time, the current local time is used as an HHmmss
                    // integer: 14:05:09 gives "140509" and 140509, and 09:30:00 gives "093000" and
                    // 93000.
                    r.EntrustTime = unpacker.GetInt("entrusttime",
                        int.Parse(System.DateTime.Now.ToString("HHmmss")));
                    r.EntrustNoPrefix = unpacker.GetStr("newpathdownentrustnoex", "");

                    //缓存委托数据
                    EntrustQryResponse rEntrustQry = new EntrustQryResponse
                    {
                        EntrustNo = r.EntrustNo,
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        BatchNo = request.BatchNo,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        InitDate = r.InitDate,
                        EntrustTime = r.EntrustTime,
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo,
                        IsUpdate = false,
                        MaxPriceLevels = request.MaxPriceLevels,
                        AccountCode = request.AccountCode,
                        EntrustNoPrefix = r.EntrustNoPrefix
                    };
                    // The cached record starts with status and type '0', IsUpdate false and
                    // EntrustingAmount equal to the full EntrustAmount. A null or empty account
                    // code is stored as string.Empty.
                    if (string.IsNullOrEmpty(rEntrustQry.AccountCode))
                    {
                        rEntrustQry.AccountCode = string.Empty;
                    }
                    // The record is handed over only after the risk check has passed, so rejected
                    // orders never reach this call.
                    UfxCallback.HandleEntrustReply(rEntrustQry, true);
                },
                ExceptionHandler = (ex) =>
                {
                    // The exception message becomes the reply's error and nothing is rethrown, so
                    // callers must inspect the returned reply.
                    reply.SetError(ex.Message);
                }
            }.Call();

            // Returned after Call finishes, holding either the filled response or the error set by
            // a handler.
            return reply;
        }

        /// <summary>
        /// 股票撤单
        /// </summary>
        public async Task<Reply<WithdrawResponse>> HKWithdraw(WithdrawRequest request)
        {
            var reply = new Reply<WithdrawResponse>();

            // Only the first segment of the entrust number is sent. The caller's request object is
            // changed in place, so it holds the shortened value after this method returns.
            request.EntrustNo = GetFirstSegment(request.EntrustNo);

            string stockAccount = GetStockAccount(request.ExchangeType);

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362212,
                PackerHandler = (packer) =>
                {
                    // The header goes first here too, before the 19 field declarations.
                    HeaderPacker.Invoke(packer);

                    // This list has 19 declarations, matched by position with the 19 values added
                    // after RequestPacker. It carries no stock code, amount or price, only the
                    // identifying data for the order to cancel.
                    packer.AddField(FieldNameTable.FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(346), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(1328), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(612), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(4240), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNameTable.FieldNames.Get(8936), T2PackerFieldType.INT, 16000000, 4);
                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // The shortened entrust number is the tenth value, right after AssetProp,
                    // matching the tenth declaration above.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.PtEntrustSrc);
                },
                UnPackerHandler = (unpacker) =>
                {
                    string errMsg;
                    // The risk check uses the cancel function number 362212. A failure stores the
                    // message and skips reading the number.
                    bool isOk = UfxCallback.CheckRiskReply(unpacker, 362212, out errMsg);

                    if (!isOk)
                    {
                        reply.SetError(errMsg);
                        return;
                    }

                    // Only the entrust number is read back. Unlike the order path, it is not
                    // passed through FormatMessage and no cached record is updated.
                    reply.Response.EntrustNo = ExtractEntrustNo(unpacker);
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }

        /// <summary>
        /// 获取当天委托
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<EntrustQryResponse>> QueryHKEntrust(EntrustQryRequest request)
        {
            var reply = new Reply<EntrustQryResponse>();

            // Each row read overwrites this value, so the next page request starts after the last
            // row received. It is empty for the first page.
            var positionStr = "";    //定位串
            char pageFlag = '2';
            // Counts every row read across all pages, including rows that are left out of the
            // result.
            int count = 0;

            // One sender is built and reused for every page. Its handlers capture positionStr,
            // pageFlag and reply, so changes made while reading one page are seen by the next
            // request.
            var sender = new UfxFunction(SysNodeId)
            {
                FunctionNo = 361219,
                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);

                    // Here the field names are literal strings rather than table lookups. The 18
                    // declarations pair by position with the 18 values added after RequestPacker.
                    packer.AddField("assetno", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("assembleno", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("batchno", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("bequeathcusacct", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("fundaccount", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bombcusacct", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("branchnorelate", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("bsflag", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("posistr", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("topportfoliono", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("businessprice", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("exchangetype", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("businessreserverd", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("combeffectflag", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("combinestraddle", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("createtype", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("accountcode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("currency", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker.Invoke(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // The position string from the previous page goes into the posistr slot, which
                    // is the ninth declaration.
                    packer.AddValue(positionStr);
                    // QueryRequestNum fills the field declared as INT in the tenth slot and sets
                    // how many rows a page asks for.
                    packer.AddValue(request.QueryRequestNum);
                    packer.AddValue(request.QueryType);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Rows are read until IsEOF, and each pass ends with Next, so one call
                    // consumes every row of its page.
                    while (!unpacker.IsEOF)
                    {
                        // A row without pageflag yields '1', and only the last row's value counts
                        // once the loop ends.
                        pageFlag = unpacker.GetChar("pageflag", '1');

                        // BusinessPrice is businessbalance divided by businessamount, rounded to 3
                        // places, and 0 when the amount is 0. For example, 1234.5 / 400 = 3.08625
                        // gives 3.086. EntrustReference has trailing spaces trimmed, and
                        // ClientName comes from this instance rather than the reply.
                        var obj = new EntrustQryResponse
                        {
                            IsChecked = false,
                            InitDate = unpacker.GetInt("initdate"),
                            EntrustNo = unpacker.GetStr("entrustno"),
                            FundAccount = unpacker.GetStr("fundaccount"),
                            ExchangeType = unpacker.GetStr("exchangetype"),
                            StockAccount = unpacker.GetStr("sharenoex", ""),
                            StockCode = unpacker.GetStr("securitiescodeex"),
                            StockName = unpacker.GetStr("securitiescodename", ""),
                            EntrustBS = unpacker.GetChar("bsflagex"),
                            EntrustType = unpacker.GetChar("legentrustflag"),
                            EntrustProp = unpacker.GetStr("entrustpropex"),
                            EntrustPrice = unpacker.GetDouble("entrustpriceex"),
                            EntrustAmount = unpacker.GetInt("entrustamountex"),
                            BusinessAmount = unpacker.GetInt("businessamount"),
                            BusinessBalance = unpacker.GetDouble("businessbalance", 0),
                            BusinessPrice = unpacker.GetInt("businessamount", 0) == 0 ? 0 : Math.Round(unpacker.GetDouble("businessbalance", 0) / unpacker.GetInt("businessamount", 0), 3),
                            EntrustStatus = unpacker.GetChar("entruststatus"),
                            ExchangeRate = unpacker.GetDouble("exchangecutrate", 0),
                            MaxPriceLevels = unpacker.GetInt("maxpricelevels", 0),
                            TradeTimeType = unpacker.GetChar("tradetimetype", '0'),
                            PositionStr = unpacker.GetStr("posistr", ""),
                            EntrustDate = unpacker.GetInt("entrustdate", 0),
                            EntrustTime = unpacker.GetInt("entrusttime", 0),
                            CancelInfo = unpacker.GetStr("cancelinfoex", ""),
                            ClientName = ClientName,
                            EntrustReference = unpacker.GetStr("OrderRef","").TrimEnd(),
                            AccountCode = unpacker.GetStr("accountcode", "")
                        };

                        // The position is saved before any filtering, so rows left out below still
                        // move the paging forward.
                        positionStr = obj.PositionStr;
                        // The number is reformatted with the row's own exchange type, in the same
                        // form HKEntrust gives its cached records.
                        obj.EntrustNo = FormatMessage(obj.EntrustNo, obj.ExchangeType);

                        // For rows whose status is not '9', the remaining amount is entrusted
                        // minus business minus withdrawn: 1000, 300 and 200 give 500. Status '9'
                        // rows keep the default.
                        if (obj.EntrustStatus != '9')
                        {
                            obj.EntrustingAmount = obj.EntrustAmount - obj.BusinessAmount - obj.WithdrawAmount;
                        }

                        // Rows with type '2' are read and counted but not added to the result.
                        if (obj.EntrustType != '2')
                        {
                            reply.Result.Add(obj);
                        }

                        // Advancing is required, otherwise IsEOF never turns true and the loop
                        // does not end.
                        unpacker.Next();
                        count++;
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // DetectReloginRequired receives the same message stored on the reply.
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            };

            // pageFlag starts as '2', so the first request is always sent. If a page returns no
            // rows or fails, pageFlag stays '1'. The loop runs again only while the latest row
            // said '0'.
            do
            {
                pageFlag = '1';
                // Rows from every page collect in the single reply. An error on a later page keeps
                // the rows already added from earlier pages.
                await sender.Call();
            } while (pageFlag == '0');

            // The result holds the rows from all pages read, together with any error that was set.
            return reply;
        }
    }
}
