/*
 * Sends two margin-account requests through UfxFunction objects and turns their replies into Reply
 * results. Each call fills its packer in a fixed order: the standard header, a list of typed field
 * declarations, the standard request part, then one value for each declared field, in the same
 * count and order as the declarations. MarginAssureCommit reads one entrust reply, checks it with
 * UfxCallback.CheckRiskReply and passes a combined MarginEntrustQryResponse to
 * UfxCallback.HandleEntrustReply. QueryMarginCapital returns early when ReloginRequired is set,
 * and otherwise reads every reply row into a list. Exceptions passed to each ExceptionHandler are
 * stored on the reply as errors.
 */
using System;
using FieldNameTable;
using System.Threading.Tasks;
using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Submits the commit under function 362302 and returns the reply once the awaited call
        /// completes; the reply then holds either an error text or the filled Response.
        /// </summary>
        public async Task<Reply<EntrustResponse>> MarginAssureCommit(MarginAssureCommitRequest request)
        {
            // Created before the call so that both handler lambdas can write into it through the
            // closure; it is the object returned at the end.
            Reply<EntrustResponse> reply = new Reply<EntrustResponse>();
            // The object initializer sets the function number and all three handlers before Call
            // runs them, so each handler sees the request and reply captured here.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362302,
                PackerHandler = (packer) =>
                {
                    // HeaderPacker runs first. The 28 AddField declarations that follow line up by
                    // position with the 28 AddValue calls below, so adding or removing a field
                    // means changing both lists at the same index.
                    HeaderPacker(packer); //标准服务请求头
                    // -报文头
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(35000), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(4210), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(456), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(4452), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(35032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1328), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(394), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(13336), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1176), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(35072), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(35104), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8738), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(35140), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8936), T2PackerFieldType.INT, 16000000, 4);

                    // RequestPacker sits after the declarations and before the values, so whatever
                    // it adds lands between the two lists.
                    RequestPacker(packer, request); // 标准请求报文
                    // -请求部分
                    packer.AddValue(request.OpEntrustWay); // 委托方式               
                    packer.AddValue(request.OpStation); //站点地址              
                    packer.AddValue(request.BranchNo); // 分支机构                
                    packer.AddValue(request.BranchNoCrdt); // 信用分支机构                
                    packer.AddValue(request.ClientId); // 客户号                
                    packer.AddValue(request.FundAccount); // 资金账户                
                    packer.AddValue(request.Password); // 交易密码                
                    packer.AddValue(request.UserToken); // 用户令牌                
                    packer.AddValue(request.StockAccount); // 股东代码                
                    packer.AddValue(request.ExchangeType); // 交易市场                
                    packer.AddValue(request.StockCode); // 股票代码                
                    packer.AddValue(request.EntrustAmount); // 委托数量                
                    packer.AddValue(request.FundAccountCrdt); // 信用资金账户                
                    packer.AddValue(request.StockAccountCrdt); // 信用股东代码                
                    packer.AddValue(request.EntrustProp); // 委托属性                
                    packer.AddValue(request.EntrustBs); // 买卖标志                
                    packer.AddValue(request.CostPrice); // 股票成本价                
                    packer.AddValue(request.EntrustType); // 委托类别                
                    packer.AddValue(request.AssetProp); // 资产属性                
                    packer.AddValue(request.ClientIdCrdt); // 信用客户号                
                    packer.AddValue(request.SerialNo); // 委托批次号                
                    packer.AddValue(request.SeatNo); // 席位号                
                    packer.AddValue(request.SeatNoCrdt); // 信用席位号                
                    packer.AddValue(request.ClientGuid); // 客户端GUID                
                    packer.AddValue(request.ClientInfo); // 客户端信息                
                    packer.AddValue(request.ClientIP); // 客户端外网IP                
                    packer.AddValue(request.ClientMAC); // 客户端MAC                
                    packer.AddValue(request.PtEntrustSrc); // 平台委托来源
                },
                UnPackerHandler = (unpacker) =>
                {
                    string errorInfo;
                    // The check uses the same function number as the request. On failure only the
                    // error text is stored, and the early return skips both Response and
                    // HandleEntrustReply, so no entrust record is passed on.
                    if (!UfxCallback.CheckRiskReply(unpacker, 362302, out errorInfo))
                    {
                        reply.SetError(errorInfo);
                        return;
                    }
                    // item refers to reply.Response itself, so the assignments below fill the
                    // object that the caller receives.
                    var item = reply.Response;
                    // The extracted number is then run through FormatMessage with the request's
                    // ExchangeType, and the formatted value is the one kept and passed on.
                    item.EntrustNo = ExtractEntrustNo(unpacker);
                    item.EntrustNo = FormatMessage(item.EntrustNo, request.ExchangeType);
                    // The second argument is the fallback, so a reply without this field gives
                    // InitDate 0.
                    item.InitDate = unpacker.GetInt(FieldNames.Get(1356), 0);
                    // Without the field, the local clock is used as an HHmmss integer; at 09:30:05
                    // int.Parse("093005") gives 93005, so times before ten o'clock have five
                    // digits.
                    item.EntrustTime = unpacker.GetInt(FieldNames.Get(584), int.Parse(DateTime.Now.ToString("HHmmss"))); //--接受时间

                    // Merges the reply values with fields copied from the request, a fixed status
                    // of '2' and today's local date as a yyyyMMdd integer. FundAccount takes the
                    // credit account FundAccountCrdt, not request.FundAccount.
                    UfxCallback.HandleEntrustReply(new MarginEntrustQryResponse
                    {
                        EntrustNo = item.EntrustNo, //新返回合同编号
                        InitDate = item.InitDate, //新返回委托日期
                        EntrustTime = item.EntrustTime, //新返回委托时间                                               
                        EntrustStatus = '2', //已报
                        EntrustDate = Convert.ToInt32(DateTime.Now.ToString("yyyyMMdd")),
                        ExchangeType = request.ExchangeType, //交易市场  
                        StockCode = request.StockCode, //证券代码        
                        EntrustBS = request.EntrustBs, //买卖标志                        
                        EntrustAmount = request.EntrustAmount, //委托数量   
                        EntrustType = request.EntrustType, //委托类型
                        EntrustProp = request.EntrustProp, //委托属性
                        FundAccount = request.FundAccountCrdt, //信用资金账户
                    }, true);
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message is kept here. This handler stores no exception code and
                    // does not call DetectReloginRequired.
                    reply.SetError(ex.Message);
                }
            }.Call();
            // Returned after Call has been awaited, so whichever handler ran has already filled
            // the reply.
            return reply;
        }
        #region  资金查询
        /// <summary>
        /// Queries margin capital under function 362819 and collects one CapitalQryResponse for
        /// each reply row in reply.Result.
        /// </summary>
        public async Task<Reply<CapitalQryResponse>> QueryMarginCapital(CapitalQryRequest request)
        {
            Reply<CapitalQryResponse> reply = new Reply<CapitalQryResponse>();

            // While the flag is set, ReplyWithError fills the reply and no request is sent. The
            // exception handler below passes each failure message to DetectReloginRequired.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362819,
                PackerHandler = (packer) =>
                {
                    // Same layout as the commit request: 14 declarations here pair by position
                    // with 14 values below.
                    HeaderPacker(packer); //标准服务请求头
                    // -报文头
                    packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(FieldNames.Get(8686), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8712), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8418), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(8440), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(612), T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(FieldNames.Get(4240), T2PackerFieldType.STRING, 16000000, 4);

                    // Placed between the declarations and the values, as in MarginAssureCommit.
                    RequestPacker(packer, request); // 标准请求报文
                    // -请求部分
                    packer.AddValue(request.OpEntrustWay); // 委托方式
                    packer.AddValue(request.OpStation); //站点地址
                    packer.AddValue(request.BranchNo); // 分支机构
                    packer.AddValue(request.ClientId); // 客户号
                    packer.AddValue(request.UserToken); // 用户令牌
                    packer.AddValue(request.FundAccount); // 资金账户
                    packer.AddValue(request.Password); // 交易密码
                    packer.AddValue(request.AssetProp); // 资产属性
                    // The last six values carry no remarks. AccountCode and AssetNo take the
                    // positions of the two fields that are also read back into each result row.
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Reads rows until IsEOF. An empty result adds no rows and leaves the reply
                    // without an error.
                    while (!unpacker.IsEOF)
                    {
                        // Rows are appended to reply.Result, so the list grows with each pass of
                        // the loop.
                        var response = reply.Result;
                        // Every getter has a fallback: 0.00 for amounts, "" for the codes, and "0"
                        // for MoneyType and ExchangeType. FundAccount is copied from the request,
                        // and EnableOutBalance reads the same field as EnableBalance, so the two
                        // always hold equal values.
                        var item = new CapitalQryResponse()
                        {
                            CurrentBalance = unpacker.GetDouble(FieldNames.Get(5784), 0.00),
                            EnableBalance = unpacker.GetDouble(FieldNames.Get(5818), 0.00),
                            FrozenBalance = unpacker.GetDouble(FieldNames.Get(18488), 0.00),
                            UnFrozenBalance = unpacker.GetDouble(FieldNames.Get(18520), 0.00),

                            RealBuyBalance = unpacker.GetDouble(FieldNames.Get(27312), 0.00),
                            RealSellBalance = unpacker.GetDouble(FieldNames.Get(7332), 0.00),
                            FundAccount = request.FundAccount,
                            AccountCode = unpacker.GetStr(FieldNames.Get(612), ""),
                            AssetNo = unpacker.GetStr(FieldNames.Get(4240), ""),

                            EnableOutBalance = unpacker.GetDouble(FieldNames.Get(5818), 0.00),
                            MoneyType = unpacker.GetStr(FieldNames.Get(3650), "0"),
                            MarketValue = unpacker.GetDouble(FieldNames.Get(13360), 0.00),
                            AssetBalance = unpacker.GetDouble(FieldNames.Get(13934), 0.00),
                            FundBalance = unpacker.GetDouble(FieldNames.Get(28132), 0.00),
                            BusinessFrozenBalance = unpacker.GetDouble(FieldNames.Get(17710), 0.00),
                            FetchBalance = unpacker.GetDouble(FieldNames.Get(15996), 0.00),
                            ExchangeBalance = unpacker.GetDouble(FieldNames.Get(35168), 0.00),
                            EnableBalanceT1 = unpacker.GetDouble(FieldNames.Get(28792), 0.00),
                            DebitBalance = unpacker.GetDouble(FieldNames.Get(35204), 0.00),
                            // 融资余额 financing balance
                            FinCompactBalance = unpacker.GetDouble(FieldNames.Get(35234), 0.00),
                            // 融券余额 Stock lending balance
                            SloCompactBalance = unpacker.GetDouble(FieldNames.Get(35276), 0.00),
                            BeginBalance = unpacker.GetDouble(FieldNames.Get(5850), 0.00),
                            EntrustBuyBalance = unpacker.GetDouble(FieldNames.Get(28160), 0.00),
                            SloSellBalance = unpacker.GetDouble(FieldNames.Get(35318), 0.00),
                            // 现金资产 Cash assets
                            CashAsset = unpacker.GetDouble(FieldNames.Get(28202), 0.00),
                            // 委托指令费 Entrust Order Charge
                            FundOrderDataCharges = unpacker.GetDouble(FieldNames.Get(28614), 0.00),
                            // 撤单指令费 Orders cancel commands fee
                            FundCancelDataCharges = unpacker.GetDouble(FieldNames.Get(28664), 0.00),
                            ExchangeType = unpacker.GetStr(FieldNames.Get(1002), "0"),
                        };
                        // A zero total is rebuilt from available cash plus market value; for
                        // example, 1000.50 plus 2000.00 gives 3000.50. A total that the server
                        // reports as exactly zero is replaced the same way.
                        if (item.AssetBalance == 0.00)
                        {
                            item.AssetBalance = item.EnableBalance + item.MarketValue;
                        }
                        response.Add(item);
                        // Advances to the next row. Without this call IsEOF would never change and
                        // the loop would not end.
                        unpacker.Next();
                    }

                },
                ExceptionHandler = (ex) =>
                {
                    // A UfxException keeps its ExceptionCode on the reply, while any other
                    // exception keeps only its message.
                    UfxException exception = ex as UfxException;
                    if (exception != null)
                    {
                        reply.SetError(exception.ExceptionCode, exception.Message);
                    }
                    else
                    {
                        reply.SetError(ex.Message);
                    }
                    // Called for both kinds of exception, with the message text only, which is how
                    // the early ReloginRequired check above can take effect on later queries.
                    DetectReloginRequired(ex.Message);
                }
            }.Call();
            // Holds either the collected rows or the error set by the exception handler.
            return reply;
        }
        #endregion

    }
}
