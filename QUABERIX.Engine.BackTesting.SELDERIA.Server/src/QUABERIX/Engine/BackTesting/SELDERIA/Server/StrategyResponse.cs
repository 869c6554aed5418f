/*
 * Strategy responses share CommonResponse's error_no and error_info. The list and single variants
 * add their FactorStrategy payload under factor_strategy_list or factor_strategy.
 */
namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    /// <summary>
    /// Also the base of CategoryListResponse, CategoryResponse and CheckResponse.
    /// </summary>
    public class CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("error_no")]
        public int ErrorNo { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("error_info")]
        public string ErrorInfo { get; set; }
    }

    public class StrategyListResponse : CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("factor_strategy_list")]
        public FactorStrategy[] FactorList { get; set; }

    }

    public class StrategyResponse : CommonResponse
    {
        [Newtonsoft.Json.JsonPropertyAttribute("factor_strategy")]
        public FactorStrategy Strategy { get; set; }

    }
}
