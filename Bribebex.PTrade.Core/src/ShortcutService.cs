/*
 * Keeps one shared, lazily built list of keyboard shortcuts and a separate list of pending edits.
 * The list starts from the system shortcut settings, and the user settings are laid over it.
 * ShortcutCheck records each proposed edit after rejecting a key combination another shortcut
 * already holds. ShortcutsSave then writes edits of one type into the list and the user config,
 * and ShortcutsRevert discards them. FindShortcut turns a key event into a copy of the matching
 * shortcut. The lock guards only the first build of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class ShortcutService
    {
        private readonly static object locker = new object();
        private static Global global = (Global)IoC.Get<IGlobal>() ;
        private static List<IShortcut> shortcutsCache = null;
        /// <summary>
        /// Double-checked lazy build: the second null test inside the lock stops two threads that
        /// both saw null from building the list twice.
        /// </summary>
        private static List<IShortcut> ShortcutsCache
        {
            get
            {
                if (shortcutsCache == null)
                {
                    lock (locker)
                    {
                        if (shortcutsCache == null)
                        {
                            InitShortcutsCache();
                        }
                    }
                }

                return shortcutsCache;
            }
        }
        /// <summary>
        /// Pending edits are held as copies and matched to shortcuts through IsSameTo. They take
        /// effect only when ShortcutsSave runs.
        /// </summary>
        private static List<IShortcut> ShortcutsChangedCache = new List<IShortcut>();
        public static IShortcut ShortcutRead(string shortcutKey)
        {
            // Returns a copy, so callers can edit it without touching the cache; null when no
            // shortcut has the key.
            return ShortcutsCache.FirstOrDefault(s => s.Key == shortcutKey)?.Copy();
        }
        public static List<IShortcut> ShortcutListRead(string shortcutType)
        {
            // Unlike ShortcutRead, this returns the cached instances themselves, so changing them
            // changes the cache.
            return ShortcutsCache.Where(s => s.Type == shortcutType).ToList();
        }
        /// <summary>
        /// Returns true, with a warning, when another shortcut already uses the value. Otherwise it
        /// records the edit and returns false. An empty value skips the conflict tests, so clearing
        /// a shortcut always succeeds.
        /// </summary>
        public static bool ShortcutCheck(IShortcut shortcutInfo)
        {
            if (!string.IsNullOrEmpty(shortcutInfo.Value))
            {
                // Pending edits are tested first because they override the values in the cache.
                if (ShortcutsChangedCache.FirstOrDefault(s => s.Value == shortcutInfo.Value && !s.IsSameTo(shortcutInfo)) != null)
                {
                    MessageBox.Warn("快捷键已存在", "警告");
                    return true;
                }
                // Only cached shortcuts without a pending edit are tested here. Example: if A
                // holds F1 in the cache but has a pending change to F2, giving F1 to B passes.
                if (ShortcutsCache.Where(s => ShortcutsChangedCache.FirstOrDefault(sc => sc.IsSameTo(s)) == null).FirstOrDefault(s => s.Value == shortcutInfo.Value && !s.IsSameTo(shortcutInfo)) != null)
                {
                    MessageBox.Warn("快捷键已存在", "警告");
                    return true;
                }
            }
            // A second edit to the same shortcut updates its pending entry instead of adding a
            // duplicate.
            var shortcut = ShortcutsChangedCache.FirstOrDefault(s => s.IsSameTo(shortcutInfo));
            if (shortcut != null)
            {
                if (shortcut.Value != shortcutInfo.Value)
                {
                    shortcut.Value = shortcutInfo.Value;
                }
            }
            else
            {
                ShortcutsChangedCache.Add(shortcutInfo.Copy());
            }
            return false;
        }
        /// <summary>
        /// The two list-style types are replaced wholesale from shortcutList, and a null list does
        /// nothing. Any other type applies its pending edits to the cache and the config and then
        /// publishes ConfigChangedMessage.
        /// </summary>
        public static void ShortcutsSave(string shortcutType, List<IShortcut> shortcutList = null)
        {
            var shortcutSetting = global.UserConfig["ShortcutsSetting"][shortcutType];
            if (shortcutType == "FastEntrustShortcuts" || shortcutType == "StockCodeShortcuts")
            {
                if (shortcutList == null)
                {
                    return;
                }
                shortcutSetting.Items.Clear();
                // Removing every cached entry of the type first makes the saved list an exact
                // replacement, not a merge.
                ShortcutsCache.RemoveAll(s => s.Type == shortcutType);
                foreach (var shortcut in shortcutList)
                {
                    ShortcutsCache.Add(shortcut.Copy());
                    shortcutSetting.Items.Add(shortcut.ChangeToConfigItem());
                }
            }
            else
            {
                var shortcutChanged = ShortcutsChangedCache.Where(s => s.Type == shortcutType);
                // With no pending edits of this type, it returns before publishing any message.
                if (shortcutChanged.Count() <= 0)
                {
                    return;
                }
                foreach (var shortcut in shortcutChanged)
                {
                    // An edit whose key is not in the cache is dropped without being written.
                    var shortcutChangeCache = ShortcutsCache.FirstOrDefault(s => s.Key == shortcut.Key);
                    if (shortcutChangeCache != null)
                    {
                        shortcutChangeCache.Value = shortcut.Value;
                        shortcutSetting[shortcut.Key].Value = shortcut.Value;
                    }
                }

                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(new ConfigChangedMessage()
                {
                    ConfigName = shortcutType
                });
            }
            // Only this type's pending edits are cleared, so unsaved edits of other types remain.
            ShortcutsChangedCache.RemoveAll(s => s.Type == shortcutType);
        }
        public static void ShortcutsRevert()
        {
            ShortcutsChangedCache.Clear();
        }
        public static IShortcut FindShortcut(System.Windows.Input.KeyEventArgs e)
        {
            if (e == null)
            {
                return null;
            }
            return FindShortcut(ShortcutHelper.GetShortcut(e), e.OriginalSource);
        }
        /// <summary>
        /// Ids restart at 1 for every module, so an Id is unique only within its type.
        /// </summary>
        private static void InitShortcutsCache()
        {
            shortcutsCache = new List<IShortcut>();
            foreach (var shortcutModule in global.SystemConfig["ShortcutsSetting"].Items)
            {
                int id = 1;
                foreach (var shortcutItem in shortcutModule.Items)
                {
                    shortcutsCache.Add(new Shortcut()
                    {
                        Id = id++,
                        Type = shortcutModule.Key,
                        Key = shortcutItem.Key,
                        Value = shortcutItem.Value,
                    });
                }
            }
            var userShortcutConfig = global.UserConfig.Modules.FirstOrDefault(s => s.Key == "ShortcutsSetting");
            if (userShortcutConfig != null)
            {
                foreach (var shortcutModule in userShortcutConfig.Items)
                {
                    if (shortcutModule.Key == "StockCodeShortcuts")
                    {
                        int id = 1;
                        foreach (var shortcutItem in shortcutModule.Items)
                        {
                            var code = shortcutItem.GetAttribute("code");
                            var market = shortcutItem.GetAttribute("market");
                            // Items that lack a code or a market are skipped, and the id counts
                            // only the items kept.
                            if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(market))
                            {
                                shortcutsCache.Add(new StockCodeShortcut(shortcutItem, id++));
                            }
                        }
                        continue;
                    }
                    if (shortcutModule.Key == "FastEntrustShortcuts")
                    {
                        int id = 1;
                        foreach (var shortcutItem in shortcutModule.Items)
                        {
                            shortcutsCache.Add(new FastEntrustShortcut(shortcutItem, id++));
                        }
                        continue;
                    }
                    foreach (var shortcutItem in shortcutModule.Items)
                    {
                        // shortcutsCache is already assigned at this point, so the property
                        // returns it without starting another build.
                        var shortcut = ShortcutsCache.FirstOrDefault(s => s.Key == shortcutItem.Key);
                        if (shortcut != null)
                        {
                            // Whichever shortcut already holds the user's value is cleared before
                            // the value is assigned, so two shortcuts never share one key
                            // combination. A user key that is not in the system list is ignored.
                            var sameShortcut = ShortcutsCache.FirstOrDefault(s => s.Value == shortcutItem.Value);
                            if (sameShortcut != null)
                            { 
                                sameShortcut.Value = string.Empty;
                            }
                            shortcut.Value = shortcutItem.Value;
                        }
                    }
                    ShortcutsChangedCache.Clear();
                }
            }
        }
        private static IShortcut FindShortcut(string shortcutValue, object source)
        {
            // An empty key string never matches, even when some shortcut has an empty value.
            var shortcut = ShortcutsCache.FirstOrDefault(s => !string.IsNullOrEmpty(shortcutValue) && s.Value == shortcutValue);
            if (shortcut != null)
            {
                var shortCutCopy = shortcut.Copy();
                shortCutCopy.Source = source;
                return shortCutCopy;
            }
            // Enter is always reported, even when it is not configured, as a bare shortcut with
            // only Source and Value set.
            if (shortcutValue == "Enter")
            {
                return new Shortcut()
                {
                    Source = source,
                    Value = shortcutValue
                };
            }
            return null;
        }
    }
}
