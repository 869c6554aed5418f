/*
 * Backs an order-entry panel for over-the-counter funds. A typed or received product code is
 * resolved into an OTCCode, and submitting an order runs validation, a confirmation dialog and
 * possibly a risk notice. The ProdCode and SwitchProdCode setters start a background lookup once
 * the code reaches six characters. When a shorter code no longer matches the resolved one, they
 * clear the dependent state instead. Codes sent by other components arrive as OTCCodeInputMessage
 * on a background thread and are applied under OTCCodeLocker, so each assignment and its blocking
 * query run as one unit.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using System;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.Core;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Bribebex.WPF.Controls;
using System.Xml.Serialization;
using System.Threading.Tasks;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    [Export("OTCEntrustPanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OTCEntrustPanelViewModel : Plugin, IEntrustPanel
    {
        /// <summary>
        /// Locks ApplyOTCCode and ApplySwitchOTCCode against each other, so one code's assignment
        /// and lookup cannot interleave with another's. It is protected so code elsewhere in the
        /// class hierarchy can take the same lock.
        /// </summary>
        protected readonly object OTCCodeLocker = new object();

        private string prod_code = string.Empty;

        private string swi_prod_code = string.Empty;

        private char jjzhfcfs = '\0';

        private char jyfs = '\0';

        /// <summary>
        /// These cached relation lists are cleared together with TransCodes and the service's
        /// CurrRelaInfos whenever the main product code becomes invalid.
        /// </summary>
        private List<ExtProdTransRelaQryResponse> currRelaInfos = new List<ExtProdTransRelaQryResponse>();

        private List<ExtProdSuperTransRelaQryResponse> currSupRelaInfos = new List<ExtProdSuperTransRelaQryResponse>();

        private bool IsIxbefenTradeVersion;

        public OTCFundService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        public bool EnableFastTransfer
        {
            get { return GetValue(() => EnableFastTransfer); }
            set { SetValue(() => EnableFastTransfer, value); }
        }

        public string ProdCode
        {
            get { return GetValue(() => ProdCode); }
            // Every assignment runs OnProdCodeChanged. That handler either starts a lookup or
            // wipes the product-dependent fields.
            set { SetValue(() => ProdCode, value, OnProdCodeChanged); }
        }

        public string ProdName
        {
            get { return GetValue(() => ProdName); }
            set { SetValue(() => ProdName, value); }
        }

        public OTCCode OTCCode
        {
            get { return GetValue(() => this.OTCCode); }
            // The explicit null callback means assigning OTCCode triggers no change handler.
            set { SetValue(() => this.OTCCode, value, (Action)null); }
        }

        public string SwitchProdCode
        {
            get { return GetValue(() => SwitchProdCode); }
            set { SetValue(() => SwitchProdCode, value, OnSwitchProdCodeChanged); }
        }

        public string SwitchProdName
        {
            get { return GetValue(() => SwitchProdName); }
            set { SetValue(() => SwitchProdName, value); }
        }

        public OTCCode SwitchOTCCode
        {
            get { return GetValue(() => SwitchOTCCode); }
            set { SetValue(() => SwitchOTCCode, value); }
        }

        public EntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            // Each mode change runs OnEntrustModeChanged, including the one OnOpened makes when it
            // sets Purchase.
            set { SetValue(() => EntrustMode, value, OnEntrustModeChanged); }
        }

        public double EntrustBalance
        {
            get { return GetValue(() => EntrustBalance); }
            set { SetValue(() => EntrustBalance, value); }
        }

        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        public int EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }

        public double Nav
        {
            get { return GetValue(() => Nav); }
            set { SetValue(() => Nav, value); }
        }

        public bool EnableCapitalRefresh
        {
            get { return GetValue(() => EnableCapitalRefresh); }
            set { SetValue(() => EnableCapitalRefresh, value); }
        }

        public ObservableCollection<OTCCode> TransCodes
        {
            get { return GetValue(() => TransCodes); }
            set { SetValue(() => TransCodes, value); }
        }

        public OTCEntrustPanelViewModel()
        {
            Service = OTCFundService.Instance;
            // The fast-transfer flag is read from settings once, when the view model is built.
            EnableFastTransfer = SettingService.Read<bool>("Settings.OTCFund.UseFastTransfer");
            EnableCapitalRefresh = true;
            TransCodes = new ObservableCollection<OTCCode>();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Setting the mode after the base open logic fires OnEntrustModeChanged, so each
            // opened panel starts in purchase mode.
            EntrustMode = EntrustMode.Purchase;
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // FilterMessage decides which input messages reach the handler. The handler runs on a
            // background thread, not the UI thread.
            base.SubscribeMessage<OTCCodeInputMessage>(SwitchCodeOTCCodeChanged, FilterMessage, ThreadOption.BackgroundThread);
            base.SubscribeMessage<OTCShareRefreshMessage>(OTCShareRefresh);
        }

        /// <summary>
        /// Both commands are expression-bodied, so each read of the property creates a new
        /// DelegateCommand.
        /// </summary>
        public ICommand CapitalRefreshCommand => new DelegateCommand(RefreshCapitalAndShares);

        public ICommand EntrustCommand => new DelegateCommand(SubmitEntrust);

        private void OnProdCodeChanged()
        {
            // For example, typing "00001" does nothing, and the sixth character starts
            // QueryProdCodeAsync on the thread pool. Its task is not awaited, so failures there do
            // not reach this setter.
            if (ProdCode.Length >= 6)
            {
                Task.Run(QueryProdCodeAsync);
            }
            else
            {
                // A short code that still equals the resolved code keeps its state. Otherwise
                // amounts, NAV, name and related lists are reset. Clearing SwitchProdCode in turn
                // runs OnSwitchProdCodeChanged, which drops the switch target.
                if (!IsProdCodeValid())
                {
                    EntrustAmount = 0;
                    EntrustBalance = 0;
                    Nav = 0;
                    EnableAmount = 0;
                    OTCCode = null;
                    ProdName = string.Empty;
                    SwitchProdCode = string.Empty;

                    currRelaInfos.Clear();
                    currSupRelaInfos.Clear();
                    TransCodes.Clear();
                    Service.CurrRelaInfos.Clear();
                }
            }
        }

        private void OnSwitchProdCodeChanged()
        {
            if (SwitchProdCode.Length >= 6)
            {
                Task.Run(QuerySwitchProdCodeAsync);
            }
            else
            {
                // This applies the same rule as the main code: the switch target survives only
                // while the text still equals its ProdCode.
                if (SwitchOTCCode == null || SwitchProdCode != SwitchOTCCode.ProdCode)
                {
                    SwitchOTCCode = null;
                    SwitchProdName = string.Empty;
                }
            }
        }

        private void ApplyOTCCode(OTCCode code)
        {
            lock (OTCCodeLocker)
            {
                try
                {
                    // OTCCode is set before ProdCode so that, when ProdCode's handler runs,
                    // IsProdCodeValid already sees a matching code. Without that order, a code
                    // shorter than six characters would be wiped immediately.
                    OTCCode = code;
                    ProdCode = code.ProdCode;
                    // Wait blocks the calling thread until the lookup ends. A failure surfaces as
                    // an AggregateException, which is logged and not rethrown.
                    QueryProdCodeAsync().Wait();
                }
                catch (Exception e)
                {
                    UcfContext.LogException(e);
                }
            }
        }

        private void ApplySwitchOTCCode(OTCCode code)
        {
            lock (OTCCodeLocker)
            {
                try
                {
                    // As in ApplyOTCCode, the target object is stored first so the SwitchProdCode
                    // handler treats the new text as valid.
                    SwitchOTCCode = code;
                    SwitchProdCode = code.ProdCode;
                    QuerySwitchProdCodeAsync().Wait();
                }
                catch (Exception e)
                {
                    UcfContext.LogException(e);
                }
            }
        }

        private bool IsProdCodeValid()
        {
            // For example, with OTCCode.ProdCode "000001" and ProdCode "00000" this returns false.
            // A null OTCCode also gives false.
            return OTCCode != null && ProdCode == OTCCode.ProdCode;
        }

        private void RefreshEnableAmount()
        {
            // SecumShareQryRespFilter selects the holding for the current product. When no holding
            // matches, the available amount falls back to 0.
            SecumShareQryResponse share = Service.ShareInfos.FirstOrDefault(SecumShareQryRespFilter);
            EnableAmount = share?.EnableAmount ?? 0;
        }

        /// <summary>
        /// Stops at the first failing check, shows its message and moves focus to the field at
        /// fault. Values are compared exactly against zero.
        /// </summary>
        private bool CheckEntrustInput()
        {
            if (OTCCode == null || ProdCode != OTCCode.ProdCode)
            {
                MessageBox.Info("必须先选择有效的基金。", "提示");
                FocusedElement = FocusedElement.ProdCode;
                return false;
            }

            if (EntrustMode == EntrustMode.Purchase)
            {
                if (EntrustBalance == 0d)
                {
                    MessageBox.Info("基金金额不能输入为0。", "提示");
                    FocusedElement = FocusedElement.EntrustBalance;
                    return false;
                }
            }
            else if (EntrustMode == EntrustMode.Subscribe)
            {
                if (EntrustBalance == 0d)
                {
                    MessageBox.Info("认申购的金额不能输入为0。", "提示");
                    FocusedElement = FocusedElement.EntrustBalance;
                    return false;
                }
            }
            else if (EntrustMode == EntrustMode.Redeem)
            {
                if (EntrustAmount == 0)
                {
                    MessageBox.Info("交易份额不能输入为0。", "提示");
                    FocusedElement = FocusedElement.EntrustAmount;
                    return false;
                }
            }
            else if (EntrustMode == EntrustMode.Transer || EntrustMode == EntrustMode.ETFSwitch || EntrustMode == EntrustMode.OTCSwitchRedeem)
            {
                // All three switch-style modes need a resolved target whose code still matches the
                // typed SwitchProdCode.
                if (SwitchOTCCode == null || SwitchOTCCode.ProdCode != SwitchProdCode)
                {
                    MessageBox.Info("必须先选择有效的转换基金。", "提示");
                    FocusedElement = FocusedElement.EntrustSwitchProdCode;
                    return false;
                }

                if (EntrustAmount == 0)
                {
                    MessageBox.Info("交易份额不能输入为0。", "提示");
                    FocusedElement = FocusedElement.EntrustAmount;
                    return false;
                }

                if (EntrustMode == EntrustMode.ETFSwitch || EntrustMode == EntrustMode.OTCSwitchRedeem)
                {
                    // For ETFSwitch and OTCSwitchRedeem only, the target must have a different
                    // ProdtaNo from the source fund. Plain Transer allows the same one.
                    if (SwitchOTCCode.ProdtaNo == OTCCode.ProdtaNo)
                    {
                        MessageBox.Info("转换基金经理商代码不能与原基金相同。", "提示");
                        FocusedElement = FocusedElement.EntrustSwitchProdCode;
                        return false;
                    }
                }
            }

            return true;
        }

        private bool GetEntrustConfirm()
        {
            // The header always shows code, name and the mode's description. The switch adds
            // mode-specific lines, and a mode without a case shows only the header.
            string comfirmText = string.Format("产品代码:{0}\r\n产品名称:{1}\r\n交易业务:{2}\n", ProdCode, ProdName, EntrustMode.GetDescription());
            switch (EntrustMode)
            {
                case EntrustMode.Purchase:
                    // Money is formatted to two decimals, so 1000 shows as 1000.00. Share counts
                    // are shown as plain integers.
                    comfirmText += string.Format("金额:{0:F2}\r\n", EntrustBalance);
                    break;
                case EntrustMode.Subscribe:
                    comfirmText += string.Format("金额:{0:F2}\r\n", EntrustBalance);
                    break;
                case EntrustMode.Redeem:
                    comfirmText += string.Format("份额:{0}\r\n", EntrustAmount);
                    break;
                case EntrustMode.Transer:
                case EntrustMode.ETFSwitch:
                case EntrustMode.OTCSwitchRedeem:
                    comfirmText += string.Format("转换目标产品:{0}-{1}\r\n份额:{2}\r\n", SwitchProdCode, SwitchProdName, EntrustAmount);
                    break;
            }
            // Only a Yes answer confirms. Any other result cancels the order.
            return MessageBox.Confirm(comfirmText, "委托确认") == MessageBoxResult.Yes;
        }

        private bool CheckShowRiskTips(int custRiskLevel, int prodRiskLevel)
        {
            try
            {
                // Both risk levels are resolved from the same dictionary 41003. A missing name
                // becomes an empty string in the notice.
                string custRiskDesc = SystemDictionaryHelper.GetDictionaryItemName(41003, custRiskLevel);
                string prodRiskDesc = SystemDictionaryHelper.GetDictionaryItemName(41003, prodRiskLevel);

                RiskNoticeViewModel viewModel = new RiskNoticeViewModel
                {
                    Caption = "风险提示",
                    IsAppropriate = false,
                    CorpRiskLevel = custRiskDesc ?? string.Empty,
                    ProdriskLevel = prodRiskDesc ?? string.Empty
                };

                // ShowDialog returns a nullable bool. Closing the dialog without a result counts
                // the same as declining.
                bool? result = this.WindowManager.ShowDialog(viewModel, null);

                return result.HasValue && result.Value;
            }
            catch (Exception ex)
            {
                // Any error while building or showing the notice is reported and returns false,
                // which treats the risk notice as not accepted.
                MessageBox.Error($"请求查询基金产品信息时发生错误,原因:{ex.Message}。", "错误");
                return false;
            }
        }
    }
}
