/*
 * Wraps two child plugins resolved from the IoC container and relays each parameter update to
 * both, turning the first parameter into a flag for each child.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("ZALBELIXBlackBlockViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXBlackBlockViewModel :Plugin
    {
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXBlackBlockViewModel()
        {
            this.ZALBELIXBlackIndexMarketPlugin = IoC.Get<IPlugin>("ZALBELIXBlackIndexMarketView");
            this.ZALBELIXBlackStockPoolPlugin = IoC.Get<IPlugin>("ZALBELIXBlackStockPoolViewModel");
        }

        public IPlugin ZALBELIXBlackIndexMarketPlugin
        {
            get { return GetValue(() => ZALBELIXBlackIndexMarketPlugin); }
            set { SetValue(() => ZALBELIXBlackIndexMarketPlugin, value); }
        }

        public IPlugin ZALBELIXBlackStockPoolPlugin
        {
            get { return GetValue(() => ZALBELIXBlackStockPoolPlugin); }
            set { SetValue(() => ZALBELIXBlackStockPoolPlugin, value); }
        }
        
        
        public override void OnOpened()
        {
           
        }

        public override void UpdateParam(object param)
        {
           
            // Precondition: param must be a string[] with at least two entries, because any other
            // input makes the indexing below throw.
            string[] paramArr = param as string[];


            // For example, "1" or "sflag1" writes "sflag1" and sends false to the stock pool,
            // while "2" writes "sflag2" and sends true.
            if (paramArr[0] == "sflag1" || paramArr[0] == "1")
            {
                paramArr[1] = "sflag1";
                this.ZALBELIXBlackStockPoolPlugin.UpdateParam(false);
            }
            else
            {
                paramArr[1] = "sflag2";
                this.ZALBELIXBlackStockPoolPlugin.UpdateParam(true);
            }
            // This call must come after the branch, because the index market plugin receives the
            // caller's own array with its second entry already overwritten.
            this.ZALBELIXBlackIndexMarketPlugin.UpdateParam(paramArr);
            
        }
    }
}
