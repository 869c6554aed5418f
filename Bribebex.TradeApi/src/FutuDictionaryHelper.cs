/*
 * Translates codes both ways through the FutuDictionary config section: CTP2HS matches an item's
 * key and returns its CFG_DESC attribute, while HS2CTP matches CFG_DESC and returns the key, each
 * converted to T.
 */
using System;
using Bribebex.WPF.Core;

namespace Bribebex.TradeApi
{
	/// <summary>
	/// 暂时保留，并作相应局部修改。
	/// </summary>
	public class FutuDictionaryHelper
	{
		public static T CTP2HS<T>(string entry, T key)  //CTP_2_HS
		{
			// With no match, or an empty CFG_DESC, the result stays default(T), such as 0 for int.
			T matchItem = default(T);
			var str = IoC.Get<IGlobal>().SystemConfig["FutuDictionary"][entry].Items.Find(x => x.Key == key.ToString())?.GetAttribute("CFG_DESC");   //"CFG_DESC"
			if (!string.IsNullOrEmpty(str))
			{
				matchItem = (T)Convert.ChangeType(str, typeof(T));
			}
			return matchItem;
		}
		public static T HS2CTP<T>(string entry, T key)  //HS_2_CTP
		{
			T matchItem = default(T);
			var item = IoC.Get<IGlobal>().SystemConfig["FutuDictionary"][entry].Items.Find(x => x.GetAttribute("CFG_DESC") == key.ToString());     //"CFG_DESC"
			if (item != null)
			{
				matchItem = (T)Convert.ChangeType(item.Key, typeof(T));
			}
			return matchItem;
		}
	}
}
