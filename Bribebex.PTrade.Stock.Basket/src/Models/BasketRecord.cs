/*
 * Holds one basket file's timing: four stage timestamps stored as integers, and the millisecond
 * spans between them that BasketRecordService fills in before exporting to CSV.
 */
namespace Bribebex.PTrade.Stock.Basket.Models
{
    public class BasketRecord
    {
        public string FileId { get; set; }

        public int CreateTime { get; set; }

        public int DiscoveryTime { get; set; }

        public double DiscoverySpan { get; set; }

        public int ReadTime { get; set; }

        public double ReadSpan { get; set; }

        public int EntrustTime { get; set; }

        public double EntrustSpan { get; set; }

        public double TotalSpan { get; set; }
    }
}
