/*
 * View model for the credit-account login dialog. OnOpened creates the captcha refresh request,
 * finds the password box in the view and reads the operating group code from system config.
 * LoginCommand runs verifyInput, which checks each field in turn, compares the typed captcha with
 * the expected one and then calls the API's OtherLogin. The dialog closes with result true only
 * when every check and the login call succeed. Otherwise ErrorInfo holds the reason and the dialog
 * stays open.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using QUABERIX.Core;
using QUABERIX.Tool.CodeEditor;
using TORREBEX.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{

    /// <summary>
    /// 信用账户内部登录的视图模型类
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QuantizationCreditLoginViewModel", typeof(IPlugin))]
    public class QuantizationCreditLoginViewModel : Plugin
    {
        // 信用账户密码框对象
        public HsSecureTextBox CreditPassword = null;
        // 验证码刷新请求
        InteractionRequest _captchaRefreshRequest;
        // 券商配置项
        string _operatingGroupCode = "10222";

        ///////////////////////
        // 构造
        public QuantizationCreditLoginViewModel()
        {
        }

        /// <summary>
        /// 当插件创建完成时触发
        /// </summary>
        public override void OnOpened()
        {
            // Must run before verifyInput, which raises this request on a captcha mismatch; until
            // OnOpened runs the property is null.
            this.CaptchaRefreshRequest = new InteractionRequest();
            // Finds the box named "txtCreditPassword" in the view's visual tree; verifyInput reads
            // its Text and Value, so the view must already contain this control.
            this.CreditPassword = VisualTreeOper.FindFirstVisualChild<HsSecureTextBox>(base.View, "txtCreditPassword");
            ConfigItem item = base.Global.SystemConfig.GetItem("OPERATING_GROUP_CODE");
            // Without this config item the default "10222" is kept; a present item replaces it
            // even if its value is empty.
            if (item != null)
            {
                this._operatingGroupCode = item.Value;
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public ICommand LoginCommand
        {
            get
            {
                // A new command is built on each read of the property; the dialog closes with true
                // only if verifyInput returns true.
                return new DelegateCommand(() =>
                {
                    // 验证输入
                    if (this.verifyInput())
                    {
                        // 对话框关闭
                        this.TryClose(true);
                    }
                });
            }
        }

        /// <summary>
        /// 验证码刷新请求
        /// </summary>
        public InteractionRequest CaptchaRefreshRequest
        {
            get
            {
                return this._captchaRefreshRequest;
            }
            private set
            {
                this._captchaRefreshRequest = value;
            }
        }

        /// <summary>
        /// 信用账户
        /// </summary>
        public string CreditAccount
        {
            get
            {
                // Like the other bound properties, the value is stored through the base class
                // GetValue/SetValue using the property expression, not in a field here.
                return this.GetValue(() => this.CreditAccount);
            }
            set
            {
                this.SetValue(() => this.CreditAccount, value);
            }
        }

        /// <summary>
        /// 验证码输入
        /// </summary>
        public string TextCaptcha
        {
            get
            {
                return this.GetValue(() => this.TextCaptcha);
            }
            set
            {
                this.SetValue(() => this.TextCaptcha, value);
            }
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo
        {
            get
            {
                return this.GetValue(() => this.ErrorInfo);
            }
            set
            {
                this.SetValue(() => this.ErrorInfo, value);
            }
        }

        /// <summary>
        /// 验证码
        /// </summary>
        public string Captcha
        {
            get
            {
                return this.GetValue(() => this.Captcha);
            }
            set
            {
                this.SetValue(() => this.Captcha, value);
            }
        }

        /// <summary>
        /// 验证输入
        /// </summary>
        bool verifyInput()
        {
            // The checks run in a fixed order and stop at the first failure, so one message shows
            // at a time; an empty account with an empty captcha reports only the account.
            if (String.IsNullOrEmpty(this.CreditAccount))
            {
                this.ErrorInfo = "信用账户不能为空";
                base.Focus(() => this.CreditAccount);
                return false;
            }
            else if (String.IsNullOrEmpty(CreditPassword.Text))
            {
                // Emptiness is tested on the box's Text, while the login call sends the decoded
                // Value.
                this.ErrorInfo = "信用账户密码不能为空";
                base.Focus(() => this.CreditPassword);
                return false;
            }
            else if (String.IsNullOrEmpty(this.TextCaptcha))
            {
                this.ErrorInfo = "验证码不能为空";
                base.Focus(() => this.TextCaptcha);
                return false;
            }
            else if (this.TextCaptcha != this.Captcha)
            {
                // The comparison is exact and case-sensitive, so "ab12" against "AB12" fails;
                // focus moves to the captcha field and the refresh request is raised.
                this.ErrorInfo = "验证码有误，请重新输入";
                base.Focus(() => this.TextCaptcha);
                this.CaptchaRefreshRequest.Raise();
                return false;
            }
            else
            {
                // 校验用户信息
                QuantizationApiResult result = QuantizationStatic.GetApi().OtherLogin(this.CreditAccount, HsSecureTextBox.Decode(CreditPassword.Value), null, this._operatingGroupCode);
                // ErrorNo 0 counts as success: a wait message is shown and control reaches return
                // true. Any other number shows the API's own ErrorInfo and keeps the dialog open.
                if (result.ErrorNo == 0)
                {
                    this.ErrorInfo = "请稍后...";
                }
                else
                {
                    this.ErrorInfo = result.ErrorInfo;
                    return false;
                }
            }

            return true;
        }
    }
}
