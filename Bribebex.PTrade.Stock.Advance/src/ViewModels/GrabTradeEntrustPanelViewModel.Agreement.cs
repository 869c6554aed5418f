/*
 * Wraps the trade API calls the entrust panel needs for high-risk disclosure agreements and for
 * suitability matching records. The three agreement methods each fill a request bound to SecuUser
 * and send it through SecuUser.Api, whatever UseCredit is. The two suitability methods branch on
 * UseCredit: the credit path binds the request to CreUser, adds TradeMenuId as PtEntrustSrc and
 * calls CreUser.Api, while the other path uses SecuUser without that field. Every method returns
 * the Reply as received and leaves checking it to the caller.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabTradeEntrustPanelViewModel : ToolPlugin
    {
        /// <summary>
        /// Passes the buy or sell character straight to EntrustAsync and awaits it, so any
        /// exception from the order flow reaches the caller of OnEntrust.
        /// </summary>
        private async Task OnEntrust(char entrustBS)
        {
            await EntrustAsync(entrustBS);
        }
        #region 高级风险揭示书
        /// <summary>
        /// 获取协议生成模板
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<ExteilgOfAgreementModelQryResponse>> ExteilgOfAgreementModelQry(string exchangeType, string stockCode)
        {
            ExteilgOfAgreementModelQryRequest request = new ExteilgOfAgreementModelQryRequest(SecuUser)
            {
                AcctExchType = string.Format("", exchangeType),
                StockCode = stockCode,
                OfAgreeType = ""
            };
            return await SecuUser.Api.QryExteilgOfAgreementModel(request);
        }
        /// <summary>
        /// 查询已签署的高风险揭示书
        /// </summary> 
        private async Task<Reply<ExteilgOfAgreementQryResponse>> ExteilgOfAgreementQry(string exchangeType, string stockCode, string agreeModelNo)
        {
            // Same fields as the template query plus AgreeModelNo, which limits the result to the
            // given agreement template.
            ExteilgOfAgreementQryRequest request = new ExteilgOfAgreementQryRequest(SecuUser)
            {
                AcctExchType = string.Format("", exchangeType),
                StockCode = stockCode,
                OfAgreeType = "",
                AgreeModelNo = agreeModelNo
            };
            return await SecuUser.Api.QryExteilgOfAgreement(request);
        }
        /// <summary>
        /// 签署高风险揭示書
        /// </summary>
        private async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(string exchangeType, string stockCode, string agreeModelNo, string modelVersion)
        {
            // The sign date and both window dates come from the current clock, and the end date is
            // the clock plus 30 days, so a signing made now opens a 30-day window. The stock
            // account lookup is awaited inside the initializer, so it completes before the request
            // is finished and before the sign call is sent. The risk level is taken from
            // SecuUser.CorpRiskLevel.
            ExteilgOfAgreementSignRequest request = new ExteilgOfAgreementSignRequest(SecuUser)
            {
                AgreeModelNo = agreeModelNo,
                AcctExchType = string.Format("", exchangeType),
                OfAgreeType = "",
                SignDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString(""), 0),
                StockCode = stockCode,
                StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType),
                SubRiskFlag = '1',
                RiskLevel = SecuUser.CorpRiskLevel,
                CsfcBeginDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString(""), 0),
                CsfcEndDate = ObjectHelper.CastTo<int>(DateTime.Now.AddDays(30).ToString(""), 0)
            };
            return await SecuUser.Api.SignExteilgOfAgreement(request);
        }
        #endregion
        #region 适当性匹配
        /// <summary>
        /// 记录客户适当性匹配履行情况
        /// </summary>
        ///<param name="inputConfirm"></param>
        private async Task<Reply<AppropriateSecutradeJourResponse>> AppropriateSecutradeJour(InputConfirmResponse inputConfirm)
        {
            // The credit branch returns early, so the code below runs only for ordinary accounts.
            // The three match flags and the business risk level are copied as they are from
            // inputConfirm, which must not be null because both branches read it without a check.
            if (UseCredit)
            {
                AppropriateSecutradeJourRequest credRequest = new AppropriateSecutradeJourRequest(CreUser)
                {
                    StockCode = inputConfirm.StockCode,
                    ExchangeType = inputConfirm.ExchangeType,
                    //股票风险匹配标识:‘Y’已匹配 ‘N’未匹配
                    EligRiskFlag = inputConfirm.EligRiskFlag,
                    //投资品种匹配标识 :‘Y’已匹配 ‘N’未匹配
                    EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                    //证券期限匹配标识 :‘Y’已匹配 ‘N’未匹配
                    EligTermFlag = inputConfirm.EligTermFlag,
                    BusiRiskLevel = inputConfirm.BusiRiskLevel,
                    PtEntrustSrc = TradeMenuId
                };

                return await CreUser.Api.JourAppropriateSecutrade(credRequest);
            }
            AppropriateSecutradeJourRequest request = new AppropriateSecutradeJourRequest(SecuUser)
            {
                StockCode = inputConfirm.StockCode,
                ExchangeType = inputConfirm.ExchangeType,
                //股票风险匹配标识:‘Y’已匹配 ‘N’未匹配
                EligRiskFlag = inputConfirm.EligRiskFlag,
                //投资品种匹配标识 :‘Y’已匹配 ‘N’未匹配
                EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
                //证券期限匹配标识 :‘Y’已匹配 ‘N’未匹配
                EligTermFlag = inputConfirm.EligTermFlag,
                BusiRiskLevel = inputConfirm.BusiRiskLevel
            };

            return await SecuUser.Api.JourAppropriateSecutrade(request);
        }
        /// <summary>
        /// 保存「适当性匹配意见书」影像化信息
        /// </summary>
        ///<param name="instrBatchNo"></param>
        private async Task<Reply<AppropriateImformationRecordResponse>> AppropriateImformationRecord(int instrBatchNo)
        {
            // Same account split as AppropriateSecutradeJour; only the credit request carries
            // PtEntrustSrc.
            if (UseCredit)
            {
                AppropriateImformationRecordRequest credRequest = new AppropriateImformationRecordRequest(CreUser)
                {
                    InstrBatchNo = instrBatchNo,
                    PtEntrustSrc = TradeMenuId
                };
                return await CreUser.Api.RecordAppropriateImformation(credRequest);
            }

            AppropriateImformationRecordRequest request = new AppropriateImformationRecordRequest(SecuUser)
            {
                InstrBatchNo = instrBatchNo
            };
            return await SecuUser.Api.RecordAppropriateImformation(request);

        }
        #endregion
    }
}
