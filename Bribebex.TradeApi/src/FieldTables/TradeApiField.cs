using TORREBEX.Communication;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// Reply fields that the OTC API reads by number; each number names a field of the hidden
    /// field-name table (FieldNameTable.FieldNames), which nothing here decodes.
    /// </summary>
    public enum TradeApiField
    {
        ACCOUNT_CODE,
        ALLOT_NO,
        ASSET_BALANCE,
        ASSET_NO,
        BANK_RISK_LEVEL,
        BRANCH_NO,
        BUSINESS_AMOUNT,
        BUSINESS_BALANCE,
        BUSINESS_FLAG,
        BUSINESS_NAME,
        BUSINESS_PRICE,
        CLIENT_GUID,
        CLIENT_ID,
        CLIENT_INFO,
        CLIENT_IP,
        CLIENT_MAC,
        CONVERT_STATUS,
        CORP_RISK_LEVEL,
        ENABLE_FLAG,
        ENTRUST_AMOUNT,
        ENTRUST_BALANCE,
        ENTRUST_DATE,
        FARE1,
        FARE_SX,
        FORCE_RISK_MATCHFLAG,
        FUND_ACCOUNT,
        INIT_DATE,
        NOMINAL_HOLD_FLAG,
        OP_ENTRUST_WAY,
        OP_STATION,
        PASSWORD,
        POSITION_STR,
        PRODRISK_FLAG,
        PRODRISK_LEVEL,
        PRODTA_NO,
        PROD_CODE,
        PROD_ENTRUSTSRC_TYPE,
        PROD_NAME,
        PROF_BEGIN_DATE,
        PROF_END_DATE,
        PROF_FLAG,
        RELATION_NO,
        RISK_MATCH_STR,
        SECUM_ACCOUNT,
        SPSURVEY_FLAG,
        SUPER_SWITCH_MODE,
        SWITCH_BALANCE,
        SWITCH_NAV,
        SWITCH_PRODTA_NO,
        SWITCH_PROD_CODE,
        TARISK_LEVEL,
        TA_FARE,
        TRANS_ACCOUNT,
        USER_TOKEN,
    }

    /// <summary>
    /// Packs and reads fields given by their number in the hidden field-name table.
    /// </summary>
    public static class T2FieldNumbers
    {
        public static void AddField(this IT2Packer packer, int field, T2PackerFieldType type = T2PackerFieldType.String, uint maxLength = 255, uint decLen = 4) => packer.AddField(FieldNameTable.FieldNames.Get(field), type, maxLength, decLen);

        public static string GetStr(this IT2UnPacker unpacker, long field, string defaultValue = "") => unpacker.GetStr(FieldNameTable.FieldNames.Get(field), defaultValue);

        public static int GetInt(this IT2UnPacker unpacker, long field, int defaultValue = 0) => unpacker.GetInt(FieldNameTable.FieldNames.Get(field), defaultValue);

        public static double GetDouble(this IT2UnPacker unpacker, long field, double defaultValue = 0) => unpacker.GetDouble(FieldNameTable.FieldNames.Get(field), defaultValue);

        public static char GetChar(this IT2UnPacker unpacker, long field, char defaultValue = '\0') => unpacker.GetChar(FieldNameTable.FieldNames.Get(field), defaultValue);
    }

    /// <summary>
    /// The T2 field of a request property, spelled from the property's name.
    /// </summary>
    public static class T2FieldCodes
    {
        public static string GetT2FieldCode(this System.Type requestType, string propertyName)
        {
            if (requestType.GetProperty(propertyName) == null) throw new System.ArgumentException(propertyName + " is no property of " + requestType.Name);
            return propertyName.TranslateCode();
        }

        /// <summary>A property name's T2 field name (OpEntrustWay: op_entrust_way); a field name stays as it is.</summary>
        public static string TranslateCode(this string propertyName) => System.Text.RegularExpressions.Regex.Replace(propertyName, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();

        /// <summary>The packer's field type of a property's type; null for a type that no field carries.</summary>
        public static T2PackerFieldType? FieldType(System.Type type)
        {
            if (type == typeof(string)) return T2PackerFieldType.String;
            if (type == typeof(char)) return T2PackerFieldType.Char;
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal)) return T2PackerFieldType.Double;
            if (type.IsEnum || type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(bool)) return T2PackerFieldType.Int;
            return null;
        }
    }
}
