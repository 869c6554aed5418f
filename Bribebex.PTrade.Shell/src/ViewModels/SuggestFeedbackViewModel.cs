/*
 * Collects a user's written feedback and emails it using SMTP settings read from the system
 * configuration. When opened, the screen prefills the client name from the logged-in securities
 * user and clears the phone and message fields. OnSuggest builds the message in one guarded step
 * and sends it in a second, so configuration problems and delivery failures show different error
 * dialogs. Only a successful send closes the screen.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;
using System.Net.Mail;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using Bribebex.Core;
using Bribebex.License;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
    [Export(@"SuggestFeedbackViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SuggestFeedbackViewModel : Screen
    {
        /// <summary>
        /// Resolved once per instance from the container; the `as` cast yields null if the
        /// registered IGlobal is not a Global, and both OnOpened and OnSuggest read through this
        /// field.
        /// </summary>
        private Global Global = IoC.Get<Bribebex.TradeApi.IGlobal>() as Global;

        public string ClientName { get { return GetValue(() => ClientName); } set { SetValue(() => ClientName, value); } }
        public string TelNumber { get { return GetValue(() => TelNumber); } set { SetValue(() => TelNumber, value); } }
        public string SuggestMessage { get { return GetValue(() => SuggestMessage); } set { SetValue(() => SuggestMessage, value); } }

        public override void OnOpened()
        {
            this.ClientName = this.Global.SecuUser.ClientName;
            this.TelNumber = this.SuggestMessage = String.Empty;
            Focus(() => this.SuggestMessage);
        }

        readonly string SUGGESTMAILSUBJECT = @"[会员综合服 软件反馈]{0}-{1}";
        readonly string SUGGESTMAILBODY = @"
极速交易软件反馈：

{0}

客户姓名： {1}
客户电话： {2}

软件版本： {3}

";

        public ICommand SuggestCommand { get { return new DelegateCommand(OnSuggest); } }

        public void OnSuggest()
        {
            using (MailMessage mail = new MailMessage())
            using (SmtpClient sc = new SmtpClient())
            {
            // All mail settings come from attributes of this one configuration item; a null item,
            // or a null sender or recipient attribute, makes the calls below throw inside the
            // first try block.
            ConfigItem item = Global.SystemConfig.GetItem("反馈邮件");
            try
            {
                string host = item.GetAttribute("服务器");
                string _from = item.GetAttribute("发件人");
                string pwd = item.GetAttribute("口令");
                // Recipient lists are semicolon-separated; a list such as "a;b;" splits into "a",
                // "b" and an empty entry, which the loops below skip.
                string[] to = item.GetAttribute("收件人").Split(';');
                string[] cc = item.GetAttribute("抄送").Split(';');
                string companyCode = item.GetAttribute("营业部代码");

                sc.DeliveryMethod = SmtpDeliveryMethod.Network;
                sc.Host = host;
                sc.Port = 25;
                // The SMTP user name is the part of the sender address before '@', and the stored
                // password goes through LicenseHelper.Decrypt before use.
                sc.Credentials = new NetworkCredential(_from.Split('@')[0], LicenseHelper.Decrypt(pwd));

                mail.From = new MailAddress(_from, this.ClientName);
                foreach (var s in to)
                    if (!String.IsNullOrEmpty(s))
                        mail.To.Add(s);
                foreach (var s in cc)
                    if (!String.IsNullOrEmpty(s))
                        mail.CC.Add(s);

                mail.Subject = string.Format(SUGGESTMAILSUBJECT, DateTime.Now.ToString("yyyyMMdd"), companyCode);
                mail.Body = String.Format(SUGGESTMAILBODY, this.SuggestMessage, this.ClientName, this.TelNumber, AppEnvironment.AppVersion);
                mail.IsBodyHtml = false;
                mail.Priority = MailPriority.High;
            }
            catch (Exception ex)
            {
                // Any exception while reading settings or building addresses ends here: it is
                // logged, a configuration error is shown, and nothing is sent.
                TORREBEX.WPF.Core.UcfContext.LogException(ex);
                Bribebex.WPF.Core.MessageBox.Error("反馈邮件发送失败，请检查是否存在配置错误", "反馈邮件");
                return;
            }
            try
            {
                sc.Send(mail);
                Bribebex.WPF.Core.MessageBox.Success("非常感谢您对综合服系统提出的改进意见，我们会尽快进行处理并回复您。", "发送成功");
                this.TryClose();
            }
            catch (SmtpException se)
            {
                // On a delivery failure the screen stays open with the typed text kept, and focus
                // returns to the message box so the user can retry.
                TORREBEX.WPF.Core.UcfContext.LogException(se);
                Bribebex.WPF.Core.MessageBox.Error(se.Message, "发送失败");
                this.Focus(() => this.SuggestMessage);
            }
            }
        }
    }
}
