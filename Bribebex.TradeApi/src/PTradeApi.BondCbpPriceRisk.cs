/*
 * Sends two query requests through UfxFunction calls and turns the returned rows into typed reply
 * lists. Each method builds a request in PackerHandler by calling HeaderPacker, declaring its
 * fields, calling RequestPacker, then adding the values in field order. It reads the answer in
 * UnPackerHandler and sends exceptions to ExceptionHandler, which records them on the reply. The
 * bid price query repeats the call page by page, carrying a position string from one page to the
 * next. The risk setting query makes a single call and collects every row it gets back.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using Newtonsoft.Json;
namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// Collects bid quotes across pages into one reply. Each round sends the last PositionStr
        /// seen and adds that page's rows to the same Result list. The loop stops when a page has
        /// no rows, when the last row's PositionStr is empty, or when the reply reports an error.
        /// </summary>
        public async Task<Reply<BondBidCbpPriceQryResponse>> BondBidCbpPriceHqQry(BondBidCbpPriceQryRequest request)
        {
            var reply = new Reply<BondBidCbpPriceQryResponse>();
            // The requested page size also seeds the loop guard. If QueryRequestNum is zero or
            // negative, no call is made and an empty reply comes back.
            var count = request.QueryRequestNum;
            // An empty position asks for the first page. After each page it holds the PositionStr
            // of that page's last unpacked row.
            string positionStr = "";
            while (reply.HasError == false && count >= 1)
            {
                // The count is reset before every call, so the guard at the loop head sees only
                // the rows the latest page returned. Rows from earlier pages are not counted.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362974,
                    PackerHandler = packer =>
                    {
                        HeaderPacker(packer);


                        // The field declarations and the AddValue calls below line up by position.
                        // Adding, removing or moving a field means changing both lists at the same
                        // place.
                        packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OpStation", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("ClientId", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("Password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("UserToken", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AssetProp", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("EntrustBS", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("StockCode", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ExchangeType", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("EntrustHqType", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("PositionStr", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("QueryRequestNum", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("EntrustProp", T2PackerFieldType.STRING, 16000000, 4);



                        // RequestPacker runs between the field list and the values. HeaderPacker
                        // ran before the field list.
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.EntrustBS);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.EntrustHqType);
                        // The carried position is sent here, not a value from the request. That is
                        // what moves each round on to the next page.
                        packer.AddValue(positionStr);
                        // QueryRequestNum goes out unchanged on every page as the page size.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.EntrustProp);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // A row with two or fewer columns is taken to hold no data. It records
                            // an error and is skipped without counting. The error then ends the
                            // paging loop after this call.
                            if (unpacker.ColumnCount <= 2)
                            {
                                reply.SetError("后端没有返回数据列，请检查DLL功能号和系统节点参数设置");
                                unpacker.Next();
                                continue;
                            }

                            // A column the row lacks gets its default: an empty string, zero, '0'
                            // for EntrustBS, or a space for BidHqStatus and ExecType. UpPrice and
                            // DownPrice are read as decimal, while the other prices are read as
                            // double.
                            var obj = new BondBidCbpPriceQryResponse
                            {
                                ExchangeType = unpacker.GetStr("ExchangeType", ""),/*转让市场代码*/
                                OrderNo = unpacker.GetInt("OrderNo", 0),/*合同序号i*/
                                ChannelNo = unpacker.GetStr("ChannelNo", ""),/*通道编号*/
                                EntrustHqType = unpacker.GetStr("EntrustHqType", ""),/*委托行情类型*/
                                StockCode = unpacker.GetStr("StockCode", ""),/*证券代码*/
                                StockName = unpacker.GetStr("StockName", ""),/*证券名称*/
                                EntrustPrice = unpacker.GetDouble("EntrustPrice", 0d),/*委托价格*/
                                EntrustAmount = unpacker.GetInt("EntrustAmount", 0),/*委托数量*/
                                EntrustBS = unpacker.GetChar("EntrustBS", '0'),/*买卖方向*/
                                ReportTime = unpacker.GetInt("ReportTime", 0),/*申报时间*/
                                Remark = unpacker.GetStr("Remark", ""),/*备注*/
                                SettleType = unpacker.GetStr("SettleType", ""),/*结算方式*/
                                SettlePeriod = unpacker.GetStr("SettlePeriod", ""),/*结算周期*/
                                AgencyNo = unpacker.GetStr("AgencyNo", ""),/*经纪商编号*/
                                BondInvestorType = unpacker.GetStr("BondInvestorType", ""),/*债券投资人类型*/
                                BondInvestorId = unpacker.GetStr("BondInvestorId", ""),/*债券投资人代码*/
                                BrpInvestorName = unpacker.GetStr("BrpInvestorName", ""),
                                TraderId = unpacker.GetStr("TraderId", ""),/*交易员代码*/
                                BidDealWay = unpacker.GetStr("BidDealWay", ""),/*竞价成交方式*/
                                MinDealAmount = unpacker.GetInt("MinDealAmount", 0),/*最低成交数量*/
                                UpPrice = unpacker.GetDecimal("UpPrice", decimal.Zero),/*价格上限*/
                                DownPrice = unpacker.GetDecimal("DownPrice", decimal.Zero),/*价格下限*/
                                BidHqStatus = unpacker.GetChar("BidHqStatus", ' '),/*竞价行情状态*/
                                BidId = unpacker.GetStr("BidId", ""),/*竞价单编号*/
                                BidTransType = unpacker.GetStr("BidTransType", ""),/*竞价交易方式*/
                                BondInvestorName = unpacker.GetStr("BondInvestorName", ""),/*债券投资人名称*/
                                BusinessAmount = unpacker.GetInt("BusinessAmount", 0),/*成交数量*/
                                BusinessPrice = unpacker.GetDouble("BusinessPrice", 0d),/*成交价格*/
                                ExecType = unpacker.GetChar("ExecType", ' '),/*执行类型*/
                                MarginPrice = unpacker.GetDouble("MarginPrice", 0d),/*保证金金额*/
                            };
                            // The value is overwritten row by row, so only the last row's
                            // PositionStr is carried to the next request.
                            positionStr = unpacker.GetStr("PositionStr", "");
                            reply.Result.Add(obj);
                            unpacker.Next();
                            // For example, with QueryRequestNum 50, a first page of 50 rows ending
                            // in a non-empty position sets count to 50 and the loop runs again. A
                            // second page of 0 rows leaves count at 0 and the loop ends.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Rows unpacked before the exception stay in Result. The message is stored
                        // on the same reply, which the loop checks before the next round.
                        reply.SetError(ex.Message);
                    },
                }.Call();
                // Checked after the call: a page whose last row has an empty PositionStr is the
                // final page, even when it was full.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // The reply holds all rows from every page fetched, plus any error message recorded
            // along the way.
            return reply;
        }

        /// <summary>
        /// Fetches the risk settings in one call, with no paging, and returns each row as a
        /// RiskSettingQryResponse in a single reply.
        /// </summary>
        public async Task<Reply<RiskSettingQryResponse>> QueryRiskSetting(RiskSettingQryRequest request)
        {
            var reply = new Reply<RiskSettingQryResponse>();
            // Unlike the bid query, there is no loop here. Whatever the single call returns is the
            // whole result.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = 362641,
                PackerHandler = packer =>
                {
                    HeaderPacker(packer);


                    // This list is shorter than the bid query's, with no paging or stock fields.
                    // The AddValue calls below follow these eleven fields in the same order.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AssetProp", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);



                    // As in the bid query, RequestPacker is called after the fields are declared
                    // and before any value is added.
                    RequestPacker(packer, request);

                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                },
                UnPackerHandler = unpacker =>
                {
                    // There is no column count check here, so every row becomes a response object.
                    // When columns are absent, each field simply gets its default.
                    while (!unpacker.IsEOF)
                    {
                        // Missing columns fall back to defaults: 0 or 0d for numbers, an empty
                        // string for text, and '0' for the three char fields.
                        var obj = new RiskSettingQryResponse
                        {
                            RiskTemplateId = unpacker.GetInt("RiskTemplateId", 0),/*风控模板编码i*/
                            RiskIndexDetailId = unpacker.GetStr("RiskIndexDetailId", ""),/*风控指标明细编码c24*/
                            RiskIndexType = unpacker.GetChar("RiskIndexType", '0'),/*风控指标类型1:风险级别约束2:基金合同及风控指引约束3:基金久期约束4:基金杠杆约束5:基金个券及流动性约束6:债券正回购到期三个交易日以后的资金比例约束(%)7:质押式正回购8:债券逆回购9:基金现金比例指标（％）10:基金持仓负向收益或波动超出风险等级约束11:其它*/
                            RiskIndexId = unpacker.GetStr("RiskIndexId", ""),/*风控指标编码c10参见T0448_FundRiskIndex*/
                            RiskIndexDescription = unpacker.GetStr("RiskIndexDescription", ""),/*风控指标描述c120*/
                            RiskParameterA = unpacker.GetDouble("RiskParameterA", 0d),/*风险参数A
f17*/
                            RiskParameterB = unpacker.GetDouble("RiskParameterB", 0d),/*风险参数Bf17*/
                            RiskParameterC = unpacker.GetDouble("RiskParameterC", 0d),/*风险参数Cf17*/
                            RiskParameterD = unpacker.GetDouble("RiskParameterD", 0d),/*风险参数Df17*/
                            EnableFlag = unpacker.GetChar("EnableFlag", '0'),/*启用标识0否1是*/
                            RiskTriggerWarnModel = unpacker.GetChar("RiskTriggerWarnModel", '0'),/*风控触发后预警方式(暂不使用)0正常1预警*/
                        };
                        // Rows are added in the order they are unpacked, so Result keeps the order
                        // the rows arrived in.
                        reply.Result.Add(obj);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // An exception is turned into an error on the reply rather than thrown to the
                    // caller. Rows unpacked before it stay in Result.
                    reply.SetError(ex.Message);
                },
            }.Call();
            // The same reply carries both the rows and any error, so callers should check both.
            return reply;
        }
    }
}
