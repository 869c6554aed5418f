namespace Bribebex.PTrade.Stock.Basket
{
   /// <summary>
   /// Plain settings for one basket order; it raises no change notices, so bound views do not
   /// refresh when these values are set after binding.
   /// </summary>
   public class BasketEntrustData
    {
       /// <summary>
       /// 一篮子交易买卖方向
       /// </summary>
       public string EntrustBsType { get; set; }

       /// <summary>
       ///  篮子名
       /// </summary>
       public string BasketName { get; set; }

       /// <summary>
       /// 篮子编号
       /// </summary>
       public string BasketKey { get; set; }

       /// <summary>
       /// 一篮子交易委托价格类型
       /// </summary>
       public string EntrustPriceType { get; set; }

       /// <summary>
       /// 一篮子委托价格类型
       /// </summary>
       public string OverPriceType { get; set; }

       /// <summary>
       /// 一篮子超价值
       /// </summary>
       public double OverPriceValue { get; set; }

       /// <summary>
       /// 一篮子交易委托方式
       /// </summary>
       public string EntrustType { get; set; }

       /// <summary>
       /// 一篮子交易数量
       /// </summary>
       public double EntrustAmount { get; set; }

       /// <summary>
       /// 是否持仓交易
       /// </summary>
       public bool IsPosition { get; set; }


       /// <summary>
       /// 预估一篮子交易买入总金额
       /// </summary>
       public double EstimateBuyBalance { get; set; }


       /// <summary>
       /// 预估一篮子交易卖出总金额
       /// </summary>
       public double EstimateSellBalance { get; set; }

    }
}
