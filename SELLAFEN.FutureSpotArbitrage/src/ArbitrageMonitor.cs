/*
 * Hosts an ArbitrageInfo region in a container and feeds it saved arbitrage task data. When the
 * container is assigned, the task data is read from ArbitrageData.json under the container's root
 * path, handed to the region with the container, and only then is the region's load step run.
 * Closing is passed on to the region.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using QUABERIX.Core;
using Newtonsoft.Json;
using System.Collections.Concurrent;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// 现货期货套利客户端
    /// </summary>
    public class ArbitrageMonitor : Region
    {
        public ArbitrageMonitor()
        {
            ArbitrageInfoRegion = new ArbitrageInfo();
        }

        public ArbitrageInfo ArbitrageInfoRegion
        {
            get { return GetValue(() => ArbitrageInfoRegion); }
            set { SetValue(() => ArbitrageInfoRegion, value); }
        }
        /// <summary>
        /// 套利任务
        /// </summary>
        private ArbitrageDataDictObj GetArbitrageDataObj()
        {
            // The cast assumes the container is a QCControl; reading the data file depends on the
            // container being set first.
            string tPath = Path.Combine(((QCControl)Container).GetRootPath(), "ArbitrageData.json");
            ArbitrageDataDictObj tArbitrageDataObj = JsonHelper.Read<ArbitrageDataDictObj>(tPath);

            // A null read result is replaced with an empty task set, so the region still gets data
            // to work with.
            if (tArbitrageDataObj == null)
            {
                tArbitrageDataObj = new ArbitrageDataDictObj();
            }
            tArbitrageDataObj.SetContainer(Container);
            return tArbitrageDataObj;
        }


        /// <summary>
        ///  加载界面等初始化动作
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            // Runs first so that Container is set before GetArbitrageDataObj reads it.
            base.SetContainer(container);
            ArbitrageInfoRegion.ArbitrageDataObj = GetArbitrageDataObj();
            ArbitrageInfoRegion.SetContainer(container);
            // Runs last, after the region has both its data and its container.
            ArbitrageInfoRegion.OnLoaded();
        }
        
        public override void OnClosed()
        {
            ArbitrageInfoRegion.OnClosed();
        }
   }
}
