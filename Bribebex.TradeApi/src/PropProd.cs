using Bribebex.Core;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 资管产品适当性信息请求
    /// </summary> 
    public class ExtProdEligInfoGetRequest : Request
    {
        /// <summary>
        /// 构造函数
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExtProdEligInfoGetRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 产品TA编号
        /// </summary> 
        public string ProdtaNo { get; set; }
    }

    /// <summary>
    /// 超级份额转换关系查询
    /// </summary>
    public class ExtProdSuperTransRelaQryRequest : Request
    {
        /// <summary>
        /// 构造函数 
        /// </summary> 
        /// <param name="user">用户账号</param>
        public ExtProdSuperTransRelaQryRequest(IUser user)
            : base(user)
        {
        }

        /// <summary>
        /// 产品TA编号
        /// </summary>
        public string ProdtaNo { get; set; }

        /// <summary>
        /// 产品代码
        /// </summary>
        public string ProdCode { get; set; }

        /// <summary>
        /// 转换后产品TA编号
        /// </summary>
        public string SwitchProdtaNo { get; set; }

        /// <summary>
        /// 转换后产品代码
        /// </summary>
        public string SwitchProdCode { get; set; }

        /// <summary>
        /// 超级转换模式
        /// </summary>
        public char SuperSwitchMode { get; set; }
    }
}
