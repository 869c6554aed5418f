/*
 * Confirmation plugin, one new instance per import, holding a contract ID and deferral days as
 * bindable properties; opening it sets EntrustBS.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Margin.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("XTPCompactApplyViewModel", typeof(IPlugin))]
    public class XTPCompactApplyViewModel : EntrustConfirmPlugin
    {
        /// <summary>
        /// 当日买入合约编号
        /// </summary>
        public string CompactId
        {
            get { return GetValue(() => CompactId); }
            set { SetValue(() => CompactId, value); }
        }

        /// <summary>
        /// 展期天数
        /// </summary>
        public int DeferDays
        {
            get { return GetValue(() => DeferDays); }
            set { SetValue(() => DeferDays, value); }
        }

        public override void OnOpened()
        {
            // This runs on every open, so any earlier EntrustBS value is overwritten with '1'.
            EntrustBS = '1';
        }
    }
}
