/*
 * Response to the receiving-agency query, one trader per record: agency code and name, trader id
 * and name, exchange, custody unit, default-trader flag and position string. All eight properties
 * go through the base Response's GetValue and SetValue, so that accessor pair serves a char as
 * well as strings.
 */
using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 查询接受机构相应
    /// </summary>
    public class ExtuserBondTraderQryResponse:Response
    {
        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        public string TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value); }
        }

        public string TraderName
        {
            get { return GetValue(() => TraderName); }
            set { SetValue(() => TraderName, value); }
        }

        public string AgencyName
        {
            get { return GetValue(() => AgencyName); }
            set { SetValue(() => AgencyName, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string WorkCompany
        {
            get { return GetValue(() => WorkCompany); }
            set { SetValue(() => WorkCompany, value); }
        }

        /// <summary>
        /// This is the same flag that ExtuserAgencyQryResponse holds as a plain auto-property, but
        /// here it is read and written through GetValue and SetValue.
        /// </summary>
        public Char DefaultTraderFlag
        {
            get { return GetValue(() => DefaultTraderFlag); }
            set { SetValue(() => DefaultTraderFlag, value); }
        }

        public String PositionStr
        {
            get { return GetValue(() => PositionStr); }
            set { SetValue(() => PositionStr, value); }
        }
    }
}
