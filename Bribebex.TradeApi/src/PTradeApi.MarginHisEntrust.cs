/*
 * Two async gateway queries on the partial PTradeApi class, each built as a UfxFunction on
 * SysNodeId with its own FunctionNo, whose PackerHandler writes the shared header, a list of field
 * definitions, RequestPacker output and then the field values in matching order.
 * QueryMarginHisEntrust repeats the call page by page, carrying the last row's position string
 * into the next request and gathering all rows into one reply. QueryCALVORIACreditAsset makes a
 * single call. Both route gateway exceptions into the reply's error and pass the message to
 * DetectReloginRequired.
 */
using System;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
/// <summary>
/// Pages through results until one of these happens: an error, a last row whose flag isn't '1', an
/// empty page, or an empty position string. For example, with QueryRequestNum 50, a first page of
/// 50 rows flagged '1' and a second page of 20 rows flagged '1' still lead to a third request,
/// because the loop doesn't compare the row count with the page size. Only an empty third page ends
/// the loop.
/// </summary>
public async Task<Reply<MarginHisEntrustQryResponse>> QueryMarginHisEntrust(MarginHisEntrustQryRequest request)
{
    // When ReloginRequired is set, an error reply is returned without contacting the gateway.
    if (ReloginRequired) 
    {
        // This path returns a fresh reply without calling the gateway; ReplyWithError is what
        // fills in its error.
        Reply<MarginHisEntrustQryResponse> errorReply = new Reply<MarginHisEntrustQryResponse>();
        ReplyWithError(errorReply);
        return errorReply;
    }
    // pageFlag starts as '1' so the first iteration runs, and count is seeded with
    // QueryRequestNum. A QueryRequestNum of zero or less therefore returns an empty reply without
    // any gateway call.
    char pageFlag = '1';
    // A single reply collects the rows of every page in arrival order.
    Reply<MarginHisEntrustQryResponse> reply = new Reply<MarginHisEntrustQryResponse>();
    int count = request.QueryRequestNum;
    // The first request sends an empty position string; later requests send the position of the
    // previous page's last row.
    string nextPositionStr = "";
    while (!reply.HasError && pageFlag == '1' && count >= 1)
    {
        // count is reset here and then counts only this page's rows, so a page with no rows ends
        // the loop.
        count = 0;
        await new UfxFunction(SysNodeId)
        {
            FunctionNo = 362914,
            PackerHandler = (packer) =>
            {
                HeaderPacker.Invoke(packer);
                // These field definitions are written in the same order as the AddValue calls
                // below, and values are matched to fields by position. Adding, removing or
                // reordering one side without the other shifts every later value into the wrong
                // field.
                packer.AddField("15346", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("3628", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("142", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("8856", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("6472", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("3536", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("6116", T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("8686", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("8712", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);
                packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);
                RequestPacker.Invoke(packer, request);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.StartDate);
                packer.AddValue(request.EndDate);
                packer.AddValue(request.AssetProp);
                // This is the paging cursor and the only value that changes between iterations.
                packer.AddValue(nextPositionStr);
                // QueryRequestNum is sent unchanged as the page size on every request.
                packer.AddValue(request.QueryRequestNum);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            },
            UnPackerHandler = (unpacker) =>
            {
                while (!unpacker.IsEOF)
                {
                    // 获取末页标志
                    pageFlag = unpacker.GetChar("1393", '1');                   
                    var response = new MarginHisEntrustQryResponse()
                    {
                        BatchNo = unpacker.GetInt("422", 0),
                        EntrustNo = unpacker.GetStr("346", "0"),
                        // 交易市场
                        ExchangeType = unpacker.GetStr("1002", "0"),
                        // 资金账号
                        FundAccount = unpacker.GetStr("1032", "0"),
                        // 股东账号
                        StockAccount = unpacker.GetStr("4210", "0"),
                        // 股票代码
                        StockCode = unpacker.GetStr("1712", "0"),
                        // 买卖方向
                        EntrustBS = unpacker.GetChar("394", '0'),
                        // 委托价格
                        EntrustPrice = unpacker.GetDouble("488", 0),
                        // 委托数量
                        EntrustAmount = unpacker.GetInt("456", 0),
                        // 成交数量
                        BusinessAmount = unpacker.GetInt("550", 0),
                        // 成交金额
                        BusinessBalance = unpacker.GetDouble("1204", 0),
                        // 成交均价
                        BusinessPrice = unpacker.GetDouble("1516", 0),
                        // 申报号
                        ReportNo = unpacker.GetInt("1426", 0),
                        // 申报时间
                        ReportTime = unpacker.GetInt("1280", 0),
                        // 委托类型
                        EntrustType = unpacker.GetChar("1176", '0'),
                        // 委托状态
                        EntrustStatus = unpacker.GetChar("518", '0'),
                        // 委托时间
                        EntrustTime = unpacker.GetInt("584", 0),
                        // 委托日期
                        EntrustDate = unpacker.GetInt("3222", 0),
                        EntrustProp = unpacker.GetStr("1328", "0"),
                        // 股票名称
                        StockName = unpacker.GetStr("1736", "0"),
                        // 买卖类型
                        TradeName = unpacker.GetStr("35432", "0"),
                        // 废单原因
                        CancelInfo = unpacker.GetStr("1466", "0"),
                        // 定位串
                        PositionStr = unpacker.GetStr("3536", "0"),
                        // 委托金额
                        EntrustBalance = unpacker.GetDouble("9556", 0),
                        WithdrawAmount = unpacker.GetInt("2756", 0),
                        ClearBalance = unpacker.GetDouble("18556", 0),
                    };
                    // After the loop over rows, the cursor holds the last row's position string.
                    // Because GetStr defaults to "0", a missing field gives "0" rather than an
                    // empty string.
                    nextPositionStr = response.PositionStr;
                    reply.Result.Add(response);
                    unpacker.Next();
                    count++;
                }
            },
            ExceptionHandler = (ex) =>
            {
                // The while condition checks reply.HasError before the next page is requested. Any
                // rows already gathered stay in the reply together with the error.
                reply.SetError(ex.Message);
                DetectReloginRequired(ex.Message);
            }
        }.Call();

        // If the first page has no rows, nextPositionStr is still empty and the loop stops here. A
        // later empty page keeps the previous cursor, but its count of zero ends the loop anyway.
        if (string.IsNullOrEmpty(nextPositionStr))
        {
            break;
        }
    }
    return reply;
}
        /// <summary>
        /// Unlike QueryMarginHisEntrust, this method has no ReloginRequired check and no
        /// UnPackerHandler. Nothing here adds rows to the reply; only ExceptionHandler changes it.
        /// </summary>
        public async Task<Reply<CreditAssetQryResponse>> QueryCALVORIACreditAsset(CreditAssetQryRequest request)
        {
            Reply<CreditAssetQryResponse> reply = new Reply<CreditAssetQryResponse>();
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 257110,
                PackerHandler = (packer) =>
                {
                    HeaderPacker.Invoke(packer);
                    // The fifteen field definitions pair by position with the fifteen AddValue
                    // calls below, so both lists must change together.
                    packer.AddField("5508", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1690", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("3650", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("612", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("4240", T2PackerFieldType.STRING, 16000000, 4);
                    RequestPacker.Invoke(packer, request);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.MoneyType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            // The reply comes back after a single call and is only marked with an error if the
            // gateway raised one.
            return reply;
        }

    }
}
