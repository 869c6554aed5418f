/*
 * Places two kinds of orders through remote calls: a margin order whose price is sent as a string,
 * and a transfer-in/out order. Each method builds a UfxFunction for a numbered function (362300 or
 * 362220). Its packer handler declares field names and types, then adds the matching values from
 * the request. Its unpacker handler reads the order number, date and time from the answer, then
 * builds a local order record from the request and the answer and hands it to
 * UfxCallback.HandleEntrustReply. Failures from the risk check or from an exception are written
 * into the returned Reply rather than thrown.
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
        /// 融资融券委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> MarginEntrustPriceStr(MarginEntrustRequest request)
        {
            // The stock account comes from GetStockAccount for the exchange type, not from the
            // request. It is read once here, and the packer closure below sends this value in the
            // StockAccount slot.
            var stockAccount = GetStockAccount(request.ExchangeType);
            // The reply is created empty and shared by the handlers below. The unpacker fills its
            // Response, and the risk check or exception handler marks it as failed.
            var reply = new Reply<EntrustResponse>();
            var future = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362300,
                PackerHandler = (packer) =>
                {
                    // The header goes first, then every field is declared with its wire type, then
                    // the values are added. Values are matched to fields by position, so any new
                    // or removed field needs its AddValue call at the same index in the value list
                    // below.
                    HeaderPacker(packer);
                    packer.AddField(UfxField.OpEntrustWay, T2PackerFieldType.Char);
                    packer.AddField(UfxField.OpStation, T2PackerFieldType.String);
                    packer.AddField(UfxField.BranchNo, T2PackerFieldType.Int);
                    packer.AddField(UfxField.ClientId, T2PackerFieldType.String);
                    packer.AddField(UfxField.FundAccount, T2PackerFieldType.String);
                    packer.AddField(UfxField.Password, T2PackerFieldType.String);
                    packer.AddField(UfxField.UserToken, T2PackerFieldType.String);
                    packer.AddField(UfxField.ExchangeType, T2PackerFieldType.String);
                    packer.AddField(UfxField.StockAccount, T2PackerFieldType.String);
                    packer.AddField(UfxField.StockCode, T2PackerFieldType.String);
                    packer.AddField(UfxField.EntrustAmount, T2PackerFieldType.Int);
                    // EntrustPrice is declared as a String here because the value sent is
                    // request.EntrustPriceStr. IncomeEntrust declares the same field as Double.
                    packer.AddField(UfxField.EntrustPrice, T2PackerFieldType.String);
                    packer.AddField(UfxField.EntrustBs, T2PackerFieldType.Char);
                    packer.AddField(UfxField.EntrustProp, T2PackerFieldType.String);
                    packer.AddField(UfxField.BatchNo, T2PackerFieldType.String);
                    packer.AddField(UfxField.EntrustType, T2PackerFieldType.String);
                    packer.AddField(UfxField.AssetProp, T2PackerFieldType.Char);
                    packer.AddField(UfxField.RegisteSureFlag, T2PackerFieldType.Char);
                    packer.AddField(UfxField.CompactId, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientGuid, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientInfo, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientIP, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientMAC, T2PackerFieldType.String);
                    packer.AddField(UfxField.CashGroupProp, T2PackerFieldType.Char);
                    packer.AddField(UfxField.CompactIdStr, T2PackerFieldType.String);
                    packer.AddField(UfxField.CompactDate, T2PackerFieldType.Int);
                    packer.AddField(UfxField.PtEntrustSrc, T2PackerFieldType.Int);
                    packer.AddField(UfxField.AccountCode, T2PackerFieldType.String);
                    packer.AddField(UfxField.AssetNo, T2PackerFieldType.String);
                    packer.AddField(UfxField.MeetingSeq, T2PackerFieldType.String);
                    packer.AddField(UfxField.RiskSignNo, T2PackerFieldType.String);

                    // RequestPacker is called with the request after all field declarations and
                    // before any value is added.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ExchangeType);
                    // The stock account resolved at the start of the method goes here, matching
                    // the StockAccount field declared ninth.
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPriceStr);//对外的委托价格, 以字符串格式表示
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.BatchNo);
                    packer.AddValue(request.EntrustType); //委托类型
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.CompactId);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.CashGroupProp);
                    packer.AddValue(request.CompactIdStr);
                    packer.AddValue(request.CompactDate); //约定购回式交易日期
                    packer.AddValue(request.PtEntrustSrc); //受托用户委托来源
                    packer.AddValue(request.AccountCode);//央行账号
                    packer.AddValue(request.AssetNo); //合约序号
                    packer.AddValue(request.MeetingSeq);//债券簿记建档确认
                    packer.AddValue(request.RiskSignNo); //风险提示签署编号
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Function 362300 is passed so the risk check is done against this call. If it
                    // fails, its message becomes the reply error and the handler returns early, so
                    // no order number is read and HandleEntrustReply is not called.
                    if (!UfxCallback.CheckRiskReply(unpacker, 362300, out var riskMessage))
                    {
                        reply.SetError(riskMessage);
                        return;
                    }
                    var res = reply.Response;
                    // The order number is first taken from the answer, then replaced by the
                    // FormatMessage result for the request's exchange type. Everything after this,
                    // including the local record, uses the formatted number.
                    res.EntrustNo = ExtractEntrustNo(unpacker);
                    // A missing InitDate becomes 0.
                    res.InitDate = unpacker.GetInt(UfxField.InitDate, 0);
                    // If the answer has no EntrustTime, local time is used as an HHmmss integer,
                    // so 09:30:05 gives "093005" and then 93005. The default is computed whether
                    // or not the field is present.
                    res.EntrustTime = unpacker.GetInt(UfxField.EntrustTime, int.Parse(DateTime.Now.ToString("HHmmss")));
                    res.EntrustNo = FormatMessage(res.EntrustNo, request.ExchangeType);
                    // The local record is built mostly from the request, with status '0', the
                    // formatted order number and the date and time from the answer. Its price is
                    // request.EntrustPrice, not the string that was sent.
                    var query = new MarginEntrustQryResponse
                    {
                        EntrustNo = res.EntrustNo,
                        BatchNo = request.BatchNo,
                        InitDate = res.InitDate,
                        EntrustTime = res.EntrustTime,
                        EntrustStatus = '0',
                        ExchangeType = request.ExchangeType,
                        StockCode = request.StockCode,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustType = request.EntrustType,
                        EntrustProp = request.EntrustProp,
                        FundAccount = request.FundAccount,
                        CashGroupProp = request.CashGroupProp,
                        AccountCode = request.AccountCode
                    };
                    res.EntrustNo = query.EntrustNo;
                    // The record is passed with true here, while IncomeEntrust passes false with a
                    // different record type.
                    UfxCallback.HandleEntrustReply(query, true);
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the exception message is kept on the reply; the exception itself is not
                    // rethrown.
                    reply.SetError(ex.Message);
                }
            };
            // The reply is returned once the call has been awaited. Its success or error state is
            // whatever the unpacker, risk check or exception handler wrote into it.
            await future.Call();
            return reply;
        }
        /// <summary>
        /// 转入转出委托
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<EntrustResponse>> IncomeEntrust(IncomeEntrustRequest request)
        {
            // As in the margin method, the stock account is looked up by exchange type and
            // captured by the packer closure.
            var stockAccount = GetStockAccount(request.ExchangeType);
            var reply = new Reply<EntrustResponse>();
            var future = new UfxFunction(SysNodeId)
            {
                FunctionNo = 362220,
                PackerHandler = (packer) =>
                {
                    // This field list differs in order and content from function 362300. It adds
                    // counterparty, withdraw-number, investor-name and settle-way fields, and each
                    // AddValue below must keep the same position as its field.
                    HeaderPacker(packer);
                    packer.AddField(UfxField.OpEntrustWay, T2PackerFieldType.Char);
                    packer.AddField(UfxField.OpStation, T2PackerFieldType.String);
                    packer.AddField(UfxField.BranchNo, T2PackerFieldType.Int);
                    packer.AddField(UfxField.ClientId, T2PackerFieldType.String);
                    packer.AddField(UfxField.UserToken, T2PackerFieldType.String);
                    packer.AddField(UfxField.FundAccount, T2PackerFieldType.String);
                    packer.AddField(UfxField.Password, T2PackerFieldType.String);
                    packer.AddField(UfxField.AssetProp, T2PackerFieldType.Char);
                    packer.AddField(UfxField.ExchangeType, T2PackerFieldType.String);
                    packer.AddField(UfxField.StockAccount, T2PackerFieldType.String);
                    packer.AddField(UfxField.StockCode, T2PackerFieldType.String);
                    // The price is sent as a Double from request.EntrustPrice, and EntrustPrice
                    // comes before EntrustAmount here, the reverse of the margin method.
                    packer.AddField(UfxField.EntrustPrice, T2PackerFieldType.Double);
                    packer.AddField(UfxField.EntrustAmount, T2PackerFieldType.Int);
                    packer.AddField(UfxField.EntrustProp, T2PackerFieldType.String);
                    packer.AddField(UfxField.EntrustBs, T2PackerFieldType.Char);
                    packer.AddField(UfxField.ClientGuid, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientInfo, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientIP, T2PackerFieldType.String);
                    packer.AddField(UfxField.ClientMAC, T2PackerFieldType.String);
                    packer.AddField(UfxField.RegisteSureFlag, T2PackerFieldType.Char);
                    packer.AddField(UfxField.PtEntrustSrc, T2PackerFieldType.Int);
                    packer.AddField(UfxField.CbpconferId, T2PackerFieldType.String);
                    packer.AddField(UfxField.OppoAgency, T2PackerFieldType.String);
                    packer.AddField(UfxField.OppoTraderId, T2PackerFieldType.String);
                    packer.AddField(UfxField.OppoStkAccount, T2PackerFieldType.String);
                    packer.AddField(UfxField.OppoSeatno, T2PackerFieldType.String);
                    packer.AddField(UfxField.WithdrawNo, T2PackerFieldType.String);
                    packer.AddField(UfxField.BrpInvestorName, T2PackerFieldType.String);
                    packer.AddField(UfxField.SettleWay, T2PackerFieldType.String);
                    // RequestPacker runs between the declarations and the values, as in the margin
                    // method.
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(stockAccount);
                    packer.AddValue(request.StockCode);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.EntrustBs);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.RegisteSureFlag);
                    packer.AddValue(request.PtEntrustSrc);
                    packer.AddValue(request.CbpconferId);
                    packer.AddValue(request.OppoAgency);
                    packer.AddValue(request.OppoTraderId);
                    packer.AddValue(request.OppoStkAccount);
                    packer.AddValue(request.OppoSeatno);
                    packer.AddValue(request.WithdrawNo);
                    packer.AddValue(request.BrpInvestorName);
                    packer.AddValue(request.SettleWay);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // No risk check runs before the answer is read, unlike the margin path. The
                    // order number, date and time are read the same way: InitDate defaults to 0,
                    // EntrustTime falls back to local HHmmss, and the number is replaced by its
                    // FormatMessage form.
                    var res = reply.Response;
                    res.EntrustNo = ExtractEntrustNo(unpacker);
                    res.InitDate = unpacker.GetInt(UfxField.InitDate, 0);
                    res.EntrustTime = unpacker.GetInt(UfxField.EntrustTime, int.Parse(DateTime.Now.ToString("HHmmss")));
                    res.EntrustNo = FormatMessage(res.EntrustNo, request.ExchangeType);
                    // The record fixes EntrustStatus and EntrustType to '0' and sets
                    // EntrustingAmount to the full EntrustAmount. EntrustNoPrefix is copied from
                    // the reply's Response, which this handler does not set itself.
                    var query = new EntrustQryResponse
                    {
                        InitDate = res.InitDate,
                        ExchangeType = request.ExchangeType,
                        EntrustNo = res.EntrustNo,
                        StockCode = request.StockCode,
                        FundAccount = request.FundAccount,
                        EntrustBS = request.EntrustBs,
                        EntrustAmount = request.EntrustAmount,
                        EntrustingAmount = request.EntrustAmount,
                        EntrustPrice = request.EntrustPrice,
                        EntrustStatus = '0',
                        EntrustType = '0',
                        EntrustTime = res.EntrustTime,
                        EntrustProp = request.EntrustProp,
                        QuoteNo = request.QuoteNo,
                        AccountCode = request.AccountCode,
                        EntrustNoPrefix = res.EntrustNoPrefix,
                        SettleWay = request.SettleWay
                    };
                    // A null or empty AccountCode is turned into string.Empty, so the record
                    // always carries a non-null value.
                    if (string.IsNullOrEmpty(query.AccountCode))
                    {
                        query.AccountCode = string.Empty;
                    }
                    // The record is handed on with false, the flag value that separates this path
                    // from the margin path's true.
                    UfxCallback.HandleEntrustReply(query, false);
                },
                ExceptionHandler = (ex) =>
                {
                    // Exceptions are turned into a reply error carrying only the message, as in
                    // the margin method.
                    reply.SetError(ex.Message);
                }
            };
            // The same reply instance captured by the handlers is returned after the awaited call.
            await future.Call();
            return reply;
        }
    }
}
