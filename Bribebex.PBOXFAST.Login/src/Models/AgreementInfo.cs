/*
 * Wraps an agreement query response for binding and decides how to show it. When the file content
 * is a URL, a page resolved from the IoC container under "NoticeBrowserPageViewModel" is pointed
 * at the trimmed URL; otherwise WebPagePlugin stays unset.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.Login.Models
{
    public class AgreementInfo: BindableBase
    {
        public bool IsUrl { get => GetValue(() => IsUrl); set => SetValue(() => IsUrl, value); }



        public AgreementInfoQryResponse Agreement { get => GetValue(() => Agreement); set => SetValue(() => Agreement, value); }

        public IPage WebPagePlugin { get => GetValue(() => WebPagePlugin); set => SetValue(() => WebPagePlugin, value); }

        public AgreementInfo(AgreementInfoQryResponse agreement)
        {
            this.Agreement = agreement;
            // IsUrl is worked out once, here, so assigning a new Agreement later does not
            // recompute it or the page.
            this.IsUrl = StringHelper.IsUrl(agreement.FileContent);
            if (this.IsUrl)
            {
                this.WebPagePlugin = IoC.Get<IPage>("NoticeBrowserPageViewModel");
                this.WebPagePlugin.Url = agreement.FileContent.Trim();
            }
        }

    }
}
