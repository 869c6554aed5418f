using System;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// Row fields and flags that the auto-import screen's pieces read and set and the row class
    /// does not hold. The flags no file gives a value for are inert tokens (they match no flag or
    /// status that the counter or a file gives).
    /// </summary>
    public partial class BasketImportEntrustInfo
    {
        /// <summary>The flag of a row whose algorithm runs (StartAlgorithmEntrust).</summary>
        public const string DEAL_ING = "{BasketImportEntrustInfo:DEAL_ING}";

        /// <summary>The flag of a row whose expired algorithm was stopped.</summary>
        public const string ALGORITM_TERMINATED = "{BasketImportEntrustInfo:ALGORITM_TERMINATED}";

        /// <summary>The statuses of a row that is imported and not sent yet, or refused on import.</summary>
        public const char IS_IMPORT = '\ufffd';
        public const char IMPORT_ERROR = '\ufffc';

        public string BasketComponentStatus { get; set; }

        public string GroupId { get; set; }

        /// <summary>The trading seat the rows of one send are grouped by.</summary>
        public string DeptSeat { get; set; }

        public string PortfolioCode { get; set; }

        /// <summary>A row with a trade date is checked for expiry.</summary>
        public bool CheckExpire => TradeDate != 0;

        /// <summary>The row's trade date (yyyyMMdd) lies before today.</summary>
        public bool IsExpire => TradeDate < int.Parse(DateTime.Now.ToString("yyyyMMdd"));

        public string CustomData { get; set; }

        public int RecCount { get; set; }

        public string CallModel { get; set; }

        // The covered-to-close transfer (OptionCoverTransfer).
        public string PositionId { get; set; }

        public double PositionAmount { get; set; }

        public char DealType { get; set; }

        public char CanAppFlag { get; set; }

        public decimal CancelEntrustPrice { get; set; }

        // The margin contract application (MarginCompactApply).
        public string TunnelProfLink { get; set; }

        public string ReportSeq { get; set; }

        // The repo order (EntrustExtfinBpr).
        public string CsdcCbsFare { get; set; }

        public string Repo { get; set; }

        public string OptionalReprice { get; set; }

        public string CorrectEntrust { get; set; }

        /// <summary>The report type of the bond inquiry (InquiryBondEntrust).</summary>
        public string ReportType { get; set; }
    }
}
