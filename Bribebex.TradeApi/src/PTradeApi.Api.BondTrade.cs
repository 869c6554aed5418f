/*
 * Exposes bond trading, repo, account-information, risk-control and pledge-agreement operations of
 * the trade API as async methods. Each method forwards its typed request unchanged to
 * SendApiRequest, together with one ServerCmds command code, and returns the awaited Reply that
 * wraps the matching response type. The command code alone selects the server operation, since two
 * methods here pass identical request and response types and differ only in that code. None of the
 * methods inspects, validates or transforms the request or the reply. The shown methods keep no
 * state of their own and need no call order among themselves.
 */
using System;
using System.Net.Sockets;
using Bribebex.WPF.Core;
using TORREBEX.Communication;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial class PTradeApi
    {
		#region 获取大额实时到账标准券信息
		/// <summary>
        /// 获取大额实时到账标准券信息
        /// </summary>
        public async Task<Reply<RefLendAmountResponse>> QueryRefLendAmount(RefLendAmountQryRequest request)
		{
			// The request reaches SendApiRequest untouched, and nothing here checks or defaults
			// its fields, so a null request is forwarded as it is.
			return await SendApiRequest<RefLendAmountResponse,RefLendAmountQryRequest>(ServerCmds.REFLENDAMOUNTQRY,request);
		}
        #endregion

        #region 回购展期申报
		/// <summary>
        /// 回购展期申报
        /// </summary>
        public async Task<Reply<RefExtConfirmResponse>> RefExtConfirm(RefExtConfirmRequest request)
		{
			// The generic arguments name the response type first and the request type second, the
			// same order that every method in this part of the class uses.
			return await SendApiRequest<RefExtConfirmResponse,RefExtConfirmRequest>(ServerCmds.REFEXTCONFIRM,request);
		}
        #endregion

        #region 提前追加质押券申报
		/// <summary>
        /// 提前追加质押券申报
        /// </summary>
        public async Task<Reply<RefAdvanceReportResponse>> RefAdvanceReport(RefAdvanceReportRequest request)
		{
			// Only the REFADVANCEREPORT code routes this call; the request type by itself does not
			// tell the server which operation to run.
			return await SendApiRequest<RefAdvanceReportResponse,RefAdvanceReportRequest>(ServerCmds.REFADVANCEREPORT,request);
		}
        #endregion

        #region 取消
		/// <summary>
        /// 取消
        /// </summary>
        public async Task<Reply<ChallengeResponse>> Challenge(ChallengeRequest request)
		{
			// Because the call is awaited inside the method, any exception thrown by
			// SendApiRequest surfaces to the caller when it awaits the returned task.
			return await SendApiRequest<ChallengeResponse,ChallengeRequest>(ServerCmds.CHALLENGE,request);
		}
        #endregion

        #region 字典查询
		/// <summary>
        /// 字典查询
        /// </summary>
        public async Task<Reply<DictQryResponse>> QueryDict(DictQryRequest request)
		{
			// The result type is Reply<DictQryResponse>, so callers unwrap the dictionary data
			// from the Reply.
			return await SendApiRequest<DictQryResponse,DictQryRequest>(ServerCmds.DICTQRY,request);
		}
        #endregion

        #region 客户方权限查询
		/// <summary>
        /// 客户方权限查询
        /// </summary>
        public async Task<Reply<ClientRightQryResponse>> QueryClientRight(ClientRightQryRequest request)
		{
			// The query and the add call use separate command codes and separate type pairs,
			// CLIENTRIGHTQRY here and CLIENTRIGHTADD below.
			return await SendApiRequest<ClientRightQryResponse,ClientRightQryRequest>(ServerCmds.CLIENTRIGHTQRY,request);
		}
        #endregion

        #region 客户方权限增设
		/// <summary>
        /// 客户方权限增设
        /// </summary>
        public async Task<Reply<ClientRightAddResponse>> AddClientRight(ClientRightAddRequest request)
		{
			// Sent under CLIENTRIGHTADD, with ClientRightAddResponse as the typed payload inside
			// the Reply.
			return await SendApiRequest<ClientRightAddResponse,ClientRightAddRequest>(ServerCmds.CLIENTRIGHTADD,request);
		}
        #endregion

        #region 现券匹配应答
		/// <summary>
        /// 现券匹配应答
        /// </summary>
        public async Task<Reply<BondBidAnsEntrustResponse>> BondBidAnsEntrust(BondBidAnsEntrustRequest request)
		{
			// This call shares its summary text with BondBidAskEntrust and BondBidBookEntrust;
			// what sets it apart is the BONDBIDANS code and its own request and response types.
			return await SendApiRequest<BondBidAnsEntrustResponse,BondBidAnsEntrustRequest>(ServerCmds.BONDBIDANS,request);
		}
        #endregion

        #region 现券匹配应答
		/// <summary>
        /// 现券匹配应答
        /// </summary>
        public async Task<Reply<BondBidAskEntrustResponse>> BondBidAskEntrust(BondBidAskEntrustRequest request)
		{
			// Sent under BONDBIDASK; apart from the code and the types, the body is the same as
			// the two neighbouring matching calls.
			return await SendApiRequest<BondBidAskEntrustResponse,BondBidAskEntrustRequest>(ServerCmds.BONDBIDASK,request);
		}
        #endregion

        #region 现券匹配应答
		/// <summary>
        /// 现券匹配应答
        /// </summary>
        public async Task<Reply<BondBidBookEntrustResponse>> BondBidBookEntrust(BondBidBookEntrustRequest request)
		{
			// Sent under BONDBIDBOOK, the third of the three calls that share the same summary
			// text.
			return await SendApiRequest<BondBidBookEntrustResponse,BondBidBookEntrustRequest>(ServerCmds.BONDBIDBOOK,request);
		}
        #endregion

        #region 债券报价协商应答确认
		/// <summary>
        /// 债券报价协商应答确认
        /// </summary>
        public async Task<Reply<BondInquiryQuoteQrespEntrustResponse>> BondInquiryQuoteQrespEntrust(BondInquiryQuoteQrespEntrustRequest request)
		{
			// Uses BONDINQUIRYQUOTERESP, which is separate from the BONDINQUIRYQUOTE code sent by
			// BondInquiryQuoteEntrust below.
			return await SendApiRequest<BondInquiryQuoteQrespEntrustResponse,BondInquiryQuoteQrespEntrustRequest>(ServerCmds.BONDINQUIRYQUOTERESP,request);
		}
        #endregion

        #region 债券报价协商
		/// <summary>
        /// 债券报价协商
        /// </summary>
        public async Task<Reply<BondInquiryQuoteEntrustResponse>> BondInquiryQuoteEntrust(BondInquiryQuoteEntrustRequest request)
		{
			// Sent under BONDINQUIRYQUOTE with its own request and response pair.
			return await SendApiRequest<BondInquiryQuoteEntrustResponse,BondInquiryQuoteEntrustRequest>(ServerCmds.BONDINQUIRYQUOTE,request);
		}
        #endregion

        #region 债券询价
		/// <summary>
        /// 债券询价
        /// </summary>
        public async Task<Reply<BondInquiryEntrustResponse>> BondInquiryEntrust(BondInquiryEntrustRequest request)
		{
			// Sent under BONDINQUIRY; the three inquiry-related calls each use a distinct command
			// code.
			return await SendApiRequest<BondInquiryEntrustResponse,BondInquiryEntrustRequest>(ServerCmds.BONDINQUIRY,request);
		}
        #endregion

        #region 债券点击成交应答投票
		/// <summary>
        /// 债券点击成交应答投票
        /// </summary>
        public async Task<Reply<BondConsultEntrustResponse>> BondConsultEntrust(BondConsultEntrustRequest request)
		{
			// Sent under BONDCONSULT, a separate code from the BONDCONSULTCOMFIRM code used by the
			// next method.
			return await SendApiRequest<BondConsultEntrustResponse,BondConsultEntrustRequest>(ServerCmds.BONDCONSULT,request);
		}
        #endregion

        #region 债券点击成交应答确认
		/// <summary>
        /// 债券点击成交应答确认
        /// </summary>
        public async Task<Reply<BondConsultComfirmEntrustResponse>> BondConsultComfirmEntrust(BondConsultComfirmEntrustRequest request)
		{
			// Sent under BONDCONSULTCOMFIRM, using the BondConsultComfirmEntrust types that match
			// the method name.
			return await SendApiRequest<BondConsultComfirmEntrustResponse,BondConsultComfirmEntrustRequest>(ServerCmds.BONDCONSULTCOMFIRM,request);
		}
        #endregion

        #region 债券点击成交
		/// <summary>
        /// 债券点击成交
        /// </summary>
        public async Task<Reply<BondClickEntrustResponse>> BondClickEntrust(BondClickEntrustRequest request)
		{
			// Sent under BONDCLICK; the response handling for this operation is done by
			// BondClickComfirmEntrust below.
			return await SendApiRequest<BondClickEntrustResponse,BondClickEntrustRequest>(ServerCmds.BONDCLICK,request);
		}
        #endregion

        #region 债券点击成交应答确认
		/// <summary>
        /// 债券点击成交应答确认
        /// </summary>
        public async Task<Reply<BondClickRspEntrustResponse>> BondClickComfirmEntrust(BondClickRspEntrustRequest request)
		{
			// The types here are the BondClickRsp pair, not types carrying the method's own name,
			// and they are sent under BONDCLICKRESP.
			return await SendApiRequest<BondClickRspEntrustResponse,BondClickRspEntrustRequest>(ServerCmds.BONDCLICKRESP,request);
		}
        #endregion

        #region 质押式回购撤销申报合同
		/// <summary>
        /// 质押式回购撤销申报合同
        /// </summary>
        public async Task<Reply<BondTradeCancelResponse>> BondTradeCancelEntrust(BondTradeCancelRequest request)
		{
			// Sent under BONDCANCEL, with BondTradeCancelRequest as the payload.
			return await SendApiRequest<BondTradeCancelResponse,BondTradeCancelRequest>(ServerCmds.BONDCANCEL,request);
		}
        #endregion

        #region 质押式回购回复续作确认
		/// <summary>
        /// 质押式回购回复续作确认
        /// </summary>
        public async Task<Reply<BondTradeRelconfirmResponse>> BondTradeRelconfirm(BondTradeRelconfirmRequest request)
		{
			// Sent under BONDRELCONFIRM, with its own request and response pair.
			return await SendApiRequest<BondTradeRelconfirmResponse,BondTradeRelconfirmRequest>(ServerCmds.BONDRELCONFIRM,request);
		}
        #endregion

        #region 质押式回购提前购回确认
		/// <summary>
        /// 质押式回购提前购回确认
        /// </summary>
        public async Task<Reply<BondTradeWithdrawEnterResponse>> BondTradeWithdrawEnter(BondTradeWithdrawEnterRequest request)
		{
			// Sent under BONDTRADEWITHDRAWE.
			return await SendApiRequest<BondTradeWithdrawEnterResponse,BondTradeWithdrawEnterRequest>(ServerCmds.BONDTRADEWITHDRAWE,request);
		}
        #endregion

        #region 质押式回购申报合同查询
		/// <summary>
        /// 质押式回购申报合同查询
        /// </summary>
        public async Task<Reply<BondTradeEntrustQryResponse>> BondTradeEntrustQry(BondTradeEntrustQryRequest request)
		{
			// Sent under BONDENTRUSTQRY; the result comes back as
			// Reply<BondTradeEntrustQryResponse>.
			return await SendApiRequest<BondTradeEntrustQryResponse,BondTradeEntrustQryRequest>(ServerCmds.BONDENTRUSTQRY,request);
		}
        #endregion

        #region 质押式回购交易头寸信息查询
		/// <summary>
        /// 质押式回购交易头寸信息查询
        /// </summary>
        public async Task<Reply<BondTradeBtjrealtimeQryResponse>> BondTradeBtjrealtimeQry(BondTradeBtjrealtimeQryRequest request)
		{
			// Sent under BONDBTJREALTIMEQRY.
			return await SendApiRequest<BondTradeBtjrealtimeQryResponse,BondTradeBtjrealtimeQryRequest>(ServerCmds.BONDBTJREALTIMEQRY,request);
		}
        #endregion

        #region 质押式回购交易数据查询
		/// <summary>
        /// 质押式回购交易数据查询
        /// </summary>
        public async Task<Reply<BondTradeBtTransInfoQryResponse>> BondTradeBtTransInfoQry(BondTradeBtTransInfoQryRequest request)
		{
			// Sent under BONDBTTRNSINFOQRY, with BondTradeBtTransInfoQryRequest as the payload.
			return await SendApiRequest<BondTradeBtTransInfoQryResponse,BondTradeBtTransInfoQryRequest>(ServerCmds.BONDBTTRNSINFOQRY,request);
		}
        #endregion

        #region 代持账户查询
		/// <summary>
        /// 代持账户查询
        /// </summary>
        public async Task<Reply<ExtuserAgencyQryResponse>> ExtuserAgencyQry(ExtuserAgencyQryRequest request)
		{
			// Sent under EXTUSERAGENCYQRY, the first of three queries that share the EXTUSER
			// prefix and each have their own code.
			return await SendApiRequest<ExtuserAgencyQryResponse,ExtuserAgencyQryRequest>(ServerCmds.EXTUSERAGENCYQRY,request);
		}
        #endregion

        #region 债券交易员信息查询
		/// <summary>
        /// 债券交易员信息查询
        /// </summary>
        public async Task<Reply<ExtuserBondTraderQryResponse>> ExtuserBondTraderQry(ExtuserBondTraderQryRequest request)
		{
			// Sent under EXTUSERBONDTRADERQRY.
			return await SendApiRequest<ExtuserBondTraderQryResponse,ExtuserBondTraderQryRequest>(ServerCmds.EXTUSERBONDTRADERQRY,request);
		}
        #endregion

        #region 债券投资人开户信息查询
		/// <summary>
        /// 债券投资人开户信息查询
        /// </summary>
        public async Task<Reply<ExtuserBondInvestorInfoQryResponse>> ExtuserBondInvestorInfoQry(ExtuserBondInvestorInfoQryRequest request)
		{
			// Sent under EXTUSERBONDINVESTORINFOQRY.
			return await SendApiRequest<ExtuserBondInvestorInfoQryResponse,ExtuserBondInvestorInfoQryRequest>(ServerCmds.EXTUSERBONDINVESTORINFOQRY,request);
		}
        #endregion

        #region 现券交易工作站申报行情查询
		/// <summary>
        /// 现券交易工作站申报行情查询
        /// </summary>
        public async Task<Reply<AssetSecuBondTradeEntrustHqQryResponse>> AssetSecuBondTradeEntrustHqQry(AssetSecuBondTradeEntrustHqQryRequest request)
		{
			// Sent under ASSETSECUBONDTRADEHQQRY; the generic arguments are
			// AssetSecuBondTradeEntrustHqQryResponse and AssetSecuBondTradeEntrustHqQryRequest.
			return await SendApiRequest<AssetSecuBondTradeEntrustHqQryResponse,AssetSecuBondTradeEntrustHqQryRequest>(ServerCmds.ASSETSECUBONDTRADEHQQRY,request);
		}
        #endregion

        #region 买断式回购竞买标的查询
		/// <summary>
        /// 买断式回购竞买标的查询
        /// </summary>
        public async Task<Reply<BondBidBookInfoQryResponse>> BondBidBookInfoQry(BondBidBookInfoQryRequest request)
		{
			// This call shares its summary text with BondBidCbpPriceHqQry below, but it sends
			// BONDBIDBOOKQRY with the BondBidBookInfoQry types.
			return await SendApiRequest<BondBidBookInfoQryResponse,BondBidBookInfoQryRequest>(ServerCmds.BONDBIDBOOKQRY,request);
		}
        #endregion

        #region 买断式回购竞买标的查询
		/// <summary>
        /// 买断式回购竞买标的查询
        /// </summary>
        public async Task<Reply<BondBidCbpPriceQryResponse>> BondBidCbpPriceHqQry(BondBidCbpPriceQryRequest request)
		{
			// The method name ends in HqQry while its types are the BondBidCbpPriceQry pair, sent
			// under BONDBIDCBPPRICEQRY.
			return await SendApiRequest<BondBidCbpPriceQryResponse,BondBidCbpPriceQryRequest>(ServerCmds.BONDBIDCBPPRICEQRY,request);
		}
        #endregion

		#region 风控设置查询
		/// <summary>
        /// 风控设置查询
        /// </summary>
        public async Task<Reply<RiskSettingQryResponse>> QueryRiskSetting(RiskSettingQryRequest request)
		{
			// Sent under RISKSETTINGQRY, the first of the risk-control calls, each of which has
			// its own ServerCmds entry.
			return await SendApiRequest<RiskSettingQryResponse,RiskSettingQryRequest>(ServerCmds.RISKSETTINGQRY,request);
		}
        #endregion

        #region 风控监控证券查询
		/// <summary>
        /// 风控监控证券查询
        /// </summary>
        public async Task<Reply<RiskMonitorStockQryResponse>> QueryRiskMonitorStock(RiskMonitorStockQryRequest request)
		{
			// Sent under RISKMONITORQRY.
			return await SendApiRequest<RiskMonitorStockQryResponse,RiskMonitorStockQryRequest>(ServerCmds.RISKMONITORQRY,request);
		}
        #endregion

        #region 风控触发记录保存
		/// <summary>
        /// 风控触发记录保存
        /// </summary>
        public async Task<Reply<RiskTriggerInfoSaveResponse>> SaveRiskTriggerInfo(RiskTriggerInfoSaveRequest request)
		{
			// Sent under RISKTRIGGERINSERT; it returns a RiskTriggerInfoSaveResponse inside the
			// Reply, as the query calls return theirs.
			return await SendApiRequest<RiskTriggerInfoSaveResponse,RiskTriggerInfoSaveRequest>(ServerCmds.RISKTRIGGERINSERT,request);
		}
        #endregion

        #region 当前风控触发结果查询
		/// <summary>
        /// 当前风控触发结果查询
        /// </summary>
        public async Task<Reply<RiskTriggerInfoQryResponse>> QueryRiskTriggerInfo(RiskTriggerInfoQryRequest request)
		{
			// This call uses the same request and response types as QueryHisRiskTriggerInfo; only
			// the RISKTRIGGERQRY code separates current results from historical ones.
			return await SendApiRequest<RiskTriggerInfoQryResponse,RiskTriggerInfoQryRequest>(ServerCmds.RISKTRIGGERQRY,request);
		}
        #endregion

        #region 历史风控触发结果查询
		/// <summary>
        /// 历史风控触发结果查询
        /// </summary>
        public async Task<Reply<RiskTriggerInfoQryResponse>> QueryHisRiskTriggerInfo(RiskTriggerInfoQryRequest request)
		{
			// The body is the same as QueryRiskTriggerInfo except for HISRISKTRIGGERQRY, so
			// swapping the two codes would swap current and historical results without any compile
			// error.
			return await SendApiRequest<RiskTriggerInfoQryResponse,RiskTriggerInfoQryRequest>(ServerCmds.HISRISKTRIGGERQRY,request);
		}
        #endregion

        #region 质押品协议查询
		/// <summary>
        /// 质押品协议查询
        /// </summary>
        public async Task<Reply<ExteilgAgreementQryResponse>> QueryExteilgAgreement(ExteilgAgreementQryRequest request)
		{
			// Sent under EXTEILGAGREEMENTQRY.
			return await SendApiRequest<ExteilgAgreementQryResponse,ExteilgAgreementQryRequest>(ServerCmds.EXTEILGAGREEMENTQRY,request);
		}
        #endregion

        #region 质押品协议模板查询
		/// <summary>
        /// 质押品协议模板查询
        /// </summary>
        public async Task<Reply<ExteilgTemplateQryResponse>> QueryExteilgTemplate(ExteilgTemplateQryRequest request)
		{
			// Sent under EXTEILGTEMPLATEQRY, with its own template request and response pair.
			return await SendApiRequest<ExteilgTemplateQryResponse,ExteilgTemplateQryRequest>(ServerCmds.EXTEILGTEMPLATEQRY,request);
		}
        #endregion

    }
}
