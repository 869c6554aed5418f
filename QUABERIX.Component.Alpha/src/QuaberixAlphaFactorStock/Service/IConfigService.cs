using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    /// <summary>
    /// Shared configuration plus helpers for filtering enum-backed option lists and for checking
    /// that a name is unique within a list, by property name.
    /// </summary>
    public interface IConfigService
    {
        /// <summary>
        /// Implementation settings for the API layer, settable at runtime.
        /// </summary>
        ApiImpConfig ApiImpConfig { get; set; }

        /// <summary>
        /// Regex settings, settable at runtime.
        /// </summary>
        RegexConfigModel RegexConfigModel { get; set; }
        /// <summary>
        /// 过滤枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyValuePairs"></param>
        /// <param name="sources"></param>
        /// <returns></returns>
        bool FilterDictionaryForEnum<T>(Dictionary<int, string> keyValuePairs, List<string> sources);

        /// <summary>
        /// 过滤枚举
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="keyValuePairs"></param>
        /// <param name="sources"></param>
        /// <returns></returns>
        bool FilterDictionaryForEnum<T>(ObservableCollection<KeyValueModel> keyValuePairs, List<string> sources);

        /// <summary>
        /// 名字验证
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="property"></param>
        /// <param name="newName"></param>
        /// <param name="oldName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool ValidatePropertyForName<T>(List<T> source, string property, string newName, string oldName, out string message);

        /// <summary>
        /// 名字验证（先执行部分重名验证，然后再执行完全重复验证）
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="property"></param>
        /// <param name="newName"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        bool ValidatePropertyForName<T>(List<T> source, string property, string newName, out string message);
        /// <summary>
        /// 获取Alpha配置
        /// </summary>
        /// <returns></returns>
        AlphaConfig GetAlphaConfig();
    }
}
