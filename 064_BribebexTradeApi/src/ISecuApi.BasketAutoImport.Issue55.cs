using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public partial interface ISecuApi
    {
        /// <summary>
        /// 融资融券外部回购撤单（019 自动导入篮子）
        /// </summary>
        Task<Reply<ExtfinWithdrawResponse>> ExtfinWithdraw(ExtfinWithdrawRequest request);

        /// <summary>
        /// 交易所债券撤单（019 自动导入篮子）
        /// </summary>
        Task<Reply<SecuBprWithdrawResponse>> SecuBprWithdraw(SecuBprWithdrawRequest request);
    }
}
