/*
 * Runs two option-account queries through the trading gateway: a paged query of executed deals and
 * a single-call query of fund assets. Each method builds a UfxFunction, declares the request
 * fields and then appends values in PackerHandler, turns returned rows into response objects in
 * UnPackerHandler, and records exceptions on the Reply instead of throwing. The deal query repeats
 * the call and passes a position string from the last row of one page into the next request. It
 * stops when a page comes back short, is flagged as final, or fails.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权交易API
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Collects every deal page into one Reply. It loops over calls to the gateway, and all
        /// pages share positionStr, pageFlag and count, which the unpacker closure updates between
        /// calls.
        /// </summary>
        public async Task<Reply<OptionQryDealResponse>> OptionQryDealAsync(OptionQryDealRequest request)
        {
            Reply<OptionQryDealResponse> reply = new Reply<OptionQryDealResponse>();
            // Empty on the first request, so no position is sent; later requests carry the value
            // read from the previous page's last row.
            string positionStr = "";
            // Starts at '1' so the loop body runs at least once; after that, each returned row
            // overwrites it.
            char pageFlag = '1';
            // Seeded with the page size so the fullness test in the loop condition passes before
            // any page has been read. Math.Max turns a zero or negative QueryRequestNum into 1.
            int count = Math.Max(1, request.QueryRequestNum);
            // Continues only while the last page was full. With QueryRequestNum = 50, a page of 50
            // rows with flag '1' triggers another call, and a page of 30 rows ends the loop. With
            // QueryRequestNum = 0 the threshold is 1, so paging goes on until an empty page or a
            // flag other than '1'.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call, so the loop condition sees only the rows of the page
                // just received.
                count = 0;
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362845,
                    PackerHandler = packer =>
                    {
                        // packSender declares the leading fields and packRequestSender below
                        // supplies their values. Both calls must stay ahead of the field and value
                        // lists that follow.
                        packSender(packer);
                        packer.AddField("15346", T2PackerFieldType.Int);            // 查询类型
                        packer.AddField("5508", T2PackerFieldType.Char);             // 操作站点
                        packer.AddField("5540", T2PackerFieldType.String);             // 操作IP地址
                        packer.AddField("1690", T2PackerFieldType.Int);             // 起始日期 -1表示从头开始
                        packer.AddField("3628", T2PackerFieldType.String);             // 终止日期
                        packer.AddField("1032", T2PackerFieldType.String);             // 资金账号
                        packer.AddField("94", T2PackerFieldType.String);               // 客户密码
                        packer.AddField("8010", T2PackerFieldType.Char);             // 密码类型
                        packer.AddField("142", T2PackerFieldType.String);              // 身份标识
                        packer.AddField("2732", T2PackerFieldType.Char);             // 资产属性
                        packer.AddField("1002", T2PackerFieldType.String);             // 交易市场
                        packer.AddField("15640", T2PackerFieldType.String);            // 投资者证券账户
                        packer.AddField("1060", T2PackerFieldType.String);             // 证券代码
                        packer.AddField("1712", T2PackerFieldType.String);             // 标的证券代码
                        packer.AddField("15704", T2PackerFieldType.Char);            // 定位方向
                        packer.AddField("13312", T2PackerFieldType.Char);            // 查询方式
                        packer.AddField("3536", T2PackerFieldType.String);             // 定位串
                        packer.AddField("6116", T2PackerFieldType.Int);             // 请求数量
                        packer.AddField("15798", T2PackerFieldType.Char);            // 查询标志
                        packer.AddField("8686", T2PackerFieldType.String);             // 客户端ID
                        packer.AddField("8712", T2PackerFieldType.String);             // IP地址
                        packer.AddField("8418", T2PackerFieldType.String);             // 网卡地址
                        packer.AddField("8440", T2PackerFieldType.String);             // 备用字符串
                        packer.AddField("612", T2PackerFieldType.String);             // 账户代码
                        packer.AddField("4240", T2PackerFieldType.String);             // 资产编码

                        packRequestSender(packer, request);
                        // Values are matched to the declared fields by position, so adding,
                        // removing or reordering a field means making the same change at the same
                        // place in this value list.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // A fixed character is sent here, not a value taken from the request.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.StockCode);
                        packer.AddValue(request.SortDirection);
                        packer.AddValue(request.QueryMode);
                        // On the first call this is empty; on later calls it is the position
                        // string saved from the last row of the previous page.
                        packer.AddValue(positionStr);
                        // The page size requested from the server is the same number the loop
                        // condition uses to decide whether a page was full.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.QueryType);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read on every row, so the last row of the page decides whether more
                            // pages follow. If the field is absent, the default '1' leaves the
                            // decision to the row count alone.
                            pageFlag = unpacker.GetChar("17582", '1');
                            var data = new OptionQryDealResponse();
                            data.InitDate = unpacker.GetInt("1356", 0);
                            data.ExchangeType = unpacker.GetStr("1002", "");
                            data.FundAccount = unpacker.GetStr("1032", "");
                            data.OptionAccount = unpacker.GetStr("15640", "");
                            data.OptionCode = unpacker.GetStr("1060", "");
                            data.ContractCode = unpacker.GetStr("15432", "");
                            data.StockCode = unpacker.GetStr("1712", "");
                            data.EntrustBS = unpacker.GetChar("394", '0');
                            data.EntrustOC = unpacker.GetChar("1086", '0');
                            data.CoveredFlag = unpacker.GetChar("1110", '0');
                            data.ReportNo = unpacker.GetInt("1426", 0);
                            data.EntrustNo = unpacker.GetStr("346", "");
                            data.BusinessId = unpacker.GetStr("740", "");
                            data.RealType = unpacker.GetChar("1378", '0');
                            data.RealStatus = unpacker.GetChar("1400", '0');
                            data.EntrustProp = unpacker.GetStr("1328", "");
                            data.OptionName = unpacker.GetStr("15464", "");
                            data.BusinessAmount = unpacker.GetInt("550", 0);
                            data.BusinessPrice = unpacker.GetDouble("1240", 0);
                            data.BusinessBalance = unpacker.GetDouble("1204", 0);
                            data.BusinessTime = unpacker.GetInt("808", 0);
                            // Runs after ExchangeType has been read, because the reformatting of
                            // the raw entrust number depends on it.
                            data.EntrustNo = FormatEntrustNo(data.EntrustNo, data.ExchangeType);
                            // Overwritten on each row, so the value left after the page is the
                            // last row's, and that value becomes the position for the next
                            // request.
                            positionStr = unpacker.GetStr("3536", "");
                            data.AccountCode = unpacker.GetStr("612", "");
                            data.AssetNo = unpacker.GetStr("4240", "");
                            data.TotalFee = unpacker.GetDouble("17604", 0);
                            data.EntrustType = unpacker.GetChar("1176", '0');

                            // Drops any row where EntrustType, RealType or RealStatus is '2'. Only
                            // rows that pass are returned to the caller.
                            if (data.EntrustType != '2' && data.RealType != '2' && data.RealStatus != '2')
                            {
                                reply.Result.Add(data);
                            }

                            unpacker.Next();
                            // Counted whether or not the row was kept, so filtered rows still
                            // count toward a full page and do not end paging early.
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // Marks the reply as failed, and HasError then ends the while loop once
                        // the current call returns.
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Holds the accumulated rows from all pages read, together with any error that was
            // set.
            return reply;
        }

        /// <summary>
        /// Queries fund assets in a single call with no paging, so all rows come from one response.
        /// </summary>
        public async Task<Reply<OptionQryAssetResponse>> OptionQryAssetAsync(OptionQryAssetRequest request)
        {
            Reply<OptionQryAssetResponse> reply = new Reply<OptionQryAssetResponse>();

            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362846,
                PackerHandler = packer =>
                {
                    packSender(packer);
                    packer.AddField("15346", T2PackerFieldType.Int);            // 查询类型
                    packer.AddField("5508", T2PackerFieldType.Char);             // 操作站点
                    packer.AddField("5540", T2PackerFieldType.String);             // 操作IP地址
                    packer.AddField("1690", T2PackerFieldType.Int);             // 起始日期 -1表示从头开始
                    packer.AddField("3628", T2PackerFieldType.String);             // 终止日期
                    packer.AddField("1032", T2PackerFieldType.String);             // 资金账号
                    packer.AddField("94", T2PackerFieldType.String);               // 客户密码
                    packer.AddField("8010", T2PackerFieldType.Char);             // 密码类型
                    packer.AddField("142", T2PackerFieldType.String);              // 身份标识
                    packer.AddField("2732", T2PackerFieldType.Char);             // 资产属性
                    packer.AddField("3650", T2PackerFieldType.String);             // 币种代码
                    packer.AddField("8686", T2PackerFieldType.String);             // 客户端ID
                    packer.AddField("8712", T2PackerFieldType.String);             // IP地址
                    packer.AddField("8418", T2PackerFieldType.String);             // 网卡地址
                    packer.AddField("8440", T2PackerFieldType.String);             // 备用字符串
                    packer.AddField("612", T2PackerFieldType.String);             // 账户代码
                    packer.AddField("4240", T2PackerFieldType.String);             // 资产编码
                    
                    // As in the deal query, packSender and packRequestSender handle the leading
                    // fields. The values below must follow the field declarations above in the
                    // same order.
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // A fixed character is sent here, just as in the deal query.
                    packer.AddValue('2');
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
                UnPackerHandler = unpacker =>
                {
                    // Every returned row is added without filtering, and the loop ends once the
                    // unpacker reaches end of data.
                    while (!unpacker.IsEOF)
                    {
                        var data = new OptionQryAssetResponse();
                        data.InitDate = unpacker.GetInt("1356", 0);
                        data.BranchNo = unpacker.GetInt("1208", 0);
                        data.FundAccount = unpacker.GetStr("1032", "");
                        data.AssetProp = unpacker.GetChar("2732", '0');
                        data.PreBalance = unpacker.GetDouble("20", 0);
                        data.Balance = unpacker.GetDouble("21", 0);
                        data.EnableBalance = unpacker.GetDouble("22", 0);
                        data.OutBalance = unpacker.GetDouble("23", 0);
                        data.InBalance = unpacker.GetDouble("24", 0);
                        data.OtherEnableBalance = unpacker.GetDouble("48", 0);
                        data.PrimaryAssetProperty = unpacker.GetChar("15466", '0');
                        data.PrimaryShareholderQuota = unpacker.GetStr("15468", "");
                        data.PremissionValue = unpacker.GetStr("15490", "");
                        data.OpenRestrictedValue = unpacker.GetStr("15500", "");
                        data.OpenedValue = unpacker.GetStr("15472", "");
                        data.CoveredRestrictedValue = unpacker.GetStr("15506", "");
                        data.CoveredValue = unpacker.GetStr("15474", "");
                        data.GuaranteeCapital = unpacker.GetDouble("15444", 0);
                        data.RealTimeMarginValue = unpacker.GetDouble("15522", 0);
                        data.IncomeBalance = unpacker.GetDouble("204", 0);
                        data.FareBalance = unpacker.GetDouble("15710", 0);
                        data.MarketValue = unpacker.GetDouble("15712", 0);
                        data.MarginSale = unpacker.GetDouble("621", 0);
                        data.AllotAssetValue = unpacker.GetDouble("669", 0);
                        data.AccountCode = unpacker.GetStr("612", "");
                        data.AssetNo = unpacker.GetStr("4240", "");
                        data.AccountName = unpacker.GetStr("15784", "");
                        data.AccountType = unpacker.GetChar("615", '0');
                        data.AggregateValue = unpacker.GetStr("761", "");
                        data.DayBoughtAmount = unpacker.GetStr("804", "");
                        data.DaySoldAmount = unpacker.GetStr("825", "");
                        reply.Result.Add(data);

                        unpacker.Next();
                    }
                },
                ExceptionHandler = ex =>
                {
                    // The failure is recorded on the reply, and the method still returns normally.
                    reply.SetError(ex.Message);
                }
            }.Call();

            return reply;
        }
    }
}
