/*
 * A query plugin that holds the basket entrust record it shows. MEF exports it under a named
 * IPlugin contract. Callers push a record in through UpdateBasketComponentInfo, and the value is
 * kept through the base class's GetValue/SetValue storage, with no field here.
 */
namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    using System.ComponentModel.Composition;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Stock.Basket.Models;
    using Bribebex.PBOXFAST.Infrastructure;

    /// <summary>
    /// The NonShared policy makes MEF build a new instance for each import, so every importer gets
    /// its own record.
    /// </summary>
    [Export("BasketEntrustDetailQueryViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BasketEntrustDetailQueryViewModel : QueryPlugin
    {
        public BasketImportEntrustInfo BasketImportEntrustInfo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return base.GetValue<BasketImportEntrustInfo>(() => BasketImportEntrustInfo); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { base.SetValue<BasketImportEntrustInfo>(() => BasketImportEntrustInfo, value); }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BasketEntrustDetailQueryViewModel()
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateBasketComponentInfo(BasketImportEntrustInfo info)
        {
            // The assignment goes through the property setter, so it reaches base SetValue like
            // any other set.
            this.BasketImportEntrustInfo = info;
        }
    }
}
