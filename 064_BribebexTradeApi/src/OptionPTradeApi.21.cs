using TORREBEX.Communication;
using TORREBEX.Log;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <content>
    /// 该部份包含期权接口
    /// </content>
    public partial class OptionPTradeApi : IOptionApi, ITradeApi
    {
        public async Task<Reply<OptionEntrustResponse>> OptionEntrust(OptionEntrustRequest request)
        {
            Reply<OptionEntrustResponse> reply = new Reply<OptionEntrustResponse>();

            UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362010,
                PackerHandler = (packer) =>
                {
                    // The sender header fields must be packed before the request's own fields so
                    // the gateway reads them first.
                    this.packSender(packer);

                    // Every field declared here is filled positionally by the AddValue calls
                    // below, so adding, removing or reordering a field requires the same change in
                    // the value list.
                    packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtfs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("czryh", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("thzfdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("fundid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("category", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opsource", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("bz", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("jylb", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zqdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("wtsl", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtjg", T2PackerFieldType.DOUBLE, 16000000, 4);
                    packer.AddField("fsxh", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("wtjgb2", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("zqlx", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("gfzhgdh", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("transtocode", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientinfo", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientmac", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("cpzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zcdyh", T2PackerFieldType.VARCHAR, 16000000, 4);

                    // The request sender values are written before the values below, matching the
                    // order of the header fields declared above.
                    this.packRequestSender(packer, request);

                    // BranchNo is sent twice because two declared fields take the branch number.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    // The constant '2' fills the category field for this function and does not
                    // come from the request.
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.OptionCode);
                    packer.AddValue(request.EntrustAmount);
                    packer.AddValue(request.EntrustPrice);
                    packer.AddValue(request.EntrustBS);
                    packer.AddValue(request.EntrustOC);
                    packer.AddValue(request.OptionType);
                    packer.AddValue(request.CoveredFlag);
                    packer.AddValue(request.EntrustProp);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);

                },
                UnPackerHandler = (unpacker) =>
                {
                    // The response object is filled in place on the reply that the method returns,
                    // so no assignment back to the reply is needed.
                    var res = reply.Response;
                    res.InitDate = unpacker.GetInt("wtrq", 0);
                    res.EntrustNo = this.ReadErrorMessage(unpacker);
                    res.ReportNo = unpacker.GetInt("bbxh", 0);
                    res.BatchNo = unpacker.GetInt("pch", 0);
                    res.EntrustTime = unpacker.GetInt("wtsj", 0);
                },
                ExceptionHandler = (ex) =>
                {
                    // Any failure during the call is recorded on the reply instead of thrown, so
                    // callers must check the reply for an error before using the response.
                    reply.SetError(ex.Message);
                }
            };


            // The reply is returned only after the call completes, so the unpacker or exception
            // handler has already run by then.
            await function.Call();

            return reply;

        }

        public async Task<Reply<OptionWithdrawResponse>> OptionWithdraw(OptionWithdrawRequest request)
        {
            Reply<OptionWithdrawResponse> reply = new Reply<OptionWithdrawResponse>();

            UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
            {
                FunctionNo = 362011,
                PackerHandler = (packer) =>
                {
                    // Header fields go first, as in the order entry call, and the field list below
                    // must stay aligned one to one with the values.
                    this.packSender(packer);
                    packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("wtfs", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("ip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("czryh", T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("thzfdm", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zjzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("fundid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("category", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("opsource", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("bz", T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("htxh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("jylb", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientid", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientinfo", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientip", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("clientmac", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("cpzh", T2PackerFieldType.VARCHAR, 16000000, 4);
                    packer.AddField("zcdyh", T2PackerFieldType.VARCHAR, 16000000, 4);

                    this.packRequestSender(packer, request);

                    // BranchNo is packed twice here as well, to fill both branch fields.
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.OpEntrustWay);
                    packer.AddValue(request.OpStation);
                    packer.AddValue(request.BranchNo);
                    packer.AddValue(request.ClientId);
                    packer.AddValue(request.FundAccount);
                    packer.AddValue(request.Password);
                    packer.AddValue('2');
                    packer.AddValue(request.UserToken);
                    packer.AddValue(request.AssetProp);
                    // The entrust number identifies which earlier order the gateway should cancel.
                    packer.AddValue(request.EntrustNo);
                    packer.AddValue(request.ExchangeType);
                    packer.AddValue(request.ClientGuid);
                    packer.AddValue(request.ClientInfo);
                    packer.AddValue(request.ClientIP);
                    packer.AddValue(request.ClientMAC);
                    packer.AddValue(request.AccountCode);
                    packer.AddValue(request.AssetNo);
                },
                UnPackerHandler = (unpacker) =>
                {
                    var res = reply.Response;
                    res.InitDate = unpacker.GetInt("wtrq", 0);
                    res.EntrustNo = this.ReadErrorMessage(unpacker);
                    res.EntrustNoOld = unpacker.GetStr("wthth", "");
                },
                ExceptionHandler = (ex) =>
                {
                    // A failed cancel is reported through the reply rather than as an exception.
                    reply.SetError(ex.Message);
                }
            };

            await function.Call();

            return reply;
        }

        public async Task<Reply<OptionQryEntrustResponse>> OptionQryEntrust(OptionQryEntrustRequest request)
        {
            Reply<OptionQryEntrustResponse> reply = new Reply<OptionQryEntrustResponse>();

            char pageFlag = '1';

            int count = request.QueryRequestNum;
            // Paging stops on the first error, when the gateway returns a page flag other than
            // '1', or when a page comes back with fewer rows than requested. Seeding count with
            // QueryRequestNum makes the first call always run. For example, with 50 rows
            // requested, a page of 50 rows triggers another call and a page of 30 ends the loop.
            while (!reply.HasError && ('1' == pageFlag && count >= request.QueryRequestNum))
            {
                // The count is reset before each call because the unpacker closure increments it
                // once per row of the current page only.
                count = 0;
                UfxFunction function = new UfxFunction(this.t2DataHandler, this.SysNodeId)
                {
                    FunctionNo = 362856,
                    PackerHandler = (packer) =>
                    {
                        // This query packs the network header through PackNet instead of the
                        // sender helpers used by the entry and cancel calls.
                        this.PackNet(packer);
                        packer.AddField("gddm", T2PackerFieldType.VARCHAR, 16000000, 4);
                        packer.AddField("yybdm", T2PackerFieldType.INT, 16000000, 4);
                        packer.AddField("ip", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("fundid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("opsource", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("information", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("cxlbz", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zqdm", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zqlx", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("ssbankid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("clientid", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("clientmac", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("cpzh", T2PackerFieldType.CHAR, 16000000, 4);
                        packer.AddField("zcdyh", T2PackerFieldType.CHAR, 16000000, 4);

                        // The values below are positional and must follow the field order declared
                        // above.
                        packer.AddValue(request.BranchNo);
                        // The entrust way is cast to int because the gateway field expects a
                        // numeric value.
                        packer.AddValue((int)request.OpEntrustWay);
                        packer.AddValue(request.OpStation);
                        packer.AddValue(request.BranchNo);
                        packer.AddValue(request.ClientId);
                        packer.AddValue(request.FundAccount);
                        packer.AddValue(request.Password);
                        // The account category is sent as the numeric value of the option account
                        // type.
                        packer.AddValue((int)AccountType.OPTION);
                        packer.AddValue(request.UserToken);
                        packer.AddValue(request.AssetProp);
                        // The query date is sent twice, as both the start and the end of the
                        // range, so only that single day is queried.
                        packer.AddValue(request.QueryDate);
                        packer.AddValue(request.QueryDate);
                        // On the first call this is '1'. On later calls it carries the flag
                        // returned by the previous page.
                        packer.AddValue(pageFlag);
                        // The requested page size is also the threshold the loop compares the
                        // returned row count against.
                        packer.AddValue(request.QueryRequestNum);
                        packer.AddValue(request.Position);
                        packer.AddValue(request.OptionCode);
                        packer.AddValue(request.ExchangeType);
                        packer.AddValue(request.CancelFlag);
                        packer.AddValue(request.AssetNo);
                        packer.AddValue(request.Status);
                        packer.AddValue(request.QueryOrderBy);
                        packer.AddValue(request.ClientGuid);
                        packer.AddValue(request.ClientInfo);
                        packer.AddValue(request.ClientIP);
                        packer.AddValue(request.ClientMAC);
                        packer.AddValue(request.AccountCode);
                        packer.AddValue(request.AssetNo);

                    },
                    UnPackerHandler = (unpacker) =>
                    {
                        // The flag read here is captured by the loop condition and also sent back
                        // as the page flag on the next request, so the gateway's answer both
                        // drives and continues the paging.
                        pageFlag = unpacker.GetChar("cxbz'");
                        // Rows are gathered into a local list first and added to the response only
                        // after the whole page has been read.
                        List<OptionEntrustDetail> details = new List<OptionEntrustDetail>();
                        while (unpacker.HaveNextRow())
                        {
                            OptionEntrustDetail detail = new OptionEntrustDetail();
                            detail.InitDate = unpacker.GetInt("wtrq", 0);
                            // Each row read counts toward the page size check in the loop
                            // condition.
                            ++count;
                            // LastOptionCode is overwritten on every row across all pages, so
                            // after the loop it holds the option code of the very last row
                            // received.
                            reply.Response.LastOptionCode = detail.OptionCode = unpacker.GetStr("zqdm", "");
                            detail.OptionName = unpacker.GetStr("zqmc", "");
                            detail.EntrustBS = unpacker.GetStr("wtfx", "");
                            detail.EntrustOC = unpacker.GetStr("bkpc", "");
                            detail.EntrustAmount = unpacker.GetInt("wtsl", 0);
                            detail.BusinessAmount = unpacker.GetInt("cjsl", 0);
                            detail.EntrustPrice = unpacker.GetDecimal("wtjg", 0);
                            detail.EntrustDate = unpacker.GetInt("wtrq", 0);
                            detail.EntrustTime = unpacker.GetInt("wtsj", 0);
                            detail.BusinessPrice = unpacker.GetDecimal("cjjg", 0);
                            detail.BusinessBalance = unpacker.GetDecimal("cjje", 0);
                            detail.Property = unpacker.GetChar("wtnr", 0);
                            detail.EntrustStatus = unpacker.GetStr("wtzt", "");
                            detail.CancelFlag = unpacker.GetChar("zxzt", 0);
                            detail.Information = unpacker.GetStr("bz", "");
                            detail.SeatNo = unpacker.GetInt("bkpc", 0);
                            detail.EntrustNo = unpacker.Get10Len<int>("htxh", 0);
                            detail.ExchangeType = unpacker.GetStr("jys", "");
                            detail.CancelDate = unpacker.GetInt("comfirm_entrust_date", 0);
                            detail.CancelTime = unpacker.GetInt("comfirm_entrust_time", 0);
                            detail.Category = unpacker.GetChar("category", 0);
                            detail.Oc = unpacker.GetChar("oc", 0);
                            detail.Cp = unpacker.GetChar("cp", 0);
                            detail.Bs = unpacker.GetChar("bs", 0);

                            details.Add(detail);
                        }
                        // Rows are appended page by page, so EntrustDetails accumulates the whole
                        // day's list in gateway order rather than being replaced per page.
                        reply.Response.EntrustDetails.AddRange(details);

                    },
                    ExceptionHandler = (ex) =>
                    {
                        // Setting the error here makes HasError true, which ends the paging loop
                        // after this call.
                        reply.SetError(ex.Message);
                    }
                };
                await function.Call();
            }
            return reply;
        }
    }
}
