namespace Bribebex.PTrade.Algorithm
{
    /// <summary>
    /// TWAP 算法参数。
    /// </summary>
    public class TWAPAlgorithmParameter : ISliceAlgorithmParameter
    {
        public int BeginTime { get; set; }

        public int EndTime { get; set; }

        public int MaxEntrustAmount { get; set; }

        public int EntrustInterval { get; set; }

        public int WithdrawTime { get; set; }

        public Bribebex.PTrade.Core.Handicap Handicap { get; set; }

        public int PriceOffset { get; set; }

        public int SliceTimeStep { get; set; }
    }
}
