/*
 * Queries the UFX back end for bond repurchase entrust rows and for bid-book rows, and pages
 * through the results in both methods. Each page is one awaited UfxFunction call. Its
 * PackerHandler declares the request fields and then appends their values in the same order. Its
 * UnPackerHandler maps every returned row into a response object added to one shared Reply. Both
 * handlers capture the same local position string, so the last row's value is sent as the start of
 * the next page. Paging ends when an error is recorded, a page returns no rows, or the position
 * string is empty after a call; the first method also ends when the last row's flag is not '1'.
 */
using System;
using JetBrains.Annotations;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 上证P交易api
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        /// <summary>
        /// 7.14 证券类（中央及地方国债）回购交易查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<AssetSecuBondTradeEntrustHqQryResponse>> AssetSecuBondTradeEntrustHqQry([NotNull] AssetSecuBondTradeEntrustHqQryRequest request)
        {
            
            // Resolved once from ExchangeType before paging and reused as the shareholder account
            // value on every page.
            var stockAccount = GetStockAccount(request.ExchangeType);

            var reply = new Reply<AssetSecuBondTradeEntrustHqQryResponse>();

            // Starts at '1' so the first pass runs; after each page it holds the 1050 value of the
            // last row read, and any other value ends paging.
            char pageFlag = '1';
            // Seeds the loop with the requested page size, so a QueryRequestNum below 1 makes no
            // call and returns an empty reply; after that, count holds the number of rows the last
            // page returned.
            var count = request.QueryRequestNum;
            // Empty on the first request; the unpacker overwrites it with each row's 3801 value,
            // and because the lambdas capture this variable, the next page's packer sends the last
            // row's value.
            var positionStr = "";
            // With QueryRequestNum 50, a first page of 50 rows whose last row has flag '1' and a
            // non-empty position string loops again; a second page of 12 rows whose last row has
            // flag '0' ends the loop with 62 results.
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
               
                // Reset before each call so that only this page's rows are counted; if the page
                // returns none, count stays 0 and the loop ends even though positionStr still
                // holds the previous page's value.
                count = 0;
                // Awaited before the loop conditions are checked again, so by then the handlers
                // have already updated count, pageFlag and positionStr.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362969,
                    PackerHandler = packer =>
                    {
                        // HeaderPacker runs first, then the field declarations, RequestPacker and
                        // the values. Values are positional, so the AddValue order below must
                        // match the AddField order exactly, and a new field needs its value at the
                        // same index.
                        HeaderPacker(packer);
                        packer.AddField("", T2PackerFieldType.CHAR, 16000000, 4);//委托方式
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//站点地址
                        packer.AddField("", T2PackerFieldType.INT, 16000000, 4);//分支机构
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//密码
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//签名
                        packer.AddField("", T2PackerFieldType.CHAR, 16000000, 4);//资产属性
                        packer.AddField("3315", T2PackerFieldType.STRING, 16000000, 4);//交易市场
                        packer.AddField("1039", T2PackerFieldType.STRING, 16000000, 4);//产品代码
                        packer.AddField("3595", T2PackerFieldType.STRING, 16000000, 4);//查询类型
                        packer.AddField("1088", T2PackerFieldType.CHAR, 16000000, 4);//买卖方向
                        packer.AddField("0008", T2PackerFieldType.STRING, 16000000, 4);//股东账号
                        packer.AddField("1303", T2PackerFieldType.STRING, 16000000, 4);//委托属性
                        packer.AddField("3801", T2PackerFieldType.STRING, 16000000, 4);//定位串
                        packer.AddField("0036", T2PackerFieldType.INT, 16000000, 4);//请求行数
                        packer.AddField("2315", T2PackerFieldType.STRING, 16000000, 4);//透传字段
                        packer.AddField("2362", T2PackerFieldType.STRING, 16000000, 4);//终端信息
                        packer.AddField("0192", T2PackerFieldType.STRING, 16000000, 4);//终端地址
                        packer.AddField("2378", T2PackerFieldType.STRING, 16000000, 4);//终端MAC 地址
                        packer.AddField("1021", T2PackerFieldType.STRING, 16000000, 4);//账户代码
                        packer.AddField("0665", T2PackerFieldType.STRING, 16000000, 4);//资产编号
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);//委托方式
                        packer.AddValue(request.OpStation);//站点地址
                        packer.AddValue(request.BranchNo);//分支机构
                        packer.AddValue(request.ClientId);//客户代码
                        packer.AddValue(request.FundAccount);//资金账号
                        packer.AddValue(request.Password);//密码
                        packer.AddValue(request.UserToken);//签名
                        packer.AddValue(request.AssetProp);//资产属性
                        packer.AddValue(request.ExchangeType);//交易市场
                        packer.AddValue(request.StockCode);//产品代码
                        packer.AddValue(request.EntrustHqType);//查询类型
                        packer.AddValue(request.EntrustBs);//购回方向
                        packer.AddValue(stockAccount);//股东账号
                        packer.AddValue(request.EnEntrustProp);//订单类型
                        // Sends the previous page's last position string, or the empty string on
                        // the first page.
                        packer.AddValue(positionStr);//定位串
                        // Sends the same row count on every page; it is not reduced by the rows
                        // already received.
                        packer.AddValue(request.QueryRequestNum);//请求行数
                        packer.AddValue(request.ClientGuid);//终端编号
                        packer.AddValue(request.ClientInfo);//终端信息
                        packer.AddValue(request.ClientIP);//终端Ip地址
                        packer.AddValue(request.ClientMAC);//终端MAC地址
                        packer.AddValue(request.AccountCode);//账户代码
                        packer.AddValue(request.AssetNo);//资产编号
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Every path through the loop body calls Next, including the rejected-row
                        // path, so a bad row cannot stall the read.
                        while (!unpacker.IsEOF)
                        {
                            // A row with two or fewer columns is taken as an error reply rather
                            // than data: the error is recorded, nothing is added and the row is
                            // not counted, so the HasError check can stop further pages.
                            if (unpacker.ColumnCount <= 2)
                            {
                                reply.SetError("系统返回数据条数不合法！");
                                unpacker.Next();
                                continue;
                            }

                            // Read on every row, so only the last row's flag decides whether
                            // another page is requested; '1' is passed as the fallback, so a row
                            // without 1050 keeps paging going.
                            pageFlag = unpacker.GetChar("1050", '1');//定位标志
                            var domain = new AssetSecuBondTradeEntrustHqQryResponse
                            {
                                ExchangeType = unpacker.GetStr("3315"),//交易市场
                                OrderNo = unpacker.GetInt("3570"),//合同序号
                                SeatNo = unpacker.GetStr("1557"),//席位号
                                EntrustHqType = unpacker.GetStr("3595"),//查询类型
                                StockCode = unpacker.GetStr("1039"),//产品代码
                                StockName = unpacker.GetStr("1041"),//产品名称
                                EntrustPrice = unpacker.GetDouble("3477"),//委托价格
                                EntrustAmount = unpacker.GetInt("3476"),//委托数量
                                EntrustBS = unpacker.GetChar("1088", '0'),//买卖标志
                                ReportTime = unpacker.GetStr("1317"),//委托时间
                                Remark = unpacker.GetStr("1909"),//备注
                                SettleType = unpacker.GetStr("0361"),//结算方式
                                SettlePeriod = unpacker.GetStr("3589"),//结算周期
                                QuoteId = unpacker.GetStr("3580"),//询价编号
                                AgencyNo = unpacker.GetStr("2762"),//代理机构编码
                                BondInvestorType = unpacker.GetStr("2056"),//投资者类型
                                BondInvestorId = unpacker.GetStr("2035"),//投资者编码
                                BrpInvestorName = unpacker.GetStr("2031"),//成员简称
                                TraderId = unpacker.GetStr("2060"),//交易员代码
                                PositionStr = unpacker.GetStr("3801"),//定位串
                                MinDealAmount = unpacker.GetInt("3569"),//最小成交数量
                                InitDate = unpacker.GetInt("1757"),//委托日期
                                ChannelNo = unpacker.GetInt("3565"),//子账户序号
                                ApplAeqNum = unpacker.GetInt("3585"),//质押式回购标的券折算数量
                                EntrustProp = unpacker.GetStr("1305"),//委托属性
                                BusinessPrice = unpacker.GetDouble("1333"),//成交价格
                                BusinessAmount = unpacker.GetInt("1303")//成交数量
                            };

                            // Updated row by row so that after the page it holds the last row's
                            // position string.
                            positionStr = domain.PositionStr;
                            reply.Result.Add(domain);

                            unpacker.Next();
                            count += 1;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // An exception from the call is recorded on the reply instead of
                        // propagating, so the caller sees it through the returned Reply and the
                        // HasError check can end the loop.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                //无返回数据,跳出
                if (string.IsNullOrEmpty(positionStr))
                {
                    // Covers a first page with no rows and a last row that carries no position
                    // string; without this break, the next request would go out with an empty
                    // position string again.
                    break;
                }
            }


            // Holds every row gathered before any error, so Result can be partial when an error is
            // set.
            return reply;
        }

        /// <summary>
        /// 7.19 出价方式现券买卖买入标的券表信息查询
        /// </summary>
        /// <param name="request">请求参数</param>
        /// <returns></returns>
        public async Task<Reply<BondBidBookInfoQryResponse>> BondBidBookInfoQry([NotNull] BondBidBookInfoQryRequest request)
        {

            var reply = new Reply<BondBidBookInfoQryResponse>();

            // This query has no page flag: paging runs only while no error is set and the last
            // page returned at least one row, and a QueryRequestNum below 1 makes no call at all.
            var count = request.QueryRequestNum;
            var positionStr = "";
            // With QueryRequestNum 20, pages of 20, 20 and 5 rows with non-empty position strings
            // lead to a fourth call; it returns no rows, count stays 0, and the loop ends with 45
            // results.
            while (!reply.HasError && count >= 1)
            {
                // Reset so count reflects only this page; an empty page ends the loop through the
                // while condition.
                count = 0;
                // Awaited so that positionStr and count are final before the break check below.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362975,
                    PackerHandler = packer =>
                    {
                        // The same ordering rule applies: values are appended in the declared
                        // field order, after HeaderPacker and RequestPacker. This request carries
                        // no shareholder account or product filter fields.
                        HeaderPacker(packer);
                        packer.AddField("", T2PackerFieldType.CHAR, 16000000, 4);//委托方式
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//站点地址
                        packer.AddField("", T2PackerFieldType.INT, 16000000, 4);//分支机构
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//客户代码
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//资金账号
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//密码
                        packer.AddField("", T2PackerFieldType.STRING, 16000000, 4);//签名
                        packer.AddField("", T2PackerFieldType.CHAR, 16000000, 4);//资产属性
                        packer.AddField("3315", T2PackerFieldType.STRING, 16000000, 4);//交易市场
                        packer.AddField("3801", T2PackerFieldType.STRING, 16000000, 4);//定位串
                        packer.AddField("0036", T2PackerFieldType.INT, 16000000, 4);//请求行数
                        packer.AddField("2315", T2PackerFieldType.STRING, 16000000, 4);//透传字段
                        packer.AddField("2362", T2PackerFieldType.STRING, 16000000, 4);//终端信息
                        packer.AddField("0192", T2PackerFieldType.STRING, 16000000, 4);//终端地址
                        packer.AddField("2378", T2PackerFieldType.STRING, 16000000, 4);//终端MAC 地址
                        packer.AddField("1021", T2PackerFieldType.STRING, 16000000, 4);//账户代码
                        packer.AddField("0665", T2PackerFieldType.STRING, 16000000, 4);//资产编号
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);//委托方式
                        packer.AddValue(request.OpStation);//站点地址
                        packer.AddValue(request.BranchNo);//分支机构
                        packer.AddValue(request.ClientId);//客户代码
                        packer.AddValue(request.FundAccount);//资金账号
                        packer.AddValue(request.Password);//密码
                        packer.AddValue(request.UserToken);//签名
                        packer.AddValue(request.AssetProp);//资产属性
                        packer.AddValue(request.ExchangeType);//交易市场
                        // Carries the last position string from the previous page, or the empty
                        // string on the first.
                        packer.AddValue(positionStr);//定位串
                        packer.AddValue(request.QueryRequestNum);//请求行数
                        packer.AddValue(request.ClientGuid);//终端编号
                        packer.AddValue(request.ClientInfo);//终端信息
                        packer.AddValue(request.ClientIP);//终端Ip地址
                        packer.AddValue(request.ClientMAC);//终端MAC地址
                        packer.AddValue(request.AccountCode);//账户代码
                        packer.AddValue(request.AssetNo);//资产编号
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Unlike the repurchase query, this one has no column-count check, so
                        // every row is mapped as data.
                        while (!unpacker.IsEOF)
                        {
                            var domain = new BondBidBookInfoQryResponse
                            {
                                ExchangeType = unpacker.GetStr("3315"),//交易市场
                                StockCode = unpacker.GetStr("1039"),//产品代码
                                StockName = unpacker.GetStr("1041"),//产品名称
                                Remark = unpacker.GetStr("1909"),//备注
                                BondInvestorType = unpacker.GetStr("2056"),//投资者类型
                                AgencyNo = unpacker.GetStr("2762"),//代理机构编码
                                AnonymousFlag = unpacker.GetChar("3596", '0'),//匿名标志
                                BidDealWay = unpacker.GetStr("3587"),//报价成交方式
                                BidHqStatus = unpacker.GetChar("3611", ' '),//报价行状态
                                BidId = unpacker.GetStr("3586"),//报价编号
                                BidPreAmount = unpacker.GetInt("3476"),//报价数量
                                BidTradeDate = unpacker.GetInt("3609"),//报价生效日
                                DownPrice = unpacker.GetDecimal("6214"),//最大报价收益率/利差
                                UpPrice = unpacker.GetDecimal("6213"),//最小报价收益率/利差
                                MinDealAmount = unpacker.GetInt("3569"),//最小成交量
                                SettlePeriod = unpacker.GetStr("3589"),//结算周期
                                SettleType = unpacker.GetStr("0361"),//结算方式
                                EntrustStatus = unpacker.GetStr("1285")//委托状态
                            };

                            // Read straight from the unpacker rather than from the response
                            // object, and not stored on it; the last row's value becomes the start
                            // point for the next page.
                            positionStr = unpacker.GetStr("3801");//定位串
                            reply.Result.Add(domain);

                            unpacker.Next();
                            count += 1;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Recorded on the reply instead of thrown, so the caller gets the rows
                        // gathered so far along with the error.
                        reply.SetError(ex.Message);
                    }
                }.Call();

                //无返回数据,跳出
                if (string.IsNullOrEmpty(positionStr))
                {
                    // Stops when no position string was read, either because the first page was
                    // empty or because the last row had no 3801 value.
                    break;
                }
            }


            // May hold partial results when an error was recorded mid-paging.
            return reply;
        }

    }
}
