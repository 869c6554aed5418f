/*
 * View model for a dialog that adds an OTC operator, resets an operator's password, or renames an
 * operator, with the mode chosen by the IsAdd and IsReset flags. OKCommand checks the input fields
 * in order, calls one of the three private async helpers, and shows the service's error text or
 * sets DialogResult to true. Each helper builds a request from SecuUser and the given fields and
 * returns the service reply unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Windows.Input;
namespace Bribebex.PTrade.OTCFund.ViewModels
{
    public class OperatorSetViewModel : Plugin
    {
        /// <summary>
        /// The dialog starts in add mode with operator kind '0'. A caller opens reset mode by
        /// setting IsReset and clearing IsAdd, or modify mode by clearing both.
        /// </summary>
        public OperatorSetViewModel()
        {
            this.OperatorKind = '0';
            this.IsAdd = true;
        }
        public bool? DialogResult
        {
            get => GetValue(() => DialogResult);
            set => SetValue(() => DialogResult, value);
        }
        /// <summary>
        /// OKCommand checks IsAdd before IsReset, so when both are true the dialog adds an
        /// operator.
        /// </summary>
        public bool IsAdd
        {
            get => GetValue(() => IsAdd);
            set => SetValue(() => IsAdd, value);
        }

        public bool IsReset
        {
            get => GetValue(() => IsReset);
            set => SetValue(() => IsReset, value);
        }
        /// <summary>
        /// Only reset and modify send OperatorNo. In add mode the service assigns the number and
        /// the success message shows it.
        /// </summary>
        public string OperatorNo
        {
            get => GetValue(() => OperatorNo);
            set => SetValue(() => OperatorNo, value);
        }

        public string OpPassword
        {
            get => GetValue(() => OpPassword);
            set => SetValue(() => OpPassword, value);
        }

        public string ReOpPassword
        {
            get => GetValue(() => ReOpPassword);
            set => SetValue(() => ReOpPassword, value);
        }

        /// <summary>
        /// A new list is built on every get, so bindings should read it once. Each Value is the
        /// kind's char code as text, which the binding maps onto the char OperatorKind.
        /// </summary>
        public List<object> OperatorKindList => new List<object>
        {
            new { Display = "全部权限", Value = TraderBusinessKind.OTCOperatorAllAuthority.ToString() },
            new { Display = "修改下属权限", Value = TraderBusinessKind.ModifySubordinatePermissions.ToString() },
        };

        public char OperatorKind
        {
            get => GetValue(() => OperatorKind);
            set => SetValue(() => OperatorKind, value);
        }

        public string OperatorName
        {
            get => GetValue(() => OperatorName);
            set => SetValue(() => OperatorName, value);
        }

        /// <summary>
        /// Puts focus on the name field when the dialog opens.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();

            FocusedElement = FocusedElement.OperatorName;
        }

        /// <summary>
        /// 确定
        /// </summary>
        public ICommand OKCommand => new DelegateCommand(async () =>
        {
            // Add and reset both need a password. An empty password is rejected before it is
            // compared with the confirmation, and focus moves to the field at fault.
            if (IsAdd || IsReset)
            {
                if (string.IsNullOrEmpty(OpPassword))
                {
                    MessageBox.Warn("操作员口令不能为空！", "警告");

                    FocusedElement = FocusedElement.OpPassword;

                    return;
                }

                if (OpPassword != ReOpPassword)
                {
                    MessageBox.Warn("操作员口令与确认口令不一致！", "警告");

                    FocusedElement = FocusedElement.ReOpPassword;

                    return;
                }
            }

            // A name is required when adding and when modifying. A reset sends only the number and
            // the password, so it skips this check.
            if (!IsReset && string.IsNullOrEmpty(OperatorName))
            {
                MessageBox.Error("操作员姓名不能为空！", "提示");

                FocusedElement = FocusedElement.OperatorName;

                return;
            }

            // IsIdle is cleared before the service call. Each error branch sets it back to true so
            // the user can edit and retry. On success it stays false, and the dialog result is set
            // instead.
            IsIdle = false;

            if (IsAdd)
            {
                var ret = await AddOperatorAsync(OpPassword, OperatorName, OperatorKind);

                if (ret.HasError)
                {
                    MessageBox.Error(ret.ErrorInfo, "提示");
                    IsIdle = true;
                    return;
                }

                // The new operator's number comes from the reply, so it is read only after
                // HasError has been ruled out.
                MessageBox.Success($"操作员添加成功({ret.Response.OperatorNo})", "提示");
            }
            else if (IsReset)
            {
                var ret = await ResetOperatorAsync(OperatorNo, OpPassword);

                if (ret.HasError)
                {
                    MessageBox.Error(ret.ErrorInfo, "提示");
                    IsIdle = true;
                    return;
                }
            }
            else
            {
                var ret = await ModifyOperatorAsync(OperatorNo, OperatorName);

                if (ret.HasError)
                {
                    MessageBox.Error(ret.ErrorInfo, "提示");
                    IsIdle = true;
                    return;
                }
            }

            // This line is reached only after the chosen call returns without HasError, so a true
            // result means the change was accepted.
            DialogResult = true;
        });

        /// <summary>
        /// 取消
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(() => DialogResult = false);

        /// <summary>
        /// 添加操作员
        /// </summary>
        /// <param name="opPassword">操作员口令</param>
        /// <param name="operatorName">操作员姓名</param>
        /// <param name="operatorKind">操作员类别</param>
        private async Task<Reply<OTCOperatorAddResponse>> AddOperatorAsync(string opPassword, string operatorName, char operatorKind)
        {
            // SecuUser supplies the session context for the request. The reply is returned as is,
            // and OKCommand reads HasError and ErrorInfo from it.
            var request = new OTCOperatorAddRequest(SecuUser)
            {
                OpPassword = opPassword,
                OperatorName = operatorName,
                OperatorKind = operatorKind
            };

            return await OTCFundService.Instance.Api.AddOTCOperator(request);
        }
        /// <summary>
        /// 修改操作员
        /// </summary>
        private async Task<Reply<OTCOperatorModResponse>> ModifyOperatorAsync(string operatorNo, string operatorName)
        {
            // Sends only the number and the new name. The password fields are not used in this
            // mode.
            var request = new OTCOperatorModRequest(SecuUser)
            {
                OperatorNo = operatorNo,
                OperatorName = operatorName
            };

            return await OTCFundService.Instance.Api.ModOTCOperator(request);
        }

        /// <summary>
        /// 口令重置
        /// </summary>
        private async Task<Reply<OTCOperatorPwdResetResponse>> ResetOperatorAsync(string operatorNo, string opPassword)
        {
            // Sends the number and the new password. OKCommand has already checked the password
            // against its confirmation.
            var request = new OTCOperatorPwdResetRequest(SecuUser)
            {
                OperatorNo = operatorNo,
                OpPassword = opPassword
            };

            return await OTCFundService.Instance.Api.ResetOTCOperatorPwd(request);
        }
    }
}
