/*
 * Backs a dialog that collects RSI-based strategy settings and saves them as a trade template
 * through the quantization API. When the window opens, OnOpened picks the add or edit title based
 * on whether PlanId is null. The view fills the Cur* selections and numeric fields, taking its
 * choices from the Combox* lists. OKCommand runs OK, which flattens the fields into ordered
 * key/value pairs, scaling the percentage inputs by 0.01. It then either adds a new template named
 * by a timestamp or modifies the template named by PlanId, closing with true only when ErrorNo is
 * zero, while Cancel closes with false.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using System.ComponentModel.Composition;
using System;
using Bribebex.WPF.Core;

using System.Windows.Input;

using System.Collections.Generic;
namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported by contract name as an IPlugin; with the NonShared policy MEF creates a fresh
    /// instance for each import, so no entered settings carry over between dialogs.
    /// </summary>
    [Export("RSIStockSettingWindowViewModel", typeof(IPlugin))]
   
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSIStockSettingWindowViewModel:Plugin
    {
        public RSIStockSettingWindowViewModel()
        {
            
        }

        /// <summary>
        /// Only a null PlanId selects add mode; an empty string counts as an existing plan, so a
        /// new strategy needs PlanId left null.
        /// </summary>
        public override void OnOpened()
        {
            if (PlanId == null)
            {
                TitleName = "添加策略";
            }
            else
            {
                TitleName = "修改策略";
            }
            
        }

        public string TitleName { get { return GetValue<string>(() => TitleName); } set { SetValue(() => TitleName, value); } }

        /// <summary>
        /// 策略ID,添加的时候为空
        /// </summary>
        public string PlanId { get { return GetValue<string>(() => PlanId); } set { SetValue(() => PlanId, value); } }

        /// <summary>
        /// RSI选项
        /// </summary>
        public List<ComboxKeyValue> ComboxRSIPeriod
        {
            get
            {
                // A new list is built on every read, so changes made to the returned list are not
                // kept; Key holds the Chinese description and Value the RSI(...) text.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key="短线指标二天",
                        Value="RSI(6,12)"
                    },
                    new ComboxKeyValue
                    {
                        Key="中短线指标三天",
                        Value="RSI(14)"
                    },
                    new ComboxKeyValue
                    {
                        Key="中长线指标五天",
                        Value="RSI(57)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标六天",
                        Value="RSI(5,30)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标八天",
                        Value="RSI(5,40)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标十天",
                        Value="RSI(5,50)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标二十天",
                        Value="RSI(5,60)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标一个月",
                        Value="RSI(5,70)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标三个月",
                        Value="RSI(5,80)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标好几个月",
                        Value="RSI(5,90)"
                    },
                    new ComboxKeyValue
                    {
                        Key="市场热度指标几个月也不是",
                        Value="RSI(5,100)"
                    }
                };
            }
        }

        /// <summary>
        /// 选中的RSI选项
        /// </summary>
        public string CurRSIPeriod
        {
            // The selected text is sent unchanged under the 周期 key by OK.
            get { return GetValue<string>(() => CurRSIPeriod); }
            set { SetValue(() => CurRSIPeriod, value); }
        }

        /// <summary>
        /// Kept as text; OK substitutes "20" when it is null or empty, so a blank field still
        /// yields a two-part 周期参数 value.
        /// </summary>
        public string KLineAmount
        {
            get { return GetValue<string>(() => KLineAmount); }
            set { SetValue(() => KLineAmount, value); }
        }

        /// <summary>
        /// 填入指标的值
        /// </summary>
        public decimal RSIParams
        {
            // Joined with KLineAmount in OK, e.g. RSIParams 6 with a blank amount gives "6,20".
            get { return GetValue<decimal>(() => RSIParams); }
            set { SetValue(() => RSIParams, value); }
        }

       

        /// <summary>
        /// 策略选项
        /// </summary>
        public List<ComboxKeyValue> ComboxStrategy
        {
            get
            {
                // OK compares CurStrategy against these Value strings (条件, 时间, AND), not the Keys,
                // to decide which condition entries it writes.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key="止盈",
                        Value="条件"
                    },
                    new ComboxKeyValue
                    {
                        Key="止损",
                        Value="时间"
                    },
                    new ComboxKeyValue
                    {
                        Key="清仓",
                        Value="AND"
                    }
                };
            }
        }

         /// <summary>
        /// 选中的策略
        /// </summary>
        public string CurStrategy
        {
            // Any value other than the three Values, including null, makes OK write the
            // placeholder 没有条件1 for both the 条件 and 时间 entries.
            get { return GetValue<string>(() => CurStrategy); }
            set { SetValue(() => CurStrategy, value); }
        }

        /// <summary>
        /// 策略达成指标值
        /// </summary>
        public decimal RSIValue
        {
            // Used as the first part of the 条件 entry when 条件 is chosen, and of the 时间 entry when
            // 时间 is chosen.
            get { return GetValue<decimal>(() => RSIValue); }
            set { SetValue(() => RSIValue, value); }
        }

        /// <summary>
        /// 指标条件的选项
        /// </summary>
        public List<ComboxKeyValue> ComboxRSIADirection
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key=">=",
                        Value=">="
                    },
                    new ComboxKeyValue
                    {
                        Key="<=",
                        Value="<="
                    }
                };
            }
        }

        /// <summary>
        /// 选中的指标条件
        /// </summary>
        public string CurRSIADirection
        {
            get { return GetValue<string>(() => CurRSIADirection); }
            set { SetValue(() => CurRSIADirection, value); }
        }

        /// <summary>
        /// 指标条件的选项
        /// </summary>
        public List<ComboxKeyValue> ComboxRSIBDirection
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key=">=",
                        Value=">="
                    },
                    new ComboxKeyValue
                    {
                        Key="<=",
                        Value="<="
                    }
                };
            }
        }

        /// <summary>
        /// 选中的指标条件
        /// </summary>
        public string CurRSIBDirection
        {
            get { return GetValue<string>(() => CurRSIBDirection); }
            set { SetValue(() => CurRSIBDirection, value); }
        }

        /// <summary>
        /// 达成的条件1指标值
        /// </summary>
        public decimal RSITargetValue
        {
            // Sent unscaled in the 条件 entry but multiplied by 0.01 in the 时间 entry, e.g. 30 is
            // written as 30 under 条件 and as 0.30 under 时间.
            get { return GetValue<decimal>(() => RSITargetValue); }
            set { SetValue(() => RSITargetValue, value); }
        }

        /// <summary>
        /// 指标条件的选项
        /// </summary>
        public List<ComboxKeyValue> ComboxStockDirection
        {
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue
                    {
                        Key=">=",
                        Value=">="
                    },
                    new ComboxKeyValue
                    {
                        Key="<=",
                        Value="<="
                    }
                };
            }
        }

        /// <summary>
        /// 选中的指标条件
        /// </summary>
        public string CurStockDirection
        {
            get { return GetValue<string>(() => CurStockDirection); }
            set { SetValue(() => CurStockDirection, value); }
        }

        /// <summary>
        /// k线幅度范围
        /// </summary>
        public decimal StockRange { get { return GetValue<decimal>(() => StockRange); } set { SetValue(() => StockRange, value); } }

        /// <summary>
        /// 换手率范围
        /// </summary>
        public decimal TrunOver { get { return GetValue<decimal>(() => TrunOver); } set { SetValue(() => TrunOver, value); } }

        /// <summary>
        /// Each read creates a new DelegateCommand wrapping OK; CancelCommand below does the same
        /// for Cancel.
        /// </summary>
        public ICommand OKCommand
        {
            get { return new DelegateCommand(OK); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(Cancel); }
        }

        /// <summary>
        /// Entries are appended in a fixed order with the template name always added last, and each
        /// key appears exactly once in the list.
        /// </summary>
        private void OK()
        {
            IList<KeyValuePair<string,string>> dic=new List<KeyValuePair<string,string>>();
            // Example: RSIParams 14 and KLineAmount "30" give "14,30", while an empty KLineAmount
            // gives "14,20".
            dic.Add(new KeyValuePair<string,string>("周期参数",RSIParams.ToString()+","+(string.IsNullOrEmpty(KLineAmount)?"20":KLineAmount)));

            // Only the 条件 choice produces a real entry here, built from RSIValue, CurRSIADirection
            // and the unscaled target; every other choice writes 没有条件1.
            dic.Add(new KeyValuePair<string, string>("条件",(CurStrategy=="条件")?RSIValue+","+CurRSIADirection+","+RSITargetValue:"没有条件1"));
            // The 时间 entry depends on the choice: 时间 starts with RSIValue, AND starts with the
            // literal 条件2, and anything else writes the placeholder; both real branches use
            // CurRSIBDirection and a target scaled by 0.01.
            if(CurStrategy=="时间")
                dic.Add(new KeyValuePair<string, string>("时间",RSIValue+","+CurRSIBDirection+","+RSITargetValue*(decimal)0.01));
            else if(CurStrategy=="AND")
                dic.Add(new KeyValuePair<string, string>("时间","条件2,"+CurRSIBDirection+","+RSITargetValue*(decimal)0.01));
            else
                dic.Add(new KeyValuePair<string, string>("时间","没有条件1"));

            dic.Add(new KeyValuePair<string, string>("周期",CurRSIPeriod));
            // Percentage inputs become fractions: TrunOver 5 gives "0.05" and StockRange 3 gives
            // "0.03"; decimal keeps the scale, so 5.0 would give "0.050".
            dic.Add(new KeyValuePair<string, string>("换手率",(TrunOver * (decimal)0.01).ToString()));
            dic.Add(new KeyValuePair<string, string>("k线幅度",(StockRange * (decimal)0.01).ToString()));
            dic.Add(new KeyValuePair<string, string>("k线方向",CurStockDirection));
            // A fixed rise/fall bound that is sent with every save, whatever the form holds.
            dic.Add(new KeyValuePair<string, string>("涨跌幅", ">,-100"));
            QuantizationApiResult _r = null;
            if (PlanId == null)
            {
                // The new template name is a timestamp down to ten-millionths of a second, e.g.
                // 2401021530451234567 style text "yyMMddHHmmssffffff". PlanId is set before the
                // call and cleared again if the add fails, so a second OK retries the add.
                PlanId = DateTime.Now.ToString("yyMMddHHmmssffffff");
                dic.Add(new KeyValuePair<string,string>("模版名称",PlanId));
                // The two leading string arguments are the same constants that the modify call
                // below passes.
                _r = QuantizationStatic.GetApi().TradeTemplateParamsAdd("执行检查功能", "DD61EAA9-5F30-4359-9A68-F3CB99878C77", dic); 
                // A zero ErrorNo closes the dialog with true; otherwise the error text is shown
                // and the dialog stays open, so the fields can be adjusted and OK pressed again.
                if (_r.ErrorNo == 0)
                {
                    TryClose(true);
                }
                else
                {
                    PlanId = null;
                    MessageBox.Error(_r.ErrorInfo, "提示");
                }
            }
            else
            {
                // In edit mode the existing PlanId names the template to overwrite, and PlanId is
                // left unchanged even when the call fails.
                dic.Add(new KeyValuePair<string,string>("模版名称",PlanId));
                _r = QuantizationStatic.GetApi().TradeTemplateParamsModify("执行检查功能", "DD61EAA9-5F30-4359-9A68-F3CB99878C77", dic); 
                if (_r.ErrorNo == 0)
                {
                    TryClose(true);
                }
                else
                {
                    MessageBox.Error(_r.ErrorInfo, "提示");
                }
            }
        }

        private void Cancel()
        {
            // Closes with false without calling the API, so nothing that was entered is saved.
            TryClose(false);
        }
    }
}
