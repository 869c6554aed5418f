/*
 * Shows the ETF parameter dialog and reloads the entrust interval when the user confirms it, and
 * copies a component's checked state into the per-trade-number view model. Checked-state writes
 * run under the keySyncAdd lock.
 */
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
        /// ETF参数设置
        /// </summary>
        private void SetETFParameters()
        {
            ETFTrendSettingViewModel loViewModel = new ETFTrendSettingViewModel();
            this.WindowManager.ShowDialog(loViewModel);
            // DialogResult is a nullable bool, so a cancelled or closed dialog leaves the current
            // interval unchanged.
            if (loViewModel.DialogResult == true)
            {
                this.entrustInterval = 
                    SettingService.Read<int>("连续委托单间隔时间(毫秒)");
            }
        }

        /// <summary>
        /// 选中选组件-根据Check状态更新序号数据
        /// </summary>
        /// <param name="check"></param>
        private void CheckComponent(bool check)
        {
            // With no trade number selected, even the component's own checkbox is left untouched.
            if (this.TradeNoInfo == null)
                return;
            if (this.ComponentInfo != null)
				this.ComponentInfo.IsChecked = check;
			// These two placeholder keys are not numeric and have no stored entry, so the
			// int.Parse below would fail on them.
			if (this.ComponentInfo == null || this.TradeNoInfo.TradeNoKey == "新建序号" || this.TradeNoInfo.TradeNoKey == "合并序号")
                return;
            lock (this.keySyncAdd)
            {
                // A key such as "3" selects entry 3; both dictionary lookups throw if the key or
                // component code is absent.
                int iKey = int.Parse(this.TradeNoInfo.TradeNoKey);
                this.ETFTrendViewModels[iKey].ComponentDictionary[this.ComponentInfo.ComponentCode].IsChecked = check;
            }
        }
    }
}
