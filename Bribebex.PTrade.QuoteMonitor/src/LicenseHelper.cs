/*
 * Checks a license file in the application base directory against the given user and grades how
 * far its date lies past the user's init date. CheckLicence reads the file as Base64 text and
 * decrypts it with Rijndael in ECB mode. It expects a 32-character result that holds an account in
 * characters 0–11 and a yyyyMMdd date in characters 16–23. It returns a LicenseInfo whose
 * LicenceDate can then be passed to GetLicenceWarnLevel. Every failure, including any thrown
 * exception, comes back as HasError with a message rather than propagating.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Bribebex.PBOXFAST.Infrastructure;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.QuoteMonitor
{
    /// <summary>
    /// License辅助类
    /// </summary>
    public static class LicenseHelper
    {
        /// <summary>
        /// 许可验证
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LicenseInfo CheckLicence(SecuUser secuUser)
        {
            try
            {
                string licenseFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "license.lic");
                if (File.Exists(licenseFilePath))
                {
                    using (StreamReader reader = new StreamReader(licenseFilePath, Encoding.Default))
                    {
                        string data = reader.ReadToEnd();
                        reader.Close();
                        if ((data != null) && (data != ""))
                        {
                            string key = "REPLACE_WITH_24CHAR_KEY!";
                            byte[] bytesData = Convert.FromBase64String(data);
                            RijndaelManaged aes = new RijndaelManaged() { Key = Encoding.UTF8.GetBytes(key), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
                            ICryptoTransform icrypto = aes.CreateDecryptor();
                            byte[] decryptedBytes = icrypto.TransformFinalBlock(bytesData, 0, bytesData.Length);
                            string decrypted = Encoding.UTF8.GetString(decryptedBytes);
                            // A decrypted text of any other length falls through to the final
                            // error, the same as an empty or missing file.
                            if (decrypted.Length == 32)
                            {
                                string licenseFundAccount = decrypted.Substring(0, 12);
                                // Twelve nines act as a wildcard account and skip both account
                                // checks.
                                if (licenseFundAccount != "999999999999")
                                {
                                    if(decrypted.Substring(0, secuUser.FundAccount.Length) != secuUser.FundAccount)
                                    {
                                        return new LicenseInfo { HasError = true, ErrorInfo = "License文件不正确！" };
                                    }
                                    // Shorter accounts are left-aligned and zero-padded. For
                                    // FundAccount 12345678, characters 8–11 must parse to zero, as
                                    // with 0000, and non-digits make int.Parse throw into the
                                    // catch.
                                    if(secuUser.FundAccount.Length<12 && (int.Parse(decrypted.Substring(secuUser.FundAccount.Length, 12 - secuUser.FundAccount.Length))!=0))
                                    {
                                        return new LicenseInfo { HasError = true, ErrorInfo = "License文件账户不正确！" };
                                    }
                                }

                                //licence时间判断
                                string dtLicenseInit = decrypted.Substring(16, 8);
                                // The license holds while its date is on or after the user's
                                // InitDate, and characters 12–15 are never read. ParseExact throws
                                // into the catch if either value is not an 8-digit yyyyMMdd.
                                DateTime requestInitDate = DateTime.ParseExact(dtLicenseInit, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                DateTime dtInit = DateTime.ParseExact(secuUser.InitDate.ToString(), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                if (requestInitDate < dtInit)
                                {
                                    return new LicenseInfo { HasError = true, ErrorInfo = string.Format("license文件失效(失效日期:{0} 用户初始化日期:{1})，请联系恒远客服更换有效License文件。", requestInitDate.ToString("yyyy/MM/dd"), dtInit.ToString("yyyy/MM/dd")) };
                                }

                                return new LicenseInfo { HasError = false, ErrorInfo = string.Empty, LicenceDate = requestInitDate };
                            }

                        }
                    }
                }
                return new LicenseInfo { HasError = true, ErrorInfo = "请放置有效License文件!" };
            }
            catch (Exception ex)
            {
                return new LicenseInfo { HasError = true, ErrorInfo = "系统出现异常请联系恒远客服处理!请提供任务管理器下的YQuant.app.exe进程日志文件。" + string.Format("[错误信息:{0}]", ex.Message) };
            }
        }

        /// <summary>
        /// 获取许可信息提示级别
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static LicenceWarnLevel GetLicenceWarnLevel(DateTime licenceDate, DateTime initDate)
        {
            // TimeSpan.Days truncates and can be negative. A gap of 31 days returns Save, while 30
            // days, 30 days 23 hours, or a licence date before initDate all return Warn.
            if (licenceDate.Subtract(initDate).Days > 30)
            {
                return LicenceWarnLevel.Save;
            }
            else
            {
                return LicenceWarnLevel.Warn;
            }
        }
    }

}
