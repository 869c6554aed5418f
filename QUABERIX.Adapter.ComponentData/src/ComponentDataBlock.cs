/*
 * Enumerates A-share, B-share, board, Hong Kong, fund, bond, connect-channel and sector groupings,
 * and gives each member a Chinese display label through the EnumHeader attribute's Header value.
 */
using QUABERIX.Common.Models;

namespace QUABERIX.Adapter.ComponentData
{
    /// <summary>
    /// No member sets an explicit value, so each takes its position counting from zero (A_All is 0,
    /// SE_Bond is 26). Inserting or reordering members changes the numbers of every member after
    /// the change.
    /// </summary>
    public enum ComponentDataBlock
    {

        [EnumHeader(Header = "全部A股")]
        A_All,
        [EnumHeader(Header = "上证A股")]
        A_SH,
        [EnumHeader(Header = "深圳A股")]
        A_SE,
        [EnumHeader(Header = "深圳主板A股")]
        A_SE_MainBoard,
        [EnumHeader(Header = "全部B股")]
        B_All,
        [EnumHeader(Header = "上证B股")]
        B_SH,
        [EnumHeader(Header = "深圳B股")]
        B_SE,
        [EnumHeader(Header = "创业板")]
        AIM,
        [EnumHeader(Header = "科创板")]
        SIM,
        [EnumHeader(Header = "香港指数")]
        HK_Index,
        [EnumHeader(Header = "香港主板")]
        HK_MainBoard,
        [EnumHeader(Header = "香港创业板")]
        HK_AIM,
        [EnumHeader(Header = "深圳基金指数")]
        SE_FundIndex,
        [EnumHeader(Header = "上证基金指数")]
        SH_FundIndex,
        [EnumHeader(Header = "中证基金指数")]
        ZH_FundIndex,
        [EnumHeader(Header = "上证基金")]
        SH_Fund,
        [EnumHeader(Header = "深圳基金")]
        SE_Fund,
        [EnumHeader(Header = "ETF基金")]
        ETF,
        [EnumHeader(Header = "LOF基金")]
        LOF,
        [EnumHeader(Header = "沪股通")]
        HGT,
        [EnumHeader(Header = "深股通")]
        SGT,
        /// <summary>
        /// These last members cover sector groupings and bond markets: concept, regional and two
        /// industry classifications, then Shanghai and Shenzhen bonds, as their headers show.
        /// </summary>
        [EnumHeader(Header = "概念版块")]
        GN_Block,
        [EnumHeader(Header = "地域版块")]
        DY_Block,
        [EnumHeader(Header = "证监会行业")]
        ZJHHY_Block,
        [EnumHeader(Header = "申万行业")]
        SWHY_Block,
        [EnumHeader(Header = "上海债券")]
        SH_Bond,
        [EnumHeader(Header = "深圳债券")]
        SE_Bond,
    }
}
