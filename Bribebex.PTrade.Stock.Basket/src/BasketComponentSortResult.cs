/*
 * Holds the outcome of sorting a basket's components. Normal components sit in a dictionary keyed
 * by component code, and halted, sell-side and buy-side components are kept as separate key lists.
 */
using System.Collections.Generic;


namespace Bribebex.PTrade.Stock.Basket
{
  /// <summary>
  /// Plain data holder with no logic, and each collection stays null until a caller assigns it.
  /// </summary>
  public  class BasketComponentSortResult
    {
      /// <summary>
        /// 产品一篮子正常成分股排序集合
        /// </summary>
        public Dictionary<ComponentCodeKey, BasketComponentInfo> ComponentSortDictionary {get;set;}
        /// <summary>
        /// 产品一篮子停牌成分股代码
        /// </summary>
        public List<ComponentCodeKey> HaltcomponentKeys {get;set;}

        /// <summary>
        /// 产品一篮子卖出成分股代码
        /// </summary>
        public List<ComponentCodeKey> RisecomponentKeys {get;set;}

        /// <summary>
        /// 产品一篮子买入成分股代码
        /// </summary>
        public List<ComponentCodeKey> DowncomponentKeys { get; set; }
    }
}
