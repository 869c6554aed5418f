/*
 * Loads margin contracts through CreUser.Api, passes them to the company service for extra
 * processing, and filters them by comma-separated type and status codes into the bound BeltInfos
 * list. Refresh and HandleInit go through QueryCompacts, which picks the codes from
 * SelectedContractType; UpdateParam takes the codes from a MarginBeltModeMessage instead. Both
 * paths then call OptionResponse and PublishCompactDebit. On CRM and EMS nodes, ticked contracts
 * collect in QueryCheckCompacts up to a limit of 10, and other nodes allow one selection.
 * Selections, double-clicks and debit totals are sent to other views as MarginQuoteMessage and
 * MarginCompactDebitMessage events tagged with GroupId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Margin.Models;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under this contract name with a NonShared policy, so each import gets
    /// its own instance with its own selection state and filter codes.
    /// </summary>
    [Export("QueryMarginContractViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryMarginContractViewModel : QueryPlugin
    {
        /// <summary>
        /// 合约类型
        /// </summary>
        private string whereConditionType = string.Empty;

        /// <summary>
        /// 合约状态
        /// </summary>
        private string whereConditionStatus = string.Empty;

        /// <summary>
        /// Bound rows. OptionResponse replaces the whole collection on the UI thread instead of
        /// changing it in place.
        /// </summary>
        public ObservableCollection<MarginCompactQryResponse> BeltInfos
        {
            get { return GetValue<ObservableCollection<MarginCompactQryResponse>>(() => BeltInfos); }
            set { SetValue(() => BeltInfos, value); }
        }

        /// <summary>
        /// Contracts ticked in multi-select mode. The limit of 10 is enforced by ItemCheckedCommand
        /// and SelectAll, and OptionResponse clears the list on every filter pass because the rows
        /// are replaced.
        /// </summary>
        private List<MarginCompactQryResponse> QueryCheckCompacts;

        public MarginCompactQryResponse BeltInfo
        {
            get { return GetValue<MarginCompactQryResponse>(() => BeltInfo); }
            set { SetValue(() => BeltInfo, value); }
        }

        /// <summary>
        /// The setter passes OnRefresh as its change callback, so changing the combo value reruns
        /// the query with the codes SetQueryCondition maps from the new value.
        /// </summary>
        public string SelectedContractType
        {
            get { return GetValue<string>(() => SelectedContractType); }
            set { SetValue(() => SelectedContractType, value,async () =>
            {
                // 切换合约类型执行查询
                await OnRefresh();
            }); }
        }

        /// <summary>
        /// Set from MarginCashGroupMessage. OptionResponse XORs it with each row's CompactSource to
        /// decide CanSelected.
        /// </summary>
        private bool isCompactCashGroup = false;

        /// <summary>
        /// Writes the value to IsChecked only on rows whose CanChecked is true, and other rows keep
        /// their state. IsChecked is separate from the IsSelected flag that the selection commands
        /// use.
        /// </summary>
        public bool IsCheckedAll
        {
            get { return GetValue<bool>(() => IsCheckedAll); }
            set
            {
                SetValue(() => IsCheckedAll, value, () =>
                {
                    foreach (var item in BeltInfos)
                    {
                        if (item.CanChecked)
                        {
                            item.IsChecked = value;
                        }
                    }
                });
            }
        }

        public bool IsShowSelect
        {
            get { return GetValue<bool>(() => IsShowSelect); }
            set { SetValue(() => IsShowSelect, value); }
        }

        /// <summary>
        /// 担保品全选
        /// </summary>
        public bool IsSelectAll
        {
            get { return GetValue<bool>(() => IsSelectAll); }
            // SelectAll runs as the change callback, and it can set this property back to false
            // when too many rows are selectable.
            set { SetValue(() => IsSelectAll, value,SelectAll); }
        }

        /// <summary>
        /// The collections are created before SelectedContractType is assigned, so the refresh
        /// callback started by that assignment finds non-null lists.
        /// </summary>
        public QueryMarginContractViewModel()
        {
            BeltInfos = new ObservableCollection<MarginCompactQryResponse>();
            QueryCheckCompacts = new List<MarginCompactQryResponse>();
            SelectedContractType = StringResources.Contract;
        }

        public override async void OnOpened()
        {
            // Handlers are subscribed before the first refresh. With PublisherThread they run on
            // the publisher's thread, so OptionResponse moves the collection swap onto the UI
            // thread.
            SubscribeMessage<InitDataMessage>(InitData, null, Bribebex.WPF.Core.ThreadOption.PublisherThread);
            SubscribeMessage<MarginCashGroupMessage>(OnCashGroupChanged, null, Bribebex.WPF.Core.ThreadOption.PublisherThread);
            await OnRefresh();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <returns></returns>
        protected override async Task Refresh()
        {
            await QueryCompacts();
        }

        /// <summary>
        /// 更新当前页面参数
        /// </summary>
        /// <param name="param"></param>
        public override async void UpdateParam(object param)
        {
            List<MarginCompactQryResponse> tempList = new List<MarginCompactQryResponse>();
            // The parameter is read as a MarginBeltModeMessage. Its ShowContractType and
            // ShowContractStatus strings replace the filter codes here in place of
            // SetQueryCondition.
            MarginBeltModeMessage compactTypeMessage = param as MarginBeltModeMessage;
            IsCheckedAll = false;
            // IsShowSelect follows IsPointCompact only while the refresh button is hidden.
            if (!ShowRefresh)
            {
                this.IsShowSelect = compactTypeMessage.IsPointCompact;
            }
            // Fetches the full unfiltered list. On error it shows the message and returns before
            // any filter field or the combo value is changed.
            var response1 = await this.CreUser.Api.QueryMarginCompact(new MarginCompactQryRequest(this.CreUser));
            if (response1.HasError)
            {
                MessageBox.Show(response1.ErrorInfo);
                return;
            }
            // Clearing the combo value runs its refresh callback. SetQueryCondition matches no
            // case for an empty string, and PublishCompactDebit publishes only when the value
            // equals StringResources.Contract, so this path shows rows but sends no debit total.
            this.SelectedContractType = "";
            whereConditionType = compactTypeMessage.ShowContractType;
            whereConditionStatus = compactTypeMessage.ShowContractStatus;
            tempList = new List<MarginCompactQryResponse>(response1.Result);
            // The company service gets the fetched list, and its result replaces tempList before
            // filtering.
            tempList = await CompanyService.Instance.GetCompany(this.CreUser).GetMarginCompactInfos(tempList);
            List<MarginCompactQryResponse> filterBeltInfos = OptionResponse(tempList, compactTypeMessage.ShowContractType, compactTypeMessage.ShowContractStatus);
            PublishCompactDebit(filterBeltInfos);
        }

        /// <summary>
        /// 初始化查询
        /// </summary>
        /// <returns></returns>
        protected override async Task HandleInit()
        {
            await QueryCompacts(false);
        }

        /// <summary>
        /// 合约信息双击事件
        /// </summary>
        public ICommand CompactDoubleClickCommand
        {
            get
            {
                // Each get builds a new command, which reads BeltInfo when it executes rather than
                // when the command is bound.
                return new DelegateCommand(() => DoubleClickQuote(BeltInfo));
            }
        }

        /// <summary>
        /// 合约展期/提前购回申请
        /// </summary>
        public ICommand CompactApplyCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var request = new MarginCompactApplyRequest(this.CreUser);
                    // The company service builds the id string from all rows and the current row.
                    // A null or empty result ends the command without a message.
                    request.CompactIdStr = CompanyService.Instance.GetCompany(this.CreUser).GetCompactApplyIdStr(BeltInfos, BeltInfo);
                    if (string.IsNullOrEmpty(request.CompactIdStr))
                        return;
                    // XTP nodes first ask for the deferral days in a dialog, and the request is
                    // sent only when DialogResult is true.
                    if (this.CreUser.NodeType == NodeType.XTP)
                    {
                        var applyWindow = new XTPCompactApplyViewModel()
                        {
                            CompactId = request.CompactIdStr
                        };
                        this.WindowManager.ShowDialog(applyWindow);
                        if (applyWindow.DialogResult == true)
                        {
                            request.ContractApplyDays = applyWindow.DeferDays;
                            var response = await CompactApply(request);
                            if (response.HasError)
                            {
                                MessageBox.Error(response.ErrorInfo, "申请");
                            }
                            else
                            {
                                MessageBox.Success(StringResources.ApplyForSucceeded, StringResources.Tips);
                                await OnRefresh();
                            }
                        }
                    }
                    else
                    {
                        // EMS1部 nodes also send the current row's CompactType with the request.
                        if (this.CreUser.NodeType==NodeType.EMS1部)
                        {
                            request.CompactType = this.BeltInfo.CompactType;
                        }
                        var response = await CompactApply(request);
                        if (response.HasError)
                        {
                            MessageBox.Error(response.ErrorInfo, "申请");
                        }
                        else
                        {
                            MessageBox.Success(StringResources.ApplyForSucceeded, StringResources.Tips);
                            await OnRefresh();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 勾选信息
        /// </summary>
        public ICommand ItemCheckedCommand
        {
            get
            {
                return new DelegateCommand<MarginCompactQryResponse>((m) =>
                {
                    // Nodes other than CRM and EMS use single selection: every row is cleared, m
                    // is marked, and one contract is published with OpenDate as CompactDate.
                    if (this.CreUser.NodeType != NodeType.CRM && this.CreUser.NodeType != NodeType.EMS)
                    {
                        this.BeltInfos.ToList().ForEach(e => e.IsSelected = false);
                        m.IsSelected = true;
                        this.EventAggregator.GetEvent<PubSubEvent<MarginQuoteMessage>>().Publish(new MarginQuoteMessage() { CompactId = m.CompactId, CompactDate = m.OpenDate, GroupId = this.GroupId, TotalDebit = m.TotalDebit });
                        return;
                    }
                    // The row's IsSelected is read as its new state. When 10 contracts are already
                    // held, an eleventh tick is undone and an info box is shown.
                    if (m.IsSelected)
                    {
                        if (QueryCheckCompacts.Count >= 10)
                        {
                            m.IsSelected = false;
                            MessageBox.Info(StringResources.ComparedPositionsLimit, StringResources.Tips);
                            return;
                        }
                        QueryCheckCompacts.Add(m);
                    }
                    else
                    {
                        QueryCheckCompacts.Remove(m);
                    }
                    // Totals are rebuilt from the whole list each time. For example, rows A1, A2
                    // and A3 with debits 100, 250.5 and 50 give TotalDebit 400.5 and CompactStr
                    // "A1,A2,A3".
                    double totalDebit1 = QueryCheckCompacts.Sum(e => e.TotalDebit);
                    string compactIDStr1 = String.Join(",", QueryCheckCompacts.Select(e => e.CompactId));
                    this.EventAggregator.GetEvent<PubSubEvent<MarginQuoteMessage>>().Publish(new MarginQuoteMessage() { CompactStr = compactIDStr1, GroupId = this.GroupId, TotalDebit = totalDebit1 });
                });
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        public async Task<Reply<MarginCompactQryResponse>> QueryContract()
        {
            // Returns the unfiltered reply without touching BeltInfos or the filter codes.
            var request = new MarginCompactQryRequest(this.CreUser);
            return await this.CreUser.Api.QueryMarginCompact(request);
        }

        /// <summary>
        /// Holds the most recently published debit sum, which is reset to 0 before each sum is
        /// computed.
        /// </summary>
        private double debitTotal;

        /// <summary>
        /// Set to true only while PublishCompactDebit sums and publishes. While it is true, a
        /// second call does nothing.
        /// </summary>
        private bool isQueryDebit = false;

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="isPopError"></param>
        /// <returns></returns>
        private async Task QueryCompacts(bool isPopError=true)
        {
            // HandleInit passes isPopError false, so a failed initial query returns without a
            // message box.
            List<MarginCompactQryResponse> tempList = new List<MarginCompactQryResponse>();
            var response1 = await this.CreUser.Api.QueryMarginCompact(new MarginCompactQryRequest(this.CreUser));
            if (response1.HasError)
            {
                if (isPopError)
                {
                    MessageBox.Show(response1.ErrorInfo);
                }
                return;
            }
            // Filter codes must be derived from the combo value before OptionResponse reads them.
            SetQueryCondition(this.SelectedContractType);
            tempList = new List<MarginCompactQryResponse>(response1.Result);
            tempList = await CompanyService.Instance.GetCompany(this.CreUser).GetMarginCompactInfos(tempList);
            List<MarginCompactQryResponse> filterBeltInfos = OptionResponse(tempList, whereConditionType, whereConditionStatus);
            PublishCompactDebit(filterBeltInfos);
        }

        /// <summary>
        /// 查询担保负债
        /// </summary>
        /// <param name="filterBeltInfos"></param>
        private void PublishCompactDebit(List<MarginCompactQryResponse> filterBeltInfos)
        {
            if (this.CreUser != null)
            {
                // Only EMS nodes with the "all contracts" combo value publish the total debit.
                if (this.CreUser.NodeType == NodeType.EMS && this.SelectedContractType == StringResources.Contract && !isQueryDebit)
                {
                    isQueryDebit = true;
                    debitTotal = 0;
                    foreach (var item in filterBeltInfos)
                    {
                        // The debit is balance plus fare plus interest plus fine interest. For
                        // example, 10000 + 15 + 120 + 5 gives 10140 for one contract.
                        double debit = item.RealCompactBalance + item.RealCompactFare + item.RealCompactInterest + item.RealCompactFineInterest;
                        debitTotal += debit;
                    }
                    EventAggregator.GetEvent<PubSubEvent<MarginCompactDebitMessage>>().Publish(new MarginCompactDebitMessage() { GroupId = this.GroupId,  Debit = debitTotal });
                    isQueryDebit = false;
                }
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void SelectAll()
        {
            // Runs only on CRM and EMS nodes, and other nodes ignore the select-all box.
            if (this.CreUser.NodeType == NodeType.CRM || this.CreUser.NodeType == NodeType.EMS)
            {
                var allSelecList = this.BeltInfos.ToList().Where(e => e.CanSelected).ToList();
                // The limit counts every selectable row. With 11 selectable rows the box is reset
                // and an info box is shown, while 10 rows are allowed.
                if (IsSelectAll && allSelecList.Count > 10)
                {
                    IsSelectAll = false;
                    MessageBox.Info(StringResources.ComparedPositionsLimit, StringResources.Tips);
                    return;
                }
                double totalDebit = 0;
                foreach (var item in allSelecList)
                {
                    item.IsSelected = IsSelectAll;
                    if (IsSelectAll)
                    {
                        if (!QueryCheckCompacts.Contains(item))
                            QueryCheckCompacts.Add(item);
                        // The total is taken over all selectable rows, including rows that were
                        // already in QueryCheckCompacts before select-all.
                        totalDebit += item.TotalDebit;
                    }
                }
                // Unticking select-all empties the whole selection list and then publishes an
                // empty CompactStr with TotalDebit 0.
                if (!IsSelectAll)
                {
                    QueryCheckCompacts.Clear();
                }
                string compactIDStr = String.Join(",", QueryCheckCompacts.Select(e => e.CompactId));
                EventAggregator.GetEvent<PubSubEvent<MarginQuoteMessage>>().Publish(new MarginQuoteMessage() { CompactStr = compactIDStr, GroupId = this.GroupId, TotalDebit = totalDebit });
            }
        }

        /// <summary>
        /// 筛选合约类型和合约状态
        /// </summary>
        /// <param name="combox"></param>
        private void SetQueryCondition(string combox)
        {
            // A value that matches no case, such as an empty string, leaves both filter fields as
            // they were.
            switch (combox)
            {
                case StringResources.Contract:
                    // The status list is matched by substring in OptionResponse, so each
                    // single-character code in it accepts a row whose status is that character.
                    whereConditionType = "1,2,3,4,5,6";
                    whereConditionStatus = "0,1,2,3,4,5,6,7,8";
                    break;
                case StringResources.ContractOpened:
                    whereConditionType = "1,2,3,4,5,6";
                    whereConditionStatus = "0,1";
                    break;
                case StringResources.ContractHold:
                    whereConditionType = "1,2,3,4,5,6";
                    whereConditionStatus = "2,3,4";
                    break;
                case StringResources.ContractClosed:
                    whereConditionType = "1,2,3,4,5,6";
                    whereConditionStatus = "5,6,7,8";
                    break;
                case StringResources.PositionsWeek:
                    whereConditionType = "7";
                    whereConditionStatus = "9";
                    break;
            }
        }

        /// <summary>
        /// 现金仓标志变化处理
        /// </summary>
        /// <param name="message"></param>
        private async void OnCashGroupChanged(MarginCashGroupMessage message)
        {
            // The flag is stored before the refresh so that OptionResponse recomputes CanSelected
            // with the new value.
            this.isCompactCashGroup = message.IsCashGroupProp_2;
            await OnRefresh();
        }

        /// <summary>
        /// 单条合约双击事件
        /// </summary>
        /// <param name="model"></param>
        private void DoubleClickQuote(MarginCompactQryResponse model)
        {
            // Sends the whole row as CompactInfo instead of the CompactId or CompactStr fields
            // that the checkbox commands fill.
            MarginQuoteMessage message = new MarginQuoteMessage() { CompactInfo = model, GroupId = this.GroupId };
            this.EventAggregator.GetEvent<PubSubEvent<MarginQuoteMessage>>().Publish(message);
        }

        /// <summary>
        /// 条件筛选查询
        /// </summary>
        /// <param name="response"></param>
        /// <param name="compactType"></param>
        /// <param name="compactStatus"></param>
        /// <returns></returns>
        private List<MarginCompactQryResponse> OptionResponse(List<MarginCompactQryResponse> response, string compactType, string compactStatus)
        {
            // The selection is reset on every filter pass because BeltInfos is about to be
            // replaced with new row objects.
            QueryCheckCompacts.Clear();
            IsSelectAll = false;
            var filterBeltInfos = new List<MarginCompactQryResponse>();
            if (response.Count > 0)
            {
                // A row is kept when both its codes occur in the filter strings. With type codes
                // "1,2,3,4,5,6", a row of type "3" is kept and a row of type "7" is dropped.
                filterBeltInfos = response.FindAll(b => compactType.Contains(b.CompactType) && compactStatus.Contains(b.CompactStatus));
                filterBeltInfos.ForEach(e =>
                {
                    // The XOR gives these results: source '0' with the flag false is selectable,
                    // source '0' with the flag true is not, and any other source with the flag
                    // true is selectable.
                    e.CanSelected = (e.CompactSource == '0') ^ isCompactCashGroup;
                });
            }
            // Only the collection swap runs on the UI thread. The returned list holds the same row
            // objects, so PublishCompactDebit can sum them straight away.
            Execute.OnUIThread(() =>
            {
                BeltInfos = new ObservableCollection<MarginCompactQryResponse>(filterBeltInfos);
            });
            return filterBeltInfos;
        }

        /// <summary>
        /// 合约展期和提前购回
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<Reply<MarginCompactApplyResponse>> CompactApply(MarginCompactApplyRequest request)
        {
            // Passes the request to the API as it is. Callers show the error or success message
            // themselves.
            return await this.CreUser.Api.MarginCompactApply(request);
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private async void InitData(InitDataMessage message)
        {
            // Each InitDataMessage runs the base init flow again through OnHandleInit.
            await OnHandleInit();
        }
    }
}
