/*
 * Keeps the user's market warnings in the private list listdata and shows them through
 * MarketWarnInfos, which is rebuilt from that list after every change. OnOpened fills the list
 * from the trade data's warning dictionary and then subscribes to triggered-warning messages,
 * which copy trigger flags onto the matching entry. The add and update commands open a settings
 * dialog, and a confirmed result is merged into the list by StockCode plus ExchangeType. The
 * delete command removes the checked rows. After each add, update or delete, the whole list is
 * published as a MarketWarnUpdateMessage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;

using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels {
    /// <summary>
    /// 市场预警管理插件ViewModel
    /// </summary>
    [Export("MarketWarnManageViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MarketWarnManageViewModel : Plugin {
        /// <summary>
        /// Bound collection for the view; it is never edited item by item but replaced with a new
        /// collection built from listdata, so the view always gets a full snapshot of the cache.
        /// </summary>
        public ObservableCollection<MarketWarnInfo> MarketWarnInfos {//市场预警集合
            get { return GetValue(() => MarketWarnInfos); }
            set { SetValue(() => MarketWarnInfos, value); }
        }

        /// <summary>
        /// Selected row; only the update command reads it, while delete works from the IsChecked
        /// flags instead.
        /// </summary>
        public MarketWarnInfo MarketWarnInfo {//当前市场预警对象
            get { return GetValue(() => MarketWarnInfo); }
            set { SetValue(() => MarketWarnInfo, value); }
        }

        /// <summary>
        /// Setting this runs IsCheckedAllChangedCallback, which pushes the new value onto every
        /// warning's IsChecked.
        /// </summary>
        public bool IsCheckedAll {//是否全选
            get { return GetValue(() => IsCheckedAll); }
            set { SetValue(() => IsCheckedAll, value, IsCheckedAllChangedCallback); }
        }

        /// <summary>
        /// Working copy of the warnings, treated as unique by StockCode and ExchangeType; it holds
        /// the same objects as the trade data dictionary's values, so in-place edits also change
        /// those objects.
        /// </summary>
        List<MarketWarnInfo> listdata = new List<MarketWarnInfo>();//缓存市场预警集合

        /// <summary>
        /// 构造函数
        /// </summary>
        public MarketWarnManageViewModel()//初始化插件
        {

        }

        public override void OnOpened()//插件打开时触发：初始化数据
        {
            //将交易数据中的市场预警转换成ObservableCollection集合，并给控件数据源
            base.SecuUser.TradeData.MarketWarnDictionary.Values.ToList().ForEach(b => { listdata.Add(b); });

            MarketWarnInfos = new ObservableCollection<MarketWarnInfo>(listdata);
            // Subscribing after the list is filled means every triggered message can be matched
            // against the loaded warnings.
            LoadListener();//读取消息订阅模块
        }

        private void LoadListener() {
            base.EventAggregator.GetEvent<PubSubEvent<MarketWarnTriggeredUpdateMessage>>().Subscribe(msg => {
                // Messages for a stock code and exchange pair not in the cache are ignored.
                var model = listdata.FirstOrDefault(m => m.StockCode == msg.MarketWarnTriggeredInfo.StockCode && m.ExchangeType == msg.MarketWarnTriggeredInfo.ExchangeType);
                if (model == null)
                    return;

                model.IsLastPriceWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsLastPriceWarnValueTriggered;
                model.IsLastPriceLessWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsLastPriceLessWarnValueTriggered;
                model.IsWAvgPriceWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsWAvgPriceWarnValueTriggered;
                model.IsChangePctWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsChangePctWarnValueTriggered;
                model.IsTotalAmountWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsTotalAmountWarnValueTriggered;
                model.IsTotalBalanceWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsTotalBalanceWarnValueTriggered;
                model.IsTurnoverRatioWarnValueTriggered = msg.MarketWarnTriggeredInfo.IsTurnoverRatioWarnValueTriggered;

                // Rebuilt so the view picks up the changed trigger flags.
                MarketWarnInfos = new ObservableCollection<MarketWarnInfo>(listdata);
            });
        }

        #region Command
        public System.Windows.Input.ICommand AddWarnCommand//增加预警
        {
            // Each read creates a new DelegateCommand wrapping the handler.
            get { return new DelegateCommand(() => { OnAddWarnCommand(); }); }
        }

        public System.Windows.Input.ICommand UpdateWarnCommand//修改预警
        {
            get { return new DelegateCommand(() => { OnUpdateWarnCommand(); }); }
        }

        public System.Windows.Input.ICommand DeleteWarnCommand//删除预警
        {
            get { return new DelegateCommand(() => { OnDeleteWarnCommand(); }); }
        }
        #endregion

        #region 事件实现

        /// <summary>
        /// 增加预警
        /// </summary>
        private void OnAddWarnCommand() {
            MarketWarnSettingViewModel vm = new MarketWarnSettingViewModel(true, null);
            WindowManager.ShowDialog(vm, null, true, false);
            // DialogResult is a nullable bool, so a cancelled or closed dialog (false or null)
            // leaves the cache untouched.
            if (vm.DialogResult == true) {//预警设置结果确认
                ToDeleteOrConfirmModel(vm.MarketWarnSettingInfo);//通知添加预警
            }
        }

        /// <summary>
        /// 修改预警
        /// </summary>
        private void OnUpdateWarnCommand() {
            // With no warnings loaded there is nothing to edit, so it returns quietly without a
            // prompt.
            if (MarketWarnInfos.Count() == 0) { return; }
            if (MarketWarnInfo == null) {
                MessageBox.Warn("当前无选中行数据", "操作提示");
                return;
            }

            // The edited result is merged by key, so if the dialog returns a different StockCode
            // or ExchangeType a new entry is added and the original one stays.
            MarketWarnSettingViewModel vm = new MarketWarnSettingViewModel(false, MarketWarnInfo);
            WindowManager.ShowDialog(vm, null, true, false);
            if (vm.DialogResult == true) {//预警设置结果确认
                ToDeleteOrConfirmModel(vm.MarketWarnSettingInfo);//通知修改预警
            }
        }

        /// <summary>
        /// 删除预警
        /// </summary>
        private void OnDeleteWarnCommand() {
            if (MarketWarnInfos.Count() == 0) { return; }
            // Deletion is driven by the check boxes, so a highlighted but unchecked row is not
            // enough.
            if (MarketWarnInfos.Count(m => m.IsChecked) == 0) {
                MessageBox.Warn("当前无选中行数据", "操作提示");
                return;
            }

            // Any answer other than Yes cancels the deletion.
            if (MessageBox.Confirm("确定要删除勾选的预警吗？", "操作提示") != MessageBoxResult.Yes) { return; }

            ToDeleteOrConfirmModel();//通知删除预警
        }
        #endregion


        //全选
        private void IsCheckedAllChangedCallback() {
            CheckAll();
        }

        private void CheckAll() {
            // Applied to both the cache and the displayed items so the check state stays the same
            // in each.
            listdata.ForEach(b => { b.IsChecked = IsCheckedAll; });
            foreach (var b in MarketWarnInfos) { b.IsChecked = IsCheckedAll; }
        }

        //新增、修改或删除预警并通知
        private void ToDeleteOrConfirmModel(MarketWarnInfo marketWarnSettingInfo=null) {
            if (marketWarnSettingInfo != null) {
                // With no argument, as the delete command calls it, this removes checked rows;
                // otherwise it inserts or updates. For example, if the cache holds code A on
                // exchange 1, a setting for A on exchange 1 overwrites that entry's fields, while
                // a setting for A on exchange 2 is appended.
                if(!listdata.Any(m => m.StockCode == marketWarnSettingInfo.StockCode && m.ExchangeType == marketWarnSettingInfo.ExchangeType)) {
                    listdata.Add(marketWarnSettingInfo);//新增市场预警
                }
                else {
                    // The existing object is kept and each threshold, its enable flag and its
                    // triggered flag are copied across field by field, so anything holding a
                    // reference to it sees the new values.
                    var data = listdata.First(m => m.StockCode == marketWarnSettingInfo.StockCode && m.ExchangeType == marketWarnSettingInfo.ExchangeType);
                    //修改市场预警
                    data.IsEnableLastPriceWarnValue = marketWarnSettingInfo.IsEnableLastPriceWarnValue;
                    data.LastPriceWarnValue = marketWarnSettingInfo.LastPriceWarnValue;
                    data.IsLastPriceWarnValueTriggered = marketWarnSettingInfo.IsLastPriceWarnValueTriggered;
                    data.IsEnableLastPriceLessWarnValue = marketWarnSettingInfo.IsEnableLastPriceLessWarnValue;
                    data.LastPriceLessWarnValue = marketWarnSettingInfo.LastPriceLessWarnValue;
                    data.IsLastPriceLessWarnValueTriggered = marketWarnSettingInfo.IsLastPriceLessWarnValueTriggered;
                    data.IsEnableWAvgPriceWarnValue = marketWarnSettingInfo.IsEnableWAvgPriceWarnValue;
                    data.WAvgPriceWarnValue = marketWarnSettingInfo.WAvgPriceWarnValue;
                    data.IsWAvgPriceWarnValueTriggered = marketWarnSettingInfo.IsWAvgPriceWarnValueTriggered;
                    data.IsEnableChangePctWarnValue = marketWarnSettingInfo.IsEnableChangePctWarnValue;
                    data.ChangePctWarnValue = marketWarnSettingInfo.ChangePctWarnValue;
                    data.IsChangePctWarnValueTriggered = marketWarnSettingInfo.IsChangePctWarnValueTriggered;
                    data.IsEnableTotalAmountWarnValue = marketWarnSettingInfo.IsEnableTotalAmountWarnValue;
                    data.TotalAmountWarnValue = marketWarnSettingInfo.TotalAmountWarnValue;
                    data.IsTotalAmountWarnValueTriggered = marketWarnSettingInfo.IsTotalAmountWarnValueTriggered;
                    data.IsEnableTotalBalanceWarnValue = marketWarnSettingInfo.IsEnableTotalBalanceWarnValue;
                    data.TotalBalanceWarnValue = marketWarnSettingInfo.TotalBalanceWarnValue;
                    data.IsTotalBalanceWarnValueTriggered = marketWarnSettingInfo.IsTotalBalanceWarnValueTriggered;
                    data.IsEnableTurnoverRatioWarnValue = marketWarnSettingInfo.IsEnableTurnoverRatioWarnValue;
                    data.TurnoverRatioWarnValue = marketWarnSettingInfo.TurnoverRatioWarnValue;
                    data.IsTurnoverRatioWarnValueTriggered = marketWarnSettingInfo.IsTurnoverRatioWarnValueTriggered;
                }
            }
            else {//删除市场预警
                // Iterating the displayed collection while removing from listdata works because
                // they are separate collections, and each checked row is matched back to the cache
                // by its key.
                foreach (var model in MarketWarnInfos.Where(m => m.IsChecked)) {
                    var deleteitem = listdata.First(m => m.StockCode == model.StockCode && m.ExchangeType == model.ExchangeType);
                    listdata.Remove(deleteitem);
                }
            }

            // Rebuild the view from the updated cache, then publish the full list so subscribers
            // receive the same state as listdata.
            MarketWarnInfos = new ObservableCollection<MarketWarnInfo>(listdata);

            //通知市场预警变更，和缓存listdata保持一致
            base.EventAggregator.GetEvent<PubSubEvent<MarketWarnUpdateMessage>>().Publish(new MarketWarnUpdateMessage { MarketWarnInfos = listdata });
        }
    }
}
