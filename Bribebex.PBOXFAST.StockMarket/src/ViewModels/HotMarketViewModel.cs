/*
 * A test-style panel model that keeps a single quote code for its view. OnOpened seeds a fixed
 * code, and SwitchCodeCommand alternates between clearing it and restoring that same code.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using QUABERIX.Component.Quote;
using QUABERIX.Adapter.Quote;
using TORREBEX.WPF.Core;

namespace Bribebex.PBOXFAST.StockMarket.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("HotMarketViewModel", typeof(IPlugin))]
    public class HotMarketViewModel : Plugin
    {
        #region 属性

        /// <summary>
        /// 股票代码
        /// </summary>
        public QuoteCode StockCodeKey
        {
            get { return GetValue(() => StockCodeKey); }
            set
            {
                SetValue(() => StockCodeKey, value);
            }
        }

        #endregion

        #region 方法

        public override void OnOpened()
        {
            StockCodeKey = new QuoteCode() { ProdCode = "601000", MarketCode = "001" };
        }
        #endregion

        #region 命令

        public Bribebex.WPF.Core.DelegateCommand SwitchCodeCommand
        {
            get
            {
                // The getter builds a fresh command on every read. Each run flips StockCodeKey: a
                // set code becomes null, and a null code becomes the same ProdCode/MarketCode pair
                // that OnOpened assigns.
                return new Bribebex.WPF.Core.DelegateCommand(() =>
                {
                    if (StockCodeKey != null)
                    {
                        StockCodeKey = null;
                    }
                    else
                    {
                        StockCodeKey = new QuoteCode() { ProdCode = "601000", MarketCode = "001" };
                    }
                });
            }
        }
        #endregion
    }
}
