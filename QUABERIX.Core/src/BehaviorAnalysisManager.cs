using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TORREBEX.Log;

namespace QUABERIX.Core
{
    /// <summary>
    /// 用户操作的类型。
    /// </summary>
    public enum BehaviorOperationEnum
    {
        Click = 0,
        ControlluckEvent = 1,
        Other = 2
    }

    /// <summary>
    /// 记录用户在组件上的操作，写入日志。
    /// </summary>
    public class BehaviorAnalysisManager
    {
        private const string LoggerName = "BehaviorAnalysis";

        public void ReocrdBehavior(string behavior, KeyValuePair<string, object>[] infos)
        {
            HsLogger.Instance.LogInfo(behavior + " " + Describe(infos), LoggerName);
        }

        public void ReocrdBehaviorInfosByDependencyObject(DependencyObject source, BehaviorOperationEnum operation, params KeyValuePair<string, object>[] infos)
        {
            var name = source == null ? string.Empty : source.GetType().Name;
            HsLogger.Instance.LogInfo(name + " " + operation + " " + Describe(infos), LoggerName);
        }

        private static string Describe(IEnumerable<KeyValuePair<string, object>> infos)
        {
            return string.Join(",", (infos ?? Enumerable.Empty<KeyValuePair<string, object>>()).Select(i => i.Key + "=" + i.Value));
        }
    }
}
