/*
 * Carries a factor test task in the snake_case shape used for JSON, one property per setting of
 * the client test model.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity.JsonObject
{
    /// <summary>
    /// Every field is a string, including flags and dates such as favorite_status, st_filter and
    /// start_date, which the client model holds as bool or DateTime. Converting between the two
    /// therefore needs explicit formatting and parsing. Only style_factor is a list.
    /// </summary>
    class JsonFactorAnalysisObject
    {
        //是否加入意向
        public string favorite_status { get; set; }
        //行业划分标准（”SW,"）
        public string industry_category { get; set; }
        //股票过滤比例
        public string new_filter { get; set; }
        //空值处理方式
        public string null_handle_type { get; set; }
        //风格因子
        public List<string> style_factor { get; set; }
        //测试名称
        public string analysis_name { get; set; }
        //基准指数
        public string benchmark_code { get; set; }
        //创建时间
        public string create_time { get; set; }
        //用户ID
        public string user_id { get; set; }
        //任务ID
        public string batch_id { get; set; }
        //开始时间
        public string start_date { get; set; }
        //因子方向
        public string factor_order { get; set; }
        //股票池
        public string pool_code { get; set; }
        //离群值处理方式
        public string outlier_type { get; set; }
        //结束时间
        public string end_date { get; set; }
        //剔除ST
        public string st_filter { get; set; }
        //中性化处理
        public string neutralize_type { get; set; }
        //股票加权方式
        public string stock_weight_type { get; set; }
        //调整周期
        public string position_frequency { get; set; }
        //因子ID
        public string factor_id { get; set; }
        //公司ID
        public string company_id { get; set; }
        //数据对齐
        public string data_belong { get; set; }

    }
}
