/*
 * Gets a page instance from IoC, points it at the quantization server's index when a server
 * address is known, and hands it to the base Page.
 */
using System;
using System.ComponentModel.Composition;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化数据视图模型
    /// </summary>
    [Export("QuantizationDataViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuantizationDataViewModel : QuantizationPlugin
    {

        /// <summary>
        /// 当插件创建完成时触发
        /// </summary>
        public override void OnOpened()
        {
            // 页面实例
            IPage page = IoC.Get<IPage>(null);
            // 这里要显式指定url，否则“服务是否可用”已经变成true就不会创建
            if (this.Server != null)
            {
                // For a Server value S this gives "S/?do=index".
                page.Url = String.Format("{0}/?do=index", this.Server);
            }
            // With a null Server the page keeps whatever Url it already had.
            base.Page = page;
        }
    }
}
