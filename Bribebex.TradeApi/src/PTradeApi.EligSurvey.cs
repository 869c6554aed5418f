/*
 * Queries an account's capital and runs the eligibility survey round trip (question list, answer
 * options, answer submission) as UFX function calls. Each public method builds a UfxFunction for a
 * fixed function number and gives it three callbacks: a packer, an unpacker and an exception
 * handler. The packer writes the header, declares the fields, calls RequestPacker, then adds the
 * values in the same order. The unpacker turns returned rows into response objects on a Reply, and
 * the exception handler records the message on that same Reply, which the method returns after
 * awaiting Call. Only the capital query goes through a handler object, refuses to call while
 * ReloginRequired is set, and passes error text to DetectReloginRequired.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TORREBEX.Communication;
using Bribebex.Debug;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi : ISecuApi, ITradeApi
    {
        private sealed partial class CapitalQryHandler
        {
            /// <summary>
            /// Input read by PackCapitalRequest; QueryCapital assigns it before Call, and the
            /// packer dereferences it for every value.
            /// </summary>
            public CapitalQryRequest request;
            /// <summary>
            /// The object QueryCapital returns: ReadCapitalRows appends rows to its Result and
            /// HandleError sets its error, so both callbacks write into what the caller receives.
            /// </summary>
            public Reply<CapitalQryResponse> reply;
            /// <summary>
            /// The owning API instance, used only by HandleError to pass the error text on to
            /// DetectReloginRequired.
            /// </summary>
            public PTradeApi Owner;

            /// <summary>
            /// Packs function 362840: the account fields, then the money type; values follow the
            /// fields one for one.
            /// </summary>
            internal void PackCapitalRequest(IT2Packer packer)
            {
                // The header is packed first, then the field declarations, then RequestPacker,
                // then the values.
                HeaderPacker(packer);
                // These declarations fix the column layout, and the AddValue calls below must
                // follow the same order one for one. Adding, removing or moving a field means
                // making the same change in both lists. For example, BranchNo is the third field
                // declared, as INT, so request.BranchNo must be the third value added.
                packer.AddField("OpEntrustWay".TranslateCode(), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("OpStation".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("BranchNo".TranslateCode(), T2PackerFieldType.INT, 16000000, 4);
                packer.AddField("ClientId".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("FundAccount".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("Password".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("UserToken".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("AssetProp".TranslateCode(), T2PackerFieldType.CHAR, 16000000, 4);
                packer.AddField("MoneyType".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("ClientGuid".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("ClientInfo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("ClientIP".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                packer.AddField("ClientMAC".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                // Sits between the thirteen declarations and the first value; keep it there when
                // editing either list.
                RequestPacker(packer, request);
                // The values, in the same order as the thirteen fields declared above.
                packer.AddValue(request.OpEntrustWay);
                packer.AddValue(request.OpStation);
                packer.AddValue(request.BranchNo);
                packer.AddValue(request.ClientId);
                packer.AddValue(request.FundAccount);
                packer.AddValue(request.Password);
                packer.AddValue(request.UserToken);
                packer.AddValue(request.AssetProp);
                packer.AddValue(request.MoneyType);
                packer.AddValue(request.ClientGuid);
                packer.AddValue(request.ClientInfo);
                packer.AddValue(request.ClientIP);
                packer.AddValue(request.ClientMAC);
            }

            /// <summary>
            /// Unpacker callback: reads every returned row into reply.Result. If the result set is
            /// empty, the loop body never runs and Result is left unchanged.
            /// </summary>
            internal void ReadCapitalRows(IT2UnPacker unpacker)
            {
                // Runs until IsEOF. The Next call at the end of the body is what advances, so
                // without it the same row would be read forever.
                while (!unpacker.IsEOF)
                {
                    // The collection each row is appended to. It is fetched on every pass, but it
                    // is the same reply.Result each time.
                    var entity = reply.Result;
                    // One response per row. Each value is looked up by its translated field name
                    // on the current row.
                    var obj = new CapitalQryResponse
                    {
                        EnableBalance = unpacker.GetDouble("FARVal0".TranslateCode()),
                        CurrentBalance = unpacker.GetDouble("CurrentBalance".TranslateCode()),
                        FetchBalance = unpacker.GetDouble("FetchBalance".TranslateCode()),
                        MarketValue = unpacker.GetDouble("MarketValue".TranslateCode()),
                        MoneyType = unpacker.GetStr("MoneyType".TranslateCode()),
                        ExchangeType = unpacker.GetStr("33001".TranslateCode(), "exchange_type".TranslateCode()),
                    };
                    // The append comes before Next so that the row just read is kept.
                    entity.Add(obj);
                    unpacker.Next();
                }
            }

            /// <summary>
            /// Exception callback: records the message on the reply, so the caller gets a Reply
            /// carrying the error instead of an exception. It then hands the same text to
            /// Owner.DetectReloginRequired.
            /// </summary>
            internal void HandleError(Exception ex)
            {
                reply.SetError(ex.Message);
                Owner.DetectReloginRequired(ex.Message);
            }
        }

        private sealed partial class AppropriateEnjoyQryHandler
        {
            /// <summary>
            /// Request and reply pair, declared the same way as the first two fields of
            /// CapitalQryHandler.
            /// </summary>
            public AppropriateEnjoyQryRequest request;
            public Reply<AppropriateEnjoyQryResponse> reply;
        }

        /// <summary>
        /// 资金查询
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns>响应对对象</returns>
        public async Task<Reply<CapitalQryResponse>> QueryCapital(CapitalQryRequest request)
        {
            // The handler carries the request, the reply and this instance into the callbacks. All
            // three fields are set before Call is reached.
            var handler = new CapitalQryHandler();
            handler.request = request;
            handler.Owner = this;
            var reply = new Reply<CapitalQryResponse>();
            handler.reply = reply;

            // While a relogin is pending, no call goes out: ReplyWithError marks the reply, and it
            // is returned with no rows.
            if (ReloginRequired)
            {
                this.ReplyWithError(reply);

                return reply;
            }

            // Function 362840. The handler's three methods serve as the packer, unpacker and
            // exception callbacks, and the reply is returned only after the awaited call ends.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362840,
                PackerHandler = handler.PackCapitalRequest,
                UnPackerHandler = handler.ReadCapitalRows,
                ExceptionHandler = handler.HandleError
            }.Call();

            return reply;
        }

        /// <summary>
        /// 合规调查问题列表查询
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns>请求响应</returns>
        public async Task<Reply<EligQuestionQryResponse>> QueryEligQuestion(EligQuestionQryRequest request)
        {
            // Captured by both the unpacker and the exception lambdas, so both write into the
            // object returned below.
            var reply = new Reply<EligQuestionQryResponse>();

            // Function 362922. There is no ReloginRequired check here, and the error path only
            // records the message on the reply.
            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362922,
                PackerHandler = (packer) =>
                {
                    // The capital request's layout without AssetProp and MoneyType, with
                    // AccountCode, AssetNo and OrganFlag appended. That gives fourteen fields, and
                    // the fourteen values below must keep the same order.
                    HeaderPacker(packer);
                    packer.AddField("OpEntrustWay".TranslateCode(), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo".TranslateCode(), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Password".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("UserToken".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientGuid".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientInfo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AccountCode".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetNo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("OrganFlag".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    // As in the capital request, this sits after all declarations and before the
                    // first value.
                    RequestPacker(packer, request);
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
                    packer.AddValue(request.OrganFlag);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // One EligQuestionQryResponse per row until IsEOF. The trailing Next advances
                    // to the following row.
                    while (!unpacker.IsEOF)
                    {
                        var obj = new EligQuestionQryResponse();
                        obj.QuestionNo = unpacker.GetInt("QuestionNo".TranslateCode());
                        obj.QuestionKind = unpacker.GetChar("QuestionKind".TranslateCode());
                        obj.QuestionContent = unpacker.GetStr("question_content".TranslateCode());
                        obj.OrganFlag = unpacker.GetChar("OrganFlag".TranslateCode());

                        // Appended before Next so the current row is kept.
                        reply.Result.Add(obj);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message is recorded. DetectReloginRequired is not called from this
                    // path.
                    reply.SetError(ex.Message);
                },
            }.Call();

            return reply;
        }

        /// <summary>
        /// 合规调查问题选项列表查询
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns>响应对象</returns>
        public async Task<Reply<EligAnswerQryResponse>> QueryEligAnswer(EligAnswerQryRequest request)
        {
            // Answer options use exactly the same request layout as QueryEligQuestion but call
            // function 362923.
            var reply = new Reply<EligAnswerQryResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362923,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    packer.AddField("OpEntrustWay".TranslateCode(), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo".TranslateCode(), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Password".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("UserToken".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientGuid".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientInfo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AccountCode".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetNo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("OrganFlag".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    // Again placed between the fourteen declarations and the fourteen values.
                    RequestPacker(packer, request);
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
                    packer.AddValue(request.OrganFlag);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Each row gives one option: its QuestionNo, AnswerNo and AnswerContent. Rows
                    // are read until IsEOF, with Next advancing.
                    while (!unpacker.IsEOF)
                    {
                        EligAnswerQryResponse obj = new EligAnswerQryResponse();
                        obj.QuestionNo = unpacker.GetInt("QuestionNo".TranslateCode());
                        obj.AnswerNo = unpacker.GetInt("answer_no".TranslateCode());
                        obj.AnswerContent = unpacker.GetStr("answer_content".TranslateCode());

                        reply.Result.Add(obj);
                        unpacker.Next();
                    }
                },
                ExceptionHandler = (ex) =>
                {
                    // Records the message on the reply; there is no relogin detection here.
                    reply.SetError(ex.Message);
                },
            }.Call();

            return reply;
        }

        /// <summary>
        /// 合规调查问题答案设置
        /// </summary>
        /// <param name="request">请求对象</param>
        /// <returns>响应对象</returns>
        public async Task<Reply<EligSurveySetResponse>> SetEligSurvey(EligSurveySetRequest request)
        {
            // Submits the survey answers with function 362924 and gets one result record back.
            var reply = new Reply<EligSurveySetResponse>();

            await new UfxFunction(this.SysNodeId)
            {
                FunctionNo = 362924,
                PackerHandler = (packer) =>
                {
                    HeaderPacker(packer);
                    packer.AddField("OpEntrustWay".TranslateCode(), T2PackerFieldType.CHAR, 16000000, 4);
                    packer.AddField("OpStation".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("BranchNo".TranslateCode(), T2PackerFieldType.INT, 16000000, 4);
                    packer.AddField("ClientId".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("FundAccount".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("Password".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("UserToken".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientGuid".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientInfo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientIP".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("ClientMAC".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AccountCode".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    packer.AddField("AssetNo".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    // PaperAnswer takes the last place that OrganFlag holds in the two query
                    // requests, and its value is likewise the last value added.
                    packer.AddField("PaperAnswer".TranslateCode(), T2PackerFieldType.STR, 16000000, 4);
                    RequestPacker(packer, request);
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
                    packer.AddValue(request.PaperAnswer);
                },
                UnPackerHandler = (unpacker) =>
                {
                    // Fills the single reply.Response rather than appending to Result. There is no
                    // loop and no Next, so only the current row is read even if more rows come
                    // back.
                    EligSurveySetResponse obj = reply.Response;
                    obj.PaperScore = unpacker.GetInt("PaperScore".TranslateCode());
                    // Both results are read as integers from the current row by their translated
                    // names.
                    obj.CorpRiskLevel = unpacker.GetInt("CorpRiskLevel".TranslateCode());
                },
                ExceptionHandler = (ex) =>
                {
                    // Only the message is recorded; as in the other survey methods, relogin
                    // detection is not run.
                    reply.SetError(ex.Message);
                },
            }.Call();

            // Returned after the awaited call, carrying either the filled Response or the recorded
            // error.
            return reply;
        }
    }
}
