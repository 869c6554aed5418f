namespace Bribebex.TradeApi
{
    /// <summary>
    /// 封闭式基金认购应答
    /// </summary>
    public class InsideFundSubcribeResponse : Response
    {
        public string EntrustNo
        {
            get { return GetValue(() => EntrustNo); }
            set { SetValue(() => EntrustNo, value); }
        }
    }
}
