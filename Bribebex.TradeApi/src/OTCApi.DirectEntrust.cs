/*
 * Wraps three OTC functions as async methods of the OTCApi partial class: changing an operator
 * password, querying direct-sale business records, and submitting a direct-sale entrust. Each
 * method creates a Reply and builds a UfxFunction for SysNodeId with a function number and three
 * handlers. The packer handler declares the named, typed fields and then adds the request values
 * in the same order. The unpacker handler copies the response into the reply, and the exception
 * handler records the exception message through SetError. After the awaited Call the reply is
 * returned; the query method repeats the call page by page.
 */
using TORREBEX.Communication;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Bribebex.TradeApi
{
    public partial class OTCApi : IOTCApi, ITradeApi
    {
        #region 密码

        /// <summary>
        /// 设置操作员密码请求
        /// </summary>
        public async Task<Reply<OTCOperatorModPwdResponse>> OTCOperatorModPwd(OTCOperatorModPwdRequest request)
        {
            // The reply is created before the call because the handler lambdas close over it and
            // fill it in; the same instance is returned at the end.
            var reply = new Reply<OTCOperatorModPwdResponse>();

            // The function is built with an object initializer and awaited through Call in one
            // expression, so the handlers are attached before the call runs.
            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_OPERATOR_PWD_MOD,

                PackerHandler = (packer) =>
                {
                    // The first fifteen fields, OpEntrustWay through OpPassword, form the same
                    // header used by all three methods here; only NewPassword is specific to this
                    // function.
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OperatorNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OpPassword", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("NewPassword", T2PackerFieldType.STRING, 16000000, 4);

                    // Values are appended in exactly the order the fields were declared above, one
                    // value per field, so adding, removing or reordering a field means changing
                    // both lists at the same place.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.NewPassword);
                },

                UnPackerHandler = (unpacker) =>
                {
                    var data = reply.Response;
                },

                ExceptionHandler = (ex) =>
                {
                    // An exception passed to this handler ends up on the reply as its message
                    // text, so callers see the failure on the returned Reply object.
                    reply.SetError(ex.Message);
                },
            }.Call();

            return reply;
        }

        #endregion

        #region 直销业务

        /// <summary>
        /// 直销业务查询
        /// </summary>
        public async Task<Reply<OTCDirectQryResponse>> OTCDirectQry(OTCDirectQryRequest request)
        {
            // One reply serves every page, so rows from all calls accumulate in the same result
            // list and a single SetError stops the loop below.
            var reply = new Reply<OTCDirectQryResponse>();
            // Seeding count with QueryRequestNum makes the loop condition count >= QueryRequestNum
            // true on the first pass, so at least one call is always made.
            var count = request.QueryRequestNum;
            // The first page is requested with this initial value; later pages send the
            // PositionStr taken from the last row of the previous page.
            var positionStr = "";

            // Pages through the results: a page that returns exactly QueryRequestNum rows triggers
            // another call, and a shorter page ends the loop. If QueryRequestNum is 0 or less,
            // only one call is made.
            // Example: with QueryRequestNum 50 and 120 rows, the pages hold 50, 50 and 20 rows, so
            // there are three calls.
            while (!reply.HasError && count >= request.QueryRequestNum)
            {
                // count is reset before each call so it holds only the rows returned by this page,
                // which the loop condition then compares against the page size.
                count = 0;

                await new UfxFunction(SysNodeId)
                {
                    FunctionNo = PTradeFunctionKey.FUNC_OTC_DIRECT_QRY,

                    PackerHandler = (packer) =>
                    {
                        packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("OpStation", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("ClientId", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("FundAccount", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("Password", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("UserToken", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("OperatorNo", T2PackerFieldType.STRING, 16000000, 4);
                        packer.AddField("OpPassword", T2PackerFieldType.STRING, 16000000, 4);
                        // QueryRequestNum and PositionStr are the only fields added beyond the
                        // common header; together they control the page size and where the page
                        // starts.
                        packer.AddField("QueryRequestNum", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("PositionStr", T2PackerFieldType.STRING, 16000000, 4);

                        packer.AddValue(request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.OperatorNo);
                        packer.AddValue(request.OpPassword);
                        packer.AddValue(request.QueryRequestNum);
                        // positionStr is the captured local, not request.PositionStr, so each call
                        // picks up the value left by the unpacker of the previous page.
                        packer.AddValue(positionStr);
                    },

                    UnPackerHandler = (unpacker) =>
                    {
                        // Rows are appended to reply.Result, the list shared across all pages,
                        // rather than to a per-page list.
                        var result = reply.Result;

                        // Every row of the page is read until the unpacker reports end of data,
                        // with each one mapped to its own response object.
                        while (!unpacker.IsEOF)
                        {
                            var data = new OTCDirectQryResponse
                            {
                                InitDate = unpacker.GetInt("InitDate"),
                                DirectNo = unpacker.GetInt("DirectNo"),
                                DirectStatus = unpacker.GetChar("DirectStatus"),
                                DirectbusiType = unpacker.GetStr("DirectbusiType"),
                                FundAccount = unpacker.GetStr("FundAccount"),
                                OperatorNo = unpacker.GetStr("OperatorNo"),
                                OperatorName = unpacker.GetStr("OperatorName"),
                                ProdtaNo = unpacker.GetStr("ProdtaNo"),
                                ProdCode = unpacker.GetStr("ProdCode"),
                                SwitchProdtaNo = unpacker.GetStr("SwitchProdtaNo"),
                                SwitchProdCode = unpacker.GetStr("SwitchProdCode"),
                                EntrustTime = unpacker.GetInt("EntrustTime"),
                                EntrustBalance = unpacker.GetDouble("EntrustBalance"),
                                EntrustAmount = unpacker.GetInt("EntrustAmount"),
                                DividendWay = unpacker.GetChar("DividendWay"),
                                AllotNo = unpacker.GetStr("AllotNo", ""),
                                AuditOperatorNoStr = unpacker.GetStr("AuditOperatorNoStr"),
                                AuditDate = unpacker.GetInt("AuditDate"),
                                AuditTime = unpacker.GetInt("AuditTime"),
                                Remark = unpacker.GetStr("Remark").Replace("[柜台单后期需核实]", "").Replace("\u0011", " | "),
                                PositionStr = unpacker.GetStr("PositionStr"),
                            };

                            // Only records whose DirectStatus is '0' are marked withdrawable; the
                            // same status is also required for auditing.
                            data.CanWithdraw = data.DirectStatus == '0';
                            // Auditing also needs a non-null operator in the request whose number
                            // does not appear in AuditOperatorNoStr, tested as substring
                            // containment.
                            data.CanAudit = data.DirectStatus == '0' && request.OperatorNo != null && !data.AuditOperatorNoStr.Contains(request.OperatorNo);
                            // CanExcute is true only for status '3', so no record can be both
                            // executable and withdrawable.
                            data.CanExcute = data.DirectStatus == '3';

                            // positionStr is overwritten for every row, so after the page it holds
                            // the last row's PositionStr, which becomes the start point of the
                            // next request.
                            positionStr = data.PositionStr;
                            result.Add(data);
                            // Next moves to the following row before the EOF check. The count
                            // tracks how many rows this page returned, so a full page leads to
                            // another call.
                            unpacker.Next();
                            count++;
                        }
                    },

                    ExceptionHandler = (ex) =>
                    {
                        reply.SetError(ex.Message);
                    },
                }.Call();

                // Without this check, a non-positive QueryRequestNum would keep count >=
                // QueryRequestNum true after every page, including empty ones. The loop would then
                // only end on an error.
                if (request.QueryRequestNum <= 0)
                {
                    break;
                }
            }

            return reply;
        }

        /// <summary>
        /// 直销业务委托
        /// </summary>
        public async Task<Reply<OTCDirectEntrustResponse>> OTCDirectEntrust(OTCDirectEntrustRequest request)
        {
            // The entrust follows the same single-call pattern as the password change, but with
            // nine order fields after the common header.
            var reply = new Reply<OTCDirectEntrustResponse>();

            await new UfxFunction(SysNodeId)
            {
                FunctionNo = PTradeFunctionKey.FUNC_OTC_DIRECT_ENTRUST,

                PackerHandler = (packer) =>
                {
                    packer.AddField("OpEntrustWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("BranchNo", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("FundAccount", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("Password", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("UserToken", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientGuid", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientInfo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientIP", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ClientMAC", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AccountCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("AssetNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OperatorNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("OpPassword", T2PackerFieldType.STRING, 16000000, 4);
                    // The product codes, the switch target codes, the amount as INT, the balance
                    // as DOUBLE, the dividend method as CHAR, AllotNo and the business type are
                    // sent together whatever the DirectbusiType is.
                    packer.AddField("ProdtaNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("ProdCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SwitchProdtaNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("SwitchProdCode", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("EntrustAmount", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("EntrustBalance", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("DividendWay", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("AllotNo", T2PackerFieldType.STRING, 16000000, 4);
                    packer.AddField("DirectbusiType", T2PackerFieldType.STRING, 16000000, 4);

                    // The order of these values must match the field list above, where
                    // EntrustAmount comes before EntrustBalance.
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                    packer.AddValue(request.OperatorNo);
                    packer.AddValue(request.OpPassword);
                    packer.AddValue(request.ProdtaNo);
                    packer.AddValue(request.ProdCode);
                    packer.AddValue(request.SwitchProdtaNo);
                    packer.AddValue(request.SwitchProdCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustBalance);
                    packer.AddValue(request.DividendWay);
                    packer.AddValue(request.AllotNo);
                    packer.AddValue(request.DirectbusiType);
                },

                UnPackerHandler = (unpacker) =>
                {
                    // Only DirectNo is taken from the response; it is the same key the query
                    // method returns for each direct-sale record.
                    reply.Response.DirectNo = unpacker.GetInt("DirectNo");
                },

                ExceptionHandler = (ex) =>
                {
                    reply.SetError(ex.Message);
                },
            }.Call();

            // The reply is returned whether it holds the DirectNo or an error message set by the
            // exception handler.
            return reply;
        }


        #endregion
    }
}
