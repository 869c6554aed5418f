/*
 * Lists margin compact apply records and submits a batch apply request for the rows the user has
 * checked. On open, on refresh and on an init message, GetContract queries the records, keeps
 * those whose CompactPostponeStatus is '0', passes them through the current user's company and
 * binds the result to ApplyContractInfos. IsSelectedAll and each row's IsChecked decide which rows
 * are sent. The command either shows a dialog whose day count is used for every checked row
 * (Confirm), or works out a day count per row from compact rules and quote snapshots
 * (CompactApplyPost), depending on a stored setting. Both paths send the requests one at a time,
 * each awaited in list order, and finish with one summary message.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// MEF exports the view model as an IPlugin under this contract name, and NonShared gives each
    /// import its own instance.
    /// </summary>
    [Export("QueryMarginCompactApplyViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginCompactApplyViewModel : QueryPlugin
    {

        #region Private Variables

        /// <summary>
        /// Holds the filtered query result from the last GetContract call, which replaces it at the
        /// start so that a failed query leaves it empty.
        /// </summary>
        private List<MarginCompactApplyQryResponse> _MarginCompactApplyQryResponse;

        /// <summary>
        /// Rules keyed by RuleId, refilled by CompactPostponePost on each successful rule query;
        /// entries for 103, 118 and 122 are the only ones read here.
        /// </summary>
        private Dictionary<int, MarginCompactRuleQryResponse> _MarginCompactRuleQryResponseDictionary;

        #endregion

        #region Public Properties
        /// <summary>
        /// 合约列表绑定
        /// </summary>
        public ObservableCollection<MarginCompactApplyQryResponse> ApplyContractInfos
        {
            get { return GetValue(() => ApplyContractInfos); }
            set { SetValue(() => ApplyContractInfos, value); }
        }

        /// <summary>
        /// 合约绑定
        /// </summary>
        public MarginCompactApplyQryResponse ApplyContractInfo
        {
            get { return GetValue(() => ApplyContractInfo); }
            set { SetValue(() => ApplyContractInfo, value); }
        }

        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback copies the new value onto every row's IsChecked, so toggling the
                // header box checks or clears the whole list.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    for (int i = 0; i < ApplyContractInfos.Count; i++)
                    {
                        ApplyContractInfos[i].IsChecked = value;
                    }
                });
            }
        }
        #endregion

        # region 构造函数

        public QueryMarginCompactApplyViewModel()
        {
            _MarginCompactApplyQryResponse = new List<MarginCompactApplyQryResponse>();
            _MarginCompactRuleQryResponseDictionary = new Dictionary<int, MarginCompactRuleQryResponse>();
        }

        #endregion


        #region 功能函数

        /// <summary>
        /// 查询界面展现
        /// </summary>
        public async override void OnOpened()
        {
            // The subscription routes InitDataMessage to the private HandleInit(msg) overload at
            // the end of the class, which forwards to OnHandleInit.
            SubscribeMessage<InitDataMessage>(HandleInit);
            await OnRefresh();
        }

        /// <summary>
        /// 界面刷新
        /// </summary>
        /// <returns></returns>
        protected async override Task Refresh()
        {
            await GetContract();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        protected override async Task HandleInit()
        {
            // Passing false keeps a failed query during initialisation silent; the list is still
            // rebound, empty in that case.
            await GetContract(false);
        }

        #endregion

        #region 命令操作

        /// <summary>
        /// 批量合约免息申请
        /// </summary>
        public ICommand CompactApplyCommand => new DelegateCommand(OneClickCompactApply);

        /// <summary>
        /// 合约免息申请
        /// </summary>
        private void OneClickCompactApply()
        {
            // Nothing has been loaded yet, so there is nothing to submit.
            if (ApplyContractInfos == null)
            {
                return;
            }
            int count = ApplyContractInfos.Count(r => r.IsChecked);
            if (count == 0)
            {
                MessageBox.Info("请勾选要申请的合约！", StringDefine.Hint);
                return;
            }

            if (MessageBox.Confirm("确定要批量申请合约免息？", "确实要批量申请合约免息？") == MessageBoxResult.No)
            {
                return;
            }

            // When the setting is false, the user picks one day count in a dialog; when it is
            // true, the count comes from the rules without a dialog.
            if (!SettingService.Read<bool>("ContractConfirmIsForbidden"))
            {
                Confirm();
            }
            else
            {
                CompactApplyPost();
            }

        }

        #endregion

        #region 内部函数

        /// <summary>
        /// On error the table is cleared rather than left with stale rows, and the error box
        /// appears only when isPopError is true.
        /// </summary>
        private async Task GetContract(bool isPopError = true)
        {
            _MarginCompactApplyQryResponse = new List<MarginCompactApplyQryResponse>();
            Reply<MarginCompactApplyQryResponse> reply = await QueryCompactApply();
            if (reply.HasError)
            {
                if (isPopError)
                {
                    MessageBox.Error(string.Format("查询资金账号的信用户头寸批量申请出错:{0}", reply.ErrorInfo), "错误");
                }
            }
            else
            {
                _MarginCompactApplyQryResponse = reply.Result.Where(r => r.CompactPostponeStatus == '0').ToList();
            }
            // The company-specific step decides the final rows shown, so it runs even when the
            // query failed and the input list is empty.
            var result = CompanyService.Instance.GetCompany(CreUser).GetMarginApplyContractInfos(_MarginCompactApplyQryResponse);
            ApplyContractInfos = new ObservableCollection<MarginCompactApplyQryResponse>(result);
        }

        /// <summary>
        /// The dialog's ContractApplyDays is applied to every checked row, and nothing is sent
        /// unless the dialog closes with DialogResult true.
        /// </summary>
        private async void Confirm()
        {
            MarginCompactApplyConfirmViewModel confirmViewModel = new MarginCompactApplyConfirmViewModel();
            WindowManager.ShowDialog(confirmViewModel);
            StringBuilder failMsg = new StringBuilder();
            int failCount = 0;
            int SucCount = 0;
            if (confirmViewModel.DialogResult == true)
            {
                foreach (var item in ApplyContractInfos.Where(r => r.IsChecked))
                {
                    MarginCompactApplyRequest applyRequest = new MarginCompactApplyRequest(CreUser)
                    {
                        CompactIdStr = item.CompactId,
                        ExchangeType = item.ExchangeType,
                        OpenDate = item.OpenDate,
                        ContractApplyDays = confirmViewModel.ContractApplyDays
                    };
                    // Awaiting inside the loop sends requests sequentially, so a failure is
                    // recorded against its CompactId and the loop carries on with the next row.
                    Reply<MarginCompactApplyResponse> applyResult = await CompactApply(applyRequest);


                    if (applyResult.HasError)
                    {
                        failMsg.AppendLine(string.Format("{0}：{1}", item.CompactId, applyResult.ErrorInfo));
                        failCount++;
                    }
                    else
                    {
                        SucCount++;
                    }

                }


                StringBuilder statistics = new StringBuilder();
                // The total is successes plus failures, e.g. 3 checked rows with 1 error gives
                // total 3, success 2, failure 1, followed by one line per failed CompactId.
                statistics.AppendLine(string.Format("合计申请：{0}条,成功{1}条，失败{2}条。", SucCount + failCount, SucCount, failCount));
                if (failCount > 0)
                {
                    statistics.AppendLine("失败原因如下：");
                    statistics.AppendLine(failMsg.ToString());
                }
                MessageBox.Info(statistics.ToString(), StringDefine.Hint);



            }


        }


        private async void CompactApplyPost()
        {


            // If the rule query fails, the dictionary keeps whatever it held from an earlier
            // successful call, and the base term stays 180.
            Reply<MarginCompactRuleQryResponse> marginchk = await GetRuleId();
            int MarginCount = 180;

            if (!marginchk.HasError)
            {
                _MarginCompactRuleQryResponseDictionary.Clear();
                for (int i = 0; i < marginchk.Result.Count; i++)
                {
                    // Rules are reloaded on each successful query and the first entry per RuleId
                    // is kept.
                    if (!_MarginCompactRuleQryResponseDictionary.ContainsKey(marginchk.Result[i].RuleId))
                    {
                        _MarginCompactRuleQryResponseDictionary.Add(marginchk.Result[i].RuleId, marginchk.Result[i]);
                    }

                }

                // Rule 103 overrides the base term only when its ChkValue is positive; a value of
                // 0 or less leaves 180.
                if (_MarginCompactRuleQryResponseDictionary.ContainsKey(103) && _MarginCompactRuleQryResponseDictionary[103].ChkValue > 0)
                {
                    MarginCount = _MarginCompactRuleQryResponseDictionary[103].ChkValue;
                }


            }
            // DefaultCount keeps the 180-or-rule-103 term so each row can start from it again.
            int DefaultCount = MarginCount;
            List<MarginCompactApplyQryResponse> selectedList = new List<MarginCompactApplyQryResponse>();
            for (int item = 0; item < ApplyContractInfos.Count; item++)
            {
                if (ApplyContractInfos[item].IsChecked)
                {
                    selectedList.Add(ApplyContractInfos[item]);
                }
            }
            // Snapshots are fetched only for checked rows and keyed by product code, which is
            // matched against each row's StockCode.
            Dictionary<string, QuoteSnapshot> snapshotDictionary = GetContractMarket(selectedList);
            StringBuilder failMsg = new StringBuilder();
            int failCount = 0;
            int SucCount = 0;
            for (int i = 0; i < ApplyContractInfos.Count; i++)
            {

                if (ApplyContractInfos[i].IsChecked)
                {
                    MarginCompactApplyQryResponse selectedItem = ApplyContractInfos[i];
                    // Example: rule 103 = 90, rule 118 = 60, no rule 122 gives 60 for an XSHG row,
                    // 90 for an XSHE row and 90 for a row with no snapshot.
                    MarginCount = DefaultCount;

                    // A contract with no snapshot uses the default or rule 103 term.
                    if (snapshotDictionary.ContainsKey(selectedItem.StockCode))
                    {
                        QuoteSnapshot quoteSnapshot = snapshotDictionary[selectedItem.StockCode];
                        // MarginCount is reset per contract, so an exchange-specific term applies
                        // only to the contract whose market matches.
                        if (quoteSnapshot.MarketCode == @"XSHG")
                        {
                            // A rule 118 ChkValue of 0 or less is ignored and the row keeps the
                            // default term.
                            if (_MarginCompactRuleQryResponseDictionary.ContainsKey(118) && _MarginCompactRuleQryResponseDictionary[118].ChkValue > 0)
                            {
                                MarginCount = _MarginCompactRuleQryResponseDictionary[118].ChkValue;
                            }
                        }
                        else if (quoteSnapshot.MarketCode == @"XSHE")
                        {
                            if (_MarginCompactRuleQryResponseDictionary.ContainsKey(122) && _MarginCompactRuleQryResponseDictionary[122].ChkValue > 0)
                            {
                                MarginCount = _MarginCompactRuleQryResponseDictionary[122].ChkValue;
                            }
                        }
                    }
                    MarginCompactApplyRequest applyRequest = new MarginCompactApplyRequest(CreUser)
                    {
                        CompactIdStr = selectedItem.CompactId,
                        ExchangeType = selectedItem.ExchangeType,
                        OpenDate = selectedItem.OpenDate,
                        ContractApplyDays = MarginCount
                    };
                    // Requests go out one by one in list order; an error only adds a failure line
                    // and does not stop the rest.
                    Reply<MarginCompactApplyResponse> applyResult = await CompactApply(applyRequest);


                    if (applyResult.HasError)
                    {
                        failMsg.AppendLine(string.Format("{0}：{1}", selectedItem.CompactId, applyResult.ErrorInfo));
                        failCount++;
                    }
                    else
                    {
                        SucCount++;
                    }
                }
            }


            StringBuilder statistics = new StringBuilder();
            statistics.AppendLine(string.Format("合计申请：{0}条,成功{1}条，失败{2}条。", SucCount + failCount, SucCount, failCount));
            if (failCount > 0)
            {
                statistics.AppendLine(@"失败原因如下：");
                statistics.AppendLine(failMsg.ToString());
            }
            // Same summary format as Confirm: total, successes, failures, then one line per failed
            // CompactId with its error text.
            MessageBox.Info(statistics.ToString(), StringDefine.Hint);

        }

        /// <summary>
        /// 取行情
        /// </summary>
        /// <param name="selectedList"></param>
        /// <returns></returns>
        private Dictionary<string, QuoteSnapshot> GetContractMarket(List<MarginCompactApplyQryResponse> selectedList)
        {
            List<QuoteCode> quoteCodelist = new List<QuoteCode>();
            foreach (MarginCompactApplyQryResponse item in selectedList)
            {
                // A row is queued for a quote only when the mapped market code differs from its
                // ExchangeType.
                string szExchange = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(item.ExchangeType);
                if (item.ExchangeType != szExchange)
                {
                    QuoteCode quoteCode = new QuoteCode { ProdCode = item.StockCode, MarketCode = szExchange };
                    quoteCodelist.Add(quoteCode);

                }
            }

            Dictionary<string, QuoteSnapshot> snapshotDictionary = new Dictionary<string, QuoteSnapshot>();

            // Snapshots are added from the callback, and only the first snapshot per ProdCode is
            // kept; the dictionary returned is the one that callback fills.
            QuoteHelper.GetSnapshotList(quoteCodelist, snapshotList =>
            {
                foreach (var snapshot in snapshotList)
                {
                    if (!snapshotDictionary.ContainsKey(snapshot.ProdCode))
                    {
                        snapshotDictionary.Add(snapshot.ProdCode, snapshot);
                    }
                }
            });
            return snapshotDictionary;
        }


        /// <summary>
        /// 调接口
        /// </summary>
        /// <returns></returns>
        async Task<Reply<MarginCompactApplyQryResponse>> QueryCompactApply()
        {
            MarginCompactApplyQryRequest request = new MarginCompactApplyQryRequest(CreUser);
            Reply<MarginCompactApplyQryResponse> reply = await CreUser.Api.QueryMarginCompactApply(request);
            return reply;
        }

        /// <summary>
        /// 查询参数
        /// </summary>
        /// <returns></returns>
        async Task<Reply<MarginCompactRuleQryResponse>> GetRuleId()
        {

            // Only rules with Status '1' are requested; CompactPostponePost reads their RuleId and
            // ChkValue.
            MarginCompactRuleQryRequest request = new MarginCompactRuleQryRequest(CreUser) { Status = '1' };
            Reply<MarginCompactRuleQryResponse> reply = await CreUser.Api.QueryMarginCompactRule(request);
            return reply;
        }


        /// <summary>
        /// 单笔合约免息申请
        /// </summary>
        /// <returns></returns>
        public async Task<Reply<MarginCompactApplyResponse>> CompactApply(MarginCompactApplyRequest request)
        {
            // Sends one request for one contract; both submit paths call this once per checked
            // row.
            return await CreUser.Api.MarginCompactApply(request);
        }

        private async void HandleInit(InitDataMessage msg)
        {
            await OnHandleInit();
        }
        #endregion
    }
}
