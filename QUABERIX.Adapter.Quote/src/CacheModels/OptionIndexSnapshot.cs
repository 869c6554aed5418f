namespace QUABERIX.Adapter.Quote.CacheModels
{
    /// <summary>
    /// 期权指标快照：隐含波动率、希腊字母、理论价、时间价值、溢价率与内在价值。
    /// </summary>
    public class OptionIndexSnapshot
    {
        public string MarketCode { get; set; }
        public string ProdCode { get; set; }
        public string CallPut { get; set; }
        public string Underlying { get; set; }
        public double AskIV { get; set; }
        public double BidIV { get; set; }
        public double LastIV { get; set; }
        public double New_MidIV { get; set; }
        public double MidIV { get; set; }
        public double TheoreticalIV { get; set; }
        public double Theta { get; set; }
        public double Gamma { get; set; }
        public double Vega { get; set; }
        public double Rho { get; set; }
        public double Delta { get; set; }
        public double TheoreticPrice { get; set; }
        public double TimePrice { get; set; }
        public double Premium { get; set; }
        public double InnerPrice { get; set; }
    }
}
