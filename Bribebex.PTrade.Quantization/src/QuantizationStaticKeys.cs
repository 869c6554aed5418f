using System;
using System.ComponentModel;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Quantization
{
    /// <summary>
    /// Setting keys and paths of the quant client, each in its Description.
    /// </summary>
    public static class HsLanguage
    {
        public enum Back_Test
        {
            [Description(Constant.SYSTEM_QUANTIZATION_IS_USE_QUERYSERVICE)]
            IS_QUERY_SERVER,
            [Description(@"Users\Quantization\")]
            USER_CONFIG_PATH,
            [Description(".xml")]
            SAVE_JSON_FILE_PATH
        }
    }

    /// <summary>
    /// The names under which the screens read the quant session, its paths and its config keys.
    /// </summary>
    public static partial class QuantizationStatic
    {
        public const string NumericFormatTwo = "0.00";

        /// <summary>Prefix of the system-config item listing the trade business types of an account type (as QuantizationTradeInfoViewModel reads it).</summary>
        public const string CONFIG_BUSINESS_TYPE = "ciTradeBusinessType";

        /// <summary>Config keys of the timed upload of research results, as QuantizationHttpPolling reads them.</summary>
        public const string WORKSTRATEGYUPLOAD = "基本设置";
        public const string ISWORK = "自动上传总开关";
        public const string FILEPATH = "研究成果文件路径";
        public const string ISINTERVAL = "上传时间频率类型";
        public const string INTERVALTIME = "上传间隔时长(分钟)";
        public const string FIXEDTIME1 = "指定上传时间";
        public const string FIXEDTIME2 = "收盘后自动上传时间";
        public const string ISFIXEDTIMEENABLED = "AutoUpload";
        public const string UPLOADDATE1 = "PingLogDateTime";
        public const string UPLOADDATE2 = "PingLogDateTime";
        public const string DATETIME_FORMAT = "yyyy-MM-dd HH:mm";

        /// <summary>Contract of the custom-factor screen that parameter management opens.</summary>
        public const string ParameterManagementUpdateString = "ZALBELIXCustomFactorViewModel";

        public static string DefaultSavePath => QuantizationTradeLogPath;
        public static string QuantLogPath => QuantizationTradeLogPath;
        public static string LogPath => QuantizationTradeLogPath;

        public static string UserId => UserName;
        public static string Userid => UserName;
        public static string QuantizationUser => UserName;
        public static string QuantizationUserNameGlobal => UserName;

        public static string GetAppFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/');
        }

        // The quant server's department, template, product and theme ids, which no file gives: opaque tokens made
        // from their names (the quant server's stand-in keeps and answers what it is sent under them).
        public const string DeptID = "{QuantizationStatic:DeptID}";
        public const string RegUtcNo = "{QuantizationStatic:RegUtcNo}";
        public const string RegTmplateId = "{QuantizationStatic:RegTmplateId}";
        public const string POOL_SET_NO_OTHER = "{QuantizationStatic:POOL_SET_NO_OTHER}";
        public const string BLACK_HSUS = "{QuantizationStatic:BLACK_HSUS}";
        public const string ZALBELIX_TOKEN = "{QuantizationStatic:ZALBELIX_TOKEN}";
        public const string ZALBELIX_THEME_STORE = "{QuantizationStatic:ZALBELIX_THEME_STORE}";
        public const string ZALBELIX_THEME_COMMON_STRATEGY = "{QuantizationStatic:ZALBELIX_THEME_COMMON_STRATEGY}";
        public const string ZALBELIX_THEME_USER_STRATEGY = "{QuantizationStatic:ZALBELIX_THEME_USER_STRATEGY}";
        // The key the upload check decrypts its file with (a token: no upload file ever decrypts).
        public const string UPLOAD_PASS = "{QuantizationStatic:UPLOAD_PASS}";
        public const string SmartTestId = "{QuantizationStatic:SmartTestId}";
        public const string StrategyMallTemplateId = "{QuantizationStatic:StrategyMallTemplateId}";
        public const string StrategyMallPublicId = "{QuantizationStatic:StrategyMallPublicId}";
        public const string StrategyTestTemplateId = "{QuantizationStatic:StrategyTestTemplateId}";
        public const string CurrentProductId = "{QuantizationStatic:CurrentProductId}";
    }

    /// <summary>
    /// Reads the Description of an enum member.
    /// </summary>
    public static class Enums
    {
        public static string GetDescription(Enum value) => EnumHelper.GetDescription(value);
    }
}
