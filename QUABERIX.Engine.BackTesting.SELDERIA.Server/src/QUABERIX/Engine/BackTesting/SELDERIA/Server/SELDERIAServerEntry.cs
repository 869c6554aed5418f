using System;
using System.Linq;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// 服务器端入口
    /// </summary>
    public class SELDERIAServerEntry
    {
        public static void Main(string[] args)
        {
            // The server address is a setting: the first argument, read by the engine's Initialize.
            if (args.Length > 0) QUABERIX.Core.QuaberixContext.SetConfig("BackTesting.SELDERIA.Server.Config.iqfapi.host", args[0]);
            new SELDERIAStrategyEngine().Initialize();
            var selderiaStrategyManager = new SELDERIAStrategyManager();
           // delete the temp strategy
            var demoStrategys = selderiaStrategyManager.GetStrategies().Where(o => o.StrategyName == null || o.StrategyName == "演示策略");
            foreach (var demoStrategy in demoStrategys)
            {
                // Delete is async void and is not awaited, so the requests may still be running
                // when the loop ends.
                selderiaStrategyManager.Delete(demoStrategy.StrategyId);
            }
            // Waiting for a key keeps the process alive while those deletions finish.
            Console.ReadKey();
        }
    }
}
