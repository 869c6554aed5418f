/*
 * Backs a dialog that turns an inquiry into a deal sign request for a chosen bank account.
 * OnOpened loads the bank cards into BankCardList and selects the first account name. The
 * name-changed command then fills the matching account codes from that same list and selects the
 * first one, so it depends on OnOpened having run first. OK sends the inquiry number and the
 * current selections; only a successful reply refreshes contracts, publishes a refresh message and
 * sets DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    public class AskPriceToDealViewModel : OTCSwapPlugin
    {
        /// <summary>
        /// Filled in OnOpened. Both selectable lists are derived from it, and it stays empty until
        /// loading finishes.
        /// </summary>
        private List<OTCSwapBankCardQryResponse> BankCardList;

        /// <summary>
        /// 询价编号
        /// </summary>
        public string OptquoteNo
        {
            get { return GetValue(() => OptquoteNo); }
            set { SetValue(() => OptquoteNo, value); }
        }

        /// <summary>
        /// 银行账户名称
        /// </summary>
        public string BankAccountName
        {
            get { return GetValue(() => BankAccountName); }
            set { SetValue(() => BankAccountName, value); }
        }

        /// <summary>
        /// 银行账户名称
        /// </summary>
        public ObservableCollection<string> BankAccountNameInfos
        {
            get { return GetValue(() => BankAccountNameInfos); }
            set { SetValue(() => BankAccountNameInfos, value); }
        }
        
        /// <summary>
        /// 银行账户英文编码
        /// </summary>
        public ObservableCollection<string> BankAccountInfos
        {
            get { return GetValue(() => BankAccountInfos); }
            set { SetValue(() => BankAccountInfos, value); }
        }

        /// <summary>
        /// 银行账户英文编码
        /// </summary>
        public string BankAccount
        {
            get { return GetValue(() => BankAccount); }
            set { SetValue(() => BankAccount, value); }
        }

        /// <summary>
        /// Cancel sets it to false and a successful OK sets it to true; it stays null while the
        /// dialog is in use or after a failed request.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// Only the inquiry number is taken from askPriceInfo. Empty collections are created so
        /// bindings have something to show before OnOpened runs.
        /// </summary>
        public AskPriceToDealViewModel(OTCSwapAskPriceQryResponse askPriceInfo)
        {
            this.BankCardList = new List<OTCSwapBankCardQryResponse>();
            this.OptquoteNo = askPriceInfo.OptquoteNo;
            this.BankAccountNameInfos = new ObservableCollection<string>();
            this.BankAccountInfos = new ObservableCollection<string>();
        }

        public override async void OnOpened()
        {
            this.BankCardList = await OTCSwapService.Instance.InitialBankCardInfos();
            // A new collection replaces the old one. Names are not de-duplicated, so cards named
            // A, A, B give names A, A, B, and A is then selected.
            this.BankAccountNameInfos = new ObservableCollection<string>(BankCardList.Select(p => p.BankAccountName));
            if (this.BankAccountNameInfos.Count > 0)
            {
                this.BankAccountName = this.BankAccountNameInfos[0];
            }
        }

        /// <summary>
        /// 修改发送询价账户英文信息
        /// </summary>
        public DelegateCommand BankAccountNameChangedCommand
        {
            get
            {
                // Each read of the property returns a new command. Codes are rebuilt from every
                // card whose name equals the selected name; for example, two cards named A with
                // codes X and Y give [X, Y] and BankAccount becomes X.
                return new DelegateCommand(() =>
                {
                    this.BankAccountInfos.Clear();
                    foreach (var item in this.BankCardList)
                    {
                        if (this.BankAccountName.Equals(item.BankAccountName))
                        {
                            this.BankAccountInfos.Add(item.BankAccount);
                        }
                    }

                    this.BankAccount = BankAccountInfos[0];
                });
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.DialogResult = false;
                });
            }
        }

        /// <summary>
        /// 确定
        /// </summary>
        public DelegateCommand OKCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The request uses the selections as they are at the moment OK is pressed.
                    OTCSwapTurnToDealSignRequest request = new OTCSwapTurnToDealSignRequest(this.OTCSwapUser)
                    {
                        OptquoteNo = this.OptquoteNo,
                        BankAccount = this.BankAccount,
                        BankAccountName = this.BankAccountName
                    };

                    var reply = await OTCSwapTurnToDealSign(request);
                    // On error only the message is shown and DialogResult is left unchanged, so
                    // the dialog stays open for another attempt.
                    if (reply.HasError)
                    {
                        MessageBox.Error(reply.ErrorInfo, QueryPluginTitle.PJCCL);

                        return;
                    }

                    // The success message shows ConfirmArchiveNo from the reply, not the inquiry
                    // number.
                    string optquoteNo = reply.Response.ConfirmArchiveNo;
                    MessageBox.Success(string.Format(QueryPluginTitle.XJYZB, optquoteNo), QueryPluginTitle.HZCJCCL);
                    // The contract refresh is awaited before the message is published, and
                    // DialogResult is set last.
                    await OTCSwapService.Instance.RefreshContractInfos();
                    this.EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>().Publish(new RefreshInfoMessage { QryPluginTitle = QueryPluginTitle.HSLFSCXZXX });
                    this.DialogResult = true;
                });
            }            
        }

        /// <summary>
        /// Forwards the request to the user's Api and returns the reply unchanged.
        /// </summary>
        private async Task<Reply<OTCSwapTurnToDealSignResponse>> OTCSwapTurnToDealSign(OTCSwapTurnToDealSignRequest request)
        {
            return await this.OTCSwapUser.Api.OTCSwapTurnToDealSign(request);
        }          
    }    
}
