/*
 * Shows a closing notice with a 30-second countdown, and closes itself with a true result when the
 * count runs out unless OK or Cancel is chosen first. The constructor sets the count, works out
 * which modules to name, builds the message and then starts a one-second timer. Each tick
 * decrements CountDown, whose setter hands UpdateMessageInfo to SetValue so the text can follow
 * the count. OK, Cancel and closing all dispose the one shared timer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using TORREBEX.WPF.Controls;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Shell.ViewModels
{
	public class CloseNotificationViewModel : Plugin
	{
		private string tabName;

		private string menuName;

		private MenuItemsCollection menus;

		private Timer timer;

		public bool? DialogResult
		{
			get
			{
				return	base.GetValue(() => DialogResult);
			}
			set
			{
				base.SetValue(() => DialogResult, value);
			}
		}

		public string MessageInfo
		{
			get
			{
				return	base.GetValue(() => MessageInfo);
			}
			set
			{
				base.SetValue(() => MessageInfo, value);
			}
		}

		public int CountDown
		{
			get
			{
				return	base.GetValue(() => CountDown);
			}
			set
			{
				base.SetValue(() => CountDown, value, UpdateMessageInfo);
			}
		}

		public ICommand OKCommnad
		{
			get
			{
				return new DelegateCommand(OnOK);
			}
		}

		public ICommand CancelCommand
		{
			get
			{
				return new DelegateCommand(OnCancel);
			}
		}

		public CloseNotificationViewModel(string title, MenuItemsCollection menu)
		{
			tabName = title;
			menus = menu;
			CountDown = 30;
			// menuName is only worked out after CountDown has been set, so the message is built
			// explicitly here once the module names are known.
			menuName = GetMenuName();
			if (string.IsNullOrEmpty(menuName))
			{
				MessageInfo = string.Format("{0}秒后将退出{1}，如需保留，请手动关闭", CountDown, tabName);
			}
			else
			{
				MessageInfo = string.Format("{0}中{1}数据将被清空，{2}秒后将退出{3}，如需保留，请手动关闭", menuName, string.Empty, CountDown, tabName);
			}
			ReminderMessageBox();
		}

		private void OnOK()
		{
			// The timer is never null here, because the constructor always creates it. OK also
			// runs from the timer's own tick when the count reaches zero.
			timer.Dispose();
			DialogResult = true;
			TryClose();
		}

		public void OnCancel()
		{
			timer.Dispose();
			DialogResult = false;
			TryClose();
		}

		public override void OnClosed()
		{
			timer.Dispose();
			base.OnClosed();
		}

		private void ReminderMessageBox()
		{
			timer = new Timer();
			timer.Interval = 1000.0;
			timer.Elapsed += delegate
			{
				// Fires OnOK once, when the count goes from 1 to 0, unless the dialog was already
				// answered; OnOK and OnCancel dispose the timer.
				if (--CountDown == 0 && DialogResult == null)
				{
					OnOK();
				}
			};
			timer.Start();
		}

		private string GetMenuName()
		{
			// Both swap modes name no module, so the shorter message without a module name is
			// used.
			if (base.Global.IsSwapMode || base.Global.IsOTCSwapMode)
			{
				return string.Empty;
			}
			if (menus != null)
			{
				List<string> names = new List<string>();
				if (menus.Any((HsMenuItem m) => m.MenuID == Constant.MENU_QUANTIZATION))
				{
					names.Add("calculation");
				}
				if (HasRight(new ConfigItem
				{
					Key = Constant.TOOL_ALGOBAR_NORTHEAST
				}, Constant.MENU_INSTRUMENT, null))
				{
					names.Add("華泰小巨人");
				}
				if (names.Count > 0)
				{
					// With both checks true, for example, the names join as "calculation" and the
					// second name separated by a comma, and the module suffix is added in the
					// return. The field set here is overwritten by the constructor with the
					// returned value.
					menuName = string.Join(",", names);
					return string.Format("{0}模块", menuName);
				}
			}
			return string.Empty;
		}

		private void UpdateMessageInfo()
		{
			if (string.IsNullOrEmpty(menuName))
			{
				MessageInfo = string.Format("{0}秒后将退出{1}，如需保留，请手动关闭", CountDown, tabName);
			}
			else
			{
				MessageInfo = string.Format("{0}中{1}数据将被清空，{2}秒后将退出{3}，如需保留，请手动关闭", menuName, string.Empty, CountDown, tabName);
			}
		}
	}
}
