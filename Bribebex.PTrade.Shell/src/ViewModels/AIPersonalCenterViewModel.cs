/*
 * Backs an AI personal-center view that shows account figures and opens subscribe and unsubscribe
 * pages in the browser. The constructor builds two endpoint URLs from the configured
 * training-platform address and computes a token once. When the view opens, OnOpened first posts
 * the fund account and token to the info endpoint and copies the JSON fields into the bound string
 * properties. It then posts to the second endpoint and keeps the subscribe, unsubscribe and
 * pay-model values that the commands and GetAIPayModel read. Request and parse failures are shown
 * in a message box, and a failed fetch leaves the earlier values in place.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

namespace Bribebex.PTrade.Shell.ViewModels
{
    /// <summary>
    /// AI个人中心视图 ViewModel
    /// </summary>
    public class AIPersonalCenterViewModel : Plugin
    {
        /// <summary>
        /// Subscribe URL, unsubscribe URL and pay model start as null and are set only by
        /// GetAIServicesMonitoring.
        /// </summary>
        private string subscribeUrl;
        private string unsubscribeUrl;
        private string payModel;
        private string AIAccountGetInfoUrl;
        private string AIAccountForceUnsubscribeUrl;
        private string key;
        /// <summary>
        /// Computed once in the constructor, so every request made later carries the timestamp from
        /// construction time.
        /// </summary>
        private string Token;

        public AIPersonalCenterViewModel()
        {
            key = "YOUR_SM4_KEY";
            // The Uri constructor throws if the setting is null or not an absolute URI, so
            // construction fails with it.
            Uri uri = new Uri(SettingService.Read<string>(AppConstants.AUXILIARYTRAININGPLATFORM));
            string host = uri.Host;
            int port = uri.Port;
            string scheme = uri.Scheme;
            AIAccountForceUnsubscribeUrl = $"{scheme}://{host}:{port}/AIAccountForceUnsubscribe";
            AIAccountGetInfoUrl = $"{scheme}://{host}:{port}/AIAccountGetInfo";
            Token = GetToken();
        }

        #region 属性

        /// <summary>
        /// 订阅日期
        /// </summary>
        public string SubscribDate
        {
            get { return GetValue<String>(() => SubscribDate); }
            set { SetValue<String>(() => SubscribDate, value); }
        }

        /// <summary>
        /// 开通次数
        /// </summary>
        public string EnableTimes
        {
            // Set from ConcurrentNumber; the "null" text check on it decides whether RemainTimes
            // is filled.
            get { return GetValue(() => EnableTimes); }
            set { SetValue(() => EnableTimes, value); }
        }

        /// <summary>
        /// 剩余次数
        /// </summary>
        public string RemainTimes
        {
            get { return GetValue(() => RemainTimes); }
            set { SetValue(() => RemainTimes, value); }
        }

        /// <summary>
        /// 剩余天数
        /// </summary>
        public string RemainDays
        {
            get { return GetValue(() => RemainDays); }
            set { SetValue(() => RemainDays, value); }
        }

        /// <summary>
        /// 开通时的算力数，单位（万）
        /// </summary>
        public string EnableTokens
        {
            // Whole units of ten thousand, from integer division, so the fraction is dropped.
            get { return GetValue(() => EnableTokens); }
            set { SetValue(() => EnableTokens, value); }
        }

        /// <summary>
        /// 授权到期日
        /// </summary>
        public string AuthorizeValidDate
        {
            get { return GetValue(() => AuthorizeValidDate); }
            set { SetValue(() => AuthorizeValidDate, value); }
        }

        /// <summary>
        /// 赠送次数
        /// </summary>
        public string FreeTimes
        {
            get { return GetValue(() => FreeTimes); }
            set { SetValue(() => FreeTimes, value); }
        }

        /// <summary>
        /// 赠送天数
        /// </summary>
        public string FreeDays
        {
            get { return GetValue(() => FreeDays); }
            set { SetValue(() => FreeDays, value); }
        }

        /// <summary>
        /// 赠送算力数
        /// </summary>
        public string FreeTokens
        {
            get { return GetValue(() => FreeTokens); }
            set { SetValue(() => FreeTokens, value); }
        }

        /// <summary>
        /// 取消订阅地址
        /// </summary>
        public ICommand UnSubscribeCommand => new DelegateCommand(UnSubscribeExecute);
        /// <summary>
        /// 订阅地址
        /// </summary>
        public ICommand SubscribeCommand => new DelegateCommand(SubscribleExecute);
        #endregion

        #region 方法
        #region 命令执行
        /// <summary>
        /// Opens unsubscribeUrl with the shell's default handler; a value still null when the
        /// command runs makes StartsWith throw, and the catch logs that.
        /// </summary>
        private void UnSubscribeExecute()
        {
            string url = unsubscribeUrl;
            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }

                // UseShellExecute hands the URL to the shell, which opens it in the default
                // browser instead of treating it as an executable path.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"打开网页失败: {ex.Message}");
            }
        }
        /// <summary>
        /// Same flow as UnSubscribeExecute but opens subscribeUrl.
        /// </summary>
        private void SubscribleExecute()
        {
            var url = subscribeUrl;

            try
            {
                if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                {
                    url = "http://" + url;
                }

                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                LogHelper.LogInfo($"打开网页失败: {ex.Message}");
            }
        }
        #endregion 命令执行

        /// <summary>
        /// 启动视图
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();

            //AI算力内容加载
            await GetAIAccountMonitoring();
            //AI训推内容加载
            await GetAIServicesMonitoring();
        }

        /// <summary>
        /// 异步获取账户信息
        /// </summary>
        /// <returns>返回账户信息</returns>
        private async Task<string> GetConnectKeyAsync()
        {
            // Returns the raw response body (the account JSON), or null when the request fails.
            string connectKey = null;
            var json = new JObject
            {
                ["FundAccount"] = SecuUser.FundAccount,
                ["Token"] = Token
            };
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var respbody = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                    HttpResponseMessage res = await client.PostAsync(AIAccountGetInfoUrl, respbody);

                    // Throws HttpRequestException on a non-success status, so that case ends in
                    // the message box and a null result too.
                    res.EnsureSuccessStatusCode();
                    string body = await res.Content.ReadAsStringAsync();

                    connectKey = body;
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show($"GetConnectKeyAsync 请求错误: {ex.Message}");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"GetConnectKeyAsync 未知错误: {ex.Message}");
                }
            }
            return connectKey;
        }

        /// <summary>
        /// 异步获取AI服务地址信息
        /// </summary>
        /// <returns>返回服务地址信息</returns>
        private async Task<string> GetAIServicesAsync()
        {
            string result = null;
            var json = new JObject
            {
                ["FundAccount"] = SecuUser.FundAccount,
                ["Token"] = Token
            };
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    var content = new StringContent(json.ToString(), Encoding.UTF8, "application/json");
                    // Sends the same fund account and token body to the force-unsubscribe
                    // endpoint; its JSON reply carries the URLs and pay model.
                    HttpResponseMessage res = await client.PostAsync(AIAccountForceUnsubscribeUrl, content);

                    res.EnsureSuccessStatusCode();
                    result = await res.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException ex)
                {
                    MessageBox.Show($"GetConnectKeyAsync 请求错误: {ex.Message}");
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"GetConnectKeyAsync 未知错误: {ex.Message}");
                }
            }
            return result;
        }

        /// <summary>
        /// 获取AI账户信息
        /// </summary>
        private async Task GetAIAccountMonitoring()
        {
            // Null or empty input skips the update, so the properties keep their earlier values.
            string response = await GetConnectKeyAsync();
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    var json = JObject.Parse(response);

                    SubscribDate = FormatDate(json["OnBoardDate"]?.ToString());
                    EnableTimes = json["ConcurrentNumber"]?.ToString();

                    // The comparison is with the literal text "null"; a missing key gives a C#
                    // null instead and takes the else branch.
                    if (EnableTimes == "null") {
                        RemainTimes = "";
                    } else {
                        RemainTimes = json["RemainingNumber"]?.ToString();
                    }

                    // A missing key is not equal to "null", so it reaches TryParse, which fails
                    // and leaves s at 0, giving "0".
                    if (json["ConcurrentPower"]?.ToString() == "null") {
                        EnableTokens = "";
                    } else {
                        int.TryParse(json["ConcurrentPower"]?.ToString(), out int s);
                        // Integer division by 10000: 250000 gives "25" and 9999 gives "0"; a value
                        // that is not a plain integer also gives "0".
                        EnableTokens = (s / 10000).ToString();
                    }

                    AuthorizeValidDate = FormatDate(json["AuthorizedExpirationDate"]?.ToString());
                    RemainDays = json["AuthorizedRemainingDays"]?.ToString();
                    FreeTimes = json["FreeNumber"]?.ToString();
                    // FreeValidity goes through FormatDate, so FreeDays holds a formatted
                    // yyyy-MM-dd value, not a day count.
                    FreeDays = FormatDate(json["FreeValidity"]?.ToString());

                    if (json["FreeCompute"]?.ToString() == "null") {
                        FreeTokens = "";
                    } else {
                        int.TryParse(json["FreeCompute"]?.ToString(), out int x);
                        FreeTokens = (x / 10000).ToString();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"JObject.Parse失败: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 获取AI服务地址信息
        /// </summary>
        private async Task GetAIServicesMonitoring()
        {
            // A failed fetch leaves subscribeUrl, unsubscribeUrl and payModel unchanged.
            string response = await GetAIServicesAsync();
            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    var json = JObject.Parse(response);

                    subscribeUrl = json["SubscribeUrl"]?.ToString();
                    unsubscribeUrl = json["UnsubscribeUrl"]?.ToString();
                    payModel = json["PayModel"]?.ToString();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"JObject.Parse失败: {ex.Message}");
                }
            }
        }

        /// <summary>
        ///  获取Token
        /// </summary>
        private string GetToken()
        {
            // Joins the fund account and local time to the second as "account#yyyyMMddHHmmss" and
            // passes it with the key to SM34Helper.Encrypt.
            return SM34Helper.Encrypt($"{SecuUser.FundAccount}#{DateTime.Now:yyyyMMddHHmmss}", key);
        }

        /// <summary>
        /// 时间格式转换
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string FormatDate(string date)
        {
            string dt = "";
            // Only an 8-character string is handled; all other input, and any string int.Parse
            // rejects, returns "".
            if (!string.IsNullOrEmpty(date) && date.Length == 8)
            {
                try
                {
                    int dateNumber = int.Parse(date);
                    // Splits the digits by division: "12345678" gives year 1234, month 56 and day
                    // 78, so "1234-56-78", as there is no range check.
                    int year = dateNumber / 10000;
                    int month = dateNumber / 100 % 100;
                    int day = dateNumber % 100;
                    dt = $"{year:D4}-{month:D2}-{day:D2}";
                }
                catch
                {
                    dt = "";
                }
            }
            else
            {
                dt = "";
            }
            return dt;
        }
        #endregion

        #region AI付费模式
        /// <summary>
        /// 获取AI付费模式
        /// </summary>
        public async Task<string> GetAIPayModel()
        {
            // Fetches the service info again on each call, which also overwrites the stored
            // subscribe and unsubscribe URLs; if it fails, the earlier pay model or null is
            // returned.
            await GetAIServicesMonitoring();
            return payModel;
        }
        #endregion
    }
}
