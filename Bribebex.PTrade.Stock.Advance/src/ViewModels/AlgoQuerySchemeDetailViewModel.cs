/*
 * Drives the screen that lists the child orders of one algorithmic order scheme, working on the
 * child-order list held by an AlgoBarService picked by GroupId. OnOpened must run first, because
 * it sets Service, which every later step reads, and sets the column, T+0 and password-button
 * flags from the service mode and GroupId. Select-all and the cancel command both work on
 * Service.SchemeDetailInfos under syncLock. Cancel sends the checked rows through one of two batch
 * requests and calls Refresh after it succeeds. Export writes the checked rows to a CSV file, and
 * the sync-password command calls the service's API.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// 算法订单明细界面
    /// </summary>
    [Export("AlgoQuerySchemeDetailViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoQuerySchemeDetailViewModel : QueryPlugin
    {
        /// <summary>
        /// Makes the select-all loop and the cancel command's snapshot of checked rows wait for
        /// each other on this instance. OnExport reads the same list without taking it.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// 算法订单计划控制实例
        /// </summary>          
        public AlgoQuerySchemeDetailViewModel()
        {
            // 是否隐藏分笔卖手列，分笔买手列
            IsHideT0ProfitColumn = !ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("HideAlgoSchemeProfitColumn").Value);
            //日内T+0可用(预计卖出后可买量)
            IsHideAlgoDetailDealBalance = !ObjectHelper.CastTo<bool>(Global.SystemConfig.GetItem("HideAlgoDetailDealBalance").Value);            
        }

        /// <summary>
        /// 界面打开时初始化服务和列显示状态
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            // Group 201 is the intraday T+0 algorithm. The same number decides in
            // H5SchemeInsCancel that each row sends both a buy and a sell child code.
            if (GroupId == 201)
                IsT0Algo = true;

            // Service is assigned only here, so the commands and Refresh depend on this screen
            // having been opened.
            Service = AlgoBarService.GetAlgoBarServiceInstance(GroupId);
            // The per-trade buy and sell columns stay visible only when the service is in H5 mode.
            IsHideColumn = !Service.IsH5Mode;
            // The constructor stored the inverse of the config flag here, so the profit columns
            // stay hidden only when that flag is false and the service is not in H5 mode. For
            // example, flag false and not H5 gives true && true = hidden, while H5 mode always
            // gives false.
            IsHideT0ProfitColumn &= IsHideColumn;
            EnableSyncPassword = true;
            // The one-click password sync button appears only for groups 202 and 201.
            ShowSyncPassword = GroupId == 202 || GroupId == 201;
        }

        /// <summary>
        /// 是否隐藏分笔卖手列，分笔买手列
        /// </summary>          
        public bool IsHideT0ProfitColumn
        {
            get { return GetValue(() => IsHideT0ProfitColumn); }
            set { SetValue(() => IsHideT0ProfitColumn, value); }
        }

        /// <summary>
        /// 日内T+0可用(预计卖出后可买量)
        /// </summary>          
        public bool IsHideAlgoDetailDealBalance
        {
            get { return GetValue(() => IsHideAlgoDetailDealBalance); }
            set { SetValue(() => IsHideAlgoDetailDealBalance, value); }
        }

        /// <summary>
        /// OnOpened()中赋值
        /// </summary>            
        public AlgoBarService Service
        {
            get { return GetValue(() => Service); }
            set { SetValue(() => Service, value); }
        }

        /// <summary>
        /// 是否显示一键同步密码按钮
        /// </summary>          
        public bool ShowSyncPassword
        {
            get { return GetValue(() => ShowSyncPassword); }
            set { SetValue(() => ShowSyncPassword, value); }
        }

        /// <summary>
        /// 一键同步密码按钮是否可用
        /// </summary>          
        public bool EnableSyncPassword
        {
            get { return GetValue(() => EnableSyncPassword); }
            set { SetValue(() => EnableSyncPassword, value); }
        }

        /// <summary>
        /// 是否是日内回转算法
        /// </summary>          
        public bool IsT0Algo
        {
            get { return GetValue(() => IsT0Algo); }
            set { SetValue(() => IsT0Algo, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>          
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            // The callback passed to SetValue copies the new value only to rows whose CanCancel is
            // true. Rows that cannot be cancelled keep their own IsChecked, so select-all never
            // marks them.
            set{ SetValue(() => IsSelectedAll, value, () =>
                {
                    lock (syncLock)
                    {
                        if (Service.SchemeDetailInfos != null && Service.SchemeDetailInfos.Count > 0)
                        {
                            foreach (QuerySchemeInsInfoResponse item in Service.SchemeDetailInfos)
                            {
                                if (item.CanCancel)
                                    item.IsChecked = value;
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 是否隐藏分笔卖手列，分笔买手列
        /// </summary>          
        public bool IsHideColumn
        {
            get { return GetValue(()=> IsHideColumn); }
            set { SetValue(() => IsHideColumn, value); }
        }

        /// <summary>
        /// 刷新子订单明细数据
        /// </summary>                    
        protected override async Task Refresh()
        {
            // Refresh reloads the list inside the service and shows any error as a message box. It
            // is awaited again after each successful cancel.
            var reply = await Service.RefreshSchemeDetailInfos();
            if (reply.HasError)
                Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "错误");
        }

        /// <summary>
        /// 一键同步密码命令
        /// </summary>          
        public ICommand SyncPasswordCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The enable flag doubles as a busy guard, so repeated clicks during a pending
                    // request are ignored until it is set back after the reply.
                    if (!EnableSyncPassword)
                        return;

                    EnableSyncPassword = false;

                    AlgoBusSyncPasswordRequest request = new AlgoBusSyncPasswordRequest(SecuUser);

                    // The password sync goes through the service's current API, cast to PTradeApi,
                    // rather than through SecuUser.Api as the cancel calls do.
                    Reply<AlgoBusSyncPasswordResponse> reply = await ((PTradeApi)Service.CurrApi).AlgoBusSyncPassword(request);

                    if (reply.HasError)
                        Bribebex.WPF.Core.MessageBox.Error(reply.ErrorInfo, "错误");
                    else
                        Bribebex.WPF.Core.MessageBox.Success("同步成功！", "提示");

                    EnableSyncPassword = true;
                });
            }
        }

        /// <summary>
        /// 撤单操作
        /// </summary>        
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    List<QuerySchemeInsInfoResponse> infos = new List<QuerySchemeInsInfoResponse>();

                    // Takes a copy of the checked rows under the lock, so the awaits below work on
                    // a fixed list even if select-all changes IsChecked meanwhile.
                    lock (syncLock)
                    {
                        if (Service.SchemeDetailInfos != null && Service.SchemeDetailInfos.Count > 0)
                        {
                            infos = Service.SchemeDetailInfos.Where(i => i.IsChecked).ToList();
                        }
                    }
                    if (infos.Count <= 0)
                    {
                        MessageBox.Error("请选择要撤单的合约！", "错误");
                        return;
                    }
                    // Only the first selected row picks the route for the whole batch. An empty
                    // EntrustDirection sends every row to AlgoSchemeInsCancel, and any other value
                    // sends them all to H5SchemeInsCancel.
                    var info = infos.FirstOrDefault();
                    bool isH5Strategy = false;
                    QueryH5StrategyInfoResponse reply;

                    // A strategy marked OpenSet only changes the prompt to ask about pausing. The
                    // request sent afterwards is the same.
                    if (Service.algoAllStrategyDictionary.TryGetValue(Service.CurrSchemeInfo.StrategyId, out reply))
                    {
                        isH5Strategy = reply.OpenSet;
                    }

                    // Any answer other than Yes ends the command without sending anything.
                    var con = MessageBox.Confirm(isH5Strategy ? "确定暂停吗？" : "确定撤单吗？", "询问");
                    if (con != MessageBoxResult.Yes)
                        return;

                    if (string.IsNullOrEmpty(info.EntrustDirection))
                        await AlgoSchemeInsCancel(infos);
                    else
                        await H5SchemeInsCancel(infos);
                });
            }
        }

        /// <summary>
        /// 算法子订单撤单
        /// </summary>
        /// <param name="infos"></param>
        /// <returns></returns>
        private async Task AlgoSchemeInsCancel(List<QuerySchemeInsInfoResponse> infos)
        {
            // Each row becomes one cancel entry, keyed by the first element of its MarketNo, the
            // current scheme's code as the batch number, and its ReportCode.
            List<SchemeDetailCancelObj> items = new List<SchemeDetailCancelObj>();

            foreach (QuerySchemeInsInfoResponse info in infos)
            {
                items.Add(new SchemeDetailCancelObj
                {
                    MarketNo = info.MarketNo.FirstOrDefault(),
                    SchemeBatchNo = Service.CurrSchemeInfo.SchemeCode,
                    StockCode = info.ReportCode                                        
                });
            }

            var reply = new Reply<SchemeDetailCancelResponse>();

            // The caller has already returned on an empty selection, so this list holds at least
            // one entry here.
            if (items.Count() > 0)
            {
                //批量撤单请求
                var request = new SchemeDetailCancelRequest(SecuUser)
                {
                    OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser),
                    ExchangeType = Service.ExchangeType,
                    SchemeDetailCancelObjs = items
                };

                // This path calls SchemeDetailCancelH5 through SecuUser.Api with per-stock
                // entries, not child-order codes.
                reply = await ((PTradeApi)SecuUser.Api).SchemeDetailCancelH5(request);
            }

            // The message collects the error text with a trailing semicolon. A non-empty message
            // is the only failure test, and it stops before the refresh.
            string msg = string.Empty;

            if (reply.HasError)
                msg += reply.ErrorInfo + ";";

            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Error(string.Format("撤单出错：{0}", msg), "错误");
                return;
            }

            MessageBox.Info("撤单执行成功", "提示");

            await Refresh();
        }

        private async Task H5SchemeInsCancel(List<QuerySchemeInsInfoResponse> infos)
        {
            // In H5 mode, a single selected row with a blank child code, meaning it has not been
            // routed yet, rejects the whole batch.
            if (Service.IsH5Mode && infos.Any(e => string.IsNullOrEmpty(e.SchemeInsCode.Trim())))
            {
                MessageBox.Error("选择的合约子订单还未路由不能撤单，请重新选择！", "错误");
                return;
            }

            List<string> items = new List<string>();
            foreach (QuerySchemeInsInfoResponse info in infos)
            {
                // For group 201, each row adds a buy and a sell child code, so three selected rows
                // send six codes. Every other group adds one code per row.
                if (GroupId == 201)
                {
                    items.Add(info.BuySchemeInsCode);
                    items.Add(info.SellSchemeInsCode);
                }
                else
                {
                    items.Add(info.SchemeInsCode);
                }
            }

            var reply = new Reply<SchemeDetailCancelResponse>();

            //批量撤单请求
            int length = items.Count();
            if (length > 0)
            {
                SchemeDetailCancelRequest request = new SchemeDetailCancelRequest(SecuUser);
                request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(Service.ToolMenuId, SecuUser);
                request.ExchangeType = Service.ExchangeType;
                request.SchemeInsCodes = items;
                // The scheme code defaults to the open scheme. In H5 mode it is replaced by the
                // first selected row's own SchemeCode, which is then used for every code in the
                // batch.
                request.SchemeCode = Service.CurrSchemeInfo.SchemeCode;

                // H5算法撤单需要的参数是scheme信息以外的子订单其他字段
                if (Service.IsH5Mode)
                    request.SchemeCode = infos.FirstOrDefault().SchemeCode;

                // This path calls SchemeDetailCancel with a list of child-order codes.
                reply = await ((PTradeApi)SecuUser.Api).SchemeDetailCancel(request);
            }

            string msg = string.Empty;

            if (reply.HasError)                        
                msg += reply.ErrorInfo + ";";            

            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Error(string.Format("撤单出错：{0}", msg), "错误");
                return;
            }
            // Only a successful batch reaches the success message and the reload of the list.
            Bribebex.WPF.Core.MessageBox.Info("撤单执行成功", "提示");
            await Refresh();
        }

        /// <summary>
        /// 导出算法子订单
        /// </summary>                  
        public ICommand ExportCommand
        {
            get { return new DelegateCommand(OnExport); }
        }

        /// <summary>
        /// 导出算法子订单
        /// </summary>        
        public void OnExport()
        {
            // Export takes every checked row whether or not it can be cancelled, and it does not
            // take syncLock.
            List<QuerySchemeInsInfoResponse> infos = Service.SchemeDetailInfos.Where(i => i.IsChecked).ToList();
            if (infos.Count < 1)
            {
                Bribebex.WPF.Core.MessageBox.Info("没有选中行,请选后再导出！", "提示");
                return;
            }

            // 创建头
            DataTable data = new DataTable();
            data.Columns.Add("证券代码", Type.GetType("System.String"));
            data.Columns.Add("证券名称", Type.GetType("System.String"));
            data.Columns.Add("市场", Type.GetType("System.String"));
            data.Columns.Add("买卖标志", Type.GetType("System.String"));
            data.Columns.Add("委托数量", Type.GetType("System.Double"));

            // 遍历数据
            foreach (QuerySchemeInsInfoResponse info in infos)
            {
                // The quantity column is the part still open, InsAmount minus DealAmount. For
                // example, 1000 ordered with 300 dealt exports 700.
                data.Rows.Add(new object[] { info.ReportCode, info.StockName, info.MarketNo, info.EntrustDirection, info.InsAmount - info.DealAmount });
            }

            // 导出csv文件
            Exception exception;
            // The file name carries a timestamp down to the second, so exports made in different
            // seconds get different names.
            if (FileHelper.ExportCSVFile(data, string.Format("算法子订单列表_{0}.csv", DateTime.Now.ToString("yyyyMMddHHmmss")), out exception, false, true))
            {
                Notification.Success("算法子订单已导出！");
                return;
            }

            // A failed export is reported only when an exception came back. Otherwise the method
            // ends without a notice.
            if (exception != null)
                Notification.Error(string.Format("算法子订单导出失败！{0}", exception.Message));
        }
    }
}
