// Stand-in for the key tables that the login reads and no file of the tree holds: each value is an
// opaque token made from its own name, the same each time, as the hidden-string stand-ins give;
// nothing is guessed, so a setting read under one is absent and takes its default.
namespace Bribebex.PBOXFAST.Login
{
    internal static class SettingsKey
    {
        internal const string QuickSet = "SettingsKey.QuickSet";
        internal const string ProductBackgroundImage = "SettingsKey.ProductBackgroundImage";
        internal const string Background = "SettingsKey.Background";
        internal const string TitleFrame = "SettingsKey.TitleFrame";
        internal const string SmallTitle = "SettingsKey.SmallTitle";
        internal const string FontSize = "SettingsKey.FontSize";
        internal const string Foreground = "SettingsKey.Foreground";
        internal const string FontWeight = "SettingsKey.FontWeight";
        internal const string PrivacyAgreementLink = "SettingsKey.PrivacyAgreementLink";
        internal const string PrivacyAgreementName = "SettingsKey.PrivacyAgreementName";
    }

    internal static class Definetokens
    {
        internal const string LOGIN_DESC_DEFAULT_00 = "Definetokens.LOGIN_DESC_DEFAULT_00";
        internal const string LOGIN_DESC_DEFAULT_01 = "Definetokens.LOGIN_DESC_DEFAULT_01";
        internal const string TOKEN_NEED = "Definetokens.TOKEN_NEED";
        internal const string ENABLE_VALUE = "Definetokens.ENABLE_VALUE";
        internal const string SPECIAL_VERIFICATION = "Definetokens.SPECIAL_VERIFICATION";
    }

    internal static class SettingConsts
    {
        /// <summary>
        /// The product header file that the program ships under this name beside it.
        /// </summary>
        internal const string PRODUCT_CONFIG_FILE_NAME = "SettingConsts.PRODUCT_CONFIG_FILE_NAME";
    }

    internal static class Constants
    {
        internal const string UpdateForcedIntervention = "Constants.UpdateForcedIntervention";
    }
}

namespace Bribebex.PBOXFAST.Login
{
    /// <summary>
    /// The Level-2 station page's resource table (Level2StationConfigViewModel): its title and station keys are
    /// tokens as above, so it lists the stations of no setting; its adapter settings are the ones the login reads.
    /// </summary>
    internal static class StringResources
    {
        internal const string INFO_Station = "StringResources.INFO_Station";
    }

    internal static class Resource
    {
        internal const string AdapterPanelConfigName = SystemHelper.AdapterSettingPath;
        internal const string ItemStationName = "Resource.ItemStationName";
        internal const string ItemDefaultStationName = "Resource.ItemDefaultStationName";
        internal const string AttributeStationAddress = "Resource.AttributeStationAddress";
        internal const string AttributeStationPort = "Resource.AttributeStationPort";
    }
}
