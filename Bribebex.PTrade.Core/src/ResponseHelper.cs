using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// Field-by-field copies of order-query results, so a copy can be changed without touching the
    /// source. A null response throws NullReferenceException.
    /// </summary>
    public static class ResponseHelper
    {
        public static EntrustQryResponse Clone(this EntrustQryResponse response)
        {
            // AssetProp is not copied. It is always set to '0' for ordinary orders, which
            // normalises the copy whatever the source held.
            return new EntrustQryResponse()
            {
                InitDate = response.InitDate,
                FundAccount = response.FundAccount,
                AssetProp = '0',
                EntrustNo = response.EntrustNo,
                ExchangeType = response.ExchangeType,
                StockAccount = response.StockAccount,
                StockCode = response.StockCode,
                EntrustBS = response.EntrustBS,
                EntrustPrice = response.EntrustPrice,
                EntrustAmount = response.EntrustAmount,
                BusinessAmount = response.BusinessAmount,
                BusinessPrice = response.BusinessPrice,
                ReportNo = response.ReportNo,
                ReportTime = response.ReportTime,
                EntrustType = response.EntrustType,
                EntrustStatus = response.EntrustStatus,
                EntrustTime = response.EntrustTime,
                EntrustDate = response.EntrustDate,
                EntrustProp = response.EntrustProp,
                StockName = response.StockName,
                CancelInfo = response.CancelInfo,
                WithdrawAmount = response.WithdrawAmount,
                PositionStr = response.PositionStr,
                BusinessBalance = response.BusinessBalance,
                CurrDate = response.CurrDate,
                RequestId = response.RequestId,
            };
        }

        /// <summary>
        /// Same field list as the ordinary clone. Keep the two in step when fields are added to
        /// either response type.
        /// </summary>
        public static MarginEntrustQryResponse Clone(this MarginEntrustQryResponse response)
        {
            return new MarginEntrustQryResponse()
            {
                InitDate = response.InitDate,
                FundAccount = response.FundAccount,
                AssetProp = '7',
                EntrustNo = response.EntrustNo,
                ExchangeType = response.ExchangeType,
                StockAccount = response.StockAccount,
                StockCode = response.StockCode,
                EntrustBS = response.EntrustBS,
                EntrustPrice = response.EntrustPrice,
                EntrustAmount = response.EntrustAmount,
                BusinessAmount = response.BusinessAmount,
                BusinessPrice = response.BusinessPrice,
                ReportNo = response.ReportNo,
                ReportTime = response.ReportTime,
                EntrustType = response.EntrustType,
                EntrustStatus = response.EntrustStatus,
                EntrustTime = response.EntrustTime,
                EntrustDate = response.EntrustDate,
                EntrustProp = response.EntrustProp,
                StockName = response.StockName,
                CancelInfo = response.CancelInfo,
                WithdrawAmount = response.WithdrawAmount,
                PositionStr = response.PositionStr,
                BusinessBalance = response.BusinessBalance,
                CurrDate = response.CurrDate,
                RequestId = response.RequestId,
            };
        }
    }
}
