/*
 * Sends a securities borrowing entrust with function number 362239 and maps the result into a
 * Reply<RefStkLendResponse>. The shareholder account is resolved before the call, and the packer
 * lambda then writes the header, the field list and one row of values. When no error was recorded,
 * the unpacker copies the entrust number, exchange contract number, trade date, time and base rate
 * into the response. It then pushes a pending entrust record through
 * UfxCallback.HandleEntrustReply. Exceptions raised during the call end up as a message on the
 * same captured reply.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
        public async Task<Reply<RefStkLendResponse>> RefStkLendAsync(RefStkLendRequest request)
        {
            Reply<RefStkLendResponse> reply = new Reply<RefStkLendResponse>();
            // A null or empty request.StockAccount falls back to
            // GetStockAccount(request.ExchangeType); any non-empty value is sent unchanged. This
            // runs once, before the packer lambda that captures the result.
            var stockAccount = string.IsNullOrEmpty(request.StockAccount)
                ? GetStockAccount(request.ExchangeType)
                : request.StockAccount;                

            var fun = new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362239,
                PackerHandler = packer =>
                {
                    // HeaderPacker is called before this method's own field declarations, and
                    // RequestPacker after them but before the value row, so whatever they add sits
                    // in those positions relative to the columns below.
                    HeaderPacker(packer);
                    // Twenty columns, matched by position to the twenty AddValue calls below; for
                    // example, the tenth column, stock account, takes the tenth value, the
                    // resolved stockAccount.
                    packer.AddField(SSFields.UFX_OP_ENTRUST_WAY, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(SSFields.UFX_OP_STATION, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_BRANCH_NO, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_ID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_FUND_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_PASSWORD, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_USER_TOKEN, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_ASSET_PROP, T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField(SSFields.UFX_EXCHANGE_TYPE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_STOCK_ACCOUNT, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_STOCK_CODE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_ENTRUST_AMOUNT, T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField(SSFields.UFX_REF_TERM, T2PackerFieldType.INT, 16000000, 4);  // 期限
                    packer.AddField(SSFields.UFX_REFBUSI_CODE, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CBPCONFER_ID, T2PackerFieldType.STRING, 16000000, 4);  // 会议编号
                    packer.AddField(SSFields.UFX_CLIENT_GUID, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_INFO, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_IP, T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField(SSFields.UFX_CLIENT_MAC, T2PackerFieldType.STRING, 16000000, 4);
                    // The base rate is declared as a string column here, while the reply value is
                    // read back with GetDouble.
                    packer.AddField(SSFields.UFX_REF_BASE_RATE, T2PackerFieldType.STRING, 16000000, 4);  // 基准利率
                    RequestPacker(packer, request);
                    packer.AddValue(request.OpEntrustWay);  // 委托方式（投资端点传入）
                    packer.AddValue(request.OpStation); // 操作站点（投资端点传入）
                    packer.AddValue(request.BranchNo);// 营业部代码
                    packer.AddValue(request.ClientId);// 客户代码
                    packer.AddValue(request.FundAccount);// 资金账号
                    packer.AddValue(request.Password); // 密码
                    packer.AddValue(request.UserToken); // 用户令牌
                    packer.AddValue(request.AssetProp);// 产品属性（输入具体值，0：就是自然人证券户 1：专户 ，2：产品户）
                    packer.AddValue(request.ExchangeType); // 交易所代码（报价所在市场 1:上交所 2:深交所，必须根据股票代码反查交易所代码）
                    // Sends the resolved local stockAccount rather than request.StockAccount, so
                    // the fallback chosen above is what reaches the counter.
                    packer.AddValue(stockAccount); // 股东代码（根据交易所类型取，上交所：资金账号，深交所：股东帐户）
                    packer.AddValue(request.StockCode);// 证券代码
                    packer.AddValue(request.EntrustAmount);// 委托数量
                    packer.AddValue(request.RefTerm);// 拆借期限（输入具体的拆借期限，单位为天。如7、14、28、90）
                    packer.AddValue(request.RefbusiCode);// 业务代码（”171101”:上海固定利息借入，”171301”:深圳固定利息借入 ）
                    packer.AddValue(request.CbpconferId);//会议编号
                    packer.AddValue(request.ClientGuid);// 终端编号： 主板驱动生成的唯一 ID，机构端（公链）可以为空
                    packer.AddValue(request.ClientInfo);//备注： 机构端（公链）可以为空
                    packer.AddValue(request.ClientIP);// 终端 IP
                    packer.AddValue(request.ClientMAC);// 终端 MAC
                    packer.AddValue(request.RefbaseRate);//基准利率
                },
                UnPackerHandler = unpacker =>
                {
                    if (!reply.HasError)
                    {
                        var rsp = reply.Response;
                        rsp.EntrustNo = unpacker.GetStr(SSFields.UFX_ENTRUST_NO); // 委托编号
                        rsp.RealReportNo = unpacker.GetStr(SSFields.UFX_REAL_REPORT_NO);// 场内合同编号
                        rsp.InitDate = unpacker.GetInt(SSFields.UFX_INIT_DATE); // 交易日期
                        rsp.EntrustTime = unpacker.GetInt(SSFields.UFX_ENTRUST_TIME); // 委托时间
                        // Unlike the other reads, this one passes 0 as a second argument to
                        // GetDouble.
                        rsp.RefbaseRate = unpacker.GetDouble(SSFields.UFX_REF_BASE_RATE, 0);//基准利率

                        // Unlike the notification in RefApplySloAsync, this one carries InitDate
                        // from the reply and sets EntrustProp to the business code, such as
                        // "171101" for the Shanghai fixed-interest borrowing described above.
                        // EntrustingAmount equals the full EntrustAmount.
                        UfxCallback.HandleEntrustReply(new EntrustQryResponse
                        {
                            InitDate = rsp.InitDate,
                            EntrustNo = rsp.EntrustNo,
                            ExchangeType = request.ExchangeType,
                            StockCode = request.StockCode,
                            FundAccount = request.FundAccount,
                            EntrustAmount = request.EntrustAmount,
                            EntrustingAmount = request.EntrustAmount,
                            EntrustPrice = 0,
                            EntrustStatus = Convert.ToChar("0"),
                            EntrustTime = rsp.EntrustTime,
                            QuoteNo = request.QuoteNo,
                            EntrustProp = request.RefbusiCode
                        }, false);
                    }
                },
                ExceptionHandler = ex =>
                {
                    // Stores only the exception message, which the caller sees as an error on the
                    // returned Reply.
                    reply.SetError(ex.Message);
                }
            };
            // Awaited so that the reply is returned only after the call and its handlers have
            // finished with it.
            await fun.Call();
            return reply;
        }
    }
}
