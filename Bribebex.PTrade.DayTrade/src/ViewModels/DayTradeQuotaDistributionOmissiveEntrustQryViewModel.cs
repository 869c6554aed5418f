/*
 * A single-instance dialog that lists omitted day-trade orders and lets the user resubmit them one
 * at a time. Opening the dialog or refreshing runs a service query, and on success the list is
 * rebuilt from the service's omitted-order data. Supplementing asks for confirmation, sends the
 * order number and removes the row from the list. IsIdle is cleared for the duration of each
 * operation and set again when it ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.DayTrade.ViewModels
{
    [Export("DayTradeQuotaDistributionOmissiveEntrustQryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class DayTradeQuotaDistributionOmissiveEntrustQryViewModel : DayTradePlugin
    {
        public override bool IsSingle
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 遗漏的委托信息
        /// </summary>
        public ObservableCollection<IEntrustQryResponse> EntrustInfos
        {
            get
            {
                return GetValue(() => EntrustInfos);
            }
            set
            {
                SetValue(() => EntrustInfos, value);
            }
        }

        public bool? DialogResult
        {
            get
            {
                return GetValue(() => DialogResult);
            }
            set
            {
                SetValue(() => DialogResult, value);
            }
        }

        public DayTradeQuotaDistributionOmissiveEntrustQryViewModel()
        {

            // Starts with an empty collection so the binding has a list before the first fetch
            // completes.
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>();
        }

        /// <summary>
        /// 在相关事件ViewModel 已经初始化完成后触发并开始数据绑定
        /// </summary>
        public override void OnOpened()
        {
            FetchEntrustData();
        }

        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(FetchEntrustData);
            }
        }

        public ICommand SupplementCommand
        {
            get { return new DelegateCommand<IEntrustQryResponse>(Supplement); }
        }

        /// <summary>
        /// 查询遗漏委托
        /// </summary>
        private async void FetchEntrustData()
        {
            // IsIdle is set back to true on both the error path and the success path.
            IsIdle = false;
            // The reply is only checked for errors; the rows themselves come from
            // GetOmissiveEntrustInfos after a successful query.
            var reply = await DayTradeService.QueryEntrustInfos();
            if (reply.HasError)
            {
                // On error the previously shown list is left unchanged.
                MessageBox.Error(reply.ErrorInfo, "补单");
                IsIdle = true;
                return;
            }
            PackageEntrustData();
            IsIdle = true;
        }

        private void Supplement(IEntrustQryResponse entrust)
        {
            IsIdle = false;
            if (entrust != null)
            {
                MessageBoxResult result = MessageBox.Confirm(string.Format("确定补单委托[{0}]吗？", GetEntrustNoView(entrust.EntrustNo)), "补单");
                if (result == MessageBoxResult.Yes)
                {                    
                    // Only this one order number is sent, and the row is dropped locally right
                    // after the call, so the list changes without a refetch.
                    DayTradeService.SupplementEntrust(new List<string>() { entrust.EntrustNo });
                    EntrustInfos.Remove(entrust);                    
                    UcfContext.LogDebug(string.Format("补单委托[{0}]成功", GetEntrustNoView(entrust.EntrustNo)));
                    MessageBox.Success("补单成功！", "补单");
                }
            }
            // Reached also when entrust is null or the user declines, so the dialog never stays
            // busy.
            IsIdle = true;
        }

        private void PackageEntrustData()
        {
            var entrusts = DayTradeService.GetOmissiveEntrustInfos();
            // Assigns a new collection through the setter instead of editing the existing one in
            // place.
            EntrustInfos = new ObservableCollection<IEntrustQryResponse>(entrusts);
        }

    }
}
