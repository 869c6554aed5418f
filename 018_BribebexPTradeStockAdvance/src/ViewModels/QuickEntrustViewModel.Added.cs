using System;
using System.Linq.Expressions;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using TORREBEXEnums = Bribebex.PBOXFAST.Infrastructure.TORREBEXEnums;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
	public partial class QuickEntrustViewModel
	{
		/// <summary>
		/// 快捷委托的行情模式：EntrustOpearation 与 TriggerEntrustOpearation 按它分派买卖快捷操作。
		/// </summary>
		public TORREBEXEnums.EntrustMode QuickEntrustMode
		{
			get
			{
				return GetValue<TORREBEXEnums.EntrustMode>((Expression<Func<TORREBEXEnums.EntrustMode>>)(() => this.QuickEntrustMode));
			}
			set
			{
				SetValue<TORREBEXEnums.EntrustMode>((Expression<Func<TORREBEXEnums.EntrustMode>>)(() => this.QuickEntrustMode), value);
			}
		}

		/// <summary>
		/// 按快捷键名执行快捷操作：取该名字当前绑定的快捷键，交给面板自己的快捷键处理。
		/// </summary>
		private void QuickOpearation(string shortcutName)
		{
			IShortcut shortcut = ShortcutService.ShortcutRead(shortcutName);
			if (shortcut != null)
			{
				HandleShortcut(shortcut).Wait();
			}
		}
	}
}
