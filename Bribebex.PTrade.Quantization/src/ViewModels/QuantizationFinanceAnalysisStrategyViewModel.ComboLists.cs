/*
 * Supplies the option lists for the combo boxes of the finance-analysis strategy view, along with
 * the stored selection and filter state behind its screening controls. The get-only lists have no
 * backing field and build a new list on every read. The settable properties read and write their
 * values through the base class's GetValue and SetValue, keyed by the property expression. No
 * member here depends on another, so they can be read in any order.
 */
namespace Bribebex.PTrade.Quantization.ViewModels
{
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;
    using Bribebex.PTrade.Quantization.Models;
    using Bribebex.WPF.Core;

    public partial class QuantizationFinanceAnalysisStrategyViewModel : Plugin
    {
        #region 本地变量

        /// <summary>
        /// 财务分析选股策略列表不可编辑Combox
        /// </summary>
        public List<ComboxKeyValue> ComboxSortType
        {
            // Because the list is rebuilt on each read, two reads return different list instances,
            // and changes made to a returned list are lost on the next read.
            get
            {
                // Both entries share the key Key_1, so only Value tells them apart; a selection
                // matched by Key cannot tell which item was chosen.
                return new List<ComboxKeyValue>
                {
                     new ComboxKeyValue{Key="Key_1",Value="相关性"},
                    new ComboxKeyValue{Key="Key_1",Value="每笔交易总数"},
                };
            }
        }

        /// <summary>
        /// Export-scope choices, with three entries; each one again uses Key_1, so the bound
        /// selection is distinguished only by the Value text.
        /// </summary>
        public List<ComboxKeyValue> ComboxExportType
        {
            get
            {
                // A new list is built on each read, as in the sort-type getter, so a consumer that
                // keeps a reference holds a copy that later reads will not update.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key="Key_1",Value="全部"},
                    new ComboxKeyValue{Key="Key_1",Value="常用"},
                    new ComboxKeyValue{Key="Key_1",Value="亏损"},
                };
            }
        }

