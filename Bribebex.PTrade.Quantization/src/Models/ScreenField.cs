using System;
using System.ComponentModel;
using Bribebex.Core;

namespace Bribebex.PTrade.Quantization.Models
{
    /// <summary>
    /// Quote fields that a strategy's screening condition can test; the Description is the caption.
    /// </summary>
    public enum ScreenField
    {
        [Description("最高价")]
        最高价,
        [Description("买一价")]
        买一价,
        [Description("买一量")]
        买一量,
        [Description("买五量")]
        买五量,
        [Description("最低价")]
        最低价,
        [Description("卖一价")]
        卖一价,
        [Description("卖一量")]
        卖一量,
        [Description("卖五量")]
        卖五量,
        [Description("成交量")]
        成交量,
        [Description("成交额")]
        成交额,
        [Description("内外盘之差")]
        内外盘之差,
        [Description("外盘")]
        外盘,
        [Description("开盘价")]
        开盘价,
        [Description("收盘价")]
        收盘价,
        [Description("前收价")]
        前收价,
        [Description("比较收盘价")]
        比较收盘价,
        [Description("内盘")]
        内盘,
        [Description("振幅")]
        振幅,
        [Description("换手率")]
        换手率,
        [Description("委比")]
        委比,
        [Description("委差")]
        委差,
        [Description("涨速")]
        涨速,
        [Description("内外盘比")]
        内外盘比,
        [Description("被顶部离度")]
        被顶部离度,
        [Description("被底部离度")]
        被底部离度,
        [Description("买先")]
        买先,
        [Description("卖先")]
        卖先,
        [Description("买一重量")]
        买一重量,
        [Description("卖一重量")]
        卖一重量,
        [Description("买超大单额")]
        买超大单额,
        [Description("买大单额")]
        买大单额,
        [Description("买中单额")]
        买中单额,
        [Description("买小单额")]
        买小单额,
        [Description("卖超大单额")]
        卖超大单额,
        [Description("卖大单额")]
        卖大单额,
        [Description("卖中单额")]
        卖中单额,
        [Description("卖小单额")]
        卖小单额,
        [Description("买入量")]
        买入量,
        [Description("卖出量")]
        卖出量,
        [Description("买委托笔")]
        买委托笔,
        [Description("卖委托笔")]
        卖委托笔,
        [Description("买撤单量")]
        买撤单量,
        [Description("卖撤单量")]
        卖撤单量,
        [Description("买撤单笔")]
        买撤单笔,
        [Description("卖撤单笔")]
        卖撤单笔,
        [Description("买入额")]
        买入额,
        [Description("卖出额")]
        卖出额,
        [Description("量比")]
        量比,
        [Description("买二价")]
        买二价,
        [Description("买三价")]
        买三价,
        [Description("买四价")]
        买四价,
        [Description("卖二价")]
        卖二价,
        [Description("卖三价")]
        卖三价,
        [Description("卖四价")]
        卖四价,
        [Description("卖五价")]
        卖五价,
        [Description("卖二量")]
        卖二量,
        [Description("卖三量")]
        卖三量,
        [Description("卖四量")]
        卖四量
    }

    /// <summary>
    /// Kinds of screening formula offered by the strategy screen editor.
    /// </summary>
    public enum EFormulaType
    {
        [Description("公式")]
        公式,
        [Description("多条件")]
        多条件,
        [Description("稳投稳利")]
        稳投稳利
    }

    /// <summary>
    /// Reads the Description of an enum member for the combo boxes.
    /// </summary>
    public static class DescAttribute
    {
        public static string GetDescription(Enum value) => EnumHelper.GetDescription(value);
    }
}
