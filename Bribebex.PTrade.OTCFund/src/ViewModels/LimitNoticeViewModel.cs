/*
 * Backs a notice about per-trade investment limits: a list of limit entries plus a select-all
 * switch. Changing the switch copies its value into every current entry's NoRemind flag.
 */
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// 单笔投资限额
    /// </summary>
    public class LimitNoticeViewModel : Plugin
    {
        /// <summary>
        /// 限额信息
        /// </summary>
        public ObservableCollection<LimitInfo> LimitInfos
        {
            get { return GetValue(() => LimitInfos); }
            set { SetValue(() => LimitInfos, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The third argument is an action that writes value into each entry's NoRemind, so
                // unchecking clears the flag on all entries, not just on those this switch set.
                // Entries added to the list later are not touched by this property.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (LimitInfo li in LimitInfos)
                    {
                        li.NoRemind = value;
                    }
                });
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public LimitNoticeViewModel()
        {
            // The list starts empty so the select-all loop has a collection to walk even before
            // any entries are supplied.
            LimitInfos = new ObservableCollection<LimitInfo>();
        }
    }
}
