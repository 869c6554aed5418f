/*
 * Sends option combination-strategy requests over the UFX/T2 channel and turns the replies into
 * typed reply objects. Placing a combination order is handed to OptCombEntrustAsync. The two
 * queries, for combination order flow and for combination holdings, each build an UfxFunction. Its
 * PackerHandler writes field declarations followed by values in the same order, and its
 * UnPackerHandler reads one response object per returned row. Both queries page: the locator
 * string from the last row of one page goes out with the next request, and paging stops on a short
 * page or a recorded error, with rows from all pages gathered in one Reply.
 */
using FieldNameTable;
namespace Bribebex.TradeApi
{
    using System;
    using System.Runtime.CompilerServices;
    using TORREBEX.Communication;
    using System.Threading.Tasks;

    /// <summary>
    /// 组合交易类的API
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// 组合委托
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>回复</returns>
        public Task<Reply<OptionCombEntrustResponse>> OptionCombEntrust(OptionCombEntrustRequest request)
        {
            // Sent in the layout whose fields and values agree (OptCombEntrustAsync).
            return OptCombEntrustAsync(request);
        }

        /// <summary>
        /// 查询组合委托流水
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>回复</returns>
        public async Task<Reply<OptionQryCombEntrustFlowResponse>> OptionQryCombEntrustFlow(OptionQryCombEntrustFlowRequest request)
        {
            // Collects rows from every page. Rows added before an error stops paging stay in
            // Result, so a reply with HasError set can still hold a partial list.
            var reply = new Reply<OptionQryCombEntrustFlowResponse>();

            // The account is resolved once from the exchange type, and the same value is sent on
            // every page.
            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);

            // Seeded to the page threshold so the while condition holds on the first pass.
            // Math.Max(1, ...) keeps the threshold at least 1, so with QueryRequestNum 0 any page
            // of one or more rows counts as full and paging goes on.
            int count = Math.Max(1, request.QueryRequestNum);
            // An empty locator requests the first page. The unpacker overwrites it per row, and
            // because the packer lambda captures this variable, the next request sends the value
            // taken from the last row of the previous page.
            string positionStr = "";

            // Paging rule traced: with QueryRequestNum 50, a page of 50 rows leaves count at 50,
            // so another page is fetched. A later page of 20 rows gives 20 < 50 and the loop ends.
            // A page of zero rows also ends it.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so the test after the await sees only this page's row
                // count.
                count = 0;

                // The while condition reads count and reply after this await, so both must have
                // been updated by the handlers for the paging decision to be right.
                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362876,

