/*
 * Describes one stock industry category: its code, standard, type and subtype, display name, and
 * the code of its parent category, so categories can form a tree.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    class JsonStockCategoryDataIndex
    {
        //分类代码
        public string category_code { get; set; }
        //分类标准
        public string standard_type { get; set; }
        //行业大类
        public string category_type { get; set; }
        //行业子类
        public string category_sub_type { get; set; }
        //分类名称
        public string category_name { get; set; }
        //父类分类代码
        public string parent_category { get; set; }
    }
}
