/*
 * Operations on factor analysis test models: favoriting, adding or refreshing, with implicit
 * values 0 to 2.
 */
namespace QUABERIX.Component.Alpha.Common.Enums
{
    public enum FactorAnalysisOperationType
    {
        /// <summary>
        /// 收藏因子分析检验模型
        /// </summary>
        FavoritesFactorAnalysisTestModel,
        /// <summary>
        /// 增加因子分析检验模型
        /// </summary>
        AddFactorAnalysisTestModel,
        Refresh
    }
}
