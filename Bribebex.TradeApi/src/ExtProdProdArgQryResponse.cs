/*
 * Holds one row of a special-product reference-data query result as a Response subclass. Each
 * value is kept in its own private field behind a plain get/set property. Nothing here parses,
 * validates or converts anything: the code that fills the object assigns each property, and
 * readers get the same values back.
 */
using System;
using TORREBEX.Communication;
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 特殊产品资料查询返回
    /// </summary>
    public class ExtProdProdArgQryResponse : Response
    {
        /// <summary>
        /// These backing fields keep their language defaults (null for the strings, '\0' for the
        /// chars, 0 for InitDate) until the matching setter runs, so an unset value looks the same
        /// as one explicitly set to the default.
        /// </summary>
        private string _prodtaNo;
        private char _prodType;
        private string _taName;
        private string _taShortname;
        private char _taStatus;
        private string _agencyNo;
        private string _taCtrlstr;
        private int _initDate;
        private string _positionStr;

        /// <summary>
        /// 产品编号
        /// </summary>
        /// 
        public string ProdtaNo
        {
            get { return _prodtaNo; }
            set { _prodtaNo = value;}
        }

        /// <summary>
        /// 产品类型
        /// </summary>
        /// 
        public char ProdType
        {
            get { return _prodType; }
            set { _prodType = value;}
        }

        /// <summary>
        /// produt的系统名称(Char[32])
        /// </summary>
        /// 
        public string TaName
        {
            get { return _taName; }
            set { _taName = value;}
        }

        /// <summary>
        /// 中文简称(Char[16])
        /// </summary>
        /// 
        public string TaShortname
        {
            get { return _taShortname; }
            set { _taShortname = value;}
        }

        /// <summary>
        /// 产品状态
        /// </summary>
        /// 
        public char TaStatus
        {
            get { return _taStatus; }
            set { _taStatus = value;}
        }

        /// <summary>
        /// 产品管理公司
        /// </summary>
        /// 
        public string AgencyNo
        {
            get { return _agencyNo; }
            set { _agencyNo = value;}
        }

        /// <summary>
        /// 资管产品控制字符串(Char[32])
        /// </summary>
        /// 
        public string TaCtrlstr
        {
            get { return _taCtrlstr; }
            // The setter stores the value as given; nothing here checks the Char[32] length from
            // the summary, so a longer string is kept whole.
            set { _taCtrlstr = value;}
        }

        /// <summary>
        /// 初始化日期
        /// </summary>
        /// 
        public int InitDate
        {
            get { return _initDate; }
            set { _initDate = value;}
        }

        /// <summary>
        /// 持仓串(Char[500])
        /// </summary>
        /// 
        public string PositionStr
        {
            get { return _positionStr; }
            set { _positionStr = value;}
        }
    }
}
