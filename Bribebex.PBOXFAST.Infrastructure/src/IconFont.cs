/*
 * Exposes named icon glyph strings as static read-only properties. Each getter passes its own
 * fixed integer key to StringDecryptor.Decrypt from Bribebex.WPF.Controls and returns that result
 * directly. Nothing is cached or stored in the class, so every property read repeats the Decrypt
 * call. The class holds no shared state and needs no call order: properties can be read in any
 * order, any number of times.
 */
using System.Runtime.CompilerServices;
using Bribebex.WPF.Controls;
namespace Bribebex.PBOXFAST.Infrastructure
{
	/// <summary>
	/// Instances carry no fields. The public constructor exists, but every value is reached through
	/// the static properties, so creating an object adds nothing.
	/// </summary>
	public class IconFont
	{
		public static string SplitScreen
		{
			// Each getter in the class is marked NoInlining, so every read is a real call into the
			// getter and then into Decrypt.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The integer key is the only thing that differs between properties. No two
				// properties in this class pass the same key, so adding an icon means adding a
				// property with a key of its own.
				return StringDecryptor.Decrypt(9040);
			}
		}

		public static string Plus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Plus and Minus are separate getters with separate keys, so changing one key
				// leaves the other property's result as it was.
				return StringDecryptor.Decrypt(9046);
			}
		}

		public static string Minus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9052);
			}
		}

		public static string CloseO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The O-suffixed window icons (CloseO, MinimumO, MaximumO, RestoreO) each pass a
				// distinct key. Keep them distinct from Minimum1 and Maximum1 further down, which
				// also use their own keys.
				return StringDecryptor.Decrypt(9058);
			}
		}

		public static string MinimumO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9064);
			}
		}

		public static string MaximumO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9070);
			}
		}

		public static string RestoreO
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9076);
			}
		}

		public static string RefreshSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9082);
			}
		}

		public static string FilterSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9088);
			}
		}

		public static string ExportSquare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9094);
			}
		}

		public static string TriangleDown
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A property's result is produced fresh on each read, so callers comparing two
				// reads get whatever Decrypt returns each time, not a shared cached string.
				return StringDecryptor.Decrypt(9100);
			}
		}

		public static string Cog
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9106);
			}
		}

		public static string Lock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9112);
			}
		}

		public static string User
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9118);
			}
		}

		public static string MultiUser
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9124);
			}
		}

		public static string Stock
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9130);
			}
		}

		public static string Futures
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9136);
			}
		}

		public static string Up
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9142);
			}
		}

		public static string Down
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9148);
			}
		}

		public static string Back
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9154);
			}
		}

		public static string Home
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9160);
			}
		}

		public static string Optional
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9166);
			}
		}

		public static string Buy
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9172);
			}
		}

		public static string Sell
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9178);
			}
		}

		public static string Trend
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9184);
			}
		}

		public static string Tech
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9190);
			}
		}

		public static string F10
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The F10 name is used as it stands; like every other property, it only forwards
				// its key to Decrypt.
				return StringDecryptor.Decrypt(9196);
			}
		}

		public static string Checked
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9202);
			}
		}

		public static string Minimum1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Minimum1 and Maximum1 are independent of MinimumO and MaximumO, with different
				// keys and therefore no shared result through this class.
				return StringDecryptor.Decrypt(9208);
			}
		}

		public static string Maximum1
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9214);
			}
		}

		public static string Market
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9220);
			}
		}

		public static string MarketSel
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Market and MarketSel are two properties with separate keys. Nothing in the class
				// links them, so choosing between the two glyphs is left to the caller.
				return StringDecryptor.Decrypt(9226);
			}
		}

		public static string ConnectionStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9232);
			}
		}

		public static string Help
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9238);
			}
		}

		public static string TranshBin
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The TranshBin name is used as it stands; renaming it would break any caller that
				// refers to it by this name.
				return StringDecryptor.Decrypt(9244);
			}
		}

		public static string TBoard
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9250);
			}
		}

		public static string Rank
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9256);
			}
		}

		public static string Trade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9262);
			}
		}

		public static string Trade2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Pairs such as Trade and Trade2 are separate properties with separate keys, so
				// each pair member can be changed alone.
				return StringDecryptor.Decrypt(9268);
			}
		}

		public static string Quote
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9274);
			}
		}

		public static string Quote2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Quote2 follows the same pairing as Trade2, with its own key and no dependency on
				// Quote.
				return StringDecryptor.Decrypt(9280);
			}
		}

		public static string Quantization
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9286);
			}
		}

		public static string Quantization2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9292);
			}
		}

		public static string Instrument
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9298);
			}
		}

		public static string Instrument2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9304);
			}
		}

		public static string T0
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The names T0 and T02 are used as they stand. T02 is a separate property with its
				// own key, not derived from T0.
				return StringDecryptor.Decrypt(9310);
			}
		}

		public static string T02
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9316);
			}
		}

		public static string AI
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9322);
			}
		}

		public static string AI2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9328);
			}
		}

		public static string AlphaMind
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9334);
			}
		}

		public static string AlphaMind2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9340);
			}
		}

		public static string ZXG
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9346);
			}
		}

		public static string ZXG2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9352);
			}
		}

		public static string StrategyMall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// StrategyMall2 is the second member of its pair and, like the others, calls
				// Decrypt independently of StrategyMall.
				return StringDecryptor.Decrypt(9358);
			}
		}

		public static string StrategyMall2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9364);
			}
		}

		public static string Query
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9370);
			}
		}

		public static string Query2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9376);
			}
		}

		public static string KeyboardTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The trade-mode icons (KeyboardTrade, MouseTrade, FastTrade and HandicapTrade)
				// are four independent getters, each with its own key.
				return StringDecryptor.Decrypt(9382);
			}
		}

		public static string MouseTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9388);
			}
		}

		public static string FastTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9394);
			}
		}

		public static string HandicapTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9400);
			}
		}

		public static string ProfitSummary
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9406);
			}
		}

		public static string Relation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9412);
			}
		}

		public static string CreditSign
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9418);
			}
		}

		public static string TradeMarketAdd
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9424);
			}
		}

		public static string TradeMarketManage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9430);
			}
		}

		public static string Notice
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9436);
			}
		}

		public static string Distribution
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9442);
			}
		}

		public static string Agreement
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9448);
			}
		}

		public static string TabItemTrade
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The TabItem-prefixed properties are separate getters with separate keys;
				// TabItemL2Account does not build on TabItemL2.
				return StringDecryptor.Decrypt(9454);
			}
		}

		public static string TabItemL2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9460);
			}
		}

		public static string TabItemL2Account
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9466);
			}
		}

		public static string TabItemQuote
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9472);
			}
		}

		public static string TabItemFutu
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9478);
			}
		}

		public static string Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9484);
			}
		}

		public static string Algo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9490);
			}
		}

		public static string Algo2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9496);
			}
		}

		public static string SmartInvest
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9502);
			}
		}

		public static string SmartInvest2
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9508);
			}
		}

		public static string OpenEye
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// OpenEye and CloseEye are two independent getters. Any toggling between them
				// happens in calling code, since this class keeps no state.
				return StringDecryptor.Decrypt(9514);
			}
		}

		public static string CloseEye
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9520);
			}
		}

		public static string Search
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9526);
			}
		}

		public static string Create
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9532);
			}
		}

		public static string Subscribe
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9538);
			}
		}

		public static string Collect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9544);
			}
		}

		public static string Refer
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9550);
			}
		}

		public static string Advance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9556);
			}
		}

		public static string Detail
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9562);
			}
		}

		public static string AITool
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return StringDecryptor.Decrypt(9568);
			}
		}

		public static string AIRefresh
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The AI-prefixed properties at the end (AITool, AIRefresh, AIPayInfo) are
				// separate from AI and AI2 and use keys of their own.
				return StringDecryptor.Decrypt(9574);
			}
		}

		public static string AIPayInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// This is the last key used in the class. A new property should pick a key no
				// other property here already passes.
				return StringDecryptor.Decrypt(9580);
			}
		}

		/// <summary>
		/// The constructor does nothing; it only makes the type instantiable, which the static
		/// members do not need.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IconFont()
		{
		}
	}
}
