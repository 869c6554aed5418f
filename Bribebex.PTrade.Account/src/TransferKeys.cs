using Bribebex.PBOXFAST.Infrastructure;

// The transfer screens' money-type codes, menu-settings keys and function code. The RMB code is the
// dictionary's "0" (001 Constant.DICT_MONEY_TYPE_0); no file gives the others. Keys into the
// program's own settings take their own names (the shipped menu.registry holds the modules under
// them); codes sent to or compared with the counter are opaque tokens made from their names.
namespace Bribebex.PTrade.Account
{
    /// <summary>Money-type codes of the bank transfer screen.</summary>
    public static class MoneyTypeEnum
    {
        public const string RMB = Constant.DICT_MONEY_TYPE_0;
        public const string HKB = "{MoneyTypeEnum:HKB}";
        public const string USD = "{MoneyTypeEnum:USD}";
    }

    /// <summary>The menu-settings module whose item (FundAccount="Deposit_Transfer") gives the bank transfer right.</summary>
    public static class BankTransferNamesName
    {
        public const string CommonXML_MoneyType = "CommonXML_MoneyType";
    }

    /// <summary>The menu-settings module and attribute whose item gives the securities transfer right.</summary>
    public static class ConfigConstants
    {
        public const string SECUTRANSFER_MENUCONFIG = "SECUTRANSFER_MENUCONFIG";
        public const string FUNCCODE_ATTRIBUTE = "FUNCCODE_ATTRIBUTE";
    }

    /// <summary>The securities transfer's function code, as the menu item names it.</summary>
    public static class FunCodes
    {
        public const string SECUTRANSFER_FUNCCODE = "SECUTRANSFER_FUNCCODE";
    }

    /// <summary>The order property of the securities transfer's code lookup (sent to the counter: a token).</summary>
    public static class EntrustPropConstants
    {
        public const string PURCHASEORSALECONFIRM = "{EntrustPropConstants:PURCHASEORSALECONFIRM}";
    }
}
