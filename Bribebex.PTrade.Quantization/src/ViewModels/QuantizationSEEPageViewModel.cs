/*
 * Shows a configured page in a fresh browser page. On opening it reads the page URL from settings,
 * takes a new browser page by name, and points it at that URL when a server is set.
 */
using System.Windows.Input;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 查看内容
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("QuantizationSeePageViewModel", typeof(IPlugin))]
    public class QuantizationSeePageViewModel : QuantizationPlugin
    {
        string SEEURL = "";
        public ICommand RefreshCommand
        {
            get
            {
                // A new command is built on each read. It re-points the page only when a server is
                // set, then Reset reloads whatever Url the page holds.
                return new DelegateCommand(() =>
                {
                    if (Server != null)
                        Page.Url = SEEURL;
                    this.Page.Reset();
                });
            }
        }
        public override void OnOpened()
        {
            string seeUrl = SettingService.Read<string>(QuantizationConsts.QuantizationSeeUrlKey);
            if (!string.IsNullOrEmpty(seeUrl))
            {
                SEEURL = seeUrl;
            }
            Page = IoC.Get<IPage>("QuantizationBrowserPageViewModel");
            if (Server != null)
            {
                Page.Url = SEEURL;
            }
        }
    }
}
