/*
 * Queries UI3017 repurchase-side entrusts (national-standard repo and agreed repurchase) through
 * remote function 362882 and collects the returned rows into one reply. Unless the API is flagged
 * as needing relogin, QuerySecuBprEntrust builds a SecuBprEntrustQyrContext and calls the function
 * in a loop. On each call, PackRequest packs the current positionStr, UnpackResponse reads the
 * rows and HandleException takes any failure. UnpackResponse moves positionStr to the last row's
 * position string and counts the rows. Those two values and the reply's error flag decide whether
 * another page is requested.
 */
using TORREBEX.Communication;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        /// <summary>
        /// [UI3017]交收.回购方（国标回购与约定购回）请求响应
        /// </summary>
        private sealed class SecuBprEntrustQyrContext
        {
            public SecuBprEntrustQyrRequest request;
            public string positionStr;
            /// <summary>
            /// Owning API instance, used for FormatMessage and DetectReloginRequired, because a
            /// nested class has no implicit access to the outer instance's members.
            /// </summary>
            public PTradeApi Api;

            /// <summary>
            /// Collects rows from every page; once it holds an error, the paging loop ends.
            /// </summary>
            public Reply<SecuBprEntrustQyrResponse> reply;

            /// <summary>
            /// Rows read during the current call. The caller resets it to zero before each call and
            /// stops paging when it stays below one.
            /// </summary>
            public int count;

            internal void PackRequest(IT2Packer packer)
            {
                // 写入参数头
                HeaderPacker.Invoke(packer);
                // 写入请求头
                packer.AddField("8", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("102", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                // Field 3536 is the ninth declaration and receives positionStr, the ninth value;
                // UnpackResponse reads each row's position string from the same field.
                packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                /// 请求记录数
                packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);
                /// 管理方选项
                packer.AddField("7768", T2PackerFieldType.String, 16000000, 4);

                // Fifteen fields are declared above and fifteen values follow, paired by position,
                // so both lists must change together.
                RequestPacker.Invoke(packer, request);

                /// 委托方式
                packer.AddValue(request.OpEntrustWay);
                /// 站点地址
                packer.AddValue(request.OpStation);
                /// 分支机构
                packer.AddValue(request.BranchNo);
                /// 资产属性
                packer.AddValue(request.AssetProp);
                /// 客户号
                packer.AddValue(request.ClientId);
                /// 资金账号
                packer.AddValue(request.FundAccount);
                /// 密码
                packer.AddValue(request.Password);
                /// 身份令牌
                packer.AddValue(request.UserToken);
                /// 定位串
                packer.AddValue(positionStr);
                /// 请求记录数
                packer.AddValue(request.QueryRequestNum);
                /// 客户端标识
                packer.AddValue(request.ClientGuid);
                /// 客户端信息
                packer.AddValue(request.ClientInfo);
                /// 客户IP地址
                packer.AddValue(request.ClientIP);
                /// 客户MAC地址
                packer.AddValue(request.ClientMAC);
                // 管理方选项
                packer.AddValue(request.ActionIn);
            }

            /// <summary>
            /// Reads rows until IsEOF and appends one response per row to the shared reply. An
            /// empty buffer adds nothing and leaves count at zero, which ends paging.
            /// </summary>
            internal void UnpackResponse(IT2UnPacker unpacker)
            {
                while (!unpacker.IsEOF)
                {
                    // The explicit double-to-decimal cast on ExpireYearRate throws
                    // OverflowException for NaN, infinity or values beyond decimal's range.
                    // AssetNetValue and the other amounts stay double.
                    var item = new SecuBprEntrustQyrResponse
                    {
                        /// 资金账户
                        FundAccount = unpacker.GetStr("1032", ""),
                        /// 交易所类型
                        ExchangeType = unpacker.GetStr("1002", ""),
                        /// 股东账户
                        StockAccount = unpacker.GetStr("4210", ""),
                        /// 证券代码
                        StockCode = unpacker.GetStr("1712", ""),
                        /// 证券名称
                        StockName = unpacker.GetStr("1736", ""),
                        /// 买卖类别
                        EntrustBS = unpacker.GetChar("394", '0'),
                        /// 交易对方机构
                        OppoAgency = unpacker.GetStr("31796", ""),
                        /// 交易对手交易员
                        OppoTraderId = unpacker.GetStr("31822", ""),
                        /// 说明信息
                        Remark = unpacker.GetStr("3612", ""),
                        /// 协议机构编号
                        AgencyNo = unpacker.GetStr("11972", ""),
                        /// 年化收益率(%)
                        ExpireYearRate = (decimal)unpacker.GetDouble("31704", 0d),
                        ///保留调用席位号
                        PropSeatNo = unpacker.GetStr("31564", ""),
                        /// 交易员代码
                        TraderId = unpacker.GetStr("32830", ""),
                        /// 定位串
                        PositionStr = unpacker.GetStr("3536", ""),
                        RealDateBack = unpacker.GetInt("33848", 0),
                        /// 证券类别
                        StockType = unpacker.GetStr("1760", ""),
                        /// 委托序号
                        EntrustNo = unpacker.GetStr("346", ""),
                        /// 协议机构
                        AgencyName = unpacker.GetStr("34078", ""),
                        /// 资产净值
                        AssetNetValue = unpacker.GetDouble("34104", 0d),
                        /// 投资者名称
                        BprInvestorName = unpacker.GetStr("32710", ""),
                        /// 成交申报号
                        CbpconferID = unpacker.GetStr("11486", ""),
                        /// 该编码与UI4300业务参数表的‘回购产品类别’对应
                        EntrustProp = unpacker.GetStr("1328", ""),
                        /// 首次交易日期
                        FirstExchdate = unpacker.GetInt("34138", 0),
                        FunderRatio = unpacker.GetDouble("34170", 0d),
                        /// 资金占用天数
                        FundUsedDays = unpacker.GetInt("24552", 0),
                        /// 质押数量
                        ImpawnAmount = unpacker.GetInt("34198", 0),
                        /// 资金余额
                        ImpawnBalance = unpacker.GetDouble("34228", 0d),
                        /// 备用码
                        OldImpawnCode = unpacker.GetStr("34260", ""),
                        /// 对手机构名称
                        OppoAgencyName = unpacker.GetStr("33140", ""),
                        /// 原成交确认号
                        OrigCbpconferID = unpacker.GetStr("33064", ""),
                        /// 原委托日期
                        OrigEntrustDate = unpacker.GetInt("33102", 0),
                        /// 代理收益
                        Profit = unpacker.GetDouble("34294", 0d),
                        /// 管理方交易帐户名称
                        PropAccountName = unpacker.GetStr("34310", ""),
                        /// 管理方股东帐户
                        PropStockAccount = unpacker.GetStr("33468", ""),
                        /// 回购期限（天）
                        RepoTerm = unpacker.GetInt("34348", 0),
                        /// 申报到期日期
                        RepurchaseDate = unpacker.GetInt("33030", 0),
                        /// 申报席位号
                        SeatNo = unpacker.GetStr("8738", ""),
                        /// 交收金额
                        SettleBalance = unpacker.GetDouble("16516", 0d),
                        /// 交易终止日
                        SettleEndDate = unpacker.GetInt("34370", 0),
                        /// 质押券返还状态
                        BprsrcStatus = unpacker.GetChar("34404", '0'),
                    };
                    // 交易所标识合并进合同编号显示
                    item.EntrustNo = Api.FormatMessage(item.EntrustNo, item.ExchangeType);
                    /// 刷新 定位串
                    positionStr = item.PositionStr;
                    // Rows from all pages go into the same list in arrival order. positionStr
                    // already holds this row's position string, so after the loop it holds the
                    // last row's.
                    reply.Result.Add(item);
                    unpacker.Next();

                    // Counts only the rows of this call. A page of 50 rows leaves count at 50 and
                    // leads to another call; a page with no rows leaves it at 0 and ends the loop.
                    count++;
                }
            }

            /// <summary>
            /// Records the failure in the reply, so the paging loop stops before another call.
            /// </summary>
            internal void HandleException(Exception ex)
            {
                reply.SetError(ex.Message);
                // DetectReloginRequired receives the raw message; QuerySecuBprEntrust checks
                // ReloginRequired only once, before its first call.
                Api.DetectReloginRequired(ex.Message);
            }
        }
        /// <summary>
        /// [UI3017]交收.回购方（国标回购与约定购回）请求响应
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<SecuBprEntrustQyrResponse>> QuerySecuBprEntrust(SecuBprEntrustQyrRequest request)
        {
            // Shared by the pack, unpack and error callbacks across every page of this query.
            var instance = new SecuBprEntrustQyrContext
            {
                request = request,
                Api = this,
                reply = new Reply<SecuBprEntrustQyrResponse>()
            };

            // 离线模式，直接返回错误信息
            if (this.ReloginRequired)
            {
                // While ReloginRequired is set, no remote call is made and ReplyWithError fills
                // the reply instead.
                ReplyWithError(instance.reply);
                return instance.reply;
            }

            var continuationDatas = '1';

            // Seeding count with QueryRequestNum lets the first iteration run. A value of zero or
            // less skips the loop and returns an empty reply.
            instance.count = instance.request.QueryRequestNum;
            instance.positionStr = "";

            // Paging ends on an error, on a call that returns no rows, or on an empty position
            // string in the last row. With QueryRequestNum 50, pages of 50 and 20 rows both lead
            // to another call, and the loop stops only when a call returns nothing.
            while (!instance.reply.HasError && continuationDatas == '1' && instance.count >= 1)
            {
                // Reset so that count reflects only the rows of the coming call.
                instance.count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362882,
                    PackerHandler = instance.PackRequest,
                    UnPackerHandler = instance.UnpackResponse,
                    ExceptionHandler = instance.HandleException,
                }.Call();

                // Without this check, the next call would go out with an empty position string,
                // just like the first request.
                if (string.IsNullOrEmpty(instance.positionStr))
                    break;
            }

            return instance.reply;
        }
    }
}
