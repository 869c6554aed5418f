/*
 * Handles product-code changes in an OTC entrust panel. It reacts to code-input messages,
 * re-queries a product when the entered code differs from the loaded one, refreshes the available
 * share, and rebuilds the transfer-target list when the entrust mode changes. The main and switch
 * queries both take OTCCodeLocker and block until they finish, so the two never run at the same
 * time. A mode change rebuilds TransCodes before it publishes a mode-changed message tagged with
 * GroupId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// OTC委托面板
    /// </summary>
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        private void SwitchCodeOTCCodeChanged(OTCCodeInputMessage e)
        {
            // In transfer mode only the switch-side code is applied and the current mode is kept.
            // Otherwise the main code is applied first and then the mode is set.
            if (e.EntrustMode == EntrustMode.Transer)
            {
                ApplySwitchOTCCode(e.SwitchCode);
                return;
            }
            ApplyOTCCode(e.Code);
            EntrustMode = e.EntrustMode;
        }

        private void RefreshShare()
        {
            // The enable amount is refreshed only when the product code passes validation.
            if (IsProdCodeValid())
            {
                RefreshEnableAmount();
            }
        }

        private void OnEntrustModeChanged()
        {
            // The transfer codes are rebuilt before the message is published, so listeners already
            // see the new list.
            UpdateTransCodes();

            base.EventAggregator.GetEvent<PubSubEvent<OTCEntrustModeChangedMessage>>()
                        .Publish(new OTCEntrustModeChangedMessage
                        {
                            EntrustMode = EntrustMode,
                            GroupId = GroupId,
                            Source = this
                        });
        }

        /// <summary>
        /// 产品代码/份额变更时刷新数据
        /// </summary>
        /// <param name="e"></param>
        private void OTCShareRefresh(OTCShareRefreshMessage e)
        {
            RefreshShare();
        }

        private void ProdCodeChanged()
        {
            bool lockTaken = false;
            try
            {
                // The query is skipped when the entered code already matches the loaded OTCCode.
                // If OTCCode is null, any non-null code starts a query.
                if (ProdCode == OTCCode?.ProdCode)
                {
                    return;
                }
                System.Threading.Monitor.Enter(OTCCodeLocker, ref lockTaken);
                // The query runs synchronously under the lock. A failure surfaces from Wait as an
                // AggregateException and is logged, not rethrown.
                QueryProdCodeAsync().Wait();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                if (lockTaken)
                {
                    // The lock is released only if Enter succeeded, because the early return
                    // happens before the lock is taken.
                    System.Threading.Monitor.Exit(OTCCodeLocker);
                }
            }
        }

        private void SwitchProdCodeChanged()
        {
            bool lockTaken = false;
            try
            {
                // This is the same skip check as the main code, made for the switch side.
                if (SwitchProdCode == SwitchOTCCode?.ProdCode)
                {
                    return;
                }
                System.Threading.Monitor.Enter(OTCCodeLocker, ref lockTaken);
                QuerySwitchProdCodeAsync().Wait();
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(OTCCodeLocker);
                }
            }
        }
        private void UpdateTransCodes()
        {
            if (EntrustMode == EntrustMode.Transer)
            {
                // Builds the choices for an ordinary transfer: each relation row's switch code becomes
                // the product code, under the source's TA number.
                var transCodes = currRelaInfos.Select(c => new OTCCode() { ProdCode = c.SwitchProdCode, ProdtaNo = c.ProdtaNo });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
            else if (EntrustMode == EntrustMode.SuperTransfer)
            {
                // Rows whose switch code equals the current switch code are dropped. Unlike an
                // ordinary transfer, each choice uses the target's own TA number.
                var transCodes = currSupRelaInfos.Where(c => c.SwitchProdCode != SwitchProdCode).Select(c => new OTCCode() { ProdCode = c.SwitchProdCode, ProdtaNo = c.SwitchProdtaNo });
                TransCodes = new ObservableCollection<OTCCode>(transCodes);
            }
        }
        private bool SecumShareQryRespFilter(SecumShareQryResponse i)
        {
            // A share row matches only when both its TA number and its product code equal the
            // current product's. OTCCode must not be null here.
            return i.ProdtaNo == OTCCode.ProdtaNo && i.ProdCode == ProdCode;
        }
    }
}
