/*
 * Runs a paged entrust query over UFX function 362880 and gathers every returned row into one
 * reply, and also builds the request packet for a contract query. QueryExtfinEntrust loops over
 * calls, and each call sends the position string taken from the last row of the previous page. The
 * packer and unpacker lambdas share the locals positionStr, sendcount and reply, so rows from all
 * pages accumulate in reply.Result. A pending relogin prevents any call, and an exception from a
 * call records an error on the reply.
 */
using TORREBEX.Communication;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 交易API对象
    /// </summary>
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        /// <summary>
        /// 委托查询
        /// </summary>
        public async Task<Reply<ExtfinEntrustQyrResponse>> QueryExtfinEntrust(ExtfinEntrustQyrRequest request)
        {
            // One reply object is shared by every page, so rows from all calls accumulate in its
            // Result and its HasError is checked before each further call.
            Reply<ExtfinEntrustQyrResponse> reply = new Reply<ExtfinEntrustQyrResponse>();
            //关闭交易
            if (ReloginRequired)
            {
                // When a relogin is pending, no request is sent; ReplyWithError fills the reply
                // and it is returned with no rows.
                ReplyWithError(reply);
                return reply;
            }
            // Nothing in the loop changes autoDown, so paging ends only on an error, a page with
            // no rows, or an empty position string.
            char autoDown = '1';//默认启用自动下翻
            // Seeding sendcount with the requested page size lets the first pass run when that
            // size is at least 1; a QueryRequestNum of 0 or less skips the loop and returns an
            // empty reply. positionStr starts empty for the first request.
            int sendcount = request.QueryRequestNum;
            string positionStr = "";
            // Trace with QueryRequestNum 50: a first page of 50 rows and a second of 10 rows both
            // leave sendcount above 0, so a third call is made, and only a page with no rows ends
            // the loop; a short page does not stop paging by itself.
            while (!reply.HasError && autoDown == '1' && sendcount >= 1)
            {
                // Reset so sendcount counts only the rows of the page being fetched now; the
                // unpacker raises it once per row.
                sendcount = 0;
                // The call is awaited before the position check below, so positionStr already
                // holds the value written by this page's unpacker.
                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = 362880,
                    PackerHandler = packer =>
                    {
                        // Fields are declared first with their T2 types, then values are added
                        // below in the same order, one value per declared field.
                        HeaderPacker(packer);
                        packer.AddField(Fd.OpEntrustWay, T2PackerFieldType.DFD_TYPE_CHAR);//委托方式
                        packer.AddField(Fd.OpStation, T2PackerFieldType.DFD_TYPE_STR);//站点地址
                        packer.AddField(Fd.BranchNo, T2PackerFieldType.DFD_TYPE_INT);//分支机构
                        packer.AddField(Fd.AssetProp, T2PackerFieldType.DFD_TYPE_CHAR);//资产属性
                        packer.AddField(Fd.ClientId, T2PackerFieldType.DFD_TYPE_STR);//客户号
                        packer.AddField(Fd.FundAccount, T2PackerFieldType.DFD_TYPE_STR);//资金账户
                        packer.AddField(Fd.Password, T2PackerFieldType.DFD_TYPE_STR);//密码
                        packer.AddField(Fd.UserToken, T2PackerFieldType.DFD_TYPE_STR);//用户token
                        packer.AddField(Fd.PositionStr, T2PackerFieldType.DFD_TYPE_STR);//定位串
                        packer.AddField(Fd.EntrustType, T2PackerFieldType.DFD_TYPE_CHAR);//委托方式
                        packer.AddField(Fd.QueryRequestNum, T2PackerFieldType.DFD_TYPE_INT);//请求数量
                        packer.AddField(Fd.ClientGuid, T2PackerFieldType.DFD_TYPE_STR);//客户端唯一标识
                        packer.AddField(Fd.ClientInfo, T2PackerFieldType.DFD_TYPE_STR);//客户端信息
                        packer.AddField(Fd.ClientIP, T2PackerFieldType.DFD_TYPE_STR);//客户端IP
                        packer.AddField(Fd.ClientMAC, T2PackerFieldType.DFD_TYPE_STR);//客户端MAC
                        // RequestPacker receives the whole request and runs after the last field
                        // declaration and before the first value.
                        RequestPacker(packer, request);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        // The captured positionStr, not a request field, is sent here, so each
                        // later call carries the position string read from the last row of the
                        // previous page.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.EntrustType);
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Reads rows until the unpacker reports end of data; an empty result set
                        // adds nothing and leaves sendcount at 0.
                        while (!unpacker.IsEOF)
                        {
                            var item = new ExtfinEntrustQyrResponse
                            {
                                InitDate = unpacker.GetInt(Fd.InitDate),
                                EntrustNo = unpacker.GetStr(Fd.EntrustNo),
                                FundAccount = unpacker.GetStr(Fd.FundAccount),
                                ExchangeType = unpacker.GetStr(Fd.ExchangeType),
                                StockAccount = unpacker.GetStr(Fd.StockAccount),
                                StockCode = unpacker.GetStr(Fd.StockCode),
                                StockName = unpacker.GetStr(Fd.StockName),
                                EntrustBS = unpacker.GetChar(Fd.Entrust_bs),
                                EntrustType = unpacker.GetChar(Fd.EntrustType),
                                EntrustProp = unpacker.GetStr(Fd.EntrustProp),
                                EntrustAmount = unpacker.GetInt(Fd.EntrustAmount),
                                OppoAgency = unpacker.GetStr(Fd.OppoAgency),
                                OppoTraderId = unpacker.GetStr(Fd.OppoTraderId),
                                OppoBondInvestorType = unpacker.GetStr(Fd.OppoBondInvestorType),
                                OppoBondInvestorId = unpacker.GetStr(Fd.OppoBondInvestorId),
                                Remark = unpacker.GetStr(Fd.Remark),
                                AgencyNo = unpacker.GetStr(Fd.AgencyNo),
                                BackBalance = unpacker.GetDouble(Fd.BackBalance),
                                BondInvestorId = unpacker.GetStr(Fd.BondInvestorId),
                                BondInvestorName = unpacker.GetStr(Fd.BondInvestorName),
                                BondInvestorType = unpacker.GetStr(Fd.BondInvestorType),
                                CancelInfo = unpacker.GetStr(Fd.CancelInfo),
                                CbpBusinessID = unpacker.GetStr(Fd.CbpBusinessID),
                                CancelSerialno = unpacker.GetStr(Fd.CancelSerialno),
                                CbpcontractID = unpacker.GetStr(Fd.CbpconTractID),
                                ClearBalance = unpacker.GetDouble(Fd.ClearBalance),
                                ClientID = unpacker.GetStr(Fd.ClientId),
                                CompactTerm = unpacker.GetInt(Fd.CompactTerm),
                                CurrDate = unpacker.GetInt(Fd.CurrDate),
                                CurrTime = unpacker.GetInt(Fd.CurrTime),
                                DateBack = unpacker.GetInt(Fd.DateBack),
                                EntrustBalance = unpacker.GetDouble(Fd.EntrustBalance),
                                EntrustStatus = unpacker.GetChar(Fd.EntrustStatus),
                                ExpireYearRate = unpacker.GetDouble(Fd.ExpireYearRate),
                                ImpawnstockCount = unpacker.GetInt(Fd.ImpawnstockCount),
                                JoinReportID = unpacker.GetStr(Fd.JoinReportID),
                                OppoBondInvestorName = unpacker.GetStr(Fd.OppoBondInvestorName),
                                OrderID = unpacker.GetStr(Fd.OrderID),
                                OrigEntrustDate = unpacker.GetInt(Fd.OrigEntrustDate),
                                PrevBalance = unpacker.GetDouble(Fd.PrevBalance),
                                PropBranchNo = unpacker.GetStr(Fd.PropBranchNo),
                                PropSeatNo = unpacker.GetStr(Fd.PropSeatNo),
                                PropStockAccount = unpacker.GetStr(Fd.PropStockAccount),
                                ReportAccount = unpacker.GetStr(Fd.ReportAccount),
                                BranchNo = unpacker.GetInt(Fd.BranchNo),
                                ReportID = unpacker.GetStr(Fd.ReportID),
                                SeatNo = unpacker.GetStr(Fd.SeatNo),
                                TradeID = unpacker.GetStr(Fd.TradeID),
                                TraderId = unpacker.GetStr(Fd.TraderId),
                                TrdsubType = unpacker.GetStr(Fd.TrdsubType),
                                PositionStr = unpacker.GetStr(Fd.PositionStr),
                                DisposalFlag = unpacker.GetInt(Fd.DisposalFlag),
                                GraceDays = unpacker.GetInt(Fd.GraceDays)
                            };
                            // EntrustNo is replaced by FormatMessage's result, computed from the
                            // raw entrust number and the row's ExchangeType.
                            item.EntrustNo = FormatMessage(item.EntrustNo, item.ExchangeType);
                            //获取定位串
                            positionStr = item.PositionStr;
                            // positionStr is overwritten by each row in turn, so after the page it
                            // holds the last row's value, which the next call sends.
                            reply.Result.Add(item);
                            unpacker.Next();
                            // Counting rows here is what keeps the outer loop going; a page with
                            // no rows ends it.
                            sendcount++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        // The error message goes on the shared reply, whose HasError the loop
                        // condition checks; rows added by earlier pages are kept.
                        // DetectReloginRequired is handed the same message.
                        reply.SetError(ex.Message);
                        DetectReloginRequired(ex.Message);
                    }
                }.Call();
                // Leaving when the last row's position string is empty stops paging when there is
                // no position to resume from; after a page with no rows positionStr keeps the
                // previous page's value, and the sendcount check ends the loop instead.
                if (string.IsNullOrEmpty(positionStr))
                    break;
            }
            // The reply holds every row from all pages, or an error plus whatever rows were read
            // before it.
            return reply;
        }

        /// <summary>
        /// 合同查询请求打包
        /// </summary>
        private static void BuildContractRequestPacker(IT2Packer packer, ExtfinContractQyrRequest request, string positionStr)
        {
            // Builds the contract query packet in the same declare-then-fill layout as the entrust
            // query, without EntrustType and with two status filters declared last.
            HeaderPacker(packer);
            packer.AddField(Fd.OpEntrustWay, T2PackerFieldType.DFD_TYPE_CHAR);//委托方式
            packer.AddField(Fd.OpStation, T2PackerFieldType.DFD_TYPE_STR);//站点地址
            packer.AddField(Fd.BranchNo, T2PackerFieldType.DFD_TYPE_INT);//分支机构
            packer.AddField(Fd.AssetProp, T2PackerFieldType.DFD_TYPE_CHAR);//资产属性
            packer.AddField(Fd.ClientId, T2PackerFieldType.DFD_TYPE_STR);//客户号
            packer.AddField(Fd.FundAccount, T2PackerFieldType.DFD_TYPE_STR);//资金账户
            packer.AddField(Fd.Password, T2PackerFieldType.DFD_TYPE_STR);//密码
            packer.AddField(Fd.UserToken, T2PackerFieldType.DFD_TYPE_STR);//用户token
            packer.AddField(Fd.PositionStr, T2PackerFieldType.DFD_TYPE_STR);//定位串
            packer.AddField(Fd.QueryRequestNum, T2PackerFieldType.DFD_TYPE_INT);//请求数量
            packer.AddField(Fd.ClientGuid, T2PackerFieldType.DFD_TYPE_STR);//客户端唯一标识
            packer.AddField(Fd.ClientInfo, T2PackerFieldType.DFD_TYPE_STR);//客户端信息
            packer.AddField(Fd.ClientIP, T2PackerFieldType.DFD_TYPE_STR);//客户端IP
            packer.AddField(Fd.ClientMAC, T2PackerFieldType.DFD_TYPE_STR);//客户端MAC
            packer.AddField(Fd.EnBusinessStatus, T2PackerFieldType.DFD_TYPE_STR);//业务状态
            packer.AddField(Fd.EnContractStatus, T2PackerFieldType.DFD_TYPE_STR);//合同状态
            // As in the entrust query, RequestPacker runs between the field declarations and the
            // values.
            RequestPacker(packer, request);

            packer.AddValue(request.OpEntrustWay);
            packer.AddValue(request.OpStation);
            packer.AddValue(request.BranchNo);
            packer.AddValue(request.AssetProp);
            packer.AddValue(request.ClientId);
            packer.AddValue(request.FundAccount);
            packer.AddValue(request.Password);
            packer.AddValue(request.UserToken);
            // positionStr comes from the caller rather than the request, so a paging loop can pass
            // the last row's position string from the previous page on each call.
            packer.AddValue(positionStr);
            packer.AddValue(request.QueryRequestNum);
            packer.AddValue(request.ClientGuid);
            packer.AddValue(request.ClientInfo);
            packer.AddValue(request.ClientIP);
            packer.AddValue(request.ClientMAC);
            // The two status values come last, matching the order of their field declarations
            // above.
            packer.AddValue(request.EnBusinessStatus);
            packer.AddValue(request.EnContractStatus);
        }
    }
}
