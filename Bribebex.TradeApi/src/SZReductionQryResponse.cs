using System;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 深沪市场测试股份业务查询
    /// 深沪市场测试股份业务查询. 输出:SZReductionQryResponse结构数组,结构定义如下:<table border="1" cellspacing="1" bordercolor="#000000"><tr><td width="108"><p align="center">
    /// 域名<br>
    /// </p></td><td width="18"><p align="center">
    /// 数据类型<br>
    /// </p></td><td width="108"><p align="center">
    /// 中文描述<br>
    /// </p></td><td width="78"><p align="center">
    /// 可能值域说明<br>
    /// </p></td><td width="54"><p align="center">
    /// 备注<br>
    /// </p></td></tr><tr><td width="108">InitDate<br>
    /// </td><td width="18">Int<br>
    /// </td><td width="87">初始化日期<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 8 字节<br>
    /// </p></td></tr><tr><td width="108">CompanyNo<br>
    /// </td><td width="18">Int<br>
    /// </td><td width="87">委托公司<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">ExchangeType<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">交易市场<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><br>
    /// </td></tr><tr><td width="108">StockAccount<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">股东代码<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><br>
    /// </td></tr><tr><td width="108">SeatNo<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">席位号<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><br>
    /// </td></tr><tr><td width="108">StockCode<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">股票代码<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 32 字节<br>
    /// </p></td></tr><tr><td width="108">StockTotalAmount<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">账户交易余额<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 8 字节<br>
    /// </p></td></tr><tr><td width="108">FrozenAmount<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">账户冻结数量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount1<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">交易可卖数量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount2<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">交易买入数量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount3<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">交易额度随货款卖量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount4<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">交易额度随货款买量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount5<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87"><br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount6<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">交易申购电脑卖量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount1Ex<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">退市可卖数量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount2Ex<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">退市买入数量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount3Ex<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">执行式随货款卖量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount4Ex<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">执行式随货款买量<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">StockAmount3T<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87"><br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">BeginEnableQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">期初额度<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 8 字节<br>
    /// </p></td></tr><tr><td width="108">BlockEnableQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">大宗业务可用额度<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 8 字节<br>
    /// </p></td></tr><tr><td width="108">BlockEnableQuota1<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">期初大宗业务可用额度<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 8 字节<br>
    /// </p></td></tr><tr><td width="108">PreUsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">业务额度使用<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">PreblockUsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">大宗业务额度使用<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">PrereduceUsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">减持业务额度使用<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">UsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">业务额度使用 真划<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">BlockUsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">大宗业务额度使用_真划<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">ReduceUsedQuota<br>
    /// </td><td width="18">Double<br>
    /// </td><td width="87">减持业务额度使用_真划<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">Remark<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">备注<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">PositionStr<br>
    /// </td><td width="18">String<br>
    /// </td><td width="87">股票头寸<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// 512字节<br>
    /// </p></td></tr><tr><td width="108">RealQuota<br>
    /// </td><td width="18">Int<br>
    /// </td><td width="87">可用额度<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr><tr><td width="108">BlockRealQuota<br>
    /// </td><td width="18">Int<br>
    /// </td><td width="87">大宗业务可用额度<br>
    /// </td><td width="78">非空<br>
    /// </td><td width="54"><p align="right">
    /// <br>
    /// </p></td></tr></table>
    /// </summary>
    public class SZReductionQryResponse : IResponse
    {
        /// <summary>
        /// 初始化日期
        /// </summary>
        public int InitDate { get; set; }

        /// <summary>
        /// 委托公司
        /// </summary>
        public int CompanyNo { get; set; }

        /// <summary>
        /// 交易市场
        /// </summary>
        public String ExchangeType { get; set; }

        /// <summary>
        /// 股东代码
        /// </summary>
        public String StockAccount { get; set; }

        /// <summary>
        /// 席位号
        /// </summary>
        public String SeatNo { get; set; }

        /// <summary>
        /// 股票代码
        /// </summary>
        public String StockCode { get; set; }

        /// <summary>
        /// 账户交易余额
        /// </summary>
        public Double StockTotalAmount { get; set; }

        /// <summary>
        /// 账户冻结数量
        /// </summary>
        public Double FrozenAmount { get; set; }

        /// <summary>
        /// 交易可卖数量
        /// </summary>
        public Double StockAmount1 { get; set; }

        /// <summary>
        /// 交易买入数量
        /// </summary>
        public Double StockAmount2 { get; set; }

        /// <summary>
        /// 交易额度随货款卖量
        /// </summary>
        public Double StockAmount3 { get; set; }

        /// <summary>
        /// 交易额度随货款买量
        /// </summary>
        public Double StockAmount4 { get; set; }

        /// <summary>
        /// The schema table gives this field a type and a non-empty rule but no description, so
        /// nothing here fixes its meaning. It is a Double like the other StockAmount fields; a
        /// freshly created instance holds 0.0 until a value is assigned. A 0.0 read back cannot
        /// tell an unset field from a zero quantity.
        /// </summary>
        public Double StockAmount5 { get; set; }

        /// <summary>
        /// 交易申购电脑卖量
        /// </summary>
        public Double StockAmount6 { get; set; }

        /// <summary>
        /// 退市可卖数量
        /// </summary>
        public Double StockAmount1Ex { get; set; }

        /// <summary>
        /// 退市买入数量
        /// </summary>
        public Double StockAmount2Ex { get; set; }

        /// <summary>
        /// 执行式随货款卖量
        /// </summary>
        public Double StockAmount3Ex { get; set; }

        /// <summary>
        /// 执行式随货款买量
        /// </summary>
        public Double StockAmount4Ex { get; set; }

        public Double StockAmount3T { get; set; }

        /// <summary>
        /// 期初额度
        /// </summary>
        public Double BeginEnableQuota { get; set; }

        /// <summary>
        /// 大宗业务可用额度
        /// </summary>
        public Double BlockEnableQuota { get; set; }

        /// <summary>
        /// 期初大宗业务可用额度
        /// </summary>
        public Double BlockEnableQuota1 { get; set; }

        /// <summary>
        /// 业务额度使用
        /// </summary>
        public Double PreUsedQuota { get; set; }

        /// <summary>
        /// 大宗业务额度使用
        /// </summary>
        public Double PreblockUsedQuota { get; set; }

        /// <summary>
        /// 减持业务额度使用
        /// </summary>
        public Double PrereduceUsedQuota { get; set; }

        /// <summary>
        /// 业务额度使用 真划
        /// </summary>
        public Double UsedQuota { get; set; }

        /// <summary>
        /// 大宗业务额度使用_真划
        /// </summary>
        public Double BlockUsedQuota { get; set; }

        /// <summary>
        /// 减持业务额度使用_真划
        /// </summary>
        public Double ReduceUsedQuota { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public String Remark { get; set; }

        /// <summary>
        /// 股票头寸
        /// </summary>
        public String PositionStr { get; set; }

        /// <summary>
        /// 可用额度
        /// </summary>
        public int RealQuota { get; set; }

        /// <summary>
        /// 大宗业务可用额度
        /// </summary>
        public int BlockRealQuota { get; set; }
    }
}
