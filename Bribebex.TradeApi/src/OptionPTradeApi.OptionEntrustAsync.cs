/*
 * Submits option orders and cancels them by building UFX function calls. Each method captures a
 * fresh reply and the stock account looked up for the request's exchange type. It then fills a
 * UfxFunction with three callbacks: the packer callback declares fields and appends request values
 * in a fixed sequence, the unpacker callback copies result columns into reply.Response, and the
 * exception callback records the error message on the reply. The method awaits Call and returns
 * the reply in every case, so callers must inspect it for an error rather than rely on an
 * exception.
 */
using TORREBEX.Communication;
using TORREBEX.Log;
using System;
using System.Threading.Tasks;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 期权P接口
    /// </summary>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Places an option order through function 362010; the result, or the error text from a
        /// failed call, comes back in the returned reply.
        /// </summary>
        public async Task<Reply<OptionEntrustResponse>> OptionEntrustAsync(OptionEntrustRequest request)
        {
            // Created before the function object so the unpacker and exception lambdas can capture
            // it and write into it while Call runs.
            var reply = new Reply<OptionEntrustResponse>();
            // Resolved once from the exchange type and captured by the packer lambda, which sends
            // it as the sixth value.
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);
            // The packer, unpacker and exception handlers set here are callbacks that run inside
            // Call, not when the object is built.
            var f = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362010,
                PackerHandler = packer =>
                {
                    // Runs before any field is declared here, so anything it writes comes ahead of
                    // this method's own field list.
                    packSender(packer);

                    #region 其他r
                    // These 26 declarations are matched by 26 AddValue calls below, counting the
                    // branch code in the separate region, and each value lands in the slot of the
                    // same position.
                    packer.AddField("SessionNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("EntrustDate", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustTime", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ReportNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BatchException", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ErrorNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ErrorInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustSimpleNo", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OrderNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OrderCount", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OrderIndex", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("CanOverPublish", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SiteNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("EntrustStatus", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("EntrustBS", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustOC", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OptionType", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("CoveredFlag", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustProp", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                    #endregion

                    // Runs after the field list and before the first value, with access to the
                    // whole request.
                    packRequestSender(packer, request);

                    #region 送上 r
                    /******************库上显示上送顺序和填写***************/
                    packer.AddValue(request.BranchNo);//1、营业部代码
                    #endregion

                    #region 填写委托下送顺序返回

                    // Values from here on follow the numbered sequence in the trailing comments,
                    // and inserting or removing one shifts every later value into the wrong slot.
                    packer.AddValue(request.OpEntrustWay);//2、委托方式
                    packer.AddValue(request.OpStation);//3、委托站点
                    packer.AddValue(request.BranchNo);//4、操作分支机构
                    packer.AddValue(request.ClientId);//5、客户代码
                    // The account looked up before packing, not a field of the request; it follows
                    // the client code here, while the cancel call sends it ahead of the client
                    // code.
                    packer.AddValue(stockAccount);//6、股东账户
                    packer.AddValue(request.FundAccount);//7、资金账户
                    packer.AddValue(request.Password);//8、客户密码
                    packer.AddValue('2');//9、密码类型-混合密码
                    packer.AddValue(request.UserToken);//10、用户令牌
                    packer.AddValue(request.AssetProp);//11、资产属性
                    packer.AddValue(request.ExchangeType);//12、交易市场类别
                    packer.AddValue(request.OptionCode);//13、期权代码
                    packer.AddValue(request.EntrustAmount);//14、委托数量
                    packer.AddValue(request.EntrustPrice);//15、委托价格
                    packer.AddValue(request.EntrustBS);//16、委托买卖类别
                    packer.AddValue(request.EntrustOC);//17、委托开平类别
                    packer.AddValue(request.OptionType);//18、期权类型c-认购c权证－认购p-认沽t-备兑b-锁定
                    packer.AddValue(request.CoveredFlag);//19、备兑标志0－非备兑1－股票备兑
                    packer.AddValue(request.EntrustProp);//20、委托属性
                    packer.AddValue(request.ClientGuid);//21、客户端GUID
                    packer.AddValue(request.ClientInfo);//22、客户端用户名
                    packer.AddValue(request.ClientIP);//23、客户端IP地址
                    packer.AddValue(request.ClientMAC);//24、客户端MAC地址
                    packer.AddValue(request.AccountCode);//25、账户识别码
                    packer.AddValue(request.AssetNo);//26、交易单元识别码

                    #endregion
                },
                UnPackerHandler = unpacker =>
                {
                    // The unpacker writes into the reply's existing response object, so the result
                    // travels back through the captured reply and not through a return value.
                    var response = reply.Response;
                    response.InitDate = unpacker.GetInt("InitDate");
                    // ReadErrorMessage's result is stored as the raw entrust number, and the next
                    // line passes it with the exchange type to FormatEntrustNo, whose output
                    // replaces it.
                    response.EntrustNo = ReadErrorMessage(unpacker);
                    response.EntrustNo = FormatEntrustNo(response.EntrustNo, request.ExchangeType);
                    // Report number, batch number and entrust time are all read as integers by
                    // column name.
                    response.ReportNo = unpacker.GetInt("ReportNo");
                    response.BatchNo = unpacker.GetInt("BatchNo");
                    response.EntrustTime = unpacker.GetInt("EntrustTime");
                },
                ExceptionHandler = ex =>
                {
                    // Only the exception's message is kept, and the reply is still returned
                    // normally after Call completes.
                    reply.SetError(ex.Message);
                }
            };
            // The handlers fill reply during this call, so reply must not be read before the await
            // finishes.
            await f.Call();
            return reply;
        }

        /// <summary>
        /// Cancels an existing option order through function 362011, following the same build, call
        /// and return pattern as the order method above.
        /// </summary>
        public async Task<Reply<OptionWithdrawResponse>> OptionWithdrawAsync(OptionWithdrawRequest request)
        {
            var reply = new Reply<OptionWithdrawResponse>();
            
            //EntrustNo为撤单委托客户端全编号
            request.EntrustNo = TrimEntrustNoSuffix(request.EntrustNo);
            // As in the order method, the stock account comes from the exchange type, not from the
            // request.
            var stockAccount = GetMalorneVexAccount(request.ExchangeType);

            var f = new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362011,
                PackerHandler = packer =>
                {
                    // Same position as in the order method, ahead of this call's own 19 field
                    // declarations.
                    packSender(packer);

                    #region 其他r
                    // This list has 19 entries, and the 19 values below, counting the branch code,
                    // fill them in order.
                    packer.AddField("SessionNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("EntrustDate", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("EntrustTime", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ReportNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ErrorNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ErrorInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("DealNum", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustSimpleNo", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("CanOverPublish", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OrderCount", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OrderNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OrderIndex", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SiteNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustStatus", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                    #endregion

                    // Runs with the request after its EntrustNo has already been trimmed, so it
                    // sees the shortened number.
                    packRequestSender(packer, request);

                    #region 送上 r
                    /******************库上显示上送顺序和填写***************/
                    packer.AddValue(request.BranchNo);//1、营业部代码
                    #endregion

                    #region 填写委托下送顺序返回

                    packer.AddValue(request.OpEntrustWay);//2、委托方式
                    packer.AddValue(request.OpStation);//3、委托站点
                    packer.AddValue(request.BranchNo);//4、操作分支机构
                    // The position differs from the order call, where the client code comes first,
                    // so the value sequence cannot be copied between the two methods.
                    packer.AddValue(stockAccount);//5、股东账户
                    packer.AddValue(request.ClientId);//6、客户代码
                    packer.AddValue(request.FundAccount);//7、资金账户
                    packer.AddValue(request.Password);//8、客户密码
                    packer.AddValue('2');//9、密码类型-混合密码
                    packer.AddValue(request.UserToken);//10、用户令牌
                    packer.AddValue(request.AssetProp);//11、资产属性
                    // The trimmed number produced before packing, not the full number the caller
                    // passed in.
                    packer.AddValue(request.EntrustNo);//12、委托序号
                    packer.AddValue(request.ExchangeType);//13、交易市场类别
                    packer.AddValue(request.ClientGuid);//14、客户端GUID
                    packer.AddValue(request.ClientInfo);//15、客户端用户名
                    packer.AddValue(request.ClientIP);//16、客户端IP地址
                    packer.AddValue(request.ClientMAC);//17、客户端MAC地址
                    packer.AddValue(request.AccountCode);//18、账户识别码
                    packer.AddValue(request.AssetNo);//19、交易单元识别码

                    #endregion

                },
                UnPackerHandler = unpacker =>
                {
                    var response = reply.Response;
                    response.InitDate = unpacker.GetInt("InitDate");
                    // The same ReadErrorMessage helper is reused here, but unlike the order method
                    // no FormatEntrustNo step follows.
                    response.EntrustNo = ReadErrorMessage(unpacker);//撤单成功的服务端返回全编号
                    response.EntrustNoOld = unpacker.GetStr("EntrustNoOld");//撤单成功的客户端原始委托编号
                },
                ExceptionHandler = ex =>
                {
                    // As with orders, a failure becomes error text on the reply and is not
                    // rethrown here.
                    reply.SetError(ex.Message);
                }
            };
            // Both the unpacker and the exception handler write into reply during this await,
            // before it is returned.
            await f.Call();
            return reply;
        }
    }
}
