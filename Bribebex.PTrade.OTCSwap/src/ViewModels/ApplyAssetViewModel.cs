/*
 * A view model for a form that submits deposit or withdrawal applications against the user's bank
 * cards. When opened it loads the bank cards, fills the account-name choices and selects the first
 * name. The name-changed command then narrows the account-number choices to the cards with that
 * name. The OK command checks the form, sends one of two API requests depending on the direction,
 * reports the result, and on success publishes a refresh message for the asset query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.PTrade.OTCSwap;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// Registered with MEF under a string contract as an IScreen; the NonShared policy gives each
    /// import its own instance, so form state is not shared between openings.
    /// </summary>
    [Export("ApplyAssetViewModel", typeof(IScreen)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class ApplyAssetViewModel : OTCSwapPlugin
    {
        /// <summary>
        /// Filled in OnOpened and read by OnBankAccountNameChanged, which filters it by account
        /// name.
        /// </summary>
        List<OTCSwapBankCardQryResponse> bankCards = new List<OTCSwapBankCardQryResponse>();
        Dictionary<string, string> bankCardInfos = new Dictionary<string, string>();

        public string BankAccountName { get { return GetValue(() => BankAccountName); } set { SetValue(() => BankAccountName, value); } }
        public ObservableCollection<string> BankAccountNameInfos { get { return GetValue(() => BankAccountNameInfos); } set { SetValue(() => BankAccountNameInfos, value); } }
        public ObservableCollection<string> BankAccountInfos { get { return GetValue(() => BankAccountInfos); } set { SetValue(() => BankAccountInfos, value); } }
        public string BankAccount { get { return GetValue(() => BankAccount); } set { SetValue(() => BankAccount, value); } }
        /// <summary>
        /// SetValue is given OnEnumBalanceDirection as a callback, which keeps IsOutBalance
        /// matching the chosen direction.
        /// </summary>
        public EnumBalanceDirection BalanceDirection { get { return GetValue(() => BalanceDirection); } set { SetValue(() => BalanceDirection, value, OnEnumBalanceDirection); } }
        public double OccurBalance { get { return GetValue(() => OccurBalance); } set { SetValue(() => OccurBalance, value); } }
        /// <summary>
        /// Holds a yyyyMMdd integer; only withdrawal requests send it.
        /// </summary>
        public int SettleDate { get { return GetValue(() => SettleDate); } set { SetValue(() => SettleDate, value); } }
        public string Remark { get { return GetValue(() => Remark); } set { SetValue(() => Remark, value); } }
        public bool IsOutBalance { get { return GetValue(() => IsOutBalance); } set { SetValue(() => IsOutBalance, value); } }

        public enum EnumBalanceDirection
        {
            [Description("入金")]
            InBalance = 0,
            [Description("出金")]
            OutBalance = 1
        }
        public ApplyAssetViewModel()
        {
            BalanceDirection = EnumBalanceDirection.InBalance;
            // The yyyyMMdd format pads month and day to two digits, so the parsed integer keeps
            // the digits in year, month, day order.
            SettleDate = Int32.Parse(DateTime.Now.ToString("yyyyMMdd"));
            BankAccountInfos = new ObservableCollection<string>();
            BankAccountNameInfos = new ObservableCollection<string>();
        }

        /// <summary>
        /// 数据初始化
        /// </summary>
        public async override void OnOpened()
        {
            // The service result replaces the card list before the names are taken from it.
            bankCards = await OTCSwapService.Instance.InitialBankCardInfos();
            // One entry per card, so a name shared by two cards appears twice.
            BankAccountNameInfos = new ObservableCollection<string>(bankCards.Select(a => a.BankAccountName));
            // With no cards the name stays unset, and Apply's name check then stops any
            // submission.
            if (BankAccountNameInfos.Count > 0)
                BankAccountName = BankAccountNameInfos[0];
        }

        /// <summary>
        /// Each read of the property builds a new command bound to the same method.
        /// </summary>
        public DelegateCommand OKCommand { get { return new DelegateCommand(Apply); } }
        public DelegateCommand BankAccountNameChangedCommand { get { return new DelegateCommand(OnBankAccountNameChanged); } }

        /// <summary>
        /// 确定心意出入金操作
        /// </summary>
        private async void Apply()
        {
            // The checks run in order (amount, name, account), and the first failure shows a
            // message and returns before any request is sent. A zero or negative amount also moves
            // focus to the amount field.
            if (OccurBalance <= 0)
            {
                MessageBox.Info("发生金额必须大于0!", "核对信息");
                FocusedElement = FocusedElement.OccurBalance;
                return;
            }
            if (String.IsNullOrEmpty(BankAccountName))
            {
                MessageBox.Info("请选择银行户名!", "核对信息");
                return;
            }
            if (String.IsNullOrEmpty(BankAccount))
            {
                MessageBox.Info("请选择银行账号!", "核对信息");
                return;
            }

            // Both requests carry account, name, amount and remark; only the withdrawal request
            // adds SettleDate.
            if (BalanceDirection == EnumBalanceDirection.InBalance)
            {
                //入金                
                var reply = await APIInBalance(new OTCSwapInBalanceApplyRequest(OTCSwapUser)
                { BankAccount = BankAccount, BankAccountName = BankAccountName, OccurBalance = OccurBalance, Remark = Remark });
                // An error shows the reply's ErrorInfo. Success shows the AllotNo serial number
                // and publishes a RefreshInfoMessage titled AssetQry for subscribers of that
                // event.
                if (reply.HasError)
                    MessageBox.Error(reply.ErrorInfo, "出入金申请失败");
                else
                {
                    MessageBox.Success(string.Format("入金申请成功，流水号：{0}", reply.Response.AllotNo), "出入金申请成功");
                    EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>()
                        .Publish(new RefreshInfoMessage() { QryPluginTitle = "AssetQry" });
                }
            }
            else
            {
                //出金
                var reply = await APIOutBalance(new OTCSwapOutBalanceApplyRequest(OTCSwapUser)
                { BankAccount = BankAccount, BankAccountName = BankAccountName, SettleDate = SettleDate, OccurBalance = OccurBalance, Remark = Remark });
                if (reply.HasError)
                    MessageBox.Error(reply.ErrorInfo, "出入金申请失败");
                else
                {
                    MessageBox.Success(string.Format("出金申请成功，流水号：{0}", reply.Response.AllotNo), "出入金申请成功");
                    EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>()
                        .Publish(new RefreshInfoMessage() { QryPluginTitle = "AssetQry" });
                }
            }
        }

        /// <summary>
        /// 银行户名更改后更新银行账号
        /// </summary>
        private void OnBankAccountNameChanged()
        {
            // Clears and refills the same collection instance, adding the account of every card
            // whose name equals the current name, then selects the first one.
            BankAccountInfos.Clear();
            foreach (var item in bankCards)
            {
                if (BankAccountName.Equals(item.BankAccountName))
                {
                    BankAccountInfos.Add(item.BankAccount);
                }
            }
            BankAccount = BankAccountInfos[0];
        }

        private void OnEnumBalanceDirection()
        {
            // IsOutBalance is true only for OutBalance.
            if (BalanceDirection == EnumBalanceDirection.InBalance)
                IsOutBalance = false;
            else
                IsOutBalance = true;
        }

        /// <summary>
        /// Awaits the user's API with the request built in Apply and returns its Reply unchanged;
        /// APIOutBalance does the same for withdrawals.
        /// </summary>
        private async Task<Reply<OTCSwapInBalanceApplyResponse>> APIInBalance(OTCSwapInBalanceApplyRequest request)
        {            
            return await OTCSwapUser.Api.OTCSwapInBalanceApply(request);
        }
        private async Task<Reply<OTCSwapOutBalanceApplyResponse>> APIOutBalance(OTCSwapOutBalanceApplyRequest request)
        {            
            return await OTCSwapUser.Api.OTCSwapOutBalanceApply(request);
        }
    }
}
