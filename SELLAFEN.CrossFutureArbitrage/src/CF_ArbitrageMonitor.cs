/*
 * A region that hosts a CF_ArbitrageData view model, created in its constructor, and passes the
 * attached container down to it.
 */
using System.IO;
using SELLAFEN.DataCenter;
using SELLAFEN.Common;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class CF_ArbitrageMonitor : Region
    {
        public CF_ArbitrageMonitor()
            : base()
        {
            CF_ArbitrageInfoRegion = new CF_ArbitrageData();
        }
        public CF_ArbitrageData CF_ArbitrageInfoRegion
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
            // Reads JSON from the "Setting" path under the container's root path, so Container
            // must already be set. A null result falls back to a new default object, which is then
            // given the container.
            CF_ArbitrageDataDictObj data = JsonHelper.Read<CF_ArbitrageDataDictObj>(setting);
            if (data == null)
            {
                data = new CF_ArbitrageDataDictObj();
            }
            data.SetContainer(Container);
            return data;
        }
        public override void SetContainer(IContainer container)
        {
            // The base call comes first so the region's own Container is set before the child
            // receives the same container.
            base.SetContainer(container);
            CF_ArbitrageInfoRegion.SetContainer(container);
        }
    }


}
