/*
 * Locks and unlocks the trading screens. Locking hides the login and floating menu windows, closes
 * most of the others and sets the lock flag both here and on Global. Unlocking checks the entered
 * operator number and password against the session's own values, then restores the hidden windows
 * and clears the form. OnOpened must run first, because it captures the expected operator number
 * and subscribes to lock messages; until then the expected name is empty. Wrong entries are
 * counted, and past the limit an exit message is published after a one-second delay.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
	public class LockViewModel : Plugin
	{
		/// <summary>
		/// Counts the failed unlock attempts since the last successful unlock; only Clear resets
		/// it.
		/// </summary>
		private int OverAttempts;

		private string username;

		private bool overTimes;

		public bool OverTimes
		{
			get
			{
				return overTimes;
			}
			private set
			{
				overTimes = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				return	base.GetValue(() => IsLocked);
			}
			set
			{
				base.SetValue(() => IsLocked, value);
			}
		}

		public string OperatorNo
		{
			get
			{
				return	base.GetValue(() => OperatorNo);
			}
			set
			{
				base.SetValue(() => OperatorNo, value);
			}
		}

		public string Password
		{
			get
			{
				return	base.GetValue(() => Password);
			}
			set
			{
				base.SetValue(() => Password, value);
			}
		}

		public string Message
		{
			get
			{
				return	base.GetValue(() => Message);
			}
			set
			{
				base.SetValue(() => Message, value);
			}
		}

		public bool IsPasswordLengthLimit
		{
			get
			{
				return	base.GetValue(() => IsPasswordLengthLimit);
			}
			set
			{
				base.SetValue(() => IsPasswordLengthLimit, value);
			}
		}

		public int PasswordMaxLength
		{
			get
			{
				return	base.GetValue(() => PasswordMaxLength);
			}
			set
			{
				base.SetValue(() => PasswordMaxLength, value);
			}
		}

		public LockViewModel()
		{
			username = string.Empty;
			IsPasswordLengthLimit = !string.IsNullOrEmpty(SettingService.Read<string>("PasswordMaxLength"));
			if (IsPasswordLengthLimit)
			{
				// Once the setting is present it must hold an integer string, since int.Parse
				// throws on anything else.
				PasswordMaxLength = int.Parse(SettingService.Read<string>("PasswordMaxLength"));
			}
		}

		public ICommand LockCommand
		{
			get
			{
				return new DelegateCommand(OnLock);
			}
		}

		public ICommand UnLockCommand
		{
			get
			{
				return new DelegateCommand(OnUnLock);
			}
		}

		private void OnLock()
		{
			Hide();
			IsLocked = true;
			base.Global.IsLocked = true;
		}

		private void OnUnLock()
		{
			// With this setting on, the typed password is replaced by the Base64 of its bytes in
			// the system default encoding before any check. The stored value must then be in the
			// same form, and the bound Password shows the encoded text.
			if (SettingService.Read<bool>("enalbe_encryption_debug") && !string.IsNullOrEmpty(Password))
			{
				byte[] bytes = Encoding.Default.GetBytes(Password);
				Password = Convert.ToBase64String(bytes);
			}
			if (string.IsNullOrEmpty(OperatorNo))
			{
				Message = "请输入操作员号";
				base.FocusedElement = FocusedElement.FirstControl;
				return;
			}
			if (string.IsNullOrEmpty(Password))
			{
				Message = "请输入密码";
				base.FocusedElement = FocusedElement.SecondControl;
				return;
			}
			string password;
			// The expected password comes from quota distribution when that is enabled, otherwise
			// from the OTC operator in OTC direct mode, and otherwise from the securities user.
			if (QuotaDistributionService.EnableQuotaDistribution)
			{
				password = QuotaDistributionService.GetTraderPassword();
			}
			else if (base.Global.IsOTCDirectMode)
			{
				password = base.Global.OTCOperator.OpPassword;
			}
			else
			{
				password = base.SecuUser.Password;
			}
			// A wrong operator number counts as a failed attempt, just like a wrong password.
			if (OperatorNo != username || Password != password)
			{
				// Once over the limit, the message set by OverAttemptsLimit stays in place and
				// focus is not moved.
				OverTimes = OverAttemptsLimit();
				if (!OverTimes)
				{
					Message = "密码错误";
					base.FocusedElement = FocusedElement.SecondControl;
				}
			}
			else
			{
				IsLocked = false;
				base.Global.IsLocked = false;
				Clear();
				Show();
				LockService.Instance.Start();
			}
		}

		public override void OnOpened()
		{
			base.OnOpened();
			if (base.Global.IsOTCDirectMode)
			{
				username = base.Global.OTCOperator.OperatorNo;
			}
			else
			{
				username = base.SecuUser.FundAccount;
			}
			OperatorNo = username;
			HandlePubSubEvents();
		}

		private void HandlePubSubEvents()
		{
			base.EventAggregator.GetEvent<PubSubEvent<LockTradeMessage>>().Subscribe(HandleLockMessage);
		}

		private void Clear()
		{
			Password = string.Empty;
			Message = string.Empty;
			OverAttempts = 0;
			OverTimes = false;
		}

		private bool OverAttemptsLimit()
		{
			// The post-increment compares the old count. Failures one to three see 0, 1 and 2 and
			// return false; the fourth sees 3 and returns true. Every later failure also returns
			// true and publishes another exit message.
			if (OverAttempts++ >= 3)
			{
				Message = "操作过于频繁，请明天再试";
				// Started on the thread pool and not awaited, so the one-second delay does not
				// hold up the unlock command.
				Task.Run(() => HandleOverAttempts());
				return true;
			}
			return false;
		}

		private async Task HandleOverAttempts()
		{
			await Task.Delay(1000);
			base.EventAggregator.GetEvent<PubSubEvent<ExistMessage>>().Publish(new ExistMessage
			{
				Remark = "操作过于频繁，请明天再试"
			});
		}

		private void Hide()
		{
			Execute.OnUIThread(delegate
			{
				try
				{
					// Login and HsMenuFloatWnd windows are only hidden, so Show can bring them
					// back, and the LockTrade window is left alone. Owned windows are closed
					// outright. Unowned windows are asked to close through their view model unless
					// it is the shell.
					foreach (Window item in Application.Current.Windows)
					{
						if (item.Name == "Login")
						{
							item.Visibility = Visibility.Hidden;
							item.ShowInTaskbar = false;
						}
						else if (item is HsMenuFloatWnd)
						{
							item.Visibility = Visibility.Hidden;
							item.ShowInTaskbar = false;
						}
						else if (item.Name != "LockTrade")
						{
							if (item.Owner != null)
							{
								item.Close();
								continue;
							}
							IViewAware viewAware = item.DataContext as IViewAware;
							if (viewAware != null && !(viewAware is IShell))
							{
								viewAware.TryClose();
							}
						}
					}
				}
				catch (Exception ex)
				{
					// An exception ends the loop early, and the remaining windows are skipped; it
					// is only logged and does not reach the caller.
					LogHelper.LogException(ex, null);
				}
			});
		}

		private void Show()
		{
			Execute.OnUIThread(delegate
			{
				try
				{
					// Only the Login and floating menu windows come back; the windows that Hide
					// closed stay closed.
					foreach (Window item in Application.Current.Windows)
					{
						if (item.Name == "Login")
						{
							item.Visibility = Visibility.Visible;
							item.ShowInTaskbar = true;
						}
						if (item is HsMenuFloatWnd)
						{
							item.Visibility = Visibility.Visible;
							item.ShowInTaskbar = true;
						}
					}
				}
				catch (Exception ex)
				{
					LogHelper.LogException(ex, null);
				}
			});
		}

		private void HandleLockMessage(LockTradeMessage message)
		{
			// An unlock message only clears the flags and does not restore any windows, unlike
			// OnUnLock.
			if (message.IsLocked)
			{
				Hide();
			}
			IsLocked = message.IsLocked;
			base.Global.IsLocked = message.IsLocked;
		}
	}
}
