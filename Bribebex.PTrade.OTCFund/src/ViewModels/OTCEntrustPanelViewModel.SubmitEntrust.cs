/*
 * Submits over-the-counter fund entrusts and loads the product details that submission relies on.
 * QueryProdCodeAsync and QuerySwitchProdCodeAsync fill the code, control-string and type fields
 * for the main and switch products. SubmitEntrust later passes those fields to CheckIsCanTrade.
 * SubmitEntrust uses IsIdle as a busy flag: it sets the flag to false on entry and restores it on
 * every exit path.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        #region Commands
        /// <summary>
        /// The flow runs in a fixed order: input check, user confirmation, mode-specific product
        /// checks, then submission. Any failed step resets IsIdle and stops.
        /// </summary>
        private async void SubmitEntrust()
        {
            // Ignores repeated triggers while an earlier submission is still in progress.
            if (!IsIdle)
                return;
            IsIdle = false;
            if (!CheckEntrustInput())
            {
                IsIdle = true;
                return;
            }
            if (!GetEntrustConfirm())
            {
                IsIdle = true;
                return;
            }
            // A redemption skips the product and switch-rule checks and goes straight to submission.
            if (EntrustMode != EntrustMode.Redeem)
            {
                bool isValid;
                // A transfer validates the switch-target product, using the fields stored by
                // QuerySwitchProdCodeAsync.
                if (EntrustMode == EntrustMode.Transer)
                {
                    isValid = await CheckIsCanTrade(
                        SwitchOTCCode.ProdtaNo, SwitchOTCCode.ProdCode, switchProdcodeCtrlstr, switchProdType);
                }
                else if (EntrustMode == EntrustMode.SuperTransfer || EntrustMode == EntrustMode.SuperMerge)
                {
                    // The && short-circuits, so CheckIsCanTrade runs only after UrlLogin returns
                    // true.
                    isValid = await UrlLogin()
                        && await CheckIsCanTrade(SwitchOTCCode.ProdtaNo, SwitchOTCCode.ProdCode, switchProdcodeCtrlstr, switchProdType);
                }
                else
                {
                    // For ParticipationFund, ApplyAvi must succeed before the product check runs.
                    // Other modes skip ApplyAvi through the || short-circuit. Validation uses the
                    // main product fields stored by QueryProdCodeAsync.
                    isValid = (EntrustMode != EntrustMode.ParticipationFund || await ApplyAvi(OTCCode.ProdtaNo, OTCCode.ProdCode))
                        && await CheckIsCanTrade(OTCCode.ProdtaNo, OTCCode.ProdCode, prodcodeCtrlstr, prodType);
                }
                if (!isValid)
                {
                    IsIdle = true;
                    return;
                }
            }
            // Only the submission sits in this try. A failure is logged and shown to the user, and
            // the finally block re-enables the panel.
            try
            {
                if (Global.IsOTCDirectMode)
                {
                    await DirectEntrust();
                }
                else
                    await ApplyEntrust();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                MessageBox.Error(ex.Message, @"信息");
            }
            finally
            {
                IsIdle = true;
            }
        }
        #endregion
        #region Business
        private async Task QueryProdCodeAsync()
        {
            // Only the first matching result is used.
            var reply = await QuerySecumProCode(string.Empty, ProdCode);
            if (reply.HasError)
            {
                MessageBox.Error(string.Format(@"请输入正确的基金代码{0}", reply.ErrorInfo), @"信息");
                // Moves focus back to the code input so the user can correct the code.
                FocusedElement = FocusedElement.ProdCode;
                return;
            }
            if (reply.Result.Count <= 0)
            {
                MessageBox.Error(@"没有查询到相关的基金", @"信息");
                FocusedElement = FocusedElement.ProdCode;
                return;
            }
            var prodInfo = reply.Result[0];
            Nav = prodInfo.Nav;
            // These values are read later by CheckIsCanTrade during submission.
            prodcodeCtrlstr = prodInfo.ProdcodeCtrlstr;
            prodType = prodInfo.ProdType;
            OTCCode = new OTCCode
            {
                ProdtaNo = prodInfo.ProdtaNo,
                ProdCode = prodInfo.ProdCode,
                ProdName = prodInfo.ProdName
            };
            // The display name is cut to 12 characters plus "...". For example, a 15-character
            // name shows its first 12 characters followed by "...". OTCCode keeps the full name.
            if (prodInfo.ProdName.Length > 12)
                ProdName = prodInfo.ProdName.Substring(0, 12) + @"...";
            else
                ProdName = prodInfo.ProdName;
            // Runs after OTCCode is set, so the refresh sees the new product.
            RefreshEnableAmount();
            // If this query fails, the previous currRelaInfos and Service.CurrRelaInfos stay
            // unchanged.
            var relaReply = await QueryExtProdTransRelaAsync(OTCCode.ProdtaNo, ProdCode);
            if (!relaReply.HasError)
            {
                var relations = new List<ExtProdTransRelaQryResponse>();
                var relaInfos = new ObservableCollection<SecumProCodeQryResponse>();
                foreach (var relation in relaReply.Result)
                {
                    // Only switch codes of exactly 6 characters are kept. A kept relation with no
                    // match in Service.ProCodeInfos is added to relations but not to relaInfos, so
                    // the two lists can differ in length.
                    if (relation.SwitchProdCode.Length == 6)
                    {
                        relations.Add(relation);
                        var codeInfo = Service.ProCodeInfos.FirstOrDefault(item => item.ProdCode == relation.SwitchProdCode && item.ProdtaNo == relation.ProdtaNo);
                        if (codeInfo != null)
                            relaInfos.Add(codeInfo);
                    }
                }
                currRelaInfos = relations;
                // The shared collection is replaced with a new instance rather than updated in
                // place.
                Service.CurrRelaInfos = new ObservableCollection<SecumProCodeQryResponse>(relaInfos);
            }
            var superReply = await QueryExtProdSuperTransRelaAsync(prodInfo.ProdtaNo, ProdCode, string.Empty, string.Empty);
            // Applies the same 6-character filter. On error, currSupRelaInfos keeps its previous
            // value.
            if (!superReply.HasError)
                currSupRelaInfos = superReply.Result.Where(item => item.SwitchProdCode.Length == 6).ToList();
            // Runs whether or not the relation queries succeeded.
            UpdateTransCodes();
        }
        private async Task QuerySwitchProdCodeAsync()
        {
            var reply = await QuerySecumProCode(string.Empty, SwitchProdCode);
            if (reply.HasError)
            {
                MessageBox.Error(string.Format(@"请输入正确的基金代码{0}", reply.ErrorInfo), @"信息");
                // On failure, focus goes to the QryEntrust element rather than to the code input.
                FocusedElement = FocusedElement.QryEntrust;
                return;
            }
            if (reply.Result.Count <= 0)
            {
                MessageBox.Error(@"没有查询到相关的基金", @"信息");
                FocusedElement = FocusedElement.QryEntrust;
                return;
            }
            var prodInfo = reply.Result[0];
            switchProdcodeCtrlstr = prodInfo.ProdcodeCtrlstr;
            switchProdType = prodInfo.ProdType;
            SwitchOTCCode = new OTCCode
            {
                ProdtaNo = prodInfo.ProdtaNo,
                ProdCode = prodInfo.ProdCode,
                ProdName = prodInfo.ProdName
            };
            // Overwrites the typed code with the code returned by the query.
            SwitchProdCode = prodInfo.ProdCode;
            if (prodInfo.ProdName.Length > 12)
                SwitchProdName = prodInfo.ProdName.Substring(0, 12) + @"...";
            else
                SwitchProdName = prodInfo.ProdName;
        }
        /// <summary>
        /// Refreshes capital first and then shares, awaiting each in turn. Being async void, the
        /// method cannot be awaited by its caller.
        /// </summary>
        private async void RefreshCapitalAndShares()
        {
            await SecuUser.TradeData.QueryCapitalInfo();
            await Service.RefreshShareInfos();
        }
        #endregion
    }
}
