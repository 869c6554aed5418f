/*
 * Decides whether an AI strategy pool is offered and builds the strategy pool plugins that the
 * view hosts. The constructor first runs the licence check, which sets IsShowAIStrategy from a
 * configuration item or from an encrypted key file. Only when that flag is true does it fetch and
 * configure an AI pool plugin. A custom pool plugin is created in every case. Both pools are set
 * up by UpdateParam with a flag and by UpdateGroup with the same group number, 168.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("ZALBELIXStrategyQueryViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXStrategyQueryViewModel : Plugin
    {
        public ZALBELIXStrategyQueryViewModel()
        {
            // This must run before the branch below, because it is the only code here that sets
            // IsShowAIStrategy.
            GetShowAIStrategy();
            if( IsShowAIStrategy )
            {
                AIStrategyPoolPlugin = IoC.Get<IPlugin>("ZALBELIXStrategyPoolViewModel");
                // Passing true marks this instance as the AI pool; the custom pool below receives
                // false, and both are given group 168.
                AIStrategyPoolPlugin.UpdateParam(true);
                AIStrategyPoolPlugin.UpdateGroup(168);
               
            }
            CustomStrategyPoolPlugin = IoC.Get<IPlugin>("ZALBELIXStrategyPoolViewModel");
            CustomStrategyPoolPlugin.UpdateParam(false);
            CustomStrategyPoolPlugin.UpdateGroup(168);
           
        }

        public override void OnOpened()
        {
           
        }

        /// <summary>
        /// 用户策略池
        /// </summary>
        public IPlugin CustomStrategyPoolPlugin
        {
            get { return GetValue(() => CustomStrategyPoolPlugin); }
            set { SetValue(() => CustomStrategyPoolPlugin, value); }
        }

        /// <summary>
        /// 是否显示智能优选
        /// </summary>
        public bool IsShowAIStrategy
        {
            get { return GetValue(() => IsShowAIStrategy); }
            set { SetValue(() => IsShowAIStrategy, value); }
        }

        /// <summary>
        /// AI策略池
        /// </summary>
        public IPlugin AIStrategyPoolPlugin
        {
            get { return GetValue(() => AIStrategyPoolPlugin); }
            set { SetValue(() => AIStrategyPoolPlugin, value); }
        }

        /// <summary>
        /// Sets IsShowAIStrategy to true if the configuration item fsXD equals a fixed code, or if
        /// Assets/fsk.key decrypts to a 32-character string with "8490" starting at index 12;
        /// otherwise it sets it to false. Any exception, such as bad Base64, a failed decryption or
        /// an unreadable file, is swallowed, and the property then keeps whatever value it already
        /// had.
        /// </summary>
        private void GetShowAIStrategy()
        {
            try
            {
                // The null-conditional operator makes a missing configuration item yield null,
                // which fails the comparison and falls through to the key file check.
                var key = Global.SystemConfig.GetItem("fsXD")?.Value;
                if (key == "YOUR_VIP_CODE")
                {
                    IsShowAIStrategy = true;
                    return;
                }

                var fileKeyPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "fsk.key");
                if (File.Exists(fileKeyPath))
                {
                    using (StreamReader sr = new StreamReader(fileKeyPath, Encoding.Default))
                    {
                        string licenseText = sr.ReadToEnd();
                        sr.Close();
                        if (licenseText != null && licenseText != "")
                        {
                            var secretKey = "YOUR_LICENSE_KEY";
                            byte[] r1 = Convert.FromBase64String(licenseText);
                            // The file text is Base64 of Rijndael ciphertext in ECB mode with
                            // PKCS7 padding, keyed by the UTF-8 bytes of secretKey. If that byte
                            // length is not a valid key size, or the padding is wrong, the call
                            // throws into the empty catch.
                            byte[] r2 = new RijndaelManaged { Key = Encoding.UTF8.GetBytes(secretKey), Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 }.CreateDecryptor().TransformFinalBlock(r1, 0, r1.Length);
                            var ronginfo = Encoding.UTF8.GetString(r2);
                            // Substring(12, 4) takes the characters at indices 12 to 15, so a
                            // decrypted string of 32 characters has room for the check.
                            if (ronginfo.Length == 32 && ronginfo.Substring(12, 4) == "8490")
                            {
                                IsShowAIStrategy = true;
                                return;
                            }
                        }
                    }
                }
                IsShowAIStrategy = false;
            }
            catch { }
        }

       
    }
}
