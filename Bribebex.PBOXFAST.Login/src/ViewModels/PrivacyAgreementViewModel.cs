/*
 * Modal plugin that shows an agreement page inside a browser page taken from the IoC container and
 * records acceptance through DialogResult.
 */
using System.Windows;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Markup;
using Bribebex.WPF.Controls;
namespace Bribebex.PBOXFAST.Login.ViewModels
{
    [Export("PrivacyAgreementViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PrivacyAgreementViewModel : Plugin
    {
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public IPage WebPagePlugin
        {
            get { return GetValue(() => WebPagePlugin); }
            set { SetValue(() => WebPagePlugin, value); }
        }

        /// <summary>
        /// The browser page is looked up under the name NoticeBrowserPageViewModel, then given the
        /// URL and a white background here, so it is fully set up once construction ends.
        /// </summary>
        public PrivacyAgreementViewModel(string url)
        {
            
            WebPagePlugin = IoC.Get<IPage>("NoticeBrowserPageViewModel");
            WebPagePlugin.Url = url;
            WebPagePlugin.BrowserBackground = Brushes.White;
  
        }
        /// <summary>
        /// Left empty because everything the page needs is already configured in the constructor.
        /// </summary>
        public override void OnOpened()
        {
        }
        public DelegateCommand AgreeCommand
        {
            get
            {
                // DialogResult is set to true before TryClose so the result is in place when the
                // dialog closes. Each get returns a new command instance.
                return new DelegateCommand(() => {
                    this.DialogResult = true;
                    TryClose();
                });
            }
        }
    }
}
