/*
 * Exception that carries only a message, passed unchanged to the base constructor.
 */
using System;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    public class BasketSimpleException:Exception
    {
        public BasketSimpleException(string errorinfo) : base(errorinfo)
        {

        }
    }
}
