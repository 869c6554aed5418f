/*
 * Shows an embedded web page for the algorithm service, built from a home page address, a menu
 * code and a set of cookies. On open, it loads two home page addresses (HomePage and SZHomePage)
 * from system configuration in XC mode or from an API query otherwise. It then fills one TCA menu
 * entry and two exchange entries, selects the first of each and calls OnSearch. OnSearch also runs
 * from both change commands: it disposes the current page plugin and creates a new one, with a URL
 * from GetUrl and cookies from GetCookies. Closing sets a flag that stops a pending open from
 * going on, and disposes the page.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using static dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC;


namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared gives each import its own instance, so the fields below belong to one open page
    /// and are not shared between pages.
    /// </summary>
    [Export("AlgoKPAWebPageViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoKPAWebPageViewModel : Plugin
    {
        /// <summary>
        /// 算法页面域名
        /// </summary>
        private AlgoBusIpAddressQryResponse _algoBusIpAddress;
        /// <summary>
        /// kpakey
        /// </summary>
        private string _kpaKey;
        /// <summary>
        /// kpakey从参数读取
        /// </summary>
        private string _kpaKeyParam;
        /// <summary>
        /// 页面已关闭
        /// </summary>
        private bool _closed;

        /// <summary>
        /// 构造函数
        /// </summary>
        public AlgoKPAWebPageViewModel()
        {
            // Created empty here so UfxAlgoBusIpAddressQry can fill its two addresses in place. If
            // that query fails or returns nothing, the addresses keep whatever the new instance
            // holds, and GetUrl still concatenates onto them.
            _algoBusIpAddress = new AlgoBusIpAddressQryResponse();
            // This value is encrypted by SM34Helper into the key cookie in GetCookies. It is
            // separate from _kpaKeyParam, which is read in OnOpened and goes into the URL instead.
            _kpaKey = Y8ltIpb4hCU(41656);
        }
        /// <summary>
        /// 启用交易所类型
        /// </summary>
        public bool EnableExchangeType
        {
            get => GetValue(() => EnableExchangeType);
            set => SetValue(() => EnableExchangeType, value);
        }

        /// <summary>
        /// 交易所类型列表
        /// </summary>
        public List<AlgoNameValue> ExchangeTypeList
        {
            get => GetValue(() => ExchangeTypeList);
            set => SetValue(() => ExchangeTypeList, value);
        }
        /// <summary>
        /// 交易所类型列表选中
        /// </summary>
        public AlgoNameValue ExchangeType
        {
            get => GetValue(() => ExchangeType);
            set => SetValue(() => ExchangeType, value);
        }
        /// <summary>
        /// TCA菜单编号列表
        /// </summary>
        public List<AlgoNameValue> TCAMenuList
        {
            get => GetValue(() => TCAMenuList);
            set => SetValue(() => TCAMenuList, value);
        }
        /// <summary>
        /// TCA菜单编号列表选中
        /// </summary>
        public AlgoNameValue TCAMenu
        {
            get => GetValue(() => TCAMenu);
            set => SetValue(() => TCAMenu, value);
        }
        /// <summary>
        /// web页面插件
        /// </summary>
        public IPage WebPagePlugin
        {
            get => GetValue(() => WebPagePlugin);
            set => SetValue(() => WebPagePlugin, value);
        }

        /// <summary>
        /// Runs as async void, so the caller does not wait for it. After the address query returns,
        /// _closed is checked because OnClosed may have run in the meantime, and going on would
        /// create a page plugin that nothing disposes.
        /// </summary>
        public override async void OnOpened()
        {
            _closed = false;
            await UfxAlgoBusIpAddressQry();
            if (_closed)
            {
                return;
            }
            // Read before OnSearch runs, so GetUrl already has the parameter its format string
            // needs.
            _kpaKeyParam = Global.SystemConfig.GetItem(Y8ltIpb4hCU(127134)).Value.CastTo<string>();
            // Two-hub users get the exchange selector enabled; in XC mode the query has already
            // made the same assignment.
            EnableExchangeType = Global.SecuUser.IsTwoHub;
            // This first plugin is disposed and replaced as soon as OnSearch runs with both
            // selections set.
            WebPagePlugin = IoC.Get<IPage>(Y8ltIpb4hCU(41692));
            // The only menu entry carries the same code GetUrl tests for, so this selection
            // produces a non-empty URL.
            TCAMenuList = new List<AlgoNameValue>
            {
                new AlgoNameValue { Name = Y8ltIpb4hCU(127520), Value = Y8ltIpb4hCU(32888) }
            };
            // The second entry's value is the one GetUrl maps to SZHomePage; the first entry gets
            // HomePage.
            ExchangeTypeList = new List<AlgoNameValue>
            {
                new AlgoNameValue { Name = Y8ltIpb4hCU(35444), Value = Y8ltIpb4hCU(32888) },
                new AlgoNameValue { Name = Y8ltIpb4hCU(35452), Value = Y8ltIpb4hCU(33356) }
            };
            // Both lists are non-empty, so these selections are never null here and OnSearch
            // passes its null check.
            TCAMenu = TCAMenuList.FirstOrDefault();
            ExchangeType = ExchangeTypeList.FirstOrDefault();
            OnSearch();
        }

        /// <summary>
        /// Setting _closed lets an OnOpened still waiting on the address query return early.
        /// </summary>
        public override void OnClosed()
        {
            _closed = true;
            WebPagePlugin?.Dispose();
        }
        /// <summary>
        /// 交易所类型改变事件
        /// </summary>
        public ICommand ExchangeTypeChangedCommand
        {
            get
            {
                // Each get returns a new command. Both change commands only rebuild the page for
                // the current selections.
                return new DelegateCommand(OnSearch);
            }
        }
        /// <summary>
        /// TCA菜单编码改变事件
        /// </summary>
        public ICommand TCAMenuChangedCommand
        {
            get
            {
                return new DelegateCommand(OnSearch);
            }
        }

        private void OnSearch()
        {
            // If either selection is null, the current page is left as it is.
            if (TCAMenu != null && ExchangeType != null)
            {
                // The old plugin is disposed before a fresh one is taken from IoC, so each search
                // gets a new page instance rather than reusing the old one.
                WebPagePlugin?.Dispose();
                var url = GetUrl(TCAMenu.Value, ExchangeType.Value);
                var cookies = GetCookies(url);
                WebPagePlugin = IoC.Get<IPage>(Y8ltIpb4hCU(41692));
                WebPagePlugin.Cookies = cookies;
                WebPagePlugin.Url = url;
            }
        }

        private System.Net.CookieCollection GetCookies(string url)
        {
            // The named group pulls the domain out of the URL. On no match the group value is an
            // empty string, so all three cookies get an empty domain.
            Regex re = new Regex(Y8ltIpb4hCU(41744), RegexOptions.IgnoreCase);
            var domain = re.Match(url).Groups[Y8ltIpb4hCU(41816)].Value;
            var cookie = new System.Net.CookieCollection();
            // All three cookies share that domain. They carry the fund account, the encrypted
            // _kpaKey and a fixed value.
            var kpaUserIdCookie = new System.Net.Cookie
            {
                Domain = domain,
                Name = Y8ltIpb4hCU(41832),
                Value = SecuUser.FundAccount
            };
            cookie.Add(kpaUserIdCookie);

            var kpaKeyCookie = new System.Net.Cookie
            {
                Domain = domain,
                Name = Y8ltIpb4hCU(41872),
                Value = SM34Helper.Encrypt(Y8ltIpb4hCU(41906), _kpaKey)
            };
            cookie.Add(kpaKeyCookie);

            var yxVersionCookie = new System.Net.Cookie
            {
                Domain = domain,
                Name = Y8ltIpb4hCU(41926),
                Value = Y8ltIpb4hCU(41952)
            };
            cookie.Add(yxVersionCookie);

            return cookie;
        }

        private async Task UfxAlgoBusIpAddressQry()
        {
            // XC mode takes the addresses from configuration and trims them; other modes ask the
            // API.
            if (UfxCallback.IsXCMode)
            {
                var configItem = Global.SystemConfig.GetItem(Y8ltIpb4hCU(127332));
                EnableExchangeType = Global.SecuUser.IsTwoHub;
                // Items whose key matches neither name are ignored. A repeated key overwrites the
                // earlier value.
                foreach (var item in configItem.Items)
                {
                    if (item.Key == Y8ltIpb4hCU(127428))
                    {
                        _algoBusIpAddress.HomePage = item.Value.Trim();
                    }
                    if (item.Key == Y8ltIpb4hCU(127454))
                    {
                        _algoBusIpAddress.SZHomePage = item.Value.Trim();
                    }
                }
            }
            else
            {
                // Only the first result is used. An empty result shows an info message and an
                // error shows the error text; in both cases the addresses are left unchanged.
                var reply = await AlgoBusIpAddressQry(new AlgoBusIpAddressQryRequest(SecuUser));
                if (!reply.HasError)
                {
                    var firstItem = reply.Result.FirstOrDefault();
                    if (firstItem != null)
                    {
                        _algoBusIpAddress.HomePage = firstItem.HomePage;
                        _algoBusIpAddress.SZHomePage = firstItem.SZHomePage;
                    }
                    else
                    {
                        MessageBox.Info(Y8ltIpb4hCU(127480), Y8ltIpb4hCU(31256));
                    }
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo, Y8ltIpb4hCU(32376));
                }
            }
        }
        /// <summary>
        /// 根据TCA菜单编码和交易所类型得到页面网址
        /// </summary>
        private string GetUrl(string menuCode, string exType)
        {
            string url;
            //智能算法分成两个域名请求。沪市的请求SHIP，深市的请求SZIP接口。
            url = exType == Y8ltIpb4hCU(33356) ? _algoBusIpAddress.SZHomePage : _algoBusIpAddress.HomePage;

            // Only this menu code yields a URL. Any other code returns an empty string, which
            // OnSearch still assigns as the page Url.
            if (menuCode == Y8ltIpb4hCU(32888))
            {
                return url + string.Format(Y8ltIpb4hCU(42336), _kpaKeyParam);
            }
            return "";
        }

        private async Task<Reply<AlgoBusIpAddressQryResponse>> AlgoBusIpAddressQry(AlgoBusIpAddressQryRequest request)
        {
            return await SecuUser.Api.AlgoBusIpAddressQry(request);
        }
    }
}
