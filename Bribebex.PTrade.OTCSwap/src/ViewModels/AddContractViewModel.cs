/*
 * Backs a dialog for signing an OTC swap contract. OnOpened seeds the dates, equity positions and
 * bank-card choices from the shared OTCSwapService, and the view then raises the command
 * properties as the user edits. OKCommand validates the entries, builds an
 * OTCSwapContractSignRequest and sends it through the plugin's OTCSwapUser. The bankCardInfos list
 * is filled in OnOpened and filtered later by BankAccountNameChangedCommand. DialogResult becomes
 * true after a successful sign and contract refresh, or false on cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    public class AddContractViewModel : OTCSwapPlugin
    {
        /// <summary>
        /// The full bank-card query result from OnOpened. The name list holds only names, so this
        /// list is used to map a chosen name back to its accounts.
        /// </summary>
        List<OTCSwapBankCardQryResponse> bankCardInfos;

        /// <summary>
        /// Bindable properties keep their values in the base class through GetValue/SetValue, keyed
        /// by a lambda naming the property itself, rather than in fields declared here.
        /// </summary>
        public string BankAccountName
        {
            get { return GetValue(() => BankAccountName); }
            set { SetValue(() => BankAccountName, value); }
        }

        public ObservableCollection<string> BankAccountNameInfos
        {
            get { return GetValue(() => BankAccountNameInfos); }
            set { SetValue(() => BankAccountNameInfos, value); }
        }
        public ObservableCollection<string> BankAccountInfos
        {
            get { return GetValue(() => BankAccountInfos); }
            set { SetValue(() => BankAccountInfos, value); }
        }

        public string BankAccount
        {
            get { return GetValue(() => BankAccount); }
            set { SetValue(() => BankAccount, value); }
        }

        /// <summary>
        /// Starts as null. OKCommand sets it to true only after the sign request and the contract
        /// refresh both finish, and CancelCommand sets it to false.
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        /// <summary>
        /// The collections start empty so the view's bindings have non-null targets before OnOpened
        /// replaces or fills them.
        /// </summary>
        public AddContractViewModel()
        {
            bankCardInfos = new List<OTCSwapBankCardQryResponse>();
            BankAccountInfos = new ObservableCollection<string>();
            BankAccountNameInfos = new ObservableCollection<string>();
        }
        public string StockCodeText
        {
            get { return GetValue(() => StockCodeText); }
            set { SetValue(() => StockCodeText, value); }
        }
        /// <summary>
        /// The quote snapshot chosen for the underlying security. StockCodeTextChangedCommand
        /// clears it whenever the typed text stops matching its ProdCode, so a non-null value means
        /// the text and the selection agree.
        /// </summary>
        public QUABERIX.Common.Models.QuoteSnapshot OptUnderlyCode
        {
            get { return GetValue(() => OptUnderlyCode); }
            set { SetValue(() => OptUnderlyCode, value); }
        }
        public double OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }
        public double OccurAmount
        {
            get { return GetValue(() => OccurAmount); }
            set { SetValue(() => OccurAmount, value); }
        }
        public double FixedRatio
        {
            get { return GetValue(() => FixedRatio); }
            set { SetValue(() => FixedRatio, value); }
        }
        /// <summary>
        /// Dates are held as integers in yyyyMMdd form.
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }
        public Bribebex.Core.ConfigItem EquityPosition
        {
            get { return GetValue(() => EquityPosition); }
            set { SetValue(() => EquityPosition, value); }
        }
        public ObservableCollection<Bribebex.Core.ConfigItem> EquityPositions
        {
            get { return GetValue(() => EquityPositions); }
            set { SetValue(() => EquityPositions, value); }
        }

        public override async void OnOpened()
        {
            // Formatting today as yyyyMMdd and parsing the result gives an eight-digit integer
            // whose numeric order follows calendar order. Both begin and end start on it.
            EndDate = BeginDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            EquityPositions = new ObservableCollection<Bribebex.Core.ConfigItem>(OTCSwapService.Instance.InitialEquityPositions());
            // The first equity position is preselected only when one exists. On an empty list,
            // EquityPosition stays null.
            if (EquityPositions.Count > 0)
                EquityPosition = EquityPositions[0];

            // This is requested before the bank-card await. OKCommand and StockCodeSelectedCommand
            // look codes up in the service's UnderlyCodeDictionary.
            OTCSwapService.Instance.GetUnderlyCodeInfos();
            // The awaited result is kept in bankCardInfos for later filtering and also in a local
            // used to build the name list.
            List<OTCSwapBankCardQryResponse> list = bankCardInfos = await OTCSwapService.Instance.InitialBankCardInfos();
            // There is one entry per card, so a holder name with several cards appears several
            // times.
            BankAccountNameInfos = new ObservableCollection<string>(list.Select(p => p.BankAccountName));
            if (BankAccountNameInfos.Count > 0)
                BankAccountName = BankAccountNameInfos[0];
        }
        /// <summary>
        /// The getter builds a new command each time it is read.
        /// </summary>
        public DelegateCommand OKCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // Checks run in order and stop at the first failure: a missing underlying,
                    // which also moves focus back to the stock code, then a zero money amount,
                    // then a zero security quantity, then an underlying that is absent from the
                    // service dictionary.
                    if (OptUnderlyCode == null)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("标的证券代码输入有误！", "请检查");
                        FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                        return;
                    }
                    // Only an exact zero is rejected here. Any other value goes on into the
                    // request.
                    if (OccurBalance == 0)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("发生资金金额为0!", "请检查");
                        return;
                    }
                    if (OccurAmount == 0)
                    {
                        Bribebex.WPF.Core.MessageBox.Info("发生证券数量为0!", "请检查");
                        return;
                    }

                    if (!OTCSwapService.Instance.UnderlyCodeDictionary.ContainsKey(OptUnderlyCode.ProdCode))
                    {
                        Bribebex.WPF.Core.MessageBox.Error("未找到该支持的标的证券！", "提示");
                        FocusedElement = PBOXFAST.Infrastructure.FocusedElement.StockCode;
                        return;
                    }
                    // The exchange type and code sent come from the dictionary entry matched by
                    // ProdCode, not from the quote snapshot.
                    OTCSwapUnderlyCodeQryResponse underlyCode = OTCSwapService.Instance.UnderlyCodeDictionary[OptUnderlyCode.ProdCode];
                    // The equity position is sent as the first element of the selected item's Key.
                    OTCSwapContractSignRequest request = new OTCSwapContractSignRequest(OTCSwapUser)
                    {
                        OptExchangeType = underlyCode.OptExchangeType,
                        OptUnderlyCode = underlyCode.OptUnderlyCode,
                        OccurBalance = OccurBalance,
                        OccurAmount = OccurAmount,
                        FixedRatio = FixedRatio,
                        EquityPosition = EquityPosition.Key.ToArray()[0],
                        BeginDate = BeginDate,
                        EndDate = EndDate,
                        BankAccount = BankAccount,
                        BankAccountName = BankAccountName
                    };
                    var response = await ApiService(request);
                    if (response.HasError)
                    {
                        Bribebex.WPF.Core.MessageBox.Error(response.ErrorInfo, "提示");
                        return;
                    }
                    // The user sees the ConfirmArchiveNo from the response as the contract number.
                    Bribebex.WPF.Core.MessageBox.Success(string.Format("合约合同编码：{0}！", response.Response.ConfirmArchiveNo), "提示");

                    // The dialog result is set only after this refresh completes. Every earlier
                    // return leaves DialogResult unchanged, so the dialog stays open for
                    // correction.
                    await OTCSwapService.Instance.RefreshContractInfos();

                    DialogResult = true;
                });
            }
        }
        /// <summary>
        /// Cancelling sends no request.
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    DialogResult = false;
                });
            }
        }
        /// <summary>
        /// This repeats OKCommand's dictionary check as soon as a code is picked, with the same
        /// error and focus move, so an unsupported underlying is reported before confirming.
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!OTCSwapService.Instance.UnderlyCodeDictionary.ContainsKey(OptUnderlyCode.ProdCode))
                    {
                        WPF.Core.MessageBox.Error("未找到该支持的标的证券！", "提示");
                        FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                        return;
                    }
                });
            }
        }
        /// <summary>
        /// If "600000" is selected and the text is then edited to "60000", the texts differ,
        /// OptUnderlyCode becomes null, and OKCommand reports the code input error.
        /// </summary>
        public DelegateCommand StockCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (OptUnderlyCode == null || StockCodeText != OptUnderlyCode.ProdCode)
                        OptUnderlyCode = null;
                });
            }
        }
        /// <summary>
        /// Rebuilds the account list from bankCardInfos with every card whose BankAccountName
        /// equals the chosen name, using string Equals, and then selects the first of them.
        /// </summary>
        public DelegateCommand BankAccountNameChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    BankAccountInfos.Clear();
                    foreach (OTCSwapBankCardQryResponse info in bankCardInfos)
                    {
                        if (BankAccountName.Equals(info.BankAccountName))
                            BankAccountInfos.Add(info.BankAccount);
                    }
                    BankAccount = BankAccountInfos[0];
                });
            }
        }

        /// <summary>
        /// Both overloads forward the request to OTCSwapUser.Api and return its Reply unchanged.
        /// The request's type picks which API call runs.
        /// </summary>
        private async Task<Reply<OTCSwapBankCardQryResponse>> ApiService(OTCSwapBankCardQryRequest request)
        {
            return await OTCSwapUser.Api.QueryOTCSwapBankCard(request);
        }
        private async Task<Reply<OTCSwapContractSignResponse>> ApiService(OTCSwapContractSignRequest request)
        {
            return await OTCSwapUser.Api.OTCSwapContractSign(request);
        }
    }
}
