/*
 * Describes one securities account: a string key, the real asset account it stands for, a sequence
 * position and a display name. Every value is stored through the GetValue/SetValue pair inherited
 * from BindableBase.
 */
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class ETFTradeNoInfo : BindableBase
    {
        /// <summary>
        /// 证券账户KEY(eg: 000000_Web1)
        /// </summary>
        public string TradeNoKey
        {
            get => GetValue<string>(() => this.TradeNoKey);
            set => SetValue<string>(() => this.TradeNoKey, value);
        }
        /// <summary>
        /// 证券账户真实资产账户
        /// </summary>
        public string TradeNoValue
        {
            get => GetValue<string>(() => this.TradeNoValue);
            set => SetValue<string>(() => this.TradeNoValue, value);
        }
        /// <summary>
        /// 证券账户序列
        /// </summary>
        public int TradeNoIndex
        {
            // The index is kept apart from the key, so finding an account by key and ordering
            // accounts by index are separate matters; nothing here keeps indexes unique.
            get => GetValue<int>(() => this.TradeNoIndex);
            set => SetValue<int>(() => this.TradeNoIndex, value);
        }
        /// <summary>
        /// 证券账户名称
        /// </summary>
        public string TradeNoName
        {
            get => GetValue<string>(() => this.TradeNoName);
            set => SetValue<string>(() => this.TradeNoName, value);
        }
    }
}
