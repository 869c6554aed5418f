/*
 * A region that hosts a CF_ArbitrageInfo view model and, once a container is attached, loads that
 * account's saved arbitrage settings into it.
 */
using System.IO;
using SELLAFEN.DataCenter;
using SELLAFEN.Common;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_ArbitrageInfoMonitor : Region
    {
        public CF_ArbitrageInfoMonitor()
            : base()
        {
            CF_ArbitrageInfoRegion = new CF_ArbitrageInfo();
        }

        public CF_ArbitrageInfo CF_ArbitrageInfoRegion
        {
            get
            {
                return GetValue(() => CF_ArbitrageInfoRegion);
            }
            set
            {
                this.SetValue(() => CF_ArbitrageInfoRegion, value);
            }
        }
        /// <summary>
        /// 读取账户套利参数
        /// </summary>
        /// <returns></returns>
        private CF_ArbitrageDataDictObj ReadSetting()
        {
            //读取账户设置
            var setting = Path.Combine(Container.GetRootPath(), "Setting");
            // Settings are loaded from the entrust data store under the ArbiTypeA account's ID,
            // with the name "CF_ArbitrageDataDictObj" in "Setting". A missing record gives a new
            // default object, which still receives the container.
            CF_ArbitrageDataDictObj data = SELLAFENContext.EntrustData.Load<CF_ArbitrageDataDictObj>(Container.GetAccount(OptionGroupAccountType.ArbiTypeA).AccountID, "CF_ArbitrageDataDictObj", "Setting");
            if (data == null)
            {
                data = new CF_ArbitrageDataDictObj();
            }
            data.SetContainer(Container);
            return data;
        }
        /// <summary>
        /// base.SetContainer must run first, because ReadSetting reads Container for the account.
        /// The loaded settings are assigned before the same container is passed on to the info
        /// region.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            CF_ArbitrageInfoRegion.CF_ArbitrageDataObj = ReadSetting();
            CF_ArbitrageInfoRegion.SetContainer(container);
        }
    }


}
