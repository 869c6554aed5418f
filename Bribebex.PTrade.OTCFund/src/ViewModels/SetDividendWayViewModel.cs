/*
 * Backs a dialog that submits a change of dividend option for one OTC fund product. The
 * constructor copies the product's identifiers and current option. When the dialog opens, the view
 * model looks up a display name for the product's TA number. OK checks that an option is chosen
 * and sends it through one of two request paths, picked by Global.IsOTCDirectMode. On success it
 * shows the returned order number, publishes an OTCEntrustedMessage and closes the dialog by
 * setting DialogResult to true, while Cancel only sets DialogResult to false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public class SetDividendWayViewModel : Plugin
    {
        #region Properties
        public Boolean? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }
        public String ProdtaNo
        {
            get { return GetValue(() => ProdtaNo); }
            set { SetValue(() => ProdtaNo, value); }
        }
        public String ProdcompanyName
        {
            get { return GetValue(() => ProdcompanyName); }
            set { SetValue(() => ProdcompanyName, value); }
        }
        public String ProdCode
        {
            get { return GetValue(() => ProdCode); }
            set { SetValue(() => ProdCode, value); }
        }
        public String ProdName
        {
            get { return GetValue(() => ProdName); }
            set { SetValue(() => ProdName, value); }
        }
        /// <summary>
        /// Options for the selector, keyed by the Char stored in DividendWay: '0' is cash dividend
        /// and '1' is dividend reinvestment. A fresh list of anonymous objects is built on every
        /// read.
        /// </summary>
        public List<Object> DividendWayList
        {
            get
            {
                return new List<Object>()
                {
                    new { Key = Char.Parse("0"), Value = "现金分红" },
                    new { Key = Char.Parse("1"), Value = "红利再投单" }
                };
            }
        }
        public Char DividendWay
        {
            get { return GetValue(() => DividendWay); }
            set { SetValue(() => DividendWay, value); }
        }
        #endregion
        #region Ctor
        /// <summary>
        /// The company name is not copied from the code here; OnOpened resolves it.
        /// </summary>
        public SetDividendWayViewModel(OTCCode code, Char dividendWay)
        {
            ProdtaNo = code.ProdtaNo;
            ProdCode = code.ProdCode;
            ProdName = code.ProdName;

            DividendWay = dividendWay;
        }
        #endregion
        #region Commands
        /// <summary>
        /// Each read of this property creates a new DelegateCommand wrapping OnOK.
        /// </summary>
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OnOK); }
        }
        public ICommand CancelCommand
        {
            get { return new DelegateCommand(OnCancel); }
        }
        #endregion

        #region Methods
        public override async void OnOpened()
        {
            base.OnOpened();

            // The TA number doubles as the displayed company name, so the field is filled even
            // when the lookup is skipped, fails or returns no entries.
            this.ProdcompanyName = this.ProdtaNo;
            if (!String.IsNullOrEmpty(this.ProdtaNo))
            {
                // Looks up the TA number under the "prodta-no" dictionary entry; only the first
                // result's prompt is used.
                var dictQryRsp = await this.SecuUser.Api.QueryDict(new DictQryRequest(this.SecuUser) { DictEntry = "prodta-no", Subentry = this.ProdtaNo });
                if (!dictQryRsp.HasError && dictQryRsp.Result.Count > 0)
                {
                    this.ProdcompanyName = dictQryRsp.Result[0].DictPrompt;
                }
            }
        }
        private async void OnOK()
        {
            // '\0' is the Char default and means no option has been chosen, for example when the
            // constructor received '\0'.
            if (this.DividendWay == '\0')
            {
                MessageBox.Info("请先选择一个分红方式！", "选择分红方式");
                return;
            }
            // Marks the view busy during the request. The error paths set it back to true so the
            // user can retry, while success leaves it false and closes the dialog.
            this.IsIdle = false;
            // Direct mode sends an entrust request with operator credentials and reports a
            // DirectNo. The other path sends a bonus-type add request and reports an AllotNo. The
            // published message Type is '1' on the direct path and '0' on the other.
            if (this.Global.IsOTCDirectMode)
            {
                var dsRsp = await OTCDSSetDividendWay(this.ProdtaNo, this.ProdCode, this.DividendWay);
                if (dsRsp.HasError)
                {
                    MessageBox.Error(dsRsp.ErrorInfo, "申请失败");
                    this.IsIdle = true;
                    return;
                }
                MessageBox.Success(String.Format("申请成功，委托单号：{0}！", dsRsp.Response.DirectNo), "申请成功");
                this.EventAggregator.GetEvent<PubSubEvent<OTCEntrustedMessage>>().Publish(new OTCEntrustedMessage() { Type = '1' });
            }
            else
            {
                var allotRsp = await SetDividendWay(this.ProdtaNo, this.ProdCode, this.DividendWay);
                if (allotRsp.HasError)
                {
                    MessageBox.Error(allotRsp.ErrorInfo, "申请失败");
                    this.IsIdle = true;
                    return;
                }
                MessageBox.Success(String.Format("申请成功，申请单号：{0}！", allotRsp.Response.AllotNo), "申请成功");
                this.EventAggregator.GetEvent<PubSubEvent<OTCEntrustedMessage>>().Publish(new OTCEntrustedMessage() { Type = '0' });
            }
            // Reached only after either request succeeds.
            this.DialogResult = true;
        }
        private void OnCancel()
        {
            this.DialogResult = false;
        }

        private async Task<Reply<SecumBonustpeAddResponse>> SetDividendWay(String prodtaNo, String prodCode, Char dividendWay)
        {
            var req = new SecumBonustpeAddRequest(this.SecuUser) { ProdtaNo = prodtaNo, ProdCode = prodCode, DividendWay = dividendWay };
            return await OTCFundService.Instance.Api.AddSecumBonustpe(req);
        }
        private async Task<Reply<OTCDirectEntrustResponse>> OTCDSSetDividendWay(String prodtaNo, String prodCode, Char dividendWay)
        {
            // The operator number and password are read from Global.OTCOperator, so it must be set
            // whenever direct mode is on.
            var req = new OTCDirectEntrustRequest(this.SecuUser) { OperatorNo = this.Global.OTCOperator.OperatorNo, OpPassword = this.Global.OTCOperator.OpPassword, ProdtaNo = prodtaNo, ProdCode = prodCode, DirectbusiType = "10", DividendWay = dividendWay };
            return await OTCFundService.Instance.Api.OTCDirectEntrust(req);
        }
        #endregion
    }
}
