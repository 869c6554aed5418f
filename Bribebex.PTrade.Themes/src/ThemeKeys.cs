/*
 * Provides resource keys for themed window styles. Each key pairs this type with a distinct string
 * ID, and XAML and code look styles up through these keys.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Core;
using DevExpress.XtraPrinting;
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Themes
{
	/// <summary>
	/// Each getter builds a new ComponentResourceKey. ComponentResourceKey equality compares the
	/// type and ID, so separate instances still find the same resource.
	/// </summary>
	public class ThemeKeys
	{
		public static ComponentResourceKey WindowStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(318));
			}
		}

		public static ComponentResourceKey FutureSpotArbitrageStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(344));
			}
		}

		public static ComponentResourceKey AlphaTradeStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(396));
			}
		}

		public static ComponentResourceKey OptionGroupTradeStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(430));
			}
		}

		public static ComponentResourceKey AlgorithmicTradeStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(476));
			}
		}

		public static ComponentResourceKey OptionRiskManagerStyleKey
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
			{
				return new ComponentResourceKey(typeof(ThemeKeys), (object)ResourceStrings.TUXoQ2cA2(522));
			}
		}
	}
}
