/*
 * Fetches a trading account's positions through two paged server functions: 362820 for ordinary
 * position rows and 369112 for margin positions. Each overload gathers every page into one Reply.
 * Both overloads send nothing when ReloginRequired is set. Otherwise each pass packs the header
 * with HeaderPacker, declares the function's field names, calls RequestPacker, adds the values in
 * the same order, awaits the call and reads the returned rows into reply.Result. The poststr of
 * the last row read is sent back on the next pass so the server continues after that row. A call
 * failure is stored on the reply, logged, and ends paging.
 */
using TORREBEX.WPF.Core;
using System;
using Bribebex.Debug;
using Bribebex.Core;
using TORREBEX.Log;
using TORREBEX.Communication;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {

        #region 持仓查询
        /// <summary>
        /// 持仓查询
        /// </summary>
        public async Task<Reply<PositionQryResponse>> QueryMarginPosition(PositionQryRequest request)
        {
            Reply<PositionQryResponse> reply = new Reply<PositionQryResponse>();
            // With a relogin pending, the reply is passed to ReplyWithError and returned at once,
            // without any server call.
            if (ReloginRequired)
            {
                ReplyWithError(reply);
                return reply;
            }
            // The loop runs its first pass only if QueryRequestNum is at least 1; below that no
            // request is sent and an empty reply comes back. An empty positionStr asks the server
            // for the first page.
            char pageFlag = '1';
            int count = request.QueryRequestNum;
            string positionStr = "";
            while (!reply.HasError && pageFlag == '1' && count >= 1)
            {
                // count is reset each pass and incremented once per row read, so a page with no
                // rows leaves it at 0 and ends the loop.
                count = 0;
                // The handler lambdas capture pageFlag, positionStr, count and reply by variable,
                // so values written while unpacking are visible after the await and to the packer
                // on the next pass.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362820,
                    PackerHandler = (packer =>
                    {
                        HeaderPacker(packer);
                        // These 17 field names pair by position with the 17 AddValue calls below,
                        // so adding, removing or moving a field means changing both lists at the
                        // same index.
                        packer.AddField("opentype", T2PackerFieldType.Char);
                        packer.AddField("opensite", T2PackerFieldType.String);
                        packer.AddField("ufsiteno", T2PackerFieldType.Int);
                        packer.AddField("custid", T2PackerFieldType.String);
                        packer.AddField("fundid", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("userid", T2PackerFieldType.String);
                        packer.AddField("stockcode", T2PackerFieldType.String);
                        packer.AddField("stockprop", T2PackerFieldType.Char);
                        packer.AddField("poststr", T2PackerFieldType.String);
                        packer.AddField("requestnum", T2PackerFieldType.Int);
                        packer.AddField("guid", T2PackerFieldType.String);
                        packer.AddField("clientinfo", T2PackerFieldType.String);
                        packer.AddField("ip", T2PackerFieldType.String);
                        packer.AddField("mac", T2PackerFieldType.String);
                        packer.AddField("accountcode", T2PackerFieldType.String);
                        packer.AddField("assetno", T2PackerFieldType.String);
                        RequestPacker(packer, request);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.AssetProp);
                        // positionStr is read when the packer runs, so it holds the last poststr
                        // from the previous pass, or empty on the first pass.
                        packer.AddValue(positionStr);
                        // Asks for up to QueryRequestNum rows per page; the same number also gates
                        // the loop before the first pass.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    }),
                    UnPackerHandler = (unpacker =>
                    {
                        // Every row overwrites pageFlag, so after the loop it holds the last row's
                        // value. A missing pageflag column defaults to '1', which keeps paging
                        // going.
                        while (!unpacker.IsEOF)
                        {
                            pageFlag = unpacker.GetChar("pageflag", '1');
                            // Columns missing from the reply fall back to the defaults given
                            // (empty string, 0 or '0'); ExchangeType is read without a default.
                            // ProfitRatio reads profitratio when FindColIndex finds that column
                            // and otherwise reads incomeratio; for example, a reply with no
                            // profitratio column yields the incomeratio value.
                            PositionQryResponse response = new PositionQryResponse()
                            {
                                FundAccount = unpacker.GetStr("fundid", ""),                 //资金账户
                                ExchangeType = unpacker.GetStr("exchtype"),              //交易市场
                                StockAccount = unpacker.GetStr("stkaccount", ""),               //股东代码
                                StockCode = unpacker.GetStr("stockcode", ""),                 //证券代码
                                StockName = unpacker.GetStr("sidename", ""),                  //证券名称
                                StockType = unpacker.GetStr("proper", ""),                    //证券类型
                                CurrentAmount = unpacker.GetInt("entruststatus", 0),         //证券数量
                                HoldAmount = unpacker.GetInt("futuresincome", 0),          //持股数量
                                EnableAmount = unpacker.GetInt("enableamount", 0),         //可卖数量
                                LastPrice = unpacker.GetDouble("entrustdate", 0),          //当前价
                                CostPrice = unpacker.GetDouble("cost", 0),                   //成本价
                                BuyCost = unpacker.GetDouble("fare2", 0),
                                IncomeBalance = unpacker.GetDouble("marketvalue", 0),      //浮动盈亏
                                IncomeBalanceNofare = unpacker.GetDouble("altotal", 0),     //费前浮动盈亏
                                HandFlag = unpacker.GetChar("handflag", '0'),
                                MarketValue = unpacker.GetDouble("lastprice", 0),          //证券市值
                                AvBuyPrice = unpacker.GetDouble("busin1", 0),
                                AvIncomeBalance = unpacker.GetDouble("st_busin2", 0),        //摊薄浮动盈亏
                                CostBalance = unpacker.GetDouble("prestkbanlance", 0),
                                UncomeBuyAmount = unpacker.GetInt("todaysbuystkqty", 0),
                                UncomeSellAmount = unpacker.GetInt("todaysellstkqty", 0),
                                EntrustSellAmount = unpacker.GetInt("busin2", 0),            //在途卖出数量
                                RealBuyAmount = unpacker.GetInt("realbuyamount", 0),       //买入成交数量
                                RealSellAmount = unpacker.GetInt("realsellamount", 0),      //卖出成交数量
                                ProfitRatio = unpacker.FindColIndex("profitratio") == -1 ? (unpacker.GetDouble("incomeratio", 0)) : unpacker.GetDouble("profitratio", 0),//证券盈亏比例
                                TotalIncome = unpacker.GetDouble("financeinfo", 0),        //总盈亏
                                ProfitCost = unpacker.GetDouble("pandl", 0),              //盈亏成本
                                TodayAvailPrVolume = unpacker.GetInt("presentamount", 0),
                                FrozenAmount = unpacker.GetInt("pledgeamount", 0),        //已冻结
                                UnFrozenAmount = unpacker.GetInt("unfrozenamount", 0),      //可解冻数量
                                MarketProfit = unpacker.GetDouble("acttotal", 0),
                                SurplusAmount = unpacker.GetInt("surplusamount", 0),         //剩余数量
                                PositionStr = unpacker.GetStr("poststr", ""),                   //定位串  
                                AccountCode = unpacker.GetStr("accountcode", ""),               //交易账户                                

                                AvCostPrice = unpacker.GetDouble("avcostprice", 0),           //均价
                                KeepCostPrice = unpacker.GetDouble("keepcostprice", 0),           //开仓均价
                                OpenDate = unpacker.GetInt("opendate", 0),                //开仓日期
                                InterestPrice = unpacker.GetDouble("interestprice", 0),
                                TradeUnit = unpacker.GetInt("tradeunit", 0),
                                SubscribableQty = unpacker.GetInt("subscribableqty", 0),         //当日可申购数量
                                RedeemableQty = unpacker.GetInt("redeemableqty", 0),           //当日可赎回数量

                                PreBuyBalance = unpacker.GetDouble("prebuybalance", 0),           //昨日买入股票金额
                                PreSellBalance = unpacker.GetDouble("presellbalance", 0),          //昨日卖出股票金额
                                TodayBuyBalance = unpacker.GetDouble("todaybuybalance", 0),         //今日买入股票金额
                                TodaySellBalance = unpacker.GetDouble("todaysellbalance", 0),        //今日卖出股票金额
                                AssetNo = unpacker.GetStr("assetno", ""),                     //集合资产编号
                                PurchaseRedeemableQty = unpacker.GetInt("purchaseredeemableqty", 0),
                                AssetPrice = unpacker.GetDouble("assetprice", 0)             //证券资产价格
                            };
                            // The position string is taken from every row, including rows dropped
                            // below, so paging still advances past rows with no stock code.
                            positionStr = response.PositionStr;
                            // Rows with an empty stock code are left out of Result but still count
                            // toward the page size.
                            if (response.StockCode != "")
                            {
                                reply.Result.Add(response);
                            }
                            unpacker.Next();
                            // count counts rows read, not rows kept. For example, a 50-row page in
                            // which 3 rows lack a stock code gives count 50 and 47 new results.
                            count++;
                        }
                    }),
                    ExceptionHandler = (ex =>
                    {
                        // The message is stored on the reply and logged, and the while condition
                        // checks reply.HasError before another page is requested. Rows added on
                        // earlier pages stay in Result.
                        reply.SetError(ex.Message);
                        UcfContext.LogError("PositionQuery error：" + ex.Message);
                    })
                }.Call();
                // An empty position string after a pass ends paging even when pageflag asks for
                // more. This also covers a first page with no rows, because positionStr is then
                // still empty.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // Result holds the kept rows of every page fetched, in the order the server returned
            // them.
            return reply;
        }
        #endregion

        #region 分两波查询信用持仓
        /// <summary>
        /// 融资融券持仓查询(369112,融资融券直接还款查询委托也用这个功能号369112)
        /// </summary>
        public async Task<Reply<MarginEntrustQryResponse>> QueryMarginPosition(MarginEntrustQryRequest request)
        {
            // The do-while overwrites count before testing it, so its starting value is never used
            // and one request is always sent when no relogin is pending.
            char pageFlag = '1';
            int count = request.QueryRequestNum;
            string positionStr = "";
            Reply<MarginEntrustQryResponse> reply = new Reply<MarginEntrustQryResponse>();
            // With a relogin pending, this overload sets a fixed error message on the reply itself
            // and makes no server call.
            if (ReloginRequired)
            {
                reply.SetError("本地模式不支持融资融券持仓查询，请联系售后。");
                return reply;
            }
            do
            {
                // As in the other overload, count tracks the rows read in this pass only; a pass
                // with zero rows ends the loop.
                count = 0;
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 369112,
                    PackerHandler = (packer =>
                    {
                        HeaderPacker(packer);
                        // These 21 field names pair by position with the 21 AddValue calls below;
                        // qsid, the first name, takes the first value.
                        packer.AddField("qsid", T2PackerFieldType.Int);
                        packer.AddField("opentype", T2PackerFieldType.Char);
                        packer.AddField("opensite", T2PackerFieldType.String);
                        packer.AddField("ufsiteno", T2PackerFieldType.Int);
                        packer.AddField("custid", T2PackerFieldType.String);
                        packer.AddField("fundid", T2PackerFieldType.String);
                        packer.AddField("password", T2PackerFieldType.String);
                        packer.AddField("userid", T2PackerFieldType.String);
                        packer.AddField("stockprop", T2PackerFieldType.Char);
                        packer.AddField("poststr", T2PackerFieldType.String);
                        packer.AddField("requestnum", T2PackerFieldType.Int);
                        packer.AddField("guid", T2PackerFieldType.String);
                        packer.AddField("clientinfo", T2PackerFieldType.String);
                        packer.AddField("ip", T2PackerFieldType.String);
                        packer.AddField("mac", T2PackerFieldType.String);
                        packer.AddField("accountcode", T2PackerFieldType.String);
                        packer.AddField("assetno", T2PackerFieldType.String);
                        packer.AddField("enentrustprop", T2PackerFieldType.String);
                        packer.AddField("entrustprop", T2PackerFieldType.String);
                        packer.AddField("exchtype", T2PackerFieldType.String);
                        packer.AddField("locatentrustno", T2PackerFieldType.String);
                        RequestPacker(packer, request);

                        // request.BranchNo is added twice, first for qsid and again fourth for
                        // ufsiteno, following the field order declared above.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // Sends the poststr from the last row of the previous pass so the server
                        // resumes after it; the empty initial value requests the first page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.EnEntrustProp);
                        packer.AddValue(request.EntrustProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.LocateEntrustNo);
                    }),
                    UnPackerHandler = (unpacker =>
                    {
                        // Unlike the other overload, every row is added whatever its stock code,
                        // and pageflag is never read, so pageFlag keeps its starting '1'.
                        while (!unpacker.IsEOF)
                        {
                            reply.Result.Add(new MarginEntrustQryResponse()
                            {
                                StockAccount = unpacker.GetStr("stkaccount"),
                                ExchangeType = unpacker.GetStr("exchtype"),
                                MarketNo = unpacker.GetStr("exchid"),
                                StockCode = unpacker.GetStr("stockcode"),
                                MarketValue = unpacker.GetDouble("marketvalue", 0),
                                KeepCost = unpacker.GetDouble("keepcost", 0),
                                TodayAmount = unpacker.GetInt("stqty", 0),
                                TodayReal = unpacker.GetInt("realqty", 0),
                                HistoryAmount = unpacker.GetInt("stqty2", 0),
                                HistoryReal = unpacker.GetInt("realqty2", 0),
                                TodayBuyAmount = unpacker.GetInt("todaystkbuyqty", 0),
                                TodaySellAmount = unpacker.GetInt("todaystksaleqty", 0),
                                RealBuyAmount = unpacker.GetInt("realbuyqty", 0),
                                RealSellAmount = unpacker.GetInt("realsaleqty", 0),
                                MaintenanceRet = unpacker.GetDouble("gageratio2", 0),
                                TodayCost = unpacker.GetDouble("fare2", 0),
                                SellPrice = unpacker.GetDouble("netprice", 0),
                                LastSellPrice = unpacker.GetDouble("preprice", 0),
                                BuyPrice = unpacker.GetDouble("buyprice", 0),
                                IncomeBalance = unpacker.GetDouble("income", 0),
                                TotalIncome = unpacker.GetDouble("altotal", 0),
                                TotalMarketIncome = unpacker.GetDouble("acttotal", 0),
                                MarketIncome = unpacker.GetDouble("actincome", 0),
                                EntrustSale = unpacker.GetInt("busin2", 0),
                                EntrustSaleReal = unpacker.GetInt("busin3", 0),
                                EnableSaleAmount = unpacker.GetInt("entrustamount", 0),
                                CollatNewAmount = unpacker.GetInt("futuresincome", 0),
                                BuySum = unpacker.GetDouble("cost", 0),
                                SellSum = unpacker.GetDouble("donefare", 0),
                                TotalCost = unpacker.GetDouble("costbalance", 0),
                                EnableRedemptionQty = unpacker.GetInt("enableredemptionqty", 0),
                                PledgeInQty = unpacker.GetInt("pledgeinqty", 0),
                                PledgeOutQty = unpacker.GetInt("pledgeoutqty", 0),
                                PledgeAssureRatio = unpacker.GetDouble("pledgeassureratio", 0),
                                PledgeOutRatio = unpacker.GetDouble("pledgeoutratio", 0),
                                PmtHoldExeCost = unpacker.GetDouble("pmtholdexecost", 0),
                                PmtHoldExeAmount = unpacker.GetInt("pmtholdexeamount", 0),
                                PmtHoldCost = unpacker.GetDouble("pmtholdcost", 0),
                                IncompenseCompSum = unpacker.GetDouble("incomepensecompsum", 0),
                                IncompenseChargeSum = unpacker.GetDouble("incomepensechargesum", 0),
                            });
                            // positionStr takes each row's poststr in turn and ends with the last
                            // row's value, which feeds the next request. A missing column gives an
                            // empty string, which stops paging.
                            positionStr = unpacker.GetStr("poststr", "");
                            unpacker.Next();
                            count++;
                        }
                    }),
                    ExceptionHandler = (ex) =>
                    {
                        // Stores the error on the reply and logs the raw message; the do-while
                        // condition checks HasError before requesting again.
                        reply.SetError(ex.Message);
                        UcfContext.LogError(ex.Message);
                    }
                }.Call();
            } while (!reply.HasError && pageFlag == '1' && count >= 1 && !string.IsNullOrEmpty(positionStr));
            // The reply carries the rows of every page fetched, including rows collected before
            // any error.
            return reply;
        }

        #endregion
    }
}
