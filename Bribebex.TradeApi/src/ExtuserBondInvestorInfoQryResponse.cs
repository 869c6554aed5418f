/*
 * Response to the customer information query, holding one bond investor's id, type, full and short
 * names, display text, exchange, agency and custody unit. Every property reads and writes through
 * the base Response's GetValue and SetValue with a lambda naming itself, so this class declares no
 * fields of its own. It shares AgencyNo, AgencyName, ExchangeType, WorkCompany and PositionStr
 * with the agency and trader query responses.
 */
namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询客户信息相应
    /// </summary>
    public class ExtuserBondInvestorInfoQryResponse : Response
    {
        public string BondInvestorId
        {
            get { return GetValue(() => BondInvestorId); }
            set { SetValue(() => BondInvestorId, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        public string BondInvestorName
        {
            get { return GetValue(() => BondInvestorName); }
            set { SetValue(() => BondInvestorName, value); }
        }

        public string BondInvestorShowInfo
        {
            get { return GetValue(() => BondInvestorShowInfo); }
            set { SetValue(() => BondInvestorShowInfo, value); }
        }

        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        public string AgencyName
        {
            get { return GetValue(() => AgencyName); }
            set { SetValue(() => AgencyName, value); }
        }

        public string WorkCompany
        {
            get { return GetValue(() => WorkCompany); }
            set { SetValue(() => WorkCompany, value); }
        }

        /// <summary>
        /// This is the counterpart of ShortName in ExtuserAgencyQryResponse, and the two responses
        /// name their short-name field differently.
        /// </summary>
        public string BondInvestorNameShort
        {
            get { return GetValue(() => BondInvestorNameShort); }
            set { SetValue(() => BondInvestorNameShort, value); }
        }

        public string PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
    }
}
