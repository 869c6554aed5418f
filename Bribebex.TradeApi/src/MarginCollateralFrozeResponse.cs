using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 转入转出担保品返回结果
    /// </summary>
    public class MarginCollateralFrozeResponse : IResponse
    {
        private int serialNo = default(int);
        /// <summary>
        /// 操作序号, 成功即为1, 否则为0。
        /// </summary>
        public int SerialNo
        {
            // Unlike the bindable models this is a plain field, so changing it raises no change
            // notice for views; 1 means success and 0 means failure.
            get { return this.serialNo; }
            set { this.serialNo = value; }
        }
    }
}
