/*
 * Response to the agency list query, carrying one agency's code, full and short names, exchange
 * and custody unit, plus default-trader details. Most properties read and write through the base
 * Response's GetValue and SetValue, each passing a lambda that names the property itself.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    ///  查询机构列表（顾客端用来查证券公司用的）响应
    /// </summary>
    public class ExtuserAgencyQryResponse : Response
    {
        /// <summary>
        ///  机构代码
        ///</summary> 
        public string AgencyNo
        {
            // The getter and setter pass lambdas that name this same property, so keep the two
            // matched when copying this pattern to a new field.
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }
        /// <summary>
        ///  机构名称 
        ///</summary>
        public string AgencyName
        {
            get { return GetValue(() => AgencyName); }
            set { SetValue(() => AgencyName, value); }
        }
        /// <summary>
        ///  机构简称
        ///</summary>
        public string ShortName
        {
            get { return GetValue(() => ShortName); }
            set { SetValue(() => ShortName, value); }
        }
        /// <summary>
        ///  交易所：SZ,SH,GH
        ///</summary>
        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }
        /// <summary>
        ///  托管单元
        ///</summary>
        public string WorkCompany
        {
            get { return GetValue(() => WorkCompany); }
            set { SetValue(() => WorkCompany, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
        /// <summary>
        /// These last three are plain auto-properties that bypass GetValue and SetValue, unlike the
        /// same-named members of ExtuserBondTraderQryResponse.
        /// </summary>
        public char DefaultTraderFlag { get; set; }
        public string TraderId { get; set; }
        public string TraderName { get; set; }
    }
}
