using TORREBEX.Communication;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Stock.Advance.Views;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.Core;
using System.Windows.Interactivity;
using Newtonsoft.Json;
using TORREBEX.Plus;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// ETF轨迹视图模型类
    /// </summary>
    public partial class ETFTrendViewModel : EntrustPanel, IToolPlugin
    {
        /// <summary>
        ///一键买入申购
        /// </summary>
        private void OneKeyBuyAndCreate()
        {
			// Every action that creates, redeems, adds to or sells off the basket returns here
			// first when EdxuOugysG is null, before any confirmation dialog is shown.
			if (this.EdxuOugysG == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            // The button caption doubles as the state flag: "买入\r\n申购" means idle and "撤消\r\n申购"
            // means a buy-and-create is pending, so the caption strings must match exactly,
            // including the \r\n.
            if (this.BuyETFAndRedeemButtonContent == "买入\r\n申购")
            {
                if (MessageBox.Confirm("确定申购？") != MessageBoxResult.Yes)
                    return;
                // "新建序号" and "合并序号" are placeholder keys, not numbers; every branch that reaches
                // int.Parse must exclude them first or parsing throws.
                if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                {
                    if (this.ETFUnit == 0)
                    {
                        MessageBox.Error("请输入正确的套数", "提示");
                        return;
                    }
                    // Component rows are shared with other code under keySyncAdd, so the whole
                    // basket is marked checked inside the lock; ToList copies the collection
                    // before ForEach mutates the items.
                    lock (this.keySyncAdd)
                    {
                        this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
                    }
                    this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                    return;
                }
                else if (this.AutoRedeemButtonContent == "撤消\r\n申购")
                {
                    MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                    return;
                }
                else
                {
                    // Only numeric trade numbers reach here; an unparsable key throws
                    // FormatException and a number missing from ETFTrendViewModels throws
                    // KeyNotFoundException.
                    ETFTrendInfo etfInfo = this.ETFTrendViewModels[int.Parse(this.TradeNoInfo.TradeNoKey)];
                    string status = etfInfo.ETFProcessInfo.Status;
                    // Status "买入" means the basket is being bought; with ETFUnit 0 no new order is
                    // placed and TradeType is only set to "申购" for the pending trade.
                    if (status == "买入")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        if (this.ETFUnit > 0) //买入数量>0
                            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        else
                            etfInfo.ETFProcessInfo.TradeType = "申购";
                        return;
                    }
                    else if (status == "申购")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        return;
                    }
                    else if (status == "买入申购")
                    {
                        this.BuyETFAndRedeemButtonContent = "撤消\r\n申购";
                        // If the redemption order already went through, only TradeType is set
                        // instead of placing another create order.
                        if(etfInfo.ETFProcessInfo.RedemptionEntrustIsSuccess==false)
                            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "申购", false);
                        else
                            etfInfo.ETFProcessInfo.TradeType = "申购";
                        return;
                    }
                }
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                // Cancelling here only resets the caption back to idle; no order is withdrawn in
                // this method.
                if (MessageBox.Confirm("确定取消申购？") == MessageBoxResult.Yes)
                {
                    this.BuyETFAndRedeemButtonContent = "买入\r\n申购";
                }
            }
        }

        /// <summary>
        ///一键赎回
        /// </summary>
        private void OneKeyRedeem()
        {
			if (this.EdxuOugysG == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定赎回？") != MessageBoxResult.Yes)
                return;
            lock (this.keySyncAdd)
            {
                // An empty component list is rejected before the auto-create check so the user
                // sees the more basic error first.
                if (this.ComponentInfos.Count == 0)
                {
                    MessageBox.Error("请选择成份股", "提示");
                    return;
                }
            }
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                // Redemption needs at least one component with Available above zero; the lock
                // keeps the list stable while it is scanned.
                if (!this.ComponentInfos.Any(item => item.Available > 0))
                {
                    MessageBox.Error("ETF成份股不足,无法赎回", "提示");
                    return;
                }
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "赎回", false);
        }

        /// <summary>
        ///一键加仓
        /// </summary>
        private void OneKeyAddPosition()
        {
			if (this.EdxuOugysG == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定加仓？") != MessageBoxResult.Yes)
                return;
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在买入申购中，请先撤消买入申购", "提示");
                return;
            }
            // Unlike the sell-off path, adding a position needs a non-zero unit count; a negative
            // ETFUnit is not rejected here.
            if (this.ETFUnit == 0)
            {
                MessageBox.Error("请输入正确的套数", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "加仓", false);
        }

        /// <summary>
        ///一键抛售
        /// </summary>
        private void OneKeySellOff()
        {
			if (this.EdxuOugysG == null)
            {
                MessageBox.Error("该ETF不能进行申赎操作", "提示");
                return;
            }
            if (MessageBox.Confirm("确定抛售？") != MessageBoxResult.Yes)
                return;
            if (this.AutoRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在自动买入申购，请先撤消自动申购", "提示");
                return;
            }
            else if (this.BuyETFAndRedeemButtonContent == "撤消\r\n申购")
            {
                MessageBox.Error("正在买入申购中，请先撤消买入申购", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                this.ComponentInfos.ToList().ForEach(item => item.IsChecked = true);
            }
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, "抛售", false);
        }

        /// <summary>
        ///清仓
        /// </summary>
        private void ClearPosition()
        {
            // While the one-key buy-and-redeem run is active, clearing is refused so the two flows
            // do not place competing orders.
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回进行中,无法清仓", "提示");
                return;
            }
            if (MessageBox.Confirm("确定清仓？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int eTFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[eTFNo].ETFProcessInfo.Status;
            // Clearing is allowed only after a completed redemption or a completed buy, when the
            // components are held and free to sell.
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许清仓", "提示");
                return;
            }
            // This check reads the displayed ComponentInfos, while the orders below use the
            // component dictionary of the chosen trade number, so both sources must agree.
            if (!this.ComponentInfos.Any(item => item.Available > 0))
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
            lock (this.keySyncAdd)
            {
                // Only components with Available above zero are passed on, so a basket with partly
                // sold stocks sends orders just for what remains.
                componentInfos = this.ETFTrendViewModels[eTFNo].ComponentDictionary.Values
                    .Where(item => item.Available > 0).ToList();
            }
            this.QcOriginalLiquidation(componentInfos);
            // After clearing, BV99U0lx3l is reset to 0 and rMc9Nn6fjc is re-enabled; closing a
            // position leaves both unchanged.
            this.BV99U0lx3l = 0;
            this.rMc9Nn6fjc.IsEnabled = true;
        }

        /// <summary>
        ///平仓
        /// </summary>
        private void ClosePosition()
        {
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回进行中,无法平仓", "提示");
                return;
            }
            if (MessageBox.Confirm("确定平仓？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int eTFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[eTFNo].ETFProcessInfo.Status;
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许平仓", "提示");
                return;
            }
            if (!this.ComponentInfos.Any(item => item.Available > 0))
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            List<ETFComponentInfo> componentInfos = new List<ETFComponentInfo>();
            lock (this.keySyncAdd)
            {
                componentInfos = this.ETFTrendViewModels[eTFNo].ComponentDictionary.Values
                    .Where(item => item.Available > 0).ToList();
            }
            // QcOriginalLiquidation returns the number of orders it placed; that count is shown to
            // the user, e.g. 3 components with stock left gives "委托数量3".
            int iCount = this.QcOriginalLiquidation(componentInfos);
            MessageBox.Info("委托数量" + iCount.ToString(), "提示");
            return;
        }

        /// <summary>
        ///一键买入赎回
        /// </summary>
        private void OneKeyBuyAndRedeem()
        {
            if (this.isAutoWithdrawing)
            {
                MessageBox.Error("一键买入赎回已经在进行中", "提示");
                return;
            }
            if (MessageBox.Confirm("确定开始一键买入赎回？") != MessageBoxResult.Yes)
                return;
            if (this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
            {
                MessageBox.Error("请选择正确的序号", "提示");
                return;
            }
            int i_ETFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            string status = this.ETFTrendViewModels[i_ETFNo].ETFProcessInfo.Status;
            if (status != "赎回成功" && status != "买入成功")
            {
                MessageBox.Error($"当前状态为：{status},不允许一键买入赎回", "提示");
                return;
            }
            lock (this.keySyncAdd)
            {
                // Only checked components take part in buy-and-redeem, so at least one must be
                // checked.
                if (!this.ComponentInfos.Any(t => t.IsChecked == true))
                {
                    MessageBox.Error("请选择正确的序号", "提示");
                    return;
                }
            }
            // The stored TradeType of the trade number decides which operation runs, so this
            // follows whatever an earlier button set.
            string tradeType = this.ETFTrendViewModels[i_ETFNo].ETFProcessInfo.TradeType;
            this.OpETFTrade(this.TradeNoInfo.TradeNoKey, tradeType, false);
        }

        /// <summary>
        ///单个委托
        /// </summary>
        private void ShowSingleEntrust()
        {
            // The button toggles the panel; hiding it returns at once without refreshing or
            // loading orders.
            this.IsShowSingleEntrust = !this.IsShowSingleEntrust;
            if (!this.IsShowSingleEntrust)
                return;
            // Refresh runs in the background and is not awaited, so the list built below may come
            // from the data held before the refresh ends.
            System.Threading.Tasks.Task.Run(new Action(this.Refresh));
            if (this.TradeNoInfo == null || this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                return;
      		int i_ETFNo = int.Parse(this.TradeNoInfo.TradeNoKey);
            List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
            // Order lists are guarded by keySync, a different lock from the component lock
            // keySyncAdd.
            lock (this.keySync)
			{
                List<EntrustQryResponse> allEntrusts 
                    = this.ETFTrendViewModels[i_ETFNo].EntrustInfos;
                // With OnlyShowCanCancel set, only buy or sell orders whose status is "1", "2" or
                // "6" are kept; orders with any other side or status are left out.
                entrustInfos = this.OnlyShowCanCancel
                    ? allEntrusts.Where(item => 
                    (item.EntrustBs == "B" && (item.EntrustStatus == "1" || item.EntrustStatus == "2" || item.EntrustStatus == "6"))
				 || (item.EntrustBs == "S" && (item.EntrustStatus == "1" || item.EntrustStatus == "2" || item.EntrustStatus == "6")))
                    .ToList()
                    : allEntrusts.ToList();
                this.EntrustInfos = this.SortEntrustInfos
                    (entrustInfos).GoObservableCollection();
            }
        }

        /// <summary>
        /// ETF参数设置
        /// </summary>
        private void SetETFParameters()
        {
            ETFTrendSettingViewModel loViewModel = new ETFTrendSettingViewModel();
            this.WindowManager.ShowDialog(loViewModel);
            // The interval is reloaded only when the dialog was confirmed; cancelling keeps the
            // current value.
            if (loViewModel.DialogResult == true)
            {
                this.tRR9tcL8bP = 
                    SettingService.Read<int>("连续委托单间隔时间(毫秒)");
            }
        }

        /// <summary>
        /// 选中选组件-根据Check状态更新序号数据
        /// </summary>
        /// <param name="check"></param>
        private void CheckComponent(bool check)
        {
            if (this.TradeNoInfo == null)
                return;
            // The current row's check state is updated even for placeholder keys, but it is
            // written back to the trade-number data only for a real number.
            if (this.ComponentInfo != null)
				this.ComponentInfo.IsChecked = check;
			if (this.ComponentInfo == null || this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                return;
            lock (this.keySyncAdd)
            {
                int iKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[iKey].ComponentDictionary[this.ComponentInfo.ComponentCode].IsChecked = check;
            }
        }
    }
}