                    PackerHandler = packer =>
                    {
                        this.packSender(packer);

                        // The field layout: the 18 declarations pair in order with the 18 AddValue
                        // calls below. Inserting, removing or reordering one side without the
                        // other shifts every later value into the wrong field.
                        packer.AddField(FieldNames.Get(15346), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(8010), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(15640), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16576), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16604), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(15704), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(16628), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(3536), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);

                        this.packRequestSender(packer, request);

                        // Values follow the declaration order. BranchNo appears twice because the
                        // first and fourth declared fields both take it. ExchangeType fills the
                        // field keyed 1002, the same key the response's ExchangeType is read from.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // A fixed password category, sent on every page whatever the request
                        // holds.
                        packer.AddValue('2'); // 交易密码类型 密码类别 0 资金密码 1 交易密码 2 通讯密码（卖断必须要输入卖断密码）除系统登录登出功能外，其他功能都不支持通讯密码
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp); // 资产属性  0: 期货账户 1: 证券账户
                        packer.AddValue(request.ExchangeType); // 交易所代码
                        packer.AddValue(stockAccount); // 股东账户
                        packer.AddValue(request.OptCombCode); // 组合策略代码 策略代码
                        packer.AddValue(request.OptCombId); // 组合代码 最大长度=16
                        packer.AddValue(request.SortDirection); // 排序方向 “0”代表倒排，“1”代表顺排
                        packer.AddValue(request.CombBS); // 组合买卖方向
                        // Empty on the first page, then the locator of the last row received.
                        packer.AddValue(positionStr); // 明细定位串
                        // Sent exactly as given, even 0, while the loop's full-page threshold uses
                        // at least 1.
                        packer.AddValue(request.QueryRequestNum); // 查询请求个数 最大长度=10
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // Reads every row of this page. A field absent from a row falls back to
                        // the default passed in (0, empty string or '0'), so a missing value looks
                        // the same as a real zero.
                        while (!unpacker.IsEOF)
                        {
                            var array = new OptionQryCombEntrustFlowResponse();

                            array.InitDate = unpacker.GetInt(FieldNames.Get(1356), 0);
                            array.EntrustNo = unpacker.GetStr(FieldNames.Get(346), "");
                            array.EntrustTime = unpacker.GetInt(FieldNames.Get(584), 0);
                            array.EntrustStatus = unpacker.GetChar(FieldNames.Get(518), '0');
                            array.EntrustProp = unpacker.GetStr(FieldNames.Get(1328), "");
                            array.OptCombId = unpacker.GetStr(FieldNames.Get(16604), "");
                            array.FirstOptionCode = unpacker.GetStr(FieldNames.Get(16646), "");
                            array.FirstOptionName = unpacker.GetStr(FieldNames.Get(16806), "");
                            array.FirstOptholdType = unpacker.GetChar(FieldNames.Get(16684), '0');
                            array.FirstOptionType = unpacker.GetChar(FieldNames.Get(16884), '0');
                            array.FirstOptAmount = unpacker.GetInt(FieldNames.Get(16922), 0);
                            array.SecondOptionCode = unpacker.GetStr(FieldNames.Get(16724), "");
                            array.SecondOptionName = unpacker.GetStr(FieldNames.Get(16844), "");
                            array.SecondOptholdType = unpacker.GetChar(FieldNames.Get(16764), '0');
                            array.SecondOptionType = unpacker.GetChar(FieldNames.Get(16956), '0');
                            array.SecondOptAmount = unpacker.GetInt(FieldNames.Get(16996), 0);
                            array.CombBS = unpacker.GetChar(FieldNames.Get(16628), '0');
                            array.OptCombCode = unpacker.GetStr(FieldNames.Get(16576), "");
                            array.EntrustAmount = unpacker.GetInt(FieldNames.Get(456), 0);
                            array.BusinessAmount = unpacker.GetInt(FieldNames.Get(550), 0);
                            array.ExchangeType = unpacker.GetStr(FieldNames.Get(1002), "");
                            array.CancelInfo = unpacker.GetStr(FieldNames.Get(1466), "");
                            array.PreUsedBailBalance = unpacker.GetDouble(FieldNames.Get(20408), 0);
                            array.UsedBailBalance = unpacker.GetDouble(FieldNames.Get(15864), 0);
                            array.MarginPreUfz = unpacker.GetDouble(FieldNames.Get(20454), 0);
                            array.MarginUfz = unpacker.GetDouble(FieldNames.Get(20486), 0);
                            array.EntrustBS = unpacker.GetChar(FieldNames.Get(394), '0');
                            array.EntrustOC = unpacker.GetChar(FieldNames.Get(1086), '0');
                            array.CoveredFlag = unpacker.GetChar(FieldNames.Get(1110), '0');
                            array.EntrustPrice = unpacker.GetDouble(FieldNames.Get(1138), 0);
                            array.BusinessPrice = unpacker.GetDouble(FieldNames.Get(1240), 0);
                            array.BusinessBalance = unpacker.GetDouble(FieldNames.Get(1204), 0);
                            array.WithdrawAmount = unpacker.GetInt(FieldNames.Get(2756), 0);
                            array.EntrustType = unpacker.GetChar(FieldNames.Get(1176), '0');
                            // Overwritten on each row, so only the last row's locator survives to
                            // start the next page.
                            positionStr = unpacker.GetStr(FieldNames.Get(3536), "");

                            reply.Result.Add(array);

                            // Next advances the cursor so IsEOF eventually turns true. count then
                            // records the row toward the page-full test.
                            unpacker.Next();
                            count++;
                        }
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();
            }

            // Holds every row gathered plus any message set by ExceptionHandler.
            return reply;
        }

        /// <summary>
        /// 查询组合持仓
        /// </summary>
        /// <param name="request">请求</param>
        /// <returns>回复</returns>
        public async Task<Reply<OptionQryCombHoldResponse>> OptionQryCombHold(OptionQryCombHoldRequest request)
        {
            // Same paging scheme as the flow query, against function 362890.
            var reply = new Reply<OptionQryCombHoldResponse>();

            var stockAccount = this.GetMalorneVexAccount(request.ExchangeType);

            // Seeded to the threshold so the first page is always requested; see the flow query
            // for the traced stop rule.
            int count = Math.Max(1, request.QueryRequestNum);
            string positionStr = "";

            // Continues only while no error is set and the last page came back at least max(1,
            // QueryRequestNum) rows long.
            while (!reply.HasError && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Per-page counter, cleared so an earlier page's rows don't keep the loop alive.
                count = 0;

                await new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362890,

                    PackerHandler = packer =>
                    {
                        this.packSender(packer);

                        // 19 declarations pair in order with the 19 values below. Compared with
                        // the flow query, the sort-direction and buy/sell values give way to the
                        // two leg codes and the query mode, so both lists must change together.
                        packer.AddField(FieldNames.Get(15346), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNames.Get(5508), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(5540), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(1690), T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField(FieldNames.Get(3628), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(1032), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(94), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(8010), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(142), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(2732), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(1002), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(15640), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16576), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16604), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16646), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(16724), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(13312), T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField(FieldNames.Get(3536), T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField(FieldNames.Get(6116), T2PackerFieldType.INT, 16000000, 4);

                        this.packRequestSender(packer, request);

                        // Same leading values as the flow query, in the same order, including
                        // BranchNo sent for two fields.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue('2'); // 交易密码类型 密码类别 0 资金密码 1 交易密码 2 通讯密码（卖断必须要输入卖断密码）除系统登录登出功能外，其他功能都不支持通讯密码
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp); // 资产属性  0: 期货账户 1: 证券账户
                        packer.AddValue(request.ExchangeType); // 交易所代码
                        // Resolved once before the loop and reused on every page.
                        packer.AddValue(stockAccount); // 股东账户
                        packer.AddValue(request.OptCombCode); // 组合策略代码 策略代码
                        packer.AddValue(request.OptCombId); // 组合代码
                        packer.AddValue(request.FirstOptionCode); // 第一腿合约代码
                        packer.AddValue(request.SecondOptionCode); // 第二腿合约代码
                        packer.AddValue(request.QueryMode); // 查询模式 0 所有记录 1 可用的头寸 2 不可用的头寸
                        // Carries the last row's locator from the previous page. The empty initial
                        // value requests the first page.
                        packer.AddValue(positionStr); // 定位串
                        // Sent unchanged even when 0, although the loop compares against at least
                        // 1.
                        packer.AddValue(request.QueryRequestNum); // 查询请求个数 最大长度=10
                    },

                    UnPackerHandler = unpacker =>
                    {
                        // One response object per row. Absent fields take the defaults passed in.
                        while (!unpacker.IsEOF)
                        {
                            var item = new OptionQryCombHoldResponse();

                            item.InitDate = unpacker.GetInt(FieldNames.Get(1356), 0);
                            item.AssetProp = unpacker.GetChar(FieldNames.Get(1042), '0');
                            item.ExchangeType = unpacker.GetStr(FieldNames.Get(1002), "");
                            item.StockAccount = unpacker.GetStr(FieldNames.Get(1032), "");
                            item.OptCombId = unpacker.GetStr(FieldNames.Get(16604), "");
                            item.OptCombCode = unpacker.GetStr(FieldNames.Get(16576), "");
                            item.FirstOptionCode = unpacker.GetStr(FieldNames.Get(16646), "");
                            item.FirstOptionName = unpacker.GetStr(FieldNames.Get(16806), "");
                            item.FirstOptholdType = unpacker.GetChar(FieldNames.Get(16684), '0');
                            item.FirstOptionType = unpacker.GetChar(FieldNames.Get(16884), '0');
                            item.SecondOptionCode = unpacker.GetStr(FieldNames.Get(16724), "");
                            item.SecondOptionName = unpacker.GetStr(FieldNames.Get(16844), "");
                            item.SecondOptholdType = unpacker.GetChar(FieldNames.Get(16764), '0');
                            item.SecondOptionType = unpacker.GetChar(FieldNames.Get(16956), '0');
                            item.YdPosiQty = unpacker.GetInt(FieldNames.Get(1094), 0);
                            item.TdPosiQty = unpacker.GetInt(FieldNames.Get(766), 0);
                            item.FrzQty = unpacker.GetInt(FieldNames.Get(576), 0);
                            item.RealOpenQty = unpacker.GetInt(FieldNames.Get(1476), 0);
                            item.PreClosePrice = unpacker.GetDouble(FieldNames.Get(2490), 0);
                            item.RealOpenCost = unpacker.GetDouble(FieldNames.Get(1464), 0);
                            item.SumRealCloseProfit = unpacker.GetDouble(FieldNames.Get(2026), 0);
                            item.PositionProfit = unpacker.GetDouble(FieldNames.Get(1562), 0);
                            item.HoldMargin = unpacker.GetDouble(FieldNames.Get(7150), 0);
                            item.PreOptPrem = unpacker.GetDouble(FieldNames.Get(1540), 0);
                            item.ContactUnit = unpacker.GetInt(FieldNames.Get(706), 0);
                            item.PreTotalPrice = unpacker.GetDouble(FieldNames.Get(638), 0);
                            item.CoveredFlag = unpacker.GetChar(FieldNames.Get(706), '0');
                            item.SurCoveredQty = unpacker.GetInt(FieldNames.Get(998), 0);
                            // Each row replaces the locator, so only the last row's value is used
                            // for the next request.
                            positionStr = unpacker.GetStr(FieldNames.Get(3536), "");

                            reply.Result.Add(item);

                            // Advancing and counting together drive both the inner EOF loop and
                            // the outer page-full test.
                            unpacker.Next();
                            count++;
                        }

                        // Written back after every page, so on return request.PositionStr holds
                        // the locator of the last row received across all pages. A page with no
                        // rows leaves the previous value in place. Callers can see this change on
                        // the request they passed in.
                        request.PositionStr = positionStr;
                    },

                    ExceptionHandler = ex => reply.SetError(ex.Message),
                }.Call();
            }

            // Returns all pages' rows, with the error message set if any call failed.
            return reply;
        }
    }
}
