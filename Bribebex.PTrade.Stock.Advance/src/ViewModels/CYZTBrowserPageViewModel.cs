/*
 * Hosts an embedded web page. On creation it logs in through the trade API on a background task.
 * Once the embedded browser reports it is initialized, it waits for that login to end, builds a
 * query string from the login response, AES-encrypts it, and points the browser at the configured
 * URL. TryStartAsync and the browser handler share the captured response fields and the IsLogined
 * and IsLoginError flags, so login and browser start-up may finish in either order. Closing the
 * page disposes the browser.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.Core;
using System.Windows;
using System.Security.Cryptography;
using System.IO;
using TORREBEX.WPF.WebBrowser;
using System.Windows.Interactivity;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, so each opened page runs its own
    /// login.
    /// </summary>
    [Export("CYZTBrowserPageViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class CYZTBrowserPageViewModel : Plugin
    {
        Global _global;
        ConfigItem _jsUrlItem;
        ConfigItem _keyItem;
        ConfigItem _aesKey;
        /// <summary>
        /// Filled only from a successful login response in TryStartAsync, then read by the browser
        /// handler to build the encrypted request.
        /// </summary>
        string _accessToken;
        int _operatorNo;
        int _investunitId;
        int _businessDate;
        int _companyId;
        IWpfWebBrowser _browser;

        /// <summary>
        /// True once the login attempt has finished, whether it succeeded or not; IsLoginError
        /// tells which.
        /// </summary>
        public bool IsLogined
        {
            get { return GetValue(() => IsLogined); }
            set { SetValue(() => IsLogined, value); }
        }

        public bool IsLoginError
        {
            get { return GetValue(() => IsLoginError); }
            set { SetValue(() => IsLoginError, value); }
        }

        public string TipInfo
        {
            get { return GetValue(() => TipInfo); }
            set { SetValue(() => TipInfo, value); }
        }

        /// <summary>
        /// Holds AfterBrowserCreated; until it runs, _browser stays null and no URL is set.
        /// </summary>
        public Action<ZaldeTroBrowser> AfterBrowserCreatedHandler
        {
            get { return GetValue(() => AfterBrowserCreatedHandler); }
            set { SetValue(() => AfterBrowserCreatedHandler, value); }
        }

        public CYZTBrowserPageViewModel():base()
        {
            this.InitialProperties();
            this.InitialMembers();
            // OnInitialized is async void, so the constructor returns while login is still
            // running.
            this.OnInitialized();
            this.AfterBrowserCreatedHandler = this.AfterBrowserCreated;
        }

        /// <summary>
        /// 初始化属性值
        /// </summary>
        void InitialProperties()
        {
            _global = (Global)IoC.Get<IGlobal>();
            this.IsLogined = false;
            this.IsLoginError = false;
            this.TipInfo = string.Empty;
        }

        /// <summary>
        /// 初始化成员
        /// </summary>
        void InitialMembers()
        {
            _jsUrlItem = _global.SystemConfig.GetItem("CYZTJSURL");
            _keyItem = _global.SystemConfig.GetItem("CYZTKEY");
            _aesKey = _global.SystemConfig.GetItem("CYZTAESKEY");
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        async void OnInitialized()
        {
            this.TipInfo = "正在加载企业征信...";
            // Runs the login off the calling thread; its result reaches the page only through the
            // flags and TipInfo.
            await Task.Run(() => this.TryStartAsync());
        }

        public override void OnOpened()
        {
        }

        public override void OnClosed()
        {
            base.OnClosed();
            // Null when no browser was ever handed over.
            if(_browser != null)
            {
                _browser.Dispose();
            }
        }

        /// <summary>
        /// 登录处理
        /// </summary>
        async Task<Reply<CYZTBrowserLoginResponse>> LoginAsync()
        {
            Reply<CYZTBrowserLoginResponse> reply = new Reply<CYZTBrowserLoginResponse>();
            if(_jsUrlItem == null)
            {
                reply.SetError("请先配置企业征信的链接地址");
                return reply;
            }
            if (string.IsNullOrEmpty(_jsUrlItem.GetAttribute("Url")))
            {
                reply.SetError("请先配置企业征信的URL地址");
                return reply;
            }
            // A missing key item falls back to an empty string. The password key is the fund
            // account followed by the configured key, e.g. account "1001" and key "ab" give
            // "1001ab".
            string key = _keyItem == null ? string.Empty : _keyItem.Value;
            string pwd = SM34Helper.EncryptBase64(SecuUser.Password, string.Format("{0}{1}", SecuUser.FundAccount, key));
            CYZTBrowserLoginRequest request = new CYZTBrowserLoginRequest(SecuUser);
            request.Password = pwd;
            reply = await ((PTradeApi)SecuUser.Api).CYZTBrowserLogin(request);
            return reply;
        }

        /// <summary>
        /// AES加密
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string AESEncrypt(string content)
        {
            string key = _aesKey == null ? string.Empty : _aesKey.Value;
            byte[] bKey = Encoding.UTF8.GetBytes(key);
            using (Aes aesMgt = Aes.Create())
            {
                // The UTF-8 byte length of the configured key must be a valid AES key size (16, 24
                // or 32 bytes), or setting Key throws.
                aesMgt.Key = bKey;
                aesMgt.Mode = CipherMode.ECB;
                aesMgt.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = aesMgt.CreateEncryptor(aesMgt.Key, null);
                byte[] inputBytes = Encoding.UTF8.GetBytes(content);
                return Convert.ToBase64String(cTransform.TransformFinalBlock(inputBytes, 0, inputBytes.Length));
            }
        }

        void AfterBrowserCreated(ZaldeTroBrowser browser)
        {
            _browser = browser.Browser;
            _browser.IsBrowserInitializedChanged += _browser_IsBrowserInitializedChanged;
        }

        async void _browser_IsBrowserInitializedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only to the change to initialized, not to the browser becoming uninitialized.
            if (!(bool)e.NewValue)
                return;
            // Polls once a second until login ends. TryStartAsync sets IsLoginError before
            // IsLogined, so the error flag is already final after this loop.
            while (!this.IsLogined)
            {
                await Task.Delay(1000);
            }
            if (this.IsLoginError)
                return;
            // Values are inserted as they are, with no escaping, and the whole string is then
            // encrypted.
            string request = string.Format("accessToken={0}&operatorNo={1}&investunitId={2}&businessDate={3}&companyId={4}&br_opId={5}", _accessToken, _operatorNo, _investunitId, _businessDate, _companyId, SecuUser.OpStation);
            string encryptStr = this.AESEncrypt(request);
            // The Base64 ciphertext travels as the single "r" query parameter.
            _browser.StartUrl = string.Format("{0}?r={1}", _jsUrlItem.GetAttribute("Url"), encryptStr);
        }

        /// <summary>
        /// 尝试启动
        /// </summary>
        /// <returns></returns>
        async Task TryStartAsync()
        {
            Reply<CYZTBrowserLoginResponse> reply = await this.LoginAsync();
            // Handles two failure levels: the reply itself failed, or the response carries a
            // non-zero ErrorNo, shown as "[code]message".
            if (reply.HasError)
            {
                this.IsLoginError = true;
                this.TipInfo = string.Format("{0}", reply.ErrorInfo);
            }
            else if (reply.Response.ErrorNo != 0)
            {
                this.IsLoginError = true;
                this.TipInfo = string.Format("[{0}]{1}", reply.Response.ErrorNo, reply.Response.ErrorInfo);
            }
            else
            {
                _accessToken = reply.Response.AccessToken;
                _operatorNo = reply.Response.OperatorNo;
                _investunitId = reply.Response.InvestunitId;
                _businessDate = reply.Response.BusinessDate;
                _companyId = reply.Response.CompanyId;
                this.IsLoginError = false;
                this.TipInfo = string.Empty;
            }
            // Set on every path, so the waiting browser handler is always released.
            this.IsLogined = true;
        }
    }
}
