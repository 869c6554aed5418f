/*
 * Holds the settings of one chase-limit-up parameter template as bindable properties. It can be
 * built three ways: from fixed defaults, from values read out of a ConfigItem, or as a copy of
 * another template. Every property keeps its value through the base class's GetValue and SetValue,
 * keyed by the property expression, so the class declares no fields of its own. The constructors
 * do not agree on defaults. The parameterless one starts at 09:30 and ends at 14:55 with an empty
 * NumberFlag. The ConfigItem one falls back to 09:00 and 15:00 with NumberFlag "0".
 */
using System;
using Bribebex.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ChaseLimitUpParaTemplateInfo : BindableBase
    {
        /// <summary>
        /// Sets only the two confirmations, the two times and NumberFlag. AutoDrawDelay and both
        /// amounts stay 0, and both AmountType properties hold the enum's default value. BeginTime
        /// and EndTime carry the date on which the object is built, for example today at 09:30 and
        /// today at 14:55.
        /// </summary>
        public ChaseLimitUpParaTemplateInfo()
        {
            EntrustConfirm = true;
            DrawConfirm = true;
            BeginTime = DateTime.Today.AddHours(9).AddMinutes(30);
            EndTime = DateTime.Today.AddHours(14).AddMinutes(55);
            NumberFlag = string.Empty;
        }

        /// <summary>
        /// Each key's Value is used when it is not null; otherwise the literal after ?? is parsed
        /// instead, so a null AUTO_DRAW_DELAY value gives 500. A present but malformed text gets no
        /// fallback: Convert and Enum.Parse throw on it. Enum.Parse also needs the exact name of an
        /// AmountType member.
        /// </summary>
        public ChaseLimitUpParaTemplateInfo(ConfigItem defaultTemplate)
        {
            AutoDrawDelay = Convert.ToInt32(defaultTemplate["AUTO_DRAW_DELAY"].Value ?? "500");
            BeginEntrustAmountType = (AmountType)Enum.Parse(typeof(AmountType), defaultTemplate["BEGIN_ENTRUST_AMOUNT_TYPE"].Value ?? "DollarAmount");
            EntrustAmountType = (AmountType)Enum.Parse(typeof(AmountType), defaultTemplate["ENTRUST_AMOUNT_TYPE"].Value ?? "DollarAmount");
            BeginEntrustAmount = Convert.ToDecimal(defaultTemplate["BEGIN_ENTRUST_AMOUNT"].Value ?? "0");
            EntrustAmount = Convert.ToDecimal(defaultTemplate["ENTRUST_AMOUNT"].Value ?? "0");
            // NumberFlag stays text and is not parsed, so any string is accepted here.
            NumberFlag = defaultTemplate["ENTRUST_NUMBER_FLAG"].Value ?? "0";
            EntrustConfirm = Convert.ToBoolean(defaultTemplate["ENTRUST_CONFIRM"].Value ?? "true");
            DrawConfirm = Convert.ToBoolean(defaultTemplate["DRAW_CONFIRM"].Value ?? "true");
            // A time-only text such as "09:00:00" parses to that time on the current date, so both
            // times end up on the day of construction.
            BeginTime = Convert.ToDateTime(defaultTemplate["BEGIN_TIME"].Value ?? "09:00:00");
            EndTime = Convert.ToDateTime(defaultTemplate["END_TIME"].Value ?? "15:00:00");
        }

        /// <summary>
        /// Copies all ten properties one by one. A property added to the class must be added here
        /// too, or copies keep its default value. Every property is a value type or a string, so
        /// later changes to either object do not reach the other.
        /// </summary>
        public ChaseLimitUpParaTemplateInfo(ChaseLimitUpParaTemplateInfo paraTemplate)
        {
            BeginEntrustAmountType = paraTemplate.BeginEntrustAmountType;
            EntrustAmountType = paraTemplate.EntrustAmountType;
            BeginEntrustAmount = paraTemplate.BeginEntrustAmount;
            EntrustAmount = paraTemplate.EntrustAmount;
            NumberFlag = paraTemplate.NumberFlag;
            AutoDrawDelay = paraTemplate.AutoDrawDelay;
            BeginTime = paraTemplate.BeginTime;
            EndTime = paraTemplate.EndTime;
            EntrustConfirm = paraTemplate.EntrustConfirm;
            DrawConfirm = paraTemplate.DrawConfirm;
        }
        /// <summary>
        /// 委托金额或委托数量类型
        /// </summary>
        public AmountType BeginEntrustAmountType
        {
            get
            {
                return GetValue(() => BeginEntrustAmountType);
            }
            set
            {
                SetValue(() => BeginEntrustAmountType, value);
            }
        }
        /// <summary>
        /// 委托金额或委托数量类型
        /// </summary>
        public AmountType EntrustAmountType
        {
            get
            {
                return GetValue(() => EntrustAmountType);
            }
            set
            {
                SetValue(() => EntrustAmountType, value);
            }
        }
        /// <summary>
        /// 起始委托金额或委托数量
        /// </summary>
        public decimal BeginEntrustAmount
        {
            get
            {
                return GetValue(() => BeginEntrustAmount);
            }
            set
            {
                SetValue(() => BeginEntrustAmount, value);
            }
        }
        /// <summary>
        /// 委托金额或委托数量
        /// </summary>
        public decimal EntrustAmount
        {
            get
            {
                return GetValue(() => EntrustAmount);
            }
            set
            {
                SetValue(() => EntrustAmount, value);
            }
        }
        /// <summary>
        /// 委托编号标记
        /// </summary>
        public string NumberFlag
        {
            get
            {
                return GetValue(() => NumberFlag);
            }
            set
            {
                SetValue(() => NumberFlag, value);
            }
        }
        /// <summary>
        /// 委托撤销延时
        /// </summary>
        public int AutoDrawDelay
        {
            get
            {
                return GetValue(() => AutoDrawDelay);
            }
            set
            {
                SetValue(() => AutoDrawDelay, value);
            }
        }

        /// <summary>
        /// True by default in both the parameterless constructor and the ConfigItem fallback.
        /// </summary>
        public bool EntrustConfirm
        {
            get
            {
                return GetValue(() => EntrustConfirm);
            }
            set
            {
                SetValue(() => EntrustConfirm, value);
            }
        }

        public bool DrawConfirm
        {
            get
            {
                return GetValue(() => DrawConfirm);
            }
            set
            {
                SetValue(() => DrawConfirm, value);
            }
        }

        public DateTime BeginTime
        {
            get
            {
                return GetValue(() => BeginTime);
            }
            set
            {
                SetValue(() => BeginTime, value);
            }
        }

        public DateTime EndTime
        {
            get
            {
                return GetValue(() => EndTime);
            }
            set
            {
                SetValue(() => EndTime, value);
            }
        }
    }

}
