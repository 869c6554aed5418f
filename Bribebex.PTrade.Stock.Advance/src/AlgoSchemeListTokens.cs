// Values of the algo scheme list (AlgoQuerySchemeViewModel) that no file gives (named in the README):
// its texts are stand-ins of the hidden kind (an opaque token made from each entry's own name), its
// group ids those of the algo trees, its settings own names.
namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Stand-in for the missing text resources of the algo scheme list: each entry gives an opaque
    /// token made from its own name, the same one each time.
    /// </summary>
    internal static class Strings
    {
        internal static string CM_PROMPT => "[Strings:CM_PROMPT]";
        internal static string CM_SUPPORT => "[Strings:CM_SUPPORT]";
        internal static string EX_Sh => "[Strings:EX_Sh]";
        internal static string EX_Sz => "[Strings:EX_Sz]";
        internal static string MSG_CANNOT_FIND_THE_LOCATION_OF_PLUGINS_DLL => "[Strings:MSG_CANNOT_FIND_THE_LOCATION_OF_PLUGINS_DLL]";
        internal static string MSG_CANNOT_FORCED_WITHDRAW_SCHEME => "[Strings:MSG_CANNOT_FORCED_WITHDRAW_SCHEME]";
        internal static string MSG_CANNOT_RECOVER_SCHEME => "[Strings:MSG_CANNOT_RECOVER_SCHEME]";
        internal static string MSG_CONFIRMATION => "[Strings:MSG_CONFIRMATION]";
        internal static string MSG_CONFIRM_FORCED_WITHDRAW => "[Strings:MSG_CONFIRM_FORCED_WITHDRAW]";
        internal static string MSG_CONFIRM_PAUSE => "[Strings:MSG_CONFIRM_PAUSE]";
        internal static string MSG_CONFIRM_RECOVER => "[Strings:MSG_CONFIRM_RECOVER]";
        internal static string MSG_ERROR_TEXT_LINE => "[Strings:MSG_ERROR_TEXT_LINE]";
        internal static string MSG_NO_OPERATION_ORDER => "[Strings:MSG_NO_OPERATION_ORDER]";
        internal static string MSG_NO_SELECT_ORDER => "[Strings:MSG_NO_SELECT_ORDER]";
        internal static string MSG_STOP_STRATEGY_ERROR => "[Strings:MSG_STOP_STRATEGY_ERROR]";
        internal static string MSG_SYNCHRONIZED_SUCCESS => "[Strings:MSG_SYNCHRONIZED_SUCCESS]";
        internal static string MSG_TERMINATED_SCHEME => "[Strings:MSG_TERMINATED_SCHEME]";
    }

    /// <summary>
    /// The group ids of the algo trees, as AlgoSchemeViewModel tells them apart: the T0 algo 201,
    /// the ordinary (T2) algo 202, the Northeast algo 175.
    /// </summary>
    internal enum TreeNodeType
    {
        Northeast = 175,
        AlgorithmicT0 = 201,
        AlgorithmicT2 = 202
    }

    /// <summary>
    /// The system setting of the day-trade algo's settings window and the attributes of its daily
    /// opening hours (own names; the setting ships off, so the window stays shut and no hours are read).
    /// </summary>
    internal static class AlgoHelper
    {
        internal const string DayBusinessAlgorithmSet = "DayBusinessAlgorithmSet";
        internal const string StartTime = "StartTime";
        internal const string EndTime = "EndTime";
    }

    /// <summary>The form of the times in the system settings.</summary>
    internal static class SystemSettingHelper
    {
        internal const string timeFormat = "HH:mm:ss";
    }
}
