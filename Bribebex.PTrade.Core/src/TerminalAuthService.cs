/*
 * Loads menu permissions from a licence file into a static list and answers whether an account may
 * use a menu on a given date. Init must run before any check, and each call rebuilds the list from
 * scratch. Without the file, every check fails.
 */
using Bribebex.License;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bribebex.PTrade.Core
{


    public static class TerminalAuthService
    {
        private const string LICENSE_FILE = @"Config\ptrade_license.dat";
        private static IList<AuthMenu> AuthMenus = new List<AuthMenu>();

        public static void Init()
        {
            AuthMenus.Clear();
            if (File.Exists(LICENSE_FILE))
            {
                var licenseRestriction = License.License.Load(LICENSE_FILE);
                foreach (DictionaryEntry ht in (Hashtable)licenseRestriction.Plugins)
                {
                    AuthMenu authMenu = new AuthMenu();
                    authMenu.MenuId = (int)ht.Key;
                    // Each entry value holds three fields: valid date, level and a comma-separated
                    // account list.
                    var result = ht.Value.ToString().Split('|');
                    authMenu.ValidDate = int.Parse(result[0]);
                    authMenu.AuthLevel = (AuthLevel)System.Enum.Parse(typeof(AuthLevel), result[1]);
                    authMenu.Accounts = result[2];
                    AuthMenus.Add(authMenu);
                }
            }
         }
        /// <summary>
        /// Whether the licence lists the account under any menu still valid on the date; without
        /// the licence file, never.
        /// </summary>
        public static bool HasAccount(string account, int date)
        {
            return AuthMenus.Any(m => Auth(m.MenuId.ToString(), account, date, AuthLevel.Joint));
        }

        public static bool Auth(string menuId, string account, int date,AuthLevel level)
        {
            var authMenu = AuthMenus.FirstOrDefault(m => m.MenuId.ToString() == menuId);
            if (authMenu == null) return false;
            if (!authMenu.Accounts.Split(',').Contains(account)) return false;
            // Dates are compared as integers, and a menu stays valid through its ValidDate.
            if (authMenu.ValidDate < date) return false;
            // Only Super checks demand a Super menu; any other level passes whatever level the
            // menu has.
            if (level == AuthLevel.Super && authMenu.AuthLevel != AuthLevel.Super) return false;
            return true;
        }
    }
}
