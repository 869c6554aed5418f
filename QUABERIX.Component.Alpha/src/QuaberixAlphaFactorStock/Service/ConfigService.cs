/*
 * Builds configuration helpers. The constructor loads an ApiImpConfig from the XML file at
 * AlphaStatic.ConfigServicePath, and GetAlphaConfig opens an AlphaConfig from that same path. The
 * two FilterDictionaryForEnum overloads fill a caller-supplied collection with an enum's values
 * paired with their descriptions, optionally limited to a list of allowed descriptions.
 * ValidatePropertyForName uses reflection to check a candidate name against one property of every
 * item in a list.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.Common.Helper;
using QUABERIX.Component.Alpha.Common.QuaberixAlphaFactorStock.Entity;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service
{
    public class ConfigService : IConfigService
    {
        public ApiImpConfig ApiImpConfig { set; get; }

        public RegexConfigModel RegexConfigModel { get; set; }

        public ConfigService()
        {
            // A null result from the XML reader is replaced with a default instance, so
            // ApiImpConfig is not null after construction.
            ApiImpConfig = XmlHelper.FromXmlFile<ApiImpConfig>(AlphaStatic.ConfigServicePath);
            if (ApiImpConfig == null)
            {
                ApiImpConfig = new ApiImpConfig();
            }
            RegexConfigModel = new RegexConfigModel();
        }

        public bool FilterDictionaryForEnum<T>(Dictionary<int, string> keyValuePairs, List<string> sources)
        {
            bool isFilter = false;
            try
            {
                // An empty sources list means no filter, so every enum member is added. Otherwise
                // only members whose description exactly equals an entry in sources are kept, with
                // a case-sensitive match.
                if (sources.Count <= 0)
                {
                    foreach (dynamic item in Enum.GetValues(typeof(T)))
                    {
                        keyValuePairs.Add((int)item, EnumHelper.GetDescription(item));
                    }
                }
                else
                {
                    foreach (dynamic item in Enum.GetValues(typeof(T)))
                    {
                        string des = EnumHelper.GetDescription(item);
                        if (sources.Exists(p => p == des))
                        {
                            keyValuePairs.Add((int)item, des);
                        }
                    }
                }
                // This is reached only if every Add succeeded. Dictionary.Add throws on a key
                // already present, which lands in the catch and returns false, leaving any entries
                // added before it in place.
                isFilter = true;
            }
            catch (Exception)
            {
            }

            return isFilter;
        }
        /// <summary>
        /// Makes the same selection as the dictionary overload but appends KeyValueModel items, so
        /// repeated keys do not throw.
        /// </summary>
        public bool FilterDictionaryForEnum<T>(ObservableCollection<KeyValueModel> keyValuePairs, List<string> sources)
        {
            bool isFilter = false;
            KeyValueModel kv;
            try
            {
                if (sources.Count <= 0)
                {
                    foreach (dynamic item in Enum.GetValues(typeof(T)))
                    {
                        kv = new KeyValueModel();
                        kv.Key = (int)item;
                        kv.Value = EnumHelper.GetDescription(item);
                        keyValuePairs.Add(kv);
                    }
                }
                else
                {
                    foreach (dynamic item in Enum.GetValues(typeof(T)))
                    {
                        string des = EnumHelper.GetDescription(item);
                        if (sources.Exists(p => p == des))
                        {
                            kv = new KeyValueModel();
                            kv.Key = (int)item;
                            kv.Value = des;
                            keyValuePairs.Add(kv);
                        }
                    }
                }

                isFilter = true;
            }
            catch (Exception)
            {
            }

            return isFilter;
        }

        public bool ValidatePropertyForName<T>(List<T> source, string property, string newName, string oldName, out string message)
        {
            bool IsValidate = false;
            message = string.Empty;

            // The blank check trims the name, but the duplicate comparison below uses newName
            // untrimmed.
            if (string.IsNullOrEmpty(newName.Trim()))
            {
                message = "名称不允许为空";
                return IsValidate;
            }

            // Each item's named property is read by reflection and compared as a string. A match
            // equal to oldName is allowed, so renaming an item to its own name passes: with
            // existing "A" and "B", newName "B" and oldName "B" succeeds, while oldName "A" fails.
            foreach (var item in source)
            {
                var ts = typeof(T).GetProperty(property).GetValue(item).ToString();
                if (ts == newName && ts != oldName)
                {
                    message = "名称不允许重复";
                    return IsValidate;
                }
            }

            IsValidate = true;
            return IsValidate;
        }

        public bool ValidatePropertyForName<T>(List<T> source, string property, string newName, out string message)
        {
            // With oldName empty, any existing value equal to the non-blank newName counts as a
            // duplicate.
            return ValidatePropertyForName(source, property, newName, "",out message);
        }

        public AlphaConfig GetAlphaConfig()
        {
            // Nothing is stored on the service, so each call passes the path to AlphaConfig.Open
            // again.
            return AlphaConfig.Open(AlphaStatic.ConfigServicePath);
        }
    }
}
