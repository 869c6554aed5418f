/*
 * Holds the user-editable settings of a convertible-bond premium auto-arbitrage template as
 * bindable properties and converts them to and from a ConfigItem. One constructor fills each
 * property from a ConfigItem by key, another copies an existing instance, and ChangeToConfigItem
 * writes the same nine keys back as strings. The reading constructor and ChangeToConfigItem use
 * the same ConvertibleAutoArbitrageParamKeys entries, so a key added on one side must also be
 * added on the other for its value to survive a save and reload.
 */
using System;
using Bribebex.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 可转债溢价自动套利自定义模板项
    /// </summary>
    public class ConvertibleAutoArbitrageParaTemplateInfo : BindableBase
    {
        /// <summary>
        /// 溢价率
        /// </summary>
        public double PremiumRate
        {
            get { return GetValue(() => PremiumRate); }
            set { SetValue(() => PremiumRate, value); }
        }
        /// <summary>
        /// 交易开始时间
        /// </summary>
        public DateTime BeginTime
        {
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }
        /// <summary>
        /// 交易结束时间
        /// </summary>
        public DateTime EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
        /// <summary>
        /// 委托数量
        /// </summary>
        public int EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }
        /// <summary>
        /// 远离政治风险
        /// </summary>
        public bool CodeReject
        {
            get { return GetValue(() => CodeReject); }
            set { SetValue(() => CodeReject, value); }
        }
        /// <summary>
        /// 交易日天数
        /// </summary>
        public int TradeDayCount
        {
            get { return GetValue(() => TradeDayCount); }
            set { SetValue(() => TradeDayCount, value); }
        }
        /// <summary>
        /// 交易日上下8%
        /// </summary>
        public double UpDownPercent
        {
            get { return GetValue(() => UpDownPercent); }
            set { SetValue(() => UpDownPercent, value); }
        }
        /// <summary>
        /// 交易日上涨7%卖出
        /// </summary>
        public bool AutoSell
        {
            get { return GetValue(() => AutoSell); }
            set { SetValue(() => AutoSell, value); }
        }
        /// <summary>
        /// 交易日上涨抵消转股收益（卖出）
        /// </summary>
        public double SellIncreasedValue
        {
            get { return GetValue(() => SellIncreasedValue); }
            set { SetValue(() => SellIncreasedValue, value); }
        }

        #region 构造函数
        /// <summary>
        /// Each property is looked up by its ConvertibleAutoArbitrageParamKeys entry and converted
        /// with CastTo. The argument passed to CastTo fixes the target type: 0.0 for doubles, 0 for
        /// ints, false for bools, and new DateTime() for the two times.
        /// </summary>
        public ConvertibleAutoArbitrageParaTemplateInfo(ConfigItem configItem)
        {
            PremiumRate = configItem[ConvertibleAutoArbitrageParamKeys.PremiumRate].Value.CastTo(0.0);
            // ChangeToConfigItem saves these two values as long time strings, so only their
            // time-of-day portion carries saved information when they are read back.
            BeginTime = configItem[ConvertibleAutoArbitrageParamKeys.BeginTime].Value.CastTo(new DateTime());
            EndTime = configItem[ConvertibleAutoArbitrageParamKeys.EndTime].Value.CastTo(new DateTime());
            EntrustAmount = configItem[ConvertibleAutoArbitrageParamKeys.EntrustAmount].Value.CastTo(0);
            CodeReject = configItem[ConvertibleAutoArbitrageParamKeys.CodeReject].Value.CastTo(false);
            TradeDayCount = configItem[ConvertibleAutoArbitrageParamKeys.TradeDayCount].Value.CastTo(0);
            UpDownPercent = configItem[ConvertibleAutoArbitrageParamKeys.UpDownPercent].Value.CastTo(0.0);
            AutoSell = configItem[ConvertibleAutoArbitrageParamKeys.AutoSell].Value.CastTo(false);
            SellIncreasedValue = configItem[ConvertibleAutoArbitrageParamKeys.SellIncreasedValue].Value.CastTo(0.0);

        }

        /// <summary>
        /// Copies all nine settings from another template. Every property is a value type, so the
        /// new instance shares no state with the source, and later edits to either stay separate. A
        /// null argument throws NullReferenceException on the first read.
        /// </summary>
        public ConvertibleAutoArbitrageParaTemplateInfo(ConvertibleAutoArbitrageParaTemplateInfo paraTemplate)
        {
            PremiumRate = paraTemplate.PremiumRate;
            BeginTime = paraTemplate.BeginTime;
            EndTime = paraTemplate.EndTime;
            EntrustAmount = paraTemplate.EntrustAmount;
            CodeReject = paraTemplate.CodeReject;
            TradeDayCount = paraTemplate.TradeDayCount;
            UpDownPercent = paraTemplate.UpDownPercent;
            AutoSell = paraTemplate.AutoSell;
            SellIncreasedValue = paraTemplate.SellIncreasedValue;
        }
        #endregion

        /// <summary>
        /// Builds a fresh ConfigItem and writes each property under the same key the ConfigItem
        /// constructor reads, making it the inverse of that constructor.
        /// </summary>
        public ConfigItem ChangeToConfigItem()
        {
            ConfigItem configItem = new ConfigItem();

            // Numbers and bools are written with the parameterless ToString, which uses the
            // current culture. A PremiumRate of 1.5 becomes "1.5" where the decimal separator is a
            // dot but "1,5" where it is a comma, and a true bool becomes "True".
            configItem[ConvertibleAutoArbitrageParamKeys.PremiumRate].Value = PremiumRate.ToString();
            // ToLongTimeString drops the date, so a BeginTime of 09:30:00 on any day is saved only
            // as its culture-formatted time text.
            configItem[ConvertibleAutoArbitrageParamKeys.BeginTime].Value = BeginTime.ToLongTimeString();
            configItem[ConvertibleAutoArbitrageParamKeys.EndTime].Value = EndTime.ToLongTimeString();
            configItem[ConvertibleAutoArbitrageParamKeys.EntrustAmount].Value = EntrustAmount.ToString();
            configItem[ConvertibleAutoArbitrageParamKeys.CodeReject].Value = CodeReject.ToString();
            configItem[ConvertibleAutoArbitrageParamKeys.TradeDayCount].Value = TradeDayCount.ToString();
            configItem[ConvertibleAutoArbitrageParamKeys.UpDownPercent].Value = UpDownPercent.ToString();
            configItem[ConvertibleAutoArbitrageParamKeys.AutoSell].Value = AutoSell.ToString();
            configItem[ConvertibleAutoArbitrageParamKeys.SellIncreasedValue].Value = SellIncreasedValue.ToString();

            return configItem;
        }
    }
}
