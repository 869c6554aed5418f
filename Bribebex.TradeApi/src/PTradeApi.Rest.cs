/*
 * Exposes server operations as async methods that each pass their typed request unchanged to the
 * shared SecuritiesClient.Instance through RequestAsync, always with HTTP POST and a fixed path
 * under "/tobey/manager/". No method here validates, transforms or inspects the request or the
 * reply, and whatever RequestAsync returns or throws reaches the caller through await. Each method
 * passes RequestAsync the same response type that its own Reply return type names, so a new
 * operation needs a matching request type, response type and path. The class holds no state in
 * this file and enforces no call order, so all connection handling lives in the shared client.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Bribebex.Core;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi:ISecuApi, ITradeApi
    {
        #region 投资者管理相关接口

        /// <summary>
        /// 投资者管理相关接口
        /// 适当性参评题目信息查询
        /// </summary>
        public async Task<Reply<EligQuestionQryResponse>> QueryEligQuestion(EligQuestionQryRequest request)
        {
            // Only the path string decides which endpoint receives the request, so copy it exactly
            // when adding or renaming a method, because a mistyped path still compiles.
            return await SecuritiesClient.Instance.RequestAsync<EligQuestionQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_elig_question");
        }

        /// <summary>
        /// 适当性参评答案查询
        /// </summary>
        public async Task<Reply<EligAnswerQryResponse>> QueryEligAnswer(EligAnswerQryRequest request)
        {
            // Answers come from a different endpoint than the questions, and nothing links the two
            // calls, so a caller who needs both must make both requests.
            return await SecuritiesClient.Instance.RequestAsync<EligAnswerQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_elig_answer");
        }

        /// <summary>
        /// 适当性参评答案设置
        /// </summary>
        public async Task<Reply<EligSurveySetResponse>> SetEligSurvey(EligSurveySetRequest request)
        {
            // This call writes answers instead of reading them, yet the code around it is the same
            // and checks nothing in the reply; the caller must read the outcome from the returned
            // Reply.
            return await SecuritiesClient.Instance.RequestAsync<EligSurveySetResponse>(request, HttpMethod.Post, "/tobey/manager/set_elig_survey");
        }

        /// <summary>
        /// 证券经纪业务客户适当性投资品种执行查询
        /// </summary>
        public async Task<Reply<AppropriateEnjoyQryResponse>> QueryAppropriateEnjoy(AppropriateEnjoyQryRequest request)
        {
            // The request goes through as given, so a null request reaches RequestAsync unchanged,
            // and what happens then depends on the shared client.
            return await SecuritiesClient.Instance.RequestAsync<AppropriateEnjoyQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_appropriate_enjoy");
        }

        /// <summary>
        /// 证券经纪业务客户适当性投资品种历史履历查询
        /// </summary>
        public async Task<Reply<AppropriateSecutradeJourResponse>> JourAppropriateSecutrade(AppropriateSecutradeJourRequest request)
        {
            // This history query goes to its own endpoint and response type, separate from the
            // execution query above, and nothing here combines the two.
            return await SecuritiesClient.Instance.RequestAsync<AppropriateSecutradeJourResponse>(request, HttpMethod.Post, "/tobey/manager/jour_appropriate_secutrade");
        }

        /// <summary>
        /// 证券经纪业务客户适当性投资品种消息提示记录查询
        /// </summary>
        public async Task<Reply<AppropriateImformationRecordResponse>> RecordAppropriateImformation(AppropriateImformationRecordRequest request)
        {
            // The path keeps the "imformation" spelling; change it only if the server's endpoint
            // changes too.
            return await SecuritiesClient.Instance.RequestAsync<AppropriateImformationRecordResponse>(request, HttpMethod.Post, "/tobey/manager/record_appropriate_imformation");
        }

        /// <summary>
        /// 外转客户投资风险测评问卷模版查询
        /// </summary>
        public async Task<Reply<ExteilgOfAgreementModelQryResponse>> QryExteilgOfAgreementModel(ExteilgOfAgreementModelQryRequest request)
        {
            // The template query, signing and questionnaire query that follow are three
            // independent calls, and this code does not enforce the order in which they are used.
            return await SecuritiesClient.Instance.RequestAsync<ExteilgOfAgreementModelQryResponse>(request, HttpMethod.Post, "/tobey/manager/qry_exteilg_of_agreement_model");
        }

        /// <summary>
        /// 外转客户投资风险测评问卷签章
        /// </summary>
        public async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(ExteilgOfAgreementSignRequest request)
        {
            // A failed signing shows up only as an exception from RequestAsync or as reply
            // content; no retry or rollback happens here.
            return await SecuritiesClient.Instance.RequestAsync<ExteilgOfAgreementSignResponse>(request, HttpMethod.Post, "/tobey/manager/sign_exteilg_of_agreement");
        }

        /// <summary>
        /// 外转客户投资风险测评问卷查询
        /// </summary>
        public async Task<Reply<ExteilgOfAgreementQryResponse>> QryExteilgOfAgreement(ExteilgOfAgreementQryRequest request)
        {
            // This reads the questionnaire back from the server, so it reflects whatever the
            // earlier signing call stored there, not any local copy.
            return await SecuritiesClient.Instance.RequestAsync<ExteilgOfAgreementQryResponse>(request, HttpMethod.Post, "/tobey/manager/qry_exteilg_of_agreement");
        }

        /// <summary>
        /// 协议信息查询
        /// </summary>
        public async Task<Reply<AgreementInfoQryResponse>> QueryAgreementInfo(AgreementInfoQryRequest request)
        {
            // The query, sign, withdraw and record methods that follow share a path stem but hit
            // four separate endpoints, each with its own request and response types.
            return await SecuritiesClient.Instance.RequestAsync<AgreementInfoQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_agreement_info");
        }

        /// <summary>
        /// 协议签署
        /// </summary>
        public async Task<Reply<AgreementInfoSignResponse>> SignAgreementInfo(AgreementInfoSignRequest request)
        {
            // Signing is sent once per call, so calling it twice sends two requests; any
            // protection against duplicates must come from the server or the caller.
            return await SecuritiesClient.Instance.RequestAsync<AgreementInfoSignResponse>(request, HttpMethod.Post, "/tobey/manager/sign_agreement_info");
        }

        /// <summary>
        /// 协议撤销
        /// </summary>
        public async Task<Reply<AgreementInfoWithdrawResponse>> WithdrawAgreementInfo(AgreementInfoWithdrawRequest request)
        {
            // Withdrawal uses the same POST pattern as signing, and the request must identify what
            // to withdraw, since this method adds nothing to it.
            return await SecuritiesClient.Instance.RequestAsync<AgreementInfoWithdrawResponse>(request, HttpMethod.Post, "/tobey/manager/withdraw_agreement_info");
        }

        /// <summary>
        /// 协议签署记录查询
        /// </summary>
        public async Task<Reply<AgreementSignRecordQryResponse>> QueryAgreementSignRecord(AgreementSignRecordQryRequest request)
        {
            // This reads the record of sign and withdraw calls from the server, since no record is
            // kept on the client side here.
            return await SecuritiesClient.Instance.RequestAsync<AgreementSignRecordQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_agreement_sign_record");
        }

        /// <summary>
        /// 用户分组账户账户查询
        /// </summary>
        public async Task<Reply<UserGroupAccountQryResponse>> UserGroupAccountQry(UserGroupAccountQryRequest request)
        {
            // This path mixes camelCase ("userGroup") with underscores; keep it exactly as
            // written, because reformatting it would target a different endpoint.
            return await SecuritiesClient.Instance.RequestAsync<UserGroupAccountQryResponse>(request, HttpMethod.Post, "/tobey/manager/query_userGroup_account");
        }
        #endregion

        #region 其他类接口

        /// <summary>
        /// 其他类接口
        /// 算法交易服务器地址
        /// </summary>
        public async Task<Reply<AlgoBusIpAddressQryResponse>> AlgoBusIpAddressQry(AlgoBusIpAddressQryRequest request)
        {
            // The address comes back only as reply data, and this method does not reconfigure
            // SecuritiesClient with it, so using it is up to the caller.
            return await SecuritiesClient.Instance.RequestAsync<AlgoBusIpAddressQryResponse>(request, HttpMethod.Post, "/tobey/manager/algo_busIpAddress_qry");
        }
        #endregion

        #region 多策略相关接口

        /// <summary>
        /// 多策略相关接口
        /// 多策略数据订阅设置
        /// </summary>
        public async Task<Reply<MultiStrategyDataSetResponse>> MultiStrategyDataSet(MultiStrategyDataSetRequest request)
        {
            // This sends the subscription setting, and MultiStrategyDataQry reads subscribed data
            // through a separate request, with no local cache between them.
            return await SecuritiesClient.Instance.RequestAsync<MultiStrategyDataSetResponse>(request, HttpMethod.Post, "/tobey/manager/multiStrategy_dataSet");
        }

        /// <summary>
        /// 多策略订阅数据查询
        /// </summary>
        public async Task<Reply<MultiStrategyDataQryResponse>> MultiStrategyDataQry(MultiStrategyDataQryRequest request)
        {
            // Every call makes a new round trip, so polling this method costs one request per
            // call.
            return await SecuritiesClient.Instance.RequestAsync<MultiStrategyDataQryResponse>(request, HttpMethod.Post, "/tobey/manager/multiStrategy_dataQry");
        }

        #endregion

        #region 契约更新2024_12

        /// <summary>
        /// 获取合规风控提示信息
        /// </summary>
        public async Task<Reply<RiskStockPromptInfoQryResponse>> RiskStockPromptInfoQry(RiskStockPromptInfoQryRequest request)
        {
            // Prompt information is fetched fresh for each request and is not stored by this
            // class.
            return await SecuritiesClient.Instance.RequestAsync<RiskStockPromptInfoQryResponse>(request, HttpMethod.Post, "/tobey/manager/riskStock_prompt_info_query");
        }
        #endregion
        /// <summary>
        /// The heartbeat is an ordinary one-shot request; nothing here schedules or repeats it, so
        /// any periodic timing must come from the caller.
        /// </summary>
        public async Task<Reply<SecuHeartbeatResponse>> SecuHeartbeat(SecuHeartbeatRequest request)
        {
            return await SecuritiesClient.Instance.RequestAsync<SecuHeartbeatResponse>(request, HttpMethod.Post, "/tobey/manager/secu_heartbeat");
        }
        /// <summary>
        /// The business heartbeat uses its own endpoint and types, distinct from SecuHeartbeat
        /// above, so sending one does not cover the other.
        /// </summary>
        public async Task<Reply<BizSecuHeartbeatResponse>> BizSecuHeartbeat(BizSecuHeartbeatRequest request)
        {
            return await SecuritiesClient.Instance.RequestAsync<BizSecuHeartbeatResponse>(request, HttpMethod.Post, "/tobey/manager/biz_secu_heartbeat");
        }
        #region 契约更新2025_09
        /// <summary>
        /// （定）重大股东增持资金来源及资金量查询保存
        /// </summary>
        public async Task<Reply<MajorShareholderAddResponse>> AddMajorShareholder(MajorShareholderAddRequest request)
        {
            // Save, query and delete form a trio on the same record kind, each sent as an
            // independent POST with no local tracking of what was saved.
            return await SecuritiesClient.Instance.RequestAsync<MajorShareholderAddResponse>(request, HttpMethod.Post, "/tobey/manager/major_shareholder_add");
        }

        /// <summary>
        /// （定）重大股东增持资金来源及资金量查询
        /// </summary>
        public async Task<Reply<MajorShareholderQryResponse>> QueryMajorShareholder(MajorShareholderQryRequest request)
        {
            return await SecuritiesClient.Instance.RequestAsync<MajorShareholderQryResponse>(request, HttpMethod.Post, "/tobey/manager/major_shareholder_query");
        }

        /// <summary>
        /// （定）重大股东增持资金来源及资金量查询删除
        /// </summary>
        public async Task<Reply<MajorShareholderDeleteResponse>> DeleteMajorShareholder(MajorShareholderDeleteRequest request)
        {
            // Deletion is also POST, like every method here; the request object alone must
            // identify the record, since the method adds no key.
            return await SecuritiesClient.Instance.RequestAsync<MajorShareholderDeleteResponse>(request, HttpMethod.Post, "/tobey/manager/major_shareholder_delete");
        }

        /// <summary>
        /// 沪市增持/减持A公司股东明细台账查询
        /// </summary>
        public async Task<Reply<SHReductionQryResponse>> QuerySHReduction(SHReductionQryRequest request)
        {
            // Shanghai and Shenzhen ledgers use separate request and response types and endpoints,
            // so each market needs its own call.
            return await SecuritiesClient.Instance.RequestAsync<SHReductionQryResponse>(request, HttpMethod.Post, "/tobey/manager/sh_reduction_query");
        }

        /// <summary>
        /// 深市增持/减持A公司股东明细台账查询
        /// </summary>
        public async Task<Reply<SZReductionQryResponse>> QuerySZReduction(SZReductionQryRequest request)
        {
            // The Shenzhen query has the same shape as QuerySHReduction above; only the types and
            // the path differ.
            return await SecuritiesClient.Instance.RequestAsync<SZReductionQryResponse>(request, HttpMethod.Post, "/tobey/manager/sz_reduction_query");
        }

        /// <summary>
        /// 净值型产品运营分析
        /// </summary>
        public async Task<Reply<NetValueAnalysisResponse>> NetValueAnalysis(NetValueAnalysisRequest request)
        {
            // Analysis and the info query below are separate endpoints, and this method does not
            // pass either result to the other.
            return await SecuritiesClient.Instance.RequestAsync<NetValueAnalysisResponse>(request, HttpMethod.Post, "/tobey/manager/net_value_analysis");
        }

        /// <summary>
        /// 净值型产品运营信息查询
        /// </summary>
        public async Task<Reply<NetValueQryResponse>> QueryNetValue(NetValueQryRequest request)
        {
            return await SecuritiesClient.Instance.RequestAsync<NetValueQryResponse>(request, HttpMethod.Post, "/tobey/manager/net_value_query");
        }

        /// <summary>
        /// （定）终端参数查询
        /// </summary>
        public async Task<Reply<TerminalConfigQryResponse>> QueryTerminalConfig(TerminalConfigQryRequest request)
        {
            // The terminal config, notice confirmation and notice list that follow are three
            // independent calls under the same path stem.
            return await SecuritiesClient.Instance.RequestAsync<TerminalConfigQryResponse>(request, HttpMethod.Post, "/tobey/manager/terminal_config_query");
        }

        /// <summary>
        /// （定）终端公告快讯确认详情展示
        /// </summary>
        public async Task<Reply<TerminalNoticeConfirmResponse>> TerminalNoticeConfirm(TerminalNoticeConfirmRequest request)
        {
            // Despite the POST, the reply type carries the confirmation details, which are
            // returned unchanged to the caller.
            return await SecuritiesClient.Instance.RequestAsync<TerminalNoticeConfirmResponse>(request, HttpMethod.Post, "/tobey/manager/terminal_notice_confirm");
        }

        /// <summary>
        /// （定）终端公告快讯列表查询
        /// </summary>
        public async Task<Reply<TerminalNoticeQryResponse>> QueryTerminalNotice(TerminalNoticeQryRequest request)
        {
            return await SecuritiesClient.Instance.RequestAsync<TerminalNoticeQryResponse>(request, HttpMethod.Post, "/tobey/manager/terminal_notice_query");
        }

        /// <summary>
        /// （定）股票策略商城菜单查询功能
        /// </summary>
        public async Task<Reply<StratetgyMallMenuResponse>> QueryStrategyMallMenu(StratetgyMallMenuRequest request)
        {
            // The path and types keep the "stratetgy" spelling used by the server contract; the
            // method name alone differs, and only the path string reaches the server.
            return await SecuritiesClient.Instance.RequestAsync<StratetgyMallMenuResponse>(request, HttpMethod.Post, "/tobey/manager/stratetgy_mall_menu_query");
        }

        /// <summary>
        /// (定)卖方研究动态解读用户基本信息查询
        /// </summary>
        public async Task<Reply<UserInfoQryResponse>> QueryUserInfo(UserInfoQryRequest request)
        {
            // The returned user info is handed back as received, without caching or merging with
            // other calls.
            return await SecuritiesClient.Instance.RequestAsync<UserInfoQryResponse>(request, HttpMethod.Post, "/tobey/manager/user_info_query");
        }

        /// <summary>
        /// (定)策略订阅取消
        /// </summary>
        public async Task<Reply<StratetgySubscribeResponse>> StratetgySubscribe(StratetgySubscribeRequest request)
        {
            // One endpoint serves this operation, and the summary describes cancellation, so any
            // subscribe-or-cancel choice must be carried inside the request object.
            return await SecuritiesClient.Instance.RequestAsync<StratetgySubscribeResponse>(request, HttpMethod.Post, "/tobey/manager/stratetgy_subscribe");
        }

        /// <summary>
        /// (定)策略点赞和取消点赞
        /// </summary>
        public async Task<Reply<StratetgyFavoriteResponse>> StratetgyFavorite(StratetgyFavoriteRequest request)
        {
            // Liking and unliking share this single endpoint, so the request must say which action
            // is meant.
            return await SecuritiesClient.Instance.RequestAsync<StratetgyFavoriteResponse>(request, HttpMethod.Post, "/tobey/manager/stratetgy_favorite");
        }

        #endregion

        #region 契约更新2025_12

        /// <summary>
        /// 交易系统分区查询
        /// </summary>
        public async Task<Reply<QueryParttionIdResponse>> QueryParttionId(QueryParttionIdRequest request)
        {
            // The partition query result is only returned, and SecuritiesClient is not rerouted by
            // this method.
            return await SecuritiesClient.Instance.RequestAsync<QueryParttionIdResponse>(request, HttpMethod.Post, "/tobey/manager/query_parttion_id");
        }
        /// <summary>
        /// (定)营业部推荐格式查询
        /// </summary>
        public async Task<Reply<QueryOpStationFormatResponse>> QueryOpStationFormat(QueryOpStationFormatRequest request)
        {
            // This format query is sent the same way as the partition query above and returns the
            // server's reply without reading it.
            return await SecuritiesClient.Instance.RequestAsync<QueryOpStationFormatResponse>(request, HttpMethod.Post, "/tobey/manager/query_op_station_format");
        }

        /// <summary>
        ///（定）策略委托
        /// </summary>
        public async Task<Reply<StrategySchemeEntrustResponse>> StrategySchemeEntrust(StrategySchemeEntrustRequest request)
        {
            // Entrusting a strategy is sent once per call with no local check or retry, so
            // repeated calls send repeated entrust requests.
            return await SecuritiesClient.Instance.RequestAsync<StrategySchemeEntrustResponse>(request, HttpMethod.Post, "/tobey/manager/strategy_scheme_entrust");
        }
        #endregion
    }
}
