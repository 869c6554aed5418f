using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Core
{
    public static class SpecialRightHelper
    {
        /// <summary>
        /// Read once at type initialisation; later changes to the setting are not seen.
        /// </summary>
        private static string mulText = SettingService.Read<string>("DefaultConfig/MulControlText");
        private static List<ConfigItem> items = ConfigHelper.Read("DefaultConfig", "MulControlText", false);

        /// <summary>The value of a switched-on position (see GetRightByIndex).</summary>
        public const string SignalGuid = "1";

        /// <summary>
        /// 0：不启用
        /// 1：启用
        /// </summary>
        public static bool GetRightByIndex(int index, string value = "1")
        {
            // Compares the one character at index, e.g. "0110" with index 1 gives "1", so true. A
            // missing string or an index out of range returns false through the catch.
            try
            {
                if (mulText.Substring(index, 1).Equals(value))
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static string GetRightStrByIndex(int index, string value = "1")
        {
            if (GetRightByIndex(index, value))
            {
                // The text is read only for indexes that are switched on; otherwise empty.
                return ConfigHelper.Read<string>("DefaultConfig/MulControlText", index.ToString(),
                    string.Empty, false);
            }
            return string.Empty;
        }
        
    }
}
