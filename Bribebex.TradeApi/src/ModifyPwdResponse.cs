/*
 * Holds broker, user, old-password and new-password values as plain auto-properties, without the
 * GetValue/SetValue storage used by NewStockQryResponse.
 */
namespace Bribebex.TradeApi
{
    public class ModifyPwdResponse : IResponse
    {
        public int InitDate { get; set; } //初始日期

        public string BrokerId { get; set; } //宀椾欢鍟嗕唬鐮?

        public string UserId { get; set; } //缁忕那鍟嗙敤鎴蜂唬鐮?

        public string OldPassword { get; set; } //鏃у瘑鐮?

        public string NewPassword { get; set; } //鏂板瘑鐮?
    }
}
