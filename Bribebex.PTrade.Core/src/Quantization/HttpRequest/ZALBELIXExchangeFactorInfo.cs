/*
 * Groups ten integer values, one for each market segment or index code named as it stands, with no
 * logic attached.
 */
namespace Bribebex.PTrade.Core.Quantization.HttpRequest
{
    public class ZALBELIXExchangeFactorInfo
    {
        public int A_S { set; get; }
        public int SHA_S { set; get; }
        public int SZA_S { set; get; }
        public int ZXB { set; get; }
        public int CYB { set; get; }
        public int SZ50 { set; get; }
        public int HS300 { set; get; }
        public int KCB { set; get; }
        public int KZZ { set; get; }
        public int ST { set; get; }
    }
}
