/*
 * Builds agreement-signing and suitability requests and sends each to the trade API. Signing
 * always goes through SecuUser. The two suitability methods check UseCredit: when it is set they
 * use CreUser and add TradeMenuId as PtEntrustSrc, otherwise they use SecuUser without that field.
 * Each method awaits a single API call and returns its Reply directly.
 */
using dYbRdGlvEJfuD2uOgG;
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public partial class GrabLimitUpEntrustPanelViewModel : ToolPlugin
    {
		public async Task<Reply<ExteilgOfAgreementSignResponse>> SignExteilgOfAgreement(string agreeModelNo, string exchangeType, string stockCode)
		{
			// All three dates come from the same looked-up format string and are converted to int
			// through ObjectHelper.CastTo. SignDate and CsfcBeginDate use the current time, and
			// CsfcEndDate uses the time 30 days ahead. Before the request is built, the stock
			// account for exchangeType is awaited from the trade data.
			var request = new ExteilgOfAgreementSignRequest(SecuUser)
			{
				AgreeModelNo = agreeModelNo,
				AcctExchType = string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(130274), exchangeType),
				OfAgreeType = TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(130288),
				SignDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6460)), 0),
				StockCode = stockCode,
				StockAccount = await SecuUser.TradeData.GetStockAccountInfo(exchangeType),
				SubRiskFlag = '1',
				RiskLevel = SecuUser.CorpRiskLevel,
				CsfcBeginDate = ObjectHelper.CastTo<int>(DateTime.Now.ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6460)), 0),
				CsfcEndDate = ObjectHelper.CastTo<int>(DateTime.Now.AddDays(30).ToString(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(6460)), 0)
			};
			return await SecuUser.Api.SignExteilgOfAgreement(request);
		}
		/// <summary>
		/// Copies the stock, exchange, eligibility flags and business risk level straight from
		/// inputConfirm, so a null argument throws when its properties are read.
		/// </summary>
		private async Task<Reply<AppropriateSecutradeJourResponse>> AppropriateSecutradeJour(InputConfirmResponse inputConfirm)
		{
			if (UseCredit)
			{
				var creditRequest = new AppropriateSecutradeJourRequest(CreUser)
				{
					StockCode = inputConfirm.StockCode,
					ExchangeType = inputConfirm.ExchangeType,
					EligRiskFlag = inputConfirm.EligRiskFlag,
					EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
					EligTermFlag = inputConfirm.EligTermFlag,
					BusiRiskLevel = inputConfirm.BusiRiskLevel,
					PtEntrustSrc = TradeMenuId
				};
				return await CreUser.Api.JourAppropriateSecutrade(creditRequest);
			}
			var request = new AppropriateSecutradeJourRequest(SecuUser)
			{
				StockCode = inputConfirm.StockCode,
				ExchangeType = inputConfirm.ExchangeType,
				EligRiskFlag = inputConfirm.EligRiskFlag,
				EligInvestkindFlag = inputConfirm.EligInvestkindFlag,
				EligTermFlag = inputConfirm.EligTermFlag,
				BusiRiskLevel = inputConfirm.BusiRiskLevel
			};
			return await SecuUser.Api.JourAppropriateSecutrade(request);
		}
		/// <summary>
		/// instrBatchNo is passed through unchanged on both paths.
		/// </summary>
		public async Task<Reply<AppropriateImformationRecordResponse>> AppropriateImformationRecord(int instrBatchNo)
		{
			if (UseCredit)
			{
				var creditRequest = new AppropriateImformationRecordRequest(CreUser)
				{
					InstrBatchNo = instrBatchNo,
					PtEntrustSrc = TradeMenuId
				};
				return await CreUser.Api.RecordAppropriateImformation(creditRequest);
			}
			var request = new AppropriateImformationRecordRequest(SecuUser)
			{
				InstrBatchNo = instrBatchNo
			};
			return await SecuUser.Api.RecordAppropriateImformation(request);
		}
	}
}
