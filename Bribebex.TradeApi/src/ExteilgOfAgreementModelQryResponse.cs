using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 编号交易协议模板列表查询回应
    /// </summary>
    public class ExteilgOfAgreementModelQryResponse : Bribebex.WPF.Core.BindableBase, IResponse
    {
        /// <summary>
        /// 系统协议模板编号
        /// </summary>
        public string AgreeModelNo { get; set; }

        /// <summary>
        /// 标题
        /// </summary>
        public string BullTitle { get; set; }

        /// <summary>
        /// 账户类型
        /// </summary>
        public string AcctExchType { get; set; }

        /// <summary>
        /// 模板状态
        /// </summary>
        public char ActiveFlag { get; set; }

        /// <summary>
        /// 版本号
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// 更新日期
        /// </summary>
        public int UpdateDate { get; set; }

        /// <summary>
        /// 文件存储路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 模板分类
        /// </summary>
        public string AsName { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string OfAgreeType { get; set; }

        /// <summary>
        /// 文件校验码
        /// </summary>
        public string FileMd5 { get; set; }

        /// <summary>
        /// 协议签署控制标志
        /// </summary>
        public char ControlFlag { get; set; }

        /// <summary>
        /// 所属的证券代码
        /// </summary>
        public string StockCode { get; set; }

        /// <summary>
        /// 模板链接地址
        /// </summary>
        public string HomePage { get; set; }

        /// <summary>
        /// 业务属性
        /// </summary>
        public string StrConfigStr { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        public int OrderNo { get; set; }

        /// <summary>
        /// 链接
        /// </summary>
        public string HomePageUrl { get; set; }
        public double AgreeMarginScale { get; set; }
        public int AssetNo { get; set; }
        public int BusinessFlag { get; set; }
        public string ContractDocNo { get; set; }
        public char EntrustType { get; set; }
        public int ExterdTimes { get; set; }
        public double GetMarginScale { get; set; }
        public int InitDate { get; set; }
        public double InterestRate { get; set; }
        public int MecId { get; set; }
        public int OverdueDate { get; set; }
        public int SerialNo { get; set; }
        public int StockId { get; set; }
        public double TotalAuditNum { get; set; }
        public double TotalAuditValue { get; set; }
        public double TotalNum { get; set; }
    }
}
