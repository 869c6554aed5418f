/*
 * Carries a shortcut key as text in a MessageBase subtype, stored as given through a plain get/set
 * property with no validation.
 */
using System.Runtime.CompilerServices;
namespace Bribebex.PBOXFAST.Infrastructure
{
	public class ShortcutsMessage : MessageBase
	{
		/// <summary>
		/// Null until ShortcutKey is assigned. The setter keeps any string, null or empty included,
		/// without normalizing case or format.
		/// </summary>
		private string shortcutKey;

		public string ShortcutKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return shortcutKey;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				shortcutKey = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ShortcutsMessage()
		{
		}
	}
}
