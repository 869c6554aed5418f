using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class RightHelper
    {
        /// <summary>
        /// Server menu rights are checked first, then the item's "license" attribute, a
        /// ';'-separated list. Any entry that denies ends the loop with false.
        /// </summary>
        public static bool HasRight(ConfigItem item, string module = null, User user = null)
        {
            var gl = IoC.Get<IGlobal>() as Global;
            var user_gl = gl.SecuUser;
            bool hasRight = true;
            bool hasServerRight = true;
            // The server check is skipped when there is no database, when no module is given, or
            // in either swap mode. The item is then allowed unless a licence entry denies it.
            if (!user_gl.IsWithoutDataBase && module != null && !gl.IsOTCSwapMode && !gl.IsSwapMode)
            {
                hasRight = hasServerRight = HasServerRight(item, module);
            }

            var licenseText = item.GetAttribute("license");
            if (!string.IsNullOrEmpty(licenseText))
            {
                foreach (var license in licenseText.Split(';'))
                {
                    // "none" grants the item even when the server check denied it.
                    if (license == "none")
                    {
                        hasRight = true;
                    }
                    else if (hasServerRight)
                    {
                        if (license == "terminal")
                        {
                            hasRight = TerminalAuthService.Auth(item.Key, user_gl.FundAccount, user_gl.InitDate, AuthLevel.Joint);
                        }
                        else
                        {
                            // Expects the form func=(yes list)!(no list), e.g.
                            // "sysnode=(A,B)!(C)". Both groups are optional. A Groups lookup never
                            // returns null; an unmatched group has an empty Value.
                            var ex = new Regex(@"^(?<func>.*)=(\((?<yes>.*)\))?(!\((?<no>.*)\))?$");
                            Match m = ex.Match(licenseText);
                            Group funcGroup = m.Groups["func"];
                            if (funcGroup != null)
                            {
                                string func = funcGroup.Value.ToLower();
                                if (func == "sysnode")
                                {
                                    hasRight = CheckSysnodeId(m.Groups["yes"].Value, m.Groups["no"].Value, user);
                                }
                            }
                        }
                    }
                    if (!hasRight) break;
                }
            }

            return hasRight;
        }

        /// <summary>
        /// Looks the item up in the user's menu tree. If that fails, it falls back to terminal
        /// authorisation at Super level.
        /// </summary>
        private static bool HasServerRight(ConfigItem item, string module)
        {
            // An item with no key is always allowed.
            if (string.IsNullOrEmpty(item.Key)) return true;

            var gl = IoC.Get<IGlobal>() as Global;
            var user_gl = gl.SecuUser;
            bool hasRight = false;
            if (module == "Root")
            {
                // "59998" has no menu entry of its own and is granted with the trade menu.
                if (item.Key == "59998")
                {
                    hasRight = gl.UserMenus.ContainsKey(Constant.MENU_TRADE);
                }
                else if (gl.UserMenus.ContainsKey(item.Key))
                {
                    hasRight = true;
                }
                else if (item.Key == Constant.MENU_INSTRUMENT && AbnormalBehaviorRiskService.IsEnableAbnormalBehavior)
                {
                    hasRight = true;
                }
            }
            else
            {
                if (gl.UserMenus.ContainsKey(module))
                {
                    hasRight = gl.UserMenus[module].SubMenus.ContainsKey(item.Key);
                }
                else if (!UfxCallback.IsXCMode)
                {
                    // Six-character module, eight-character key. The parent is the first three
                    // characters with "00" inserted at index 1, e.g. "190101" → "190" → "10090".
                    if (module.Length == "190101".Length && item.Key.Length == "19010101".Length)
                    {
                        var moduleP = module.Substring(0, 3).Insert(1, "00");
                        if (gl.UserMenus.ContainsKey(moduleP) && gl.UserMenus[moduleP].SubMenus.ContainsKey(module))
                        {
                            // A RightKey redirects the lookup to another submenu under the same
                            // parent.
                            if (!item.RightKey.IsEmpty())
                            {
                                hasRight = false;
                                if (gl.UserMenus.ContainsKey(moduleP) && gl.UserMenus[moduleP].SubMenus.ContainsKey(item.RightKey))
                                {
                                    hasRight = gl.UserMenus[moduleP].SubMenus[item.RightKey].SubMenus.ContainsKey(item.Key);
                                }
                            }
                            else
                            {
                                hasRight = gl.UserMenus[moduleP].SubMenus[module].SubMenus.ContainsKey(item.Key);
                            }
                        }
                    }
                }
                else
                {
                    if (module.Length == "80000000".Length && item.Key.Length == "80000000".Length)
                    {
                        // XC mode uses eight-character ids. The parent is the first two characters
                        // padded with '0', e.g. "80120000" → "80000000".
                        var moduleP = module.Substring(0, 2).PadRight(8, '0');
                        if (gl.UserMenus.ContainsKey(moduleP) && gl.UserMenus[moduleP].SubMenus.ContainsKey(module))
                        {
                            if (!item.RightKey.IsEmpty())
                            {
                                hasRight = false;
                                if (gl.UserMenus.ContainsKey(moduleP) && gl.UserMenus[moduleP].SubMenus.ContainsKey(item.RightKey))
                                {
                                    hasRight = gl.UserMenus[moduleP].SubMenus[item.RightKey].SubMenus.ContainsKey(item.Key);
                                }
                            }
                            else
                            {
                                hasRight = gl.UserMenus[moduleP].SubMenus[module].SubMenus.ContainsKey(item.Key);
                            }
                        }
                    }
                }
            }

            if (!hasRight)
            {
                hasRight = TerminalAuthService.Auth(item.Key, user_gl.FundAccount, user_gl.InitDate, AuthLevel.Super);
            }

            return hasRight;
        }

        /// <summary>
        /// Returns false for an unrecognised parent or a menuId missing from that menu. With
        /// duplicate keys, the first item is used.
        /// </summary>
        public static bool HasMenuRight(string menuId, string parentMenuId)
        {
            var gl = IoC.Get<IGlobal>() as Global;
            List<ConfigItem> menu = null;
            if (parentMenuId == Constant.PC_SECU_TRADE || parentMenuId == Constant.PC_MARGIN_TRADE)
            {
                menu = gl.MenuConfig["Scene"][parentMenuId].Items;
            }
            else if (parentMenuId == Constant.MENU_TRADE)
            {
                menu = gl.MenuConfig["Scene"].Items;
            }
            else if (parentMenuId == Constant.MENU_INSTRUMENT)
            {
                menu = gl.MenuConfig["Instrument"].Items;
            }

            if (menu == null || !menu.Any(m => m.Key == menuId))
            {
                return false;
            }

            return HasRight(menu.First(m => m.Key == menuId), parentMenuId);
        }

        //是否拥有该节点级别权限(数据库里不配置，自动适配登录节点)
        private static bool CheckSysnodeId(string yes, string no, User user = null)
        {
            var user_gl = (IoC.Get<Bribebex.TradeApi.IGlobal>() as Global).SecuUser;
            bool hasRight = true;
            // An explicit user takes precedence over the logged-in user.
            NodeType nodeType = user == null ? (user_gl).NodeType : user.NodeType;
            if (!string.IsNullOrEmpty(yes))
            {
                foreach (var n in yes.ToUpper().Split(','))
                {
                    if (n == nodeType.ToString())
                        return true;
                }
                hasRight = false;
            }
            if (!string.IsNullOrEmpty(no))
            {
                foreach (var n in no.ToUpper().Split(','))
                {
                    if (n == nodeType.ToString())
                        return false;
                }
            }

            return hasRight;
        }
    }
}
