/*
 * Builds trade-API requests for over-the-counter fund business from the panel's current state and
 * sends them through the service API. Every request is created with SecuUser and then filled with
 * the fund company code (ProdtaNo), the product code and any amounts. The query and entrust
 * helpers return the awaited Reply unchanged, so callers must check HasError themselves.
 * DirectEntrust is the only method that handles its own reply: it shows an error or success
 * message and, on success, publishes an OTCEntrustedMessage.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.Threading.Tasks;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        #region 私有方法 

        #region 场外直销委托
        /// <summary>
        /// 场外直销委托
        /// </summary>
        private async Task DirectEntrust()
        {
            // Operator number and password come from Global.OTCOperator, and the product codes
            // come from OTCCode. Both must be set before this runs, or these lines throw a
            // NullReferenceException.
            var request = new OTCDirectEntrustRequest(SecuUser);
            request.OperatorNo = Global.OTCOperator.OperatorNo;
            request.OpPassword = Global.OTCOperator.OpPassword;
            request.ProdtaNo = OTCCode.ProdtaNo;
            request.ProdCode = OTCCode.ProdCode;

            // The entrust mode decides which quantity is sent. Subscribe and Purchase send a money
            // value (EntrustBalance), while Redeem and the transfer modes send a share count
            // (EntrustAmount). A mode not listed here leaves the type and both quantities unset,
            // and the request is still sent.
            switch (EntrustMode)
            {
                case EntrustMode.Subscribe:
                    request.DirectbusiType = "";
                    request.EntrustBalance = EntrustBalance;
                    break;
                case EntrustMode.Purchase:
                    request.DirectbusiType = "";
                    request.EntrustBalance = EntrustBalance;
                    break;
                case EntrustMode.Redeem:
                    request.DirectbusiType = "";
                    request.EntrustAmount = EntrustAmount;
                    break;
                // Transer adds only the target product code, while TransferIn and TransferOut also
                // add the target fund company code. SwitchOTCCode must be non-null in all three
                // cases.
                case EntrustMode.Transer:
                    request.DirectbusiType = "";
                    request.EntrustAmount = EntrustAmount;
                    request.SwitchProdCode = SwitchOTCCode.ProdCode;
                    break;
                case EntrustMode.TransferIn:
                    request.DirectbusiType = "";
                    request.EntrustAmount = EntrustAmount;
                    request.SwitchProdCode = SwitchOTCCode.ProdCode;
                    request.SwitchProdtaNo = SwitchOTCCode.ProdtaNo;
                    break;
                case EntrustMode.TransferOut:
                    request.DirectbusiType = "";
                    request.EntrustAmount = EntrustAmount;
                    request.SwitchProdCode = SwitchOTCCode.ProdCode;
                    request.SwitchProdtaNo = SwitchOTCCode.ProdtaNo;
                    break;
            }

            // There is no try/catch, so an exception from the API call propagates to whoever
            // awaits DirectEntrust.
            var response = await Service.Api.OTCDirectEntrust(request);
            // On an error reply only ErrorInfo is shown, and no OTCEntrustedMessage is published.
            if (response.HasError)
            {
                MessageBox.Error(response.ErrorInfo, "");
            }
            else
            {
                // The returned DirectNo is passed to the success message format.
                MessageBox.Success(string.Format("", response.Response.DirectNo), "");
                // Subscribers to OTCEntrustedMessage are notified only after a reply without
                // error, tagged with Type '1'.
                EventAggregator.GetEvent<PubSubEvent<OTCEntrustedMessage>>().Publish(new OTCEntrustedMessage { Type = '1' });
            }
        }
        #endregion

        #region 查询客户信息
        /// <summary>
        /// 查询客户信息
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<ClientAllQryResponse>> QueryClientAll()
        {
            var request = new ClientAllQryRequest(SecuUser);
            // The reply is returned as is, with no error check or message box, so handling a
            // failed query is left to the caller.
            var response = await Service.Api.QueryClientAll(request);

            return response;
        }
        #endregion

        #region 查询场外基金下业务的客户账户、基金账户 
        /// <summary>
        /// 查询场外基金下业务的客户账户、基金账户 
        /// </summary>
        /// <param name="prodtaNo"></param>
        private async Task<Reply<SecumAcctQryResponse>> QuerySecumAcct(string prodtaNo)
        {
            var request = new SecumAcctQryRequest(SecuUser);
            // Only the fund company code is set, so the query is scoped to that company's accounts
            // for the current user.
            request.ProdtaNo = prodtaNo; //基金公司代码 

            var response = await Service.Api.QuerySecumAcct(request);
            return response;
        }
        #endregion

        #region 场外产品查询 
        /// <summary>
        /// 查询场外产品
        /// </summary>
        private async Task<Reply<SecumProCodeQryResponse>> QuerySecumProCode(string prodtaNo, string prodCode)
        {
            var request = new SecumProCodeQryRequest(SecuUser);

            request.ProdtaNo = prodtaNo;
            request.ProdCode = prodCode;
            // The product-kind filter is read from settings on every call, so a changed setting
            // applies to the next query.
            request.EnProdcodeKind = SettingService.Read<string>(SettingKeys.EnProdCodeKind);// 0:允许同时普通基金和信托、资管产品的销售（默认）

            // The second argument to QuerySecumProCode is passed as null.
            var response = await Service.Api.QuerySecumProCode(request, null);
            return response;
        }
        #endregion

        #region 场外基金份额查询
        /// <summary> 
        /// 场外基金份额查询
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <returns></returns>
        private async Task<Reply<SecumShareQryResponse>> QuerySecumShare(string prodtaNo, string prodCode)
        {
            var request = new SecumShareQryRequest(SecuUser);

            request.ProdtaNo = prodtaNo;
            request.ProdCode = prodCode;

            // This call goes through OTCFundService.Instance.Api rather than the Service property
            // that the other helpers here use.
            var response = await OTCFundService.Instance.Api.QuerySecumShare(request);

            return response;
        }
        #endregion

        #region 场外认购
        /// <summary>
        /// 场外认购
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <param name="entrustBalance"></param>
        private async Task<Reply<SecumEntrustResponse>> SecumSubcribe(string prodtaNo, string prodCode, double entrustBalance)
        {
            var request = new SecumSubcribeRequest(SecuUser);
            request.ProdtaNo = prodtaNo;

            request.ProdCode = prodCode;

            // Subscription carries a money value in EntrustBalance, unlike SecumRedeem, which
            // sends a share count in Amount.
            request.EntrustBalance = entrustBalance;

            var response = await Service.Api.SecumSubcribe(request);
            return response;
        }
        #endregion

        #region 场外申购
        /// <summary>
        /// 场外申购
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <param name="entrustBalance"></param>
        /// <returns></returns>
        private async Task<Reply<SecumEntrustResponse>> SecumApply(string prodtaNo, string prodCode, double entrustBalance)
        {
            var request = new SecumApplyRequest(SecuUser);
            request.ProdtaNo = prodtaNo;

            request.ProdCode = prodCode;

            // As with SecumSubcribe, purchase is expressed as a money value rather than as shares.
            request.EntrustBalance = entrustBalance;

            var response = await Service.Api.SecumApply(request);
            return response;
        }
        #endregion

        #region 场外赎回
        /// <summary>
        /// 场外赎回
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        /// <param name="amount"></param>
        private async Task<Reply<SecumEntrustResponse>> SecumRedeem(string prodtaNo, string prodCode, double amount)
        {
            var request = new SecumRedeemRequest(SecuUser);


            request.ProdtaNo = prodtaNo;
            request.ProdCode = prodCode;
            // Redemption is sized in shares through Amount; no balance is set.
            request.Amount = amount;

            var response = await Service.Api.SecumRedeem(request);
            return response;
        }
        #endregion

        #region 场外基金账户开户
        /// <summary>
        /// 场外基金账户开户
        /// </summary>
        /// <param name="prodtaNo"></param>
        /// <param name="prodCode"></param>
        private async Task<Reply<ExtProdEligInfoGetResponse>> GetExtProdEligInfo(string prodtaNo, string prodCode)
        {
            // This only sends an ExtProdEligInfoGetRequest for the given fund company and product
            // and returns its reply; nothing on the view model changes here.
            var request = new ExtProdEligInfoGetRequest(SecuUser);

            request.ProdtaNo = prodtaNo;
            request.ProdCode = prodCode;

            var response = await Service.Api.GetExtProdEligInfo(request);

            return response;
        }
        #endregion
        #endregion
    }
}
