/*
 * A WPF templated control signs the current trading user into a web portal with a direct HTTP
 * request, then gives the session cookies it gets back to an embedded Chromium browser.
 * OnApplyTemplate finds the browser part, runs the login synchronously through bindCookie, hooks
 * the load and popup events, and starts loading the portal index. The login posts the operator
 * number, the password encrypted with Rijndael in CBC mode, and a field built from a MAC address
 * and a CPU id. The key is hashed from seedString and the IV is taken from that key. After frame
 * loads, href copies the captured cookies into the browser once, guarded by isFinishSetCookie, and
 * then loads the index again so the page runs inside the session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using TORREBEX.WPF.WebBrowser;
using TORREBEX.WPF.WebBrowser.CefSharp100;
using QUABERIX.Core;
using Newtonsoft.Json;
using System.Management;
using System.Web.Security;
using Models;
using HttpRequests;
using HttpResults;
using Enums;

namespace QUABERIX.Community
{
    [TemplatePart(Name = PART_Browser, Type = typeof(CefWebBrowser))]
    public class QuaberixCommunityPboxFly:ComponentBase
    {
        internal const string PART_Browser = "PART_Browser";
        private CefWebBrowser CefWebBrowser;
        /// <summary>
        /// KeyFromSeed reads the first character of this text and a prefix of it, so it must be
        /// non-empty ASCII and at least as long as that prefix.
        /// </summary>
        private string seedString;
        /// <summary>
        /// Assigned by bindCookie before any handler is attached. GetWebCookies never returns null,
        /// so after a login this is set, but its Cookies may be null.
        /// </summary>
        private SessionData cookieModel;
        /// <summary>
        /// Set once the cookies have been pushed. Without it, the FrameLoadEnd raised by href's own
        /// reload would wipe the cookies and inject them again on every load.
        /// </summary>
        private bool isFinishSetCookie;

        public QuaberixCommunityPboxFly()
        {
            this.seedString = "<key-seed-placeholder-32-chars>";
        }

        static QuaberixCommunityPboxFly()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(QuaberixCommunityPboxFly),
                new FrameworkPropertyMetadata(typeof(QuaberixCommunityPboxFly)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast turns a missing part or a part of the wrong type into null, and the
            // check below turns that null into an exception.
            CefWebBrowser = GetTemplateChild(PART_Browser) as CefWebBrowser;

            if (CefWebBrowser == null)
            {
                throw new ArgumentNullException($"在{GetType().FullName}类库下{GetType().Name}类的OnApplyTemplate方法中template不存在{PART_Browser}控件!");
            }

            // The login blocks the UI thread until the HTTP response arrives. Because it runs
            // before the handlers are attached and before the first Load, cookieModel is already
            // set when href first runs.
            bindCookie();

            CefWebBrowser.FrameLoadEnd += CefWebBrowser_FrameLoadEnd;

            CefWebBrowser.BeforePopupEvent += CefWebBrowser_BeforePopupEvent;

            CefWebBrowser.Load("https://client.portal-one.example/main/index");
        }

        /// <summary>
        /// The popup does not open a new window. Its target URL replaces the current page, and
        /// Handled = true stops the browser's own popup handling.
        /// </summary>
        private void CefWebBrowser_BeforePopupEvent(object sender, BeforePopupEventArgs e)
        {
            CefWebBrowser.Load(e.TargetUrl);
            e.Handled = true;
        }

        /// <summary>
        /// The handler may run on a browser thread, so Dispatcher.Invoke moves href onto the
        /// control's thread, where the browser's properties are read.
        /// </summary>
        private void CefWebBrowser_FrameLoadEnd(object sender, CefLoadEndEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                href();
            }));
        }

        private void bindCookie()
        {
            var userId= QuaberixContext.TradeAdapter.UserInfo.OperatorNo;
            var password = QuaberixContext.TradeAdapter.UserInfo.Password;
            // The key is a 32-character lowercase hex MD5 string. Its 16 even-index characters
            // become the IV, so the two encode to 32 and 16 bytes, which is a 256-bit key and a
            // 128-bit IV.
            var rand = KeyFromSeed();

            var random = IvFromKey(rand);

            var bs = EncryptText(password, rand, random);

            var clientForm = new HttpRequestBuilder();
            clientForm.SetReferer("https://client.portal-one.example/");
            clientForm.SetUrl("https://client.portal-one.example/login");
            clientForm.SetMethod(HttpMethod.POST);
            clientForm.AddFormField("custid", userId);
            // EncryptText pads the password to 32 characters. A password of up to 32 ASCII
            // characters therefore encrypts to two data blocks plus one padding block: 48 bytes,
            // or 96 hex characters. Substring(0, 64) keeps the first two blocks and drops the
            // padding block.
            clientForm.AddFormField("pswd", ByteToString(bs).Substring(0, 64));

            // MacA and CPU each return an empty string on failure. With both lookups failing, this
            // field is just "|".
            var body = MacA() + "|" + CPU();

            clientForm.AddFormField("security",body);

            var loginResult = clientForm.Send();

            this.cookieModel= GetWebCookies(loginResult);
        }

        /// <summary>
        /// Parses the login response body as JSON into a SessionData. If parsing throws or yields
        /// null (an empty body gives null), it returns a fresh instance holding an error message
        /// and no cookies. href checks Cookies for null, so after a failed login it injects
        /// nothing. Cookies are attached only when the body parsed.
        /// </summary>
        private static SessionData GetWebCookies(HttpResult result)
        {
            SessionData model;
            try
            {
                model = JsonConvert.DeserializeObject<SessionData>(result.Body());
            }
            catch
            {
                model = new SessionData();
                model.SetErrorMessage("没有获得ticket。");
            }

            if (model == null)
            {
                model = new SessionData();
                model.SetErrorMessage("没有获得ticket。");
            }
            else
            {
                model.Cookies = GetAllCookies(result.Cookies());

                model.CookieContainer = result.Cookies();
            }

            return model;
        }

        /// <summary>
        /// CookieContainer offers no public way to list the cookies of every domain. This method
        /// reads its non-public m_domainTable by reflection; each entry is a per-domain object
        /// whose non-public m_list maps paths to CookieCollections. It then flattens every
        /// collection into one list.
        /// </summary>
        private static List<Cookie> GetAllCookies(CookieContainer cookieContainer)

        {
            List<Cookie> lstCookies = new List<Cookie>();

            Hashtable table = (Hashtable)cookieContainer.GetType().InvokeMember("m_domainTable",
                    BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, cookieContainer, new object[] { });

            foreach (object pathList in table.Values)
            {
                SortedList lstCookieCol = (SortedList)pathList.GetType().InvokeMember("m_list",
                      BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.Instance, null, pathList, new object[] { });
                foreach (CookieCollection colCookies in lstCookieCol.Values)
                    foreach (Cookie c in colCookies) lstCookies.Add(c);
            }

            return lstCookies;
        }

        /// <summary>
        /// Builds the encryption key from seedString. The ASCII code of the first character, taken
        /// mod 32, gives a prefix length between 0 and 31, and that prefix is appended to the seed
        /// before hashing. For example, a seed starting with 'A' (65) gives 65 % 32 = 1, so one
        /// character is appended and a 32-character seed hashes as 33 characters.
        /// </summary>
        private string KeyFromSeed()
        {
            var ascEncoding = new ASCIIEncoding();

            var firstCharBytes = ascEncoding.GetBytes(seedString.Substring(0, 1));

            var number = firstCharBytes[0];

            var seedPrefix = seedString.Substring(0, number % 32);

            var keySource = seedString + seedPrefix;

            // The hash comes back as uppercase hex. Lowering it gives the 32 lowercase characters
            // that IvFromKey and the cipher key then use byte for byte.
            return FormsAuthentication.HashPasswordForStoringInConfigFile(keySource, "MD5")
                .ToLower();
        }

        /// <summary>
        /// Returns the ProcessorId of the first processor that reports one. It returns an empty
        /// string when none does or when the WMI query throws.
        /// </summary>
        private static string CPU()
        {
            string cpuInfo;
            try
            {
                string cpuid = "";
                ManagementClass mc = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo["ProcessorId"] != null)
                    {
                        cpuid = mo["ProcessorId"].ToString();
                        break;
                    }
                }
                cpuInfo = cpuid;
            }
            catch
            {
                cpuInfo = "";
            }

            return cpuInfo;
        }

        /// <summary>
        /// Takes the first network adapter whose IPEnabled is true and which has a MacAddress. Any
        /// exception during the WMI query or the casts yields an empty string instead.
        /// </summary>
        private static string MacA()
        {
            string mac;
            try
            {
                string address = "";
                ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection instances = managementClass.GetInstances();
                foreach (ManagementObject managementObject in instances)
                {
                    if ((bool)managementObject["IPEnabled"] && managementObject["MacAddress"] != null)
                    {
                        address = ((string[])managementObject["MacAddress"])[0];
                        break;
                    }
                }
                mac = address;
            }
            catch
            {
                mac = "";
            }
            return mac;
        }


        /// <summary>
        /// Keeps the characters at indices 0, 2, …, 30 of a 32-character key, so
        /// "0123456789abcdef…" gives "02468ace…", 16 characters in all. A key of any other length
        /// gives an empty IV.
        /// </summary>
        private string IvFromKey(string key)
        {
            var iv = "";

            if (32 != key.Length)
            {
                iv = "";
            }
            else
            {
                for (int i = 0; i < key.Length; i++)
                {
                    if (0 == i % 2)
                    {
                        iv = string.Concat(iv, key[i].ToString());
                    }
                }
            }

            return iv;
        }

        /// <summary>
        /// Pads the text with spaces to 32 characters and uses the UTF-8 bytes of key and iv
        /// directly as the cipher's key and IV. The key must encode to 16, 24 or 32 bytes and the
        /// IV to 16 bytes, or the property setters throw. Padding is the provider's default, so
        /// whole blocks gain an extra padding block.
        /// </summary>
        private static byte[] EncryptText(string plainText, string key, string iv)
        {
            string s = plainText.PadRight(32, ' ');

            byte[] bytes = Encoding.UTF8.GetBytes(key);
            byte[] bytes2 = Encoding.UTF8.GetBytes(s);
            RijndaelManaged rijndaelManaged = new RijndaelManaged();
            rijndaelManaged.Key = bytes;
            rijndaelManaged.Mode = CipherMode.CBC;
            rijndaelManaged.IV = Encoding.UTF8.GetBytes(iv);
            ICryptoTransform cryptoTransform = rijndaelManaged.CreateEncryptor();
            return cryptoTransform.TransformFinalBlock(bytes2, 0, bytes2.Length);
        }

        /// <summary>
        /// Writes each byte as two hex digits and lowercases the result, so {0x0A, 0xFF} becomes
        /// "0aff".
        /// </summary>
        private static string ByteToString(byte[] data)
        {
            string text = "";
            for (int i = 0; i < data.Length; i++)
            {
                byte b = data[i];
                text += $"{b:X2}";
            }

            return text.Replace("-", "").ToLower();
        }

        /// <summary>
        /// The first time the browser reports the exact index address after a login that produced
        /// cookies, this clears every browser cookie and copies each captured cookie over field by
        /// field. The flag is set before the copy loop, so the FrameLoadEnd raised by the final
        /// Load fails the check and does not inject again.
        /// </summary>
        private void href()
        {
            // The address is compared exactly, so an index URL with a query string or a fragment
            // does not trigger the injection.
            if (CefWebBrowser.Address == "https://client.portal-one.example/main/index" && cookieModel != null && cookieModel.Cookies != null && !isFinishSetCookie)
            {
                CefWebBrowser.DeleteAllCookies();
                isFinishSetCookie = true;


                foreach (var cookie in cookieModel.Cookies)
                {
                    CefCookie cefCookie = new CefCookie();

                    // System.Net.Cookie.TimeStamp records when the cookie was created, which maps
                    // onto the CEF creation time.
                    cefCookie.Creation=cookie.TimeStamp;

                    cefCookie.Domain = cookie.Domain;
                    cefCookie.Expires = cookie.Expires;
                    cefCookie.HttpOnly = cookie.HttpOnly;
                    cefCookie.Name = cookie.Name;
                    cefCookie.Path = cookie.Path;
                    cefCookie.Secure = cookie.Secure;
                    cefCookie.Value = cookie.Value;


                    CefWebBrowser.SetCookie(cefCookie);
                }

                // The index is loaded again so that its request carries the session cookies just
                // set.
                CefWebBrowser.Load("https://client.portal-one.example/main/index");
            }
        }

    }
}
