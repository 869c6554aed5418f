/*
 * Builds the URL of a web page for the selected menu entry and exchange, and shows it in a browser
 * page plugin together with identifying cookies. When the screen opens, OnOpened first loads the
 * Shanghai and Shenzhen home pages into BasicUser, from system config in XC mode or from an API
 * query otherwise. It then reads the point key, fills both selection lists and loads the first
 * page. Each selection change disposes the current page plugin and creates a new one from
 * GetWebPageUrl and GetCookies, so home pages and XcPointKey must be set before any URL is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using TORREBEX.Log;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// With the NonShared creation policy, each import of this export receives its own instance.
    /// </summary>
    [Export("AlgoTCAWebPageViewModel", typeof (IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AlgoTCAWebPageViewModel : Core.Plugin
    {
        /// <summary>
        /// Holds the two home page addresses that GetWebPageUrl chooses between; the constructor
        /// creates it, so it is never null.
        /// </summary>
        private AlgoBusIpAddressQryResponse BasicUser;

        /// <summary>
        /// Serves as the key argument when the Token cookie value is produced.
        /// </summary>
        private string AlgoSeed;

        /// <summary>
        /// Set in OnOpened from the CSO_KEY config item and appended to every URL as pxPointKey.
        /// </summary>
        private string XcPointKey;

        public AlgoTCAWebPageViewModel()
        {
            BasicUser = new AlgoBusIpAddressQryResponse();
            AlgoSeed = "ALGO_SEED_PLACEHOLDER";
        }


        /// <summary>
        /// Set from Global.SecuUser.IsTwoHub, both in OnOpened and in UpdateIpAdress when in XC
        /// mode.
        /// </summary>
        public bool EnableExchangeType
        {
            get { return GetValue(() => EnableExchangeType); }
            set { SetValue(() => EnableExchangeType, value); }
        }

        public List<AlgoNameValue> ExchangeTypeList
        {
            get { return GetValue(() => ExchangeTypeList); }
            set { SetValue(() => ExchangeTypeList, value); }
        }

        public AlgoNameValue ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public List<AlgoNameValue> TCAMenuList
        {
            get { return GetValue(() => TCAMenuList); }
            set { SetValue(() => TCAMenuList, value); }
        }

        public AlgoNameValue TCAMenu
        {
            get { return GetValue(() => TCAMenu); }
            set { SetValue(() => TCAMenu, value); }
        }

        public IPage WebPagePlugin
        {
            get { return GetValue(() => WebPagePlugin); }
            set { SetValue(() => WebPagePlugin, value); }
        }

        /// <summary>
        /// Any exception, including one from loading the home pages, is logged, and the rest of the
        /// setup is skipped.
        /// </summary>
        public override async void OnOpened()
        {
            try
            {
                await UpdateIpAdress();

                XcPointKey = Global.SystemConfig.GetItem("CSO_KEY").Value.CastTo<string>();

                EnableExchangeType = Global.SecuUser.IsTwoHub;

                WebPagePlugin = IoC.Get<IPage>("AlgoBrowserPageViewModel");

                TCAMenuList = new List<AlgoNameValue>
                {
                    new AlgoNameValue
                    {
                        Name = "Dashboard概要",
                        Value = "0"
                    },
                    new AlgoNameValue
                    {
                        Name = "订单管理",
                        Value = "1"
                    },
                    new AlgoNameValue
                    {
                        Name = "交易执行品质报告",
                        Value = "2"
                    },
                    new AlgoNameValue
                    {
                        Name = "交易执行水平查询",
                        Value = "3"
                    },
                    new AlgoNameValue
                    {
                        Name = "用户&客户端设置",
                        Value = "4"
                    },
                    new AlgoNameValue
                    {
                        Name = "小黑板（Ver0.4.2）",
                        Value = "5"
                    }

                };

                ExchangeTypeList = new List<AlgoNameValue>
                {
                    new AlgoNameValue
                    {
                        Name = "上交所",
                        Value = "0"
                    },
                    new AlgoNameValue
                    {
                        Name = "深交所",
                        Value = "1"
                    }
                };

                // FirstOrDefault gives the first entries, Dashboard and Shanghai, so the first
                // page is shown without user input.
                TCAMenu = TCAMenuList.FirstOrDefault();

                ExchangeType = ExchangeTypeList.FirstOrDefault();

                // Builds the first real page; the plugin fetched earlier in this method is
                // disposed there and replaced.
                ExchangeTypeChanged();
            }
            catch (Exception e)
            {
                Log.Error("OnOpened", e);
            }
        }

        public override void OnClosed()
        {
            WebPagePlugin?.Dispose();
        }

        /// <summary>
        /// Both commands run ExchangeTypeChanged, and each read of either property makes a new
        /// DelegateCommand.
        /// </summary>
        public ICommand ExchangeTypeChangedCommand => new DelegateCommand(ExchangeTypeChanged);

        public ICommand TCAMenuChangedCommand => new DelegateCommand(ExchangeTypeChanged);

        /// <summary>
        /// Does nothing until both selections are set, which OnOpened ensures before it calls this.
        /// </summary>
        private void ExchangeTypeChanged()
        {
            if (TCAMenu != null && ExchangeType != null)
            {
                // Disposes the old plugin before it is replaced, because no other reference to it
                // is kept.
                WebPagePlugin?.Dispose();

                var url = GetWebPageUrl(TCAMenu.Value, ExchangeType.Value);

                var cookie = GetCookies(url);

                WebPagePlugin = IoC.Get<IPage>("AlgoBrowserPageViewModel");

                WebPagePlugin.Cookies = cookie;

                WebPagePlugin.Url = url;
            }
        }

        private CookieCollection GetCookies(string url)
        {
            var reg = new Regex(@"(?i)(?<=https?:\/\/)[^\/?]+", RegexOptions.IgnoreCase);
            var domain = reg.Match(url).Groups[0].Value;
            var cookieContainer = new CookieCollection();
            // ClientId carries the fund account of the current user.
            var cookieClient = new Cookie
            {
                Domain = domain,
                Name = "ClientId",
                Value = SecuUser.FundAccount
            };
            cookieContainer.Add(cookieClient);

            // Produced by SM34Helper.Encrypt with a fixed text and AlgoSeed.
            var cookieToken = new Cookie
            {
                Domain = domain,
                Name = "Token",
                Value = SM34Helper.Encrypt("P-BOX-TCA-TOKEN", AlgoSeed)
            };
            cookieContainer.Add(cookieToken);
            // AccessToken always has a fixed value.
            var cookieAccessToken = new Cookie
            {
                Domain = domain,
                Name = "AccessToken",
                Value = "NonWhiteUser"
            };
            cookieContainer.Add(cookieAccessToken);
            return cookieContainer;
        }

        /// <summary>
        /// Fills BasicUser; errors from the query are shown in a message box and leave the home
        /// pages unchanged, and OnOpened still goes on.
        /// </summary>
        private async Task UpdateIpAdress()
        {
            if (UfxCallback.IsXCMode)
            {
                var item = Global.SystemConfig.GetItem("TCAInfo");

                EnableExchangeType = Global.SecuUser.IsTwoHub;

                // Only the HomePage and SZHomePage keys are used; their values are trimmed, and
                // other keys are ignored.
                foreach (var csoItem in item.Items)
                {
                    if (csoItem.Key == "HomePage")
                    {
                        BasicUser.HomePage = csoItem.Value.Trim();
                    }
                    if (csoItem.Key == "SZHomePage")
                    {
                        BasicUser.SZHomePage = csoItem.Value.Trim();
                    }
                }
            }
            else
            {
                // The query is sent for the current SecuUser, and only the first result row is
                // used.
                var response =
                    await QueryIpAddress(new AlgoBusIpAddressQryRequest(SecuUser));

                if (!response.HasError)
                {
                    var user = response.Result.FirstOrDefault();

                    if (user != null)
                    {
                        BasicUser.HomePage = user.HomePage;

                        BasicUser.SZHomePage = user.SZHomePage;

                    }
                    else
                    {
                        MessageBox.Info("访问策略地址错误，请联系您的营业场所获取地址", "错误");
                    }
                }
                else
                {
                    MessageBox.Error(response.ErrorInfo, "访问策略地址错误，请联系客服！");
                }
            }
        }


        private string GetWebPageUrl(string type, string exchangeType)
        {
            // Exchange value "1" selects the Shenzhen home page, and any other value selects the
            // Shanghai one.
            var homePage = exchangeType == "1" ? BasicUser.SZHomePage : BasicUser.HomePage;

            switch (type)
            {
                case "0":
                    return $"{homePage}?pxPointKey={XcPointKey}";
                case "1":
                    return $"{homePage}dashboard/orders?pxPointKey={XcPointKey}";
                case "2":
                    return $"{homePage}dashboard/dplist?pxPointKey={XcPointKey}";
                case "3":
                    return $"{homePage}dashboard/exselist?pxPointKey={XcPointKey}";
                case "4":
                    return $"{homePage}settings/user?pxPointKey={XcPointKey}";
                case "5":
                    return $"{homePage}blackboard/?pxPointKey={XcPointKey}";
            }

            // A menu value outside "0" to "5" gives an empty URL.
            return $"";
        }

        /// <summary>
        /// Awaits the API call for the request and returns its reply unchanged.
        /// </summary>
        private async Task<Reply<AlgoBusIpAddressQryResponse>> QueryIpAddress(AlgoBusIpAddressQryRequest request)
        {
            return await SecuUser.Api.AlgoBusIpAddressQry(request);
        }
    }
}
