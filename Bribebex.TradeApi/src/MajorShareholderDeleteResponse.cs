using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 删除主体客户号返回结果
    /// </summary>
    public class MajorShareholderDeleteResponse : BindableBase, IResponse
    {
    }
}
