namespace Bribebex.PTrade.OTCFund.Resources
{
    /// <summary>
    /// Texts of the operator station binding screen ({0} the operator's nick name, or the counter's error text).
    /// </summary>
    internal static class Resources
    {
        public const string Dialog_Title_Error = "错误";
        public const string Dialog_Title_Info = "提示";
        public const string OperatorStationConfig_Message_NickName = "昵称不能为空";
        public const string OperatorStationConfig_Message_Station = "IP地址与MAC地址至少填写一项";
        public const string OperatorStationConfig_Ip_VerifyMac_Exception = "{0}的IP地址格式不正确";
        public const string OperatorStationConfig_Mac_VerifyMac_Exception = "{0}的MAC地址格式不正确";
        public const string ExceptionMessage_CallReturn = "调用失败：{0}";
    }
}
