namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock
{
    //市场站位
    public class MarketPoint
    {
        //涨
        public double Rise { get; set; } = 0;
        //跌
        public double Fall { get; set; } = 0;
        //涨跌天数
        public int DetailsCount { get; set; } = 0;
    }
}
