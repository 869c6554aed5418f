using System;

namespace Bribebex.TradeApi
{
    /// <summary>
    /// 服务响应-组合行权录入
    /// </summary>
    /// <seealso cref="Bribebex.TradeApi.Response" />
    public class OptionCombExerciseCodeEnterResponse : Response
    {
        /// <summary>
        /// 交易所类型
        /// </summary>
        /// <value>
        /// The type of the exchange.
        /// </value>
        /// SSE-上海证券交易所；SZE-深圳证券交易所
        public string ExchangeType { get; set; }

        /// <summary>
        /// 资金账户
        /// </summary>
        /// <value>
        /// The fund account.
        /// </value>
        public string FundAccount { get; set; }


        /// <summary>
        /// 第一个期权代码
        /// </summary>
        /// <value>
        /// The first option code.
        /// </value>
        public string FirstOptionCode { get; set; }

        /// <summary>
        /// 第一个期权类型
        /// </summary>
        /// <value>
        /// Type of the first option.
        /// </value>
        public char FirstOptionType { get; set; }

        /// <summary>
        /// 第一个期权行权价
        /// </summary>
        /// <value>
        /// The first exercise price.
        /// </value>
        public double FirstExercisePrice { get; set; }

        /// <summary>
        /// 第二个期权代码
        /// </summary>
        /// <value>
        /// The second option code.
        /// </value>
        public string SecondOptionCode { get; set; }

        /// <summary>
        /// 第二个期权类型
        /// </summary>
        /// <value>
        /// The type of the second option.
        /// </value>
        public char SecondOptionType{ get; set; }

        /// <summary>
        /// 第二个期权行权价
        /// </summary>
        /// <value>
        /// The second exercise price.
        /// </value>
        public double SecondExercisePrice { get; set; }

        /// <summary>
        /// 可录入数量
        /// </summary>
        /// <value>
        /// The enable amount.
        /// </value>
        public int EnableAmount { get; set; }

        /// <summary>
        /// 行权标志盈亏
        /// </summary>
        /// <value>
        /// The exercise income.
        /// </value>
        public double ExerciseIncome{ get; set; }
    }
}
