/*
 * Implements a password change and two paged queries, each as a UfxFunction bound to the shared
 * t2DataHandler and SysNodeId. Every PackerHandler calls packSender, declares typed fields, calls
 * packRequestSender and then appends one value per declared field in the same order. The awaited
 * Call runs the handlers, and any failure reaches the returned Reply through ExceptionHandler. The
 * two queries repeat the call in a loop. Each new request carries the position string of the last
 * returned row, and the loop stops when the page flag is not '1', a page comes back short, or the
 * reply holds an error. Rows from all pages are added to one Reply.
 */
using System;
using TORREBEX.Communication;
using Bribebex.Core;
using Bribebex.Debug;
using Newtonsoft.Json;
using System.Threading.Tasks;


namespace Bribebex.TradeApi
{
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        /// <summary>
        /// Sends one request with function number 362101 and reads no answer rows, so the only
        /// outcome recorded in the reply is an error message from ExceptionHandler.
        /// </summary>
        public async Task<Reply<ModifyPwdResponse>> ModifyPwd(ModifyPwdRequest request)
        {
            Reply<ModifyPwdResponse> reply = new Reply<ModifyPwdResponse>();
            // The handlers are lambdas that write into the local reply, so reply holds the outcome
            // once the awaited Call completes.
            await new UfxFunction(t2DataHandler, SysNodeId)
            {
                FunctionNo = 362101,
                PackerHandler = packer =>
                {
                    // packSender runs before any field is declared and packRequestSender before
                    // any value is added; the fields and the values below are matched by position,
                    // so both lists must change together and in the same order.
                    packSender(packer);
                    // The packer type of each field must suit the value added in the same
                    // position, e.g. field 1690 is declared Int and later receives BranchNo, 5508
                    // is Char and receives OpEntrustWay.
                    packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                    packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8010", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                    packer.AddField("8040", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                    packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);

                    //请求参数
                    packRequestSender(packer, request);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.PasswordType);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // NewPassword fills field 8040, the only field here that OptionQryAssign does
                    // not also declare.
                    packer.AddValue(request.NewPassword);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);

                },
                ExceptionHandler = ex =>
                {
                    // Only the message of the exception handed to this handler is kept in the
                    // reply.
                    reply.SetError(ex.Message);
                }
            }.Call();
            return reply;
        }

        #region 期权指派查询
        /// <summary>
        /// Calls function 362850 once per page until paging ends and adds every returned row to a
        /// single reply.
        /// </summary>
        public async Task<Reply<OptionQryAssignResponse>> OptionQryAssign(OptionQryAssignRequest request)
        {
            Reply<OptionQryAssignResponse> reply = new Reply<OptionQryAssignResponse>();
            // Paging cursor: empty for the first page, then field 3536 of the last row of the
            // previous page; the lambdas capture this local itself, so the value set in
            // UnPackerHandler is what the next PackerHandler sends.
            string positionStr = "";
            // '1' lets the first iteration run; afterwards it holds field 17582 of the last row
            // read.
            char pageFlag = '1';
            // Starting count at the threshold makes the loop condition true on entry; Math.Max
            // keeps the threshold at least 1 when QueryRequestNum is zero or negative.
            int count = Math.Max(1, request.QueryRequestNum);

            // Another page is fetched only while there is no error, the last flag is '1' and the
            // last call returned at least a full page. Example: QueryRequestNum 50 with pages of
            // 50 then 20 rows gives two calls and 70 results; a page with no rows stops the loop
            // because 0 is below the threshold.
            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))
            {
                // Reset before each call so count holds only this page's row count.
                count = 0;
                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362850,
                    PackerHandler = packer =>
                    {
                        packSender(packer);
                        packer.AddField("15346", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8010", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1002", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("15640", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("16026", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1060", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("6116", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);

                        //请求参数
                        packRequestSender(packer, request);
                        // BranchNo is added twice, for fields 15346 and 1690, the first and fourth
                        // fields declared above.
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Field 8010, which ModifyPwd fills from request.PasswordType, is fixed to
                        // '2' here whatever the request holds.
                        packer.AddValue('2');
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.OptionAccount);
                        packer.AddValue(request.HoldType);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(positionStr);
                        // The raw QueryRequestNum goes into field 6116 even when it is below 1 and
                        // the loop threshold has been raised to 1.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        // Each answer row becomes one result; if no rows come back, pageFlag and
                        // positionStr keep their earlier values and count stays 0.
                        while (!unpacker.IsEOF)
                        {
                            // Overwritten on every row, so only the last row's flag decides
                            // paging; when the field is absent the default '1' leaves the row
                            // count test as the stop condition.
                            pageFlag = unpacker.GetChar("17582", '1');
                            OptionQryAssignResponse result = new OptionQryAssignResponse()
                            {
                                FundAccount = unpacker.GetStr("1032", ""),
                                ExchangeType = unpacker.GetStr("1002", ""),
                                OptionAccount = unpacker.GetStr("15640", ""),
                                HoldType = unpacker.GetChar("16026", '0'),
                                OptionCode = unpacker.GetStr("1060", ""),//期权代码
                                StockCode = unpacker.GetStr("1712", ""),
                                OptionName = unpacker.GetStr("15464", ""),
                                OptionType = unpacker.GetChar("15374", '0'),
                                ExercisePrice = unpacker.GetDouble("15516", 0),
                                ExerciseAmount = unpacker.GetInt("16414", 0),
                                ExefrozenBalance = unpacker.GetDouble("16448", 0),
                                SettleAmount = unpacker.GetInt("16486", 0),
                                SettleBalance = unpacker.GetDouble("16516", 0),
                                EntrustBS = unpacker.GetChar("394", '0'),
                                EntrustOC = unpacker.GetChar("1086", '0'),
                                CoveredFlag = unpacker.GetChar("1110", '0'),
                                DeliverDate = unpacker.GetInt("20380", 0),
                            };
                            // Read after the result is built and overwritten per row, so the next
                            // request resumes after the last row of this page; this response type
                            // keeps no copy of it.
                            positionStr = unpacker.GetStr("3536", "");
                            reply.Result.Add(result);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            // Returned once the loop ends, with the rows of every fetched page in reply.Result.
            return reply;
        }
        #endregion

        /// <summary>
        /// Fetches records page by page through function 362851 with the same cursor, page flag and
        /// row count loop as OptionQryAssign.
        /// </summary>
        public async Task<Reply<CapitalFlowQryResponse>> CapitalFlowQry(CapitalFlowQryRequest request)
        {
            Reply<CapitalFlowQryResponse> reply = new Reply<CapitalFlowQryResponse>();
            char pageFlag = '1';
            string positionStr = "";
            int count = Math.Max(1, request.QueryRequestNum);            //每次查询记录数

            while (!reply.HasError && pageFlag == '1' && count >= Math.Max(1, request.QueryRequestNum))  //若存在下一页并且没有错误 
            {
                count = 0;//每次查询请求中，实际条目数

                await new UfxFunction(t2DataHandler, SysNodeId)
                {
                    FunctionNo = 362851,
                    PackerHandler = packer =>
                    {
                        packSender(packer);
                        // Unlike OptionQryAssign, these fields include no row count, so the loop's
                        // count test compares each page with the caller's QueryRequestNum, not
                        // with a size packed into the request.
                        packer.AddField("5508", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("5540", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("1690", T2PackerFieldType.Int, 16000000, 4);
                        packer.AddField("3628", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("142", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("2732", T2PackerFieldType.Char, 16000000, 4);
                        packer.AddField("1032", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("94", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("3536", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8686", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8712", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8418", T2PackerFieldType.String, 16000000, 4);
                        packer.AddField("8440", T2PackerFieldType.String, 16000000, 4);

                        //请求参数
                        packRequestSender(packer, request);
                        // Values follow this method's own field order, which differs from
                        // OptionQryAssign: BranchNo is third here and the cursor is ninth.
                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // Same cursor as in OptionQryAssign: empty on the first call, then field
                        // 3536 of the previous page's last row.
                        packer.AddValue(positionStr);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                    },
                    UnPackerHandler = unpacker =>
                    {
                        while (!unpacker.IsEOF)
                        {
                            // Read per row, so the last row of the page decides whether another
                            // call is made.
                            pageFlag = unpacker.GetChar("17582", '1');
                            // Fields read without a default rely on the unpacker's own defaults;
                            // the chained assignment on PositionStr keeps the cursor on each row
                            // and also updates positionStr for the next request.
                            CapitalFlowQryResponse result = new CapitalFlowQryResponse()
                            {
                                SerialNo = unpacker.GetStr("6678", ""),
                                BusinessName = unpacker.GetStr("13524"),
                                MoneyType = unpacker.GetStr("3650"),
                                BusinessDate = unpacker.GetInt("10022"),
                                BusinessTime = unpacker.GetInt("808"),
                                BusinessFlag = unpacker.GetStr("13124"),
                                OccurBalance = unpacker.GetDouble("7814"),
                                PostBalance = unpacker.GetDouble("16548"),
                                Remark = unpacker.GetStr("3612"),
                                PositionStr = positionStr = unpacker.GetStr("3536"),
                            };
                            reply.Result.Add(result);
                            unpacker.Next();
                            count++;
                        }
                    },
                    ExceptionHandler = ex =>
                    {
                        reply.SetError(ex.Message);
                    }
                }.Call();
            }
            return reply;
        }
    }
}
