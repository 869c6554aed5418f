/*
 * A view model that queries records through QueryExtfinTransinfo with EnTprtransStatus "3", shows
 * them in Transinfos, and lets the user answer a selected record with one of two confirm requests.
 * OnOpened awaits OnRefresh to load the data. The confirm and refuse commands each call the same
 * ExtfinCbsConfirm API and differ only in the TprtransStatus character they send. After a request
 * succeeds, each flow plays a sound, shows the entrust number and reloads the list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 信息确认库
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryBondRepoSZTransinfoViewModel", typeof(IPlugin))]
    public class QueryBondRepoSZTransinfoViewModel : QueryPlugin
    {
        /// <summary>
        /// 信息确认库数据
        /// </summary>
        public ObservableCollection<ExtfinTransinfoQyrResponse> Transinfos
        {
            get { return GetValue(() => Transinfos); }
            set { SetValue(() => Transinfos, value); }
        }
        /// <summary>
        /// 当前信息确认库数据
        /// </summary>
        public ExtfinTransinfoQyrResponse Transinfo
        {
            get { return GetValue(() => Transinfo); }
            set { SetValue(() => Transinfo, value); }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public QueryBondRepoSZTransinfoViewModel()
        {
            // The collection starts empty and non-null, so bindings have a list before the first
            // query returns.
            Transinfos = new ObservableCollection<ExtfinTransinfoQyrResponse>();
        }

        /// <summary>
        /// 插件加载后的事件，用来加载默认数据
        /// </summary>
        public override async void OnOpened()
        {
            await OnRefresh();
        }

        /// <summary>
        /// 查询命令
        /// </summary>
        protected override async Task Refresh()
        {
            // The cast throws InvalidCastException if SecuUser.Api is not a PTradeApi.
            var reply = await ((PTradeApi)SecuUser.Api).QueryExtfinTransinfo(new ExtfinTransinfoQyrRequest(SecuUser)
            { EnTprtransStatus = "3" });
            // When the reply has an error, Transinfos keeps its previous contents.
            if (!reply.HasError)
            {
                // The list is replaced with a new collection built from reply.Result, not cleared
                // and refilled.
                Transinfos = new ObservableCollection<ExtfinTransinfoQyrResponse>(reply.Result);
            }
        }

        /// <summary>
        /// 同意命令
        /// </summary>
        public AsyncCommand<ExtfinTransinfoQyrResponse> BprConfirmCommand
        {
            get
            {
                // Each read of the property builds a new command that wraps BprConfirm.
                return new AsyncCommand<ExtfinTransinfoQyrResponse>(BprConfirm);
            }
        }
        /// <summary>
        /// 同意流程
        /// </summary>
        private async Task BprConfirm(ExtfinTransinfoQyrResponse Info)
        {
            // A null argument, such as when no row is selected, shows a prompt and sends nothing.
            if (Info == null) { MessageBox.Info("请选择要对信息确认库数据！", "提示"); return; }
            // The dialog appears only when the IsCommitConfirm setting is true. Answering No
            // returns before any request is built.
            if (SettingService.Read<bool>("IsCommitConfirm"))
            {
                if (MessageBox.Confirm("是否确认流水号为" + Info.TradeID + "的合约信息？", "合约信息确认") == MessageBoxResult.No) return;
            }

            // The trader id comes from the record's OppoTraderId. TprtransStatus '1' is the only
            // field that differs from the request in BprRefuse, which sends '2'.
            ExtfinCbsConfirmRequest request = new ExtfinCbsConfirmRequest(SecuUser)
            {
                ExchangeType = "2",
                TraderId = Info.OppoTraderId,
                ExecId = Info.ExecId,
                TprtransStatus = '1'

            };
            var reply = await ((PTradeApi)SecuUser.Api).ExtfinCbsConfirm(request);

            // On failure the error is shown and the list is not refreshed.
            if (reply.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, "委托错误");
                return;
            }
            SettingService.LoadEntrustSuccessSound(true);
            MessageBox.Success(string.Format("操作成功!\n委托编号：{0}", GetEntrustNoView(reply.Response.EntrustNo)), "提醒");
            // The list is reloaded only after a successful reply.
            await OnRefresh();
        }

        /// <summary>
        /// 拒绝命令
        /// </summary>
        public AsyncCommand<ExtfinTransinfoQyrResponse> BprRefuseCommand
        {
            get
            {
                // Like BprConfirmCommand, each read creates a new command, here wrapping
                // BprRefuse.
                return new AsyncCommand<ExtfinTransinfoQyrResponse>(BprRefuse);
            }
        }
        /// <summary>
        /// 拒绝流程
        /// </summary>
        private async Task BprRefuse(ExtfinTransinfoQyrResponse Info)
        {
            if (Info == null) { MessageBox.Info("请选择要对信息确认库数据！", "提示"); ; return; }
            if (SettingService.Read<bool>("IsCommitConfirm"))
            {
                if (MessageBox.Confirm("是否确认流水号为" + Info.TradeID + "的合约信息？", "合约信息确认") == MessageBoxResult.No) return;
            }

            // This request matches the one in BprConfirm except that TprtransStatus is '2'.
            ExtfinCbsConfirmRequest request = new ExtfinCbsConfirmRequest(SecuUser)
            {
                ExchangeType = "2",
                TraderId = Info.OppoTraderId,
                ExecId = Info.ExecId,
                TprtransStatus = '2'

            };
            var reply = await ((PTradeApi)SecuUser.Api).ExtfinCbsConfirm(request);

            if (reply.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, "委托错误");
                return;
            }
            SettingService.LoadEntrustSuccessSound(true);
            MessageBox.Success(string.Format("操作成功!\n委托编号：{0}", GetEntrustNoView(reply.Response.EntrustNo)), "提醒");
            // As in BprConfirm, the list is reloaded only after a successful reply.
            await OnRefresh();
        }


    }
}
