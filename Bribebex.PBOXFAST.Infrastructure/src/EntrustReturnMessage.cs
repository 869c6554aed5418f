using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    /// <summary>
    /// AssetProp is a char with default '\0' when unset, so subscribers cannot tell a missing
    /// product type from a real one.
    /// </summary>
    public class DealReturnMessage : MessageBase
    {
        /// <summary>
        /// 成交数据
        /// </summary>
        public DealReturn DealReturn { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public char AssetProp { get; set; }
    }

    /// <summary>
    /// The payload is typed as object, so a subscriber must check EntrustReturnType before casting
    /// EntrustReturn to a concrete return type.
    /// </summary>
    public class EntrustReturnMessage : MessageBase
    {
        /// <summary>
        /// 回报类型
        /// </summary>
        public NotificationType EntrustReturnType { get; set; }

        /// <summary>
        /// 回报数据
        /// </summary>
        public object EntrustReturn { get; set; }
    }

    /// <summary>
    /// 用户已存在消息
    /// </summary>
    public class ExistMessage : MessageBase
    {
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 场外委托更新
    /// </summary>
    public class FundEntrustUpdateMessage : MessageBase
    {

    }
    /// <summary>
    /// ErrorInfo stays null unless the publisher assigns it.
    /// </summary>
    public class FutuEntrustErrorMessage : MessageBase
    {
        /// <summary>
        /// 期货下单错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// 期货持仓双击消息
    /// </summary>
    public class FutuPositionDoubleClickMessage : MessageBase
    {
        /// <summary>
        /// 证券代码
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode ContractCode { get; set; }

        /// <summary>
        /// 投机套保标志
        /// </summary>
        public char HedgeFlag { get; set; }
    }

    /// <summary>
    /// 期货委托更新
    /// </summary>
    public class FutuEntrustUpdateMessage : MessageBase
    {
        /// <summary>
        /// 期货委托信息
        /// </summary>
        public FutuQryEntrustResponse EntrustInfo { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public char AssetProp { get; set; }
    }

    /// <summary>
    /// Carries no data; the message type itself is the signal.
    /// </summary>
    public class FutureLoginMessage : MessageBase
    {
    }

    /// <summary>
    /// 需要交易员的情况（如：交易接口路线選擇后，账户登录失败/账户登录成功
    /// </summary>
    public class NeedUserMessage : MessageBase
    {
        /// <summary>
        /// A default-constructed message reports CNBusiness and IsSuccess false until the sender
        /// sets both.
        /// </summary>
        public UserType UserType { get; set; }
        public bool IsSuccess { get; set; }
    }

    /// <summary>
    /// Message is also typed as object; its display depends on NotificationType and Icon, and the
    /// remaining fields are left unset unless the sender fills them.
    /// </summary>
    public class NotifyMessage : MessageBase
    {
        /// <summary>
        /// 通知NotificationType类型
        /// </summary>
        public NotificationType NotificationType { get; set; }

        /// <summary>
        /// 通知图标
        /// </summary>
        public MessageBoxImage Icon { get; set; }

        /// <summary>
        /// 通知内容
        /// </summary>
        public object Message { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public char AssetProp { get; set; }

        /// <summary>
        /// 账号信息
        /// </summary>
        public string AccountCode { get; set; }

        /// <summary>
        /// 输单标记
        /// </summary>
        public string EntrustReference { get; set; }

        /// <summary>
        /// 无加速器的交易员MAC地址取Hash得到的值
        /// </summary>
        public string HashValue { get; set; }
    }

    /// <summary>
    /// CoveredInfo may be null on a default-constructed message.
    /// </summary>
    public class OptionCoveredMessage : MessageBase
    {
        /// <summary>
        /// 期权持保信息
        /// </summary>
        public OptionQryCoveredResponse CoveredInfo { get; set; }
    }
}