        /// <summary>
        /// 财务分析选股策略列表可编辑Combox
        /// </summary>
        public List<ComboxKeyValue> ComboxSortField
        {
            // Its first two entries repeat the fixed sort-type list, and it adds further ranking,
            // return-period, issuance and fund fields, all sharing the key Key_1.
            get
            {
                // Blank lines only group the entries visually; the list stays flat, and items keep
                // the order written here, which is the order a bound combo box shows them.
                return new List<ComboxKeyValue>
                {
                     new ComboxKeyValue{Key="Key_1",Value="相关性"},
                    new ComboxKeyValue{Key="Key_1",Value="每笔交易总数"},
                    new ComboxKeyValue{Key="Key_1",Value="亏损"},
                    new ComboxKeyValue{Key="Key_1",Value="最大盈利"},
                    new ComboxKeyValue{Key="Key_1",Value="最大亏损"},
                    new ComboxKeyValue{Key="Key_1",Value="平均盈利"},
                    new ComboxKeyValue{Key="Key_1",Value="平均亏损"},
                    new ComboxKeyValue{Key="Key_1",Value="平均回报%"},
                    new ComboxKeyValue{Key="Key_1",Value="排名"},

                    new ComboxKeyValue{Key="Key_1",Value="收益率(20-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率(30-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率(35-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率绝对值-(20-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率绝对值-(30-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率绝对值-(35-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率排名(20-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率排名(30-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="收益率排名(35-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="亏损每日数据"},
                    new ComboxKeyValue{Key="Key_1",Value="总排名"},
                    new ComboxKeyValue{Key="Key_1",Value="基金区域排名"},
                    new ComboxKeyValue{Key="Key_1",Value="基金类型排名(Fees))"},

                    new ComboxKeyValue{Key="Key_1",Value="30-Day平均收益率年收率ABS"},
                    new ComboxKeyValue{Key="Key_1",Value="30-Day平均收益率年化率RNK"},
                    new ComboxKeyValue{Key="Key_1",Value="35-Day平均收益率绝对值ABS"},
                    new ComboxKeyValue{Key="Key_1",Value="35-Day平均收益率绝对值ABS排序"},
                    new ComboxKeyValue{Key="Key_1",Value="20-Day平均收益率年化率ABS"},
                    new ComboxKeyValue{Key="Key_1",Value="20-Day平均收益率年化率ABS排序"},
                    new ComboxKeyValue{Key="Key_1",Value="发行概览-新发行占比"},
                    new ComboxKeyValue{Key="Key_1",Value="发行概览-减持发行占比"},
                    new ComboxKeyValue{Key="Key_1",Value="发行概览-增持发行占比"},
                    new ComboxKeyValue{Key="Key_1",Value="发行概览-首发发行占比"},
                    new ComboxKeyValue{Key="Key_1",Value="发行概览-实际发行原因占比"},
                    new ComboxKeyValue{Key="Key_1",Value="现行股本(M)"}, 

                    new ComboxKeyValue{Key="Key_1",Value="发行概览-中国类型占比"},
                    new ComboxKeyValue{Key="Key_1",Value="胜败(30-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="胜败(35-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="胜败(20-Day)"},
                    new ComboxKeyValue{Key="Key_1",Value="跑赢业绩基准基金"},
                    new ComboxKeyValue{Key="Key_1",Value="1年派息"},
                    new ComboxKeyValue{Key="Key_1",Value="风险水平-CSRC"},
                    new ComboxKeyValue{Key="Key_1",Value="基金年收益"},

                };
            }
        }

        /// <summary>
        /// 财务分析筛选条件列表Combox
        /// </summary>
        public List<ComboxKeyValue> ComboxCollectScreenField
        {
            // Unlike the sort lists, each entry here carries its own key, such as alpha or
            // NumberTrades, so a selection can be identified by Key rather than by display text.
            get
            {
                // This list is fixed and rebuilt on each read, whereas the settable
                // ComboxScreenField property can be replaced at runtime.
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key="alpha",Value="相对相关性"},
                     new ComboxKeyValue{Key="NumberTrades",Value="交易数量"},
                     new ComboxKeyValue{Key="Ratio",Value="盈/亏比"},

                     new ComboxKeyValue{Key="MaximumIncome",Value="Max盈利"},
                     new ComboxKeyValue{Key="MaximumLoss",Value="Max亏损"},
                     new ComboxKeyValue{Key="AverageIncome",Value="平均盈利"}
                };
            }
        }

        /// <summary>
        /// 筛选方式列表
        /// </summary>
        public List<ComboxKeyValue> ComboxScreenType
        {
            // The three comparison choices have distinct keys, so the chosen comparison can be
            // told apart by Key.
            get
            {
                return new List<ComboxKeyValue>
                {
                    new ComboxKeyValue{Key="smallScreen",Value="大于"},
                    new ComboxKeyValue{Key="greaterThan",Value="大于等于"},
                    new ComboxKeyValue{Key="lessThan",Value="小于等于"}
                };
            }
        }

        /// <summary>
        /// 财务分析筛选条件列表Combox
        /// </summary>
        public List<ComboxKeyValue> ComboxScreenField
        {
            // This field list is stored rather than rebuilt, so whatever list is assigned through
            // the setter is returned on later reads until it is replaced.
            get { return GetValue(() => ComboxScreenField); }
            set { SetValue(() => ComboxScreenField, value); }
        }


        /// <summary>
        /// 当前选择的筛选条件类型
        /// </summary>
        public string CurScreenType
        {
            // A string is stored here rather than an item from the comparison list, so the caller
            // decides whether it holds a Key or a Value.
            get { return GetValue(() => CurScreenType); }
            set { SetValue(() => CurScreenType, value); }
        }

        /// <summary>
        /// 当前自定义的筛选值
        /// </summary>
        public double? CurScreenValue
        {
            // Because the type is nullable, the property can also hold no number at all rather
            // than only a numeric filter value.
            get { return GetValue(() => CurScreenValue); }
            set { SetValue(() => CurScreenValue, value); }
        }

        /// <summary>
        /// 是否全选
        /// </summary>
        public bool IsSelectedAll
        {
            // Stored through the same base-class accessors as the other state here; nothing in
            // this file ties it to the selection of individual rows.
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }
        #endregion

    }
}
