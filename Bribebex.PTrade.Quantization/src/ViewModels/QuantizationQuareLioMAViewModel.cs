/*
 * A plugin view model that, when built, starts a shared polling timer and resolves three child
 * plugins from the IoC container by contract name. It then holds them in properties that read and
 * write through the base class's GetValue and SetValue.
 */
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using System.Runtime.CompilerServices;
using System.Timers;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Models;
namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so each one resolves its own three child
    /// plugins.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("QuantizationQuareLioMAViewModel", typeof(IPlugin))]
    public class QuantizationQuareLioMAViewModel : Plugin
    {
        #region 默认构造函数 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QuantizationQuareLioMAViewModel()
        {
            // Polling is static, so every instance calls StartUpTimer on the same shared object.
            QuantizationStatic.Polling.StartUpTimer();
            // Assigning through the property stores the resolved plugin with SetValue instead of
            // in a field.
            QuantizationQuareLioMABuy = IoC.Get<IPlugin>("<unreadable string 45336>");
            QuantizationQuareLioMASell = IoC.Get<IPlugin>("<unreadable string 45402>");
            QuantizationQuareLioJHJJSell = IoC.Get<IPlugin>("<unreadable string 45470>");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
        }
        #endregion

        /// <summary>
        /// 资管量化一买入页面
        /// </summary>
        public IPlugin QuantizationQuareLioMABuy
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<IPlugin>(() => QuantizationQuareLioMABuy); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QuantizationQuareLioMABuy, value); }
        }

        /// <summary>
        /// 资管量化一卖出页面
        /// </summary>
        public IPlugin QuantizationQuareLioMASell
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<IPlugin>(() => QuantizationQuareLioMASell); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QuantizationQuareLioMASell, value); }
        }

        /// <summary>
        /// 资管交易级监控一卖出页面
        /// </summary>
        public IPlugin QuantizationQuareLioJHJJSell
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetValue<IPlugin>(() => QuantizationQuareLioJHJJSell); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetValue(() => QuantizationQuareLioJHJJSell, value); }
        }
    }
}
