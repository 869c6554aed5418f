/*
 * Holds the fee settings for the SH and SS sides, entered as per-thousand figures, and turns them
 * into fees for a trade amount. GetFeeRate chooses a rate by product type, then by whether the
 * market string contains Consts.SH (any other string falls to the SS settings), then by buy or
 * sell, and divides the sum by 1000. GetStockFee multiplies a balance by the stock rate and raises
 * the result to that market's minimum commission, while GetFundFee applies the fund rate with no
 * minimum.
 */
using System;
using TORREBEX.WPF.Core;

namespace SELLAFEN.ETFArbitrage
{
    /// <summary>
    /// 费率设置
    /// </summary>
    public class ETFArbitrageRateSetting : Region
    {

        #region 设置

        /// <summary>
        /// 股票交易佣金比例(沪)
        /// </summary>
        public double SHTradingCommissions
        {
            get { return GetValue(() => SHTradingCommissions); }
            set { SetValue(() => SHTradingCommissions, value); }
        }

        /// <summary>
        /// ETF交易佣金比例(沪)
        /// </summary>
        public double SHETFPoundage
        {
            get { return GetValue(() => SHETFPoundage); }
            set { SetValue(() => SHETFPoundage, value); }
        }

        /// <summary>
        /// 印花税比例(沪)
        /// </summary>
        public double SHStampDuty
        {
            get { return GetValue(() => SHStampDuty); }
            set { SetValue(() => SHStampDuty, value); }
        }

        /// <summary>
        /// 过户费比例(沪)
        /// </summary>
        public double SHPurchaseCost
        {
            get { return GetValue(() => SHPurchaseCost); }
            set { SetValue(() => SHPurchaseCost, value); }
        }

        /// <summary>
        /// 经手费比例(沪)
        /// </summary>
        public double SHTransferFee
        {
            get { return GetValue(() => SHTransferFee); }
            set { SetValue(() => SHTransferFee, value); }
        }

        /// <summary>
        /// 最低佣金(沪)
        /// </summary>
        public double SHMinimumHandlingCharge
        {
            get { return GetValue(() => SHMinimumHandlingCharge); }
            set { SetValue(() => SHMinimumHandlingCharge, value); }
        }

        /// <summary>
        /// 股票交易佣金比例(深)
        /// </summary>
        public double SSTradingCommissions
        {
            get { return GetValue(() => SSTradingCommissions); }
            set { SetValue(() => SSTradingCommissions, value); }
        }

        /// <summary>
        /// ETF交易佣金比例(深)
        /// </summary>
        public double SSETFPoundage
        {
            get { return GetValue(() => SSETFPoundage); }
            set { SetValue(() => SSETFPoundage, value); }
        }

        /// <summary>
        /// 印花税比例(深)
        /// </summary>
        public double SSStampDuty
        {
            get { return GetValue(() => SSStampDuty); }
            set { SetValue(() => SSStampDuty, value); }
        }

        /// <summary>
        /// 过户费比例(深)
        /// </summary>
        public double SSPurchaseCost
        {
            get { return GetValue(() => SSPurchaseCost); }
            set { SetValue(() => SSPurchaseCost, value); }
        }

        /// <summary>
        /// 最低佣金(深)
        /// </summary>
        public double SSMinimumHandlingCharge
        {
            get { return GetValue(() => SSMinimumHandlingCharge); }
            set { SetValue(() => SSMinimumHandlingCharge, value); }
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ETFArbitrageRateSetting()
        {
            // Rates are per-thousand figures because GetFeeRate divides them by 1000, so 0.3
            // becomes 0.0003. The two minimum charges of 5 are compared directly with the computed
            // fee amount. There is no SS transfer-fee setting, so SS stock rates are commission
            // and stamp duty only.
            SHTradingCommissions = 0.3;
            SHETFPoundage = 0.3;
            SHStampDuty = 0.3;
            SHPurchaseCost = 0.3;
            SHTransferFee = 0.02;
            SHMinimumHandlingCharge = 5;
            SSTradingCommissions = 0.3;
            SSETFPoundage = 0.3;
            SSStampDuty = 0.3;
            SSPurchaseCost = 0.3;
            SSMinimumHandlingCharge = 5;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
        }

        /// <summary>
        /// 获取费率
        /// </summary>
        /// <param name="Market">市场</param>
        /// <param name="entrustBS">买卖方向</param>
        /// <param name="type">产品类型</param>
        public double GetFeeRate(string Market, EntrustBS entrustBS, UnderlyingTypeEnum type)
        {
            // The market test is a substring check: any market string containing Consts.SH uses
            // the SH settings, every other string uses SS, and a null Market throws.
            switch (type)
            {
                case UnderlyingTypeEnum.Stock:
                    if (Market.Contains(Consts.SH))
                    {
                        // With the defaults, an SH stock buy costs (0.3 + 0.02) / 1000 = 0.00032
                        // of the amount, and a sell adds stamp duty: (0.3 + 0.02 + 0.3) / 1000 =
                        // 0.00062.
                        return entrustBS == EntrustBS.Buy ? (SHTradingCommissions + SHTransferFee) / 1000
                            : (SHTradingCommissions + SHTransferFee + SHStampDuty) / 1000;
                    }
                    else
                    {
                        // The SS stock defaults give 0.3 / 1000 = 0.0003 for a buy and (0.3 + 0.3)
                        // / 1000 = 0.0006 for a sell.
                        return entrustBS == EntrustBS.Buy ? (SSTradingCommissions) / 1000
                            : (SSTradingCommissions + SSStampDuty) / 1000;
                    }
                case UnderlyingTypeEnum.Fund:
                    if (Market.Contains(Consts.SH))
                    {
                        // Fund rates are the same in both directions; the default gives 0.3 / 1000
                        // = 0.0003.
                        return entrustBS == EntrustBS.Buy ? SHETFPoundage / 1000 : SHETFPoundage / 1000;
                    }
                    else
                    {
                        return entrustBS == EntrustBS.Buy ? SSETFPoundage / 1000 : SSETFPoundage / 1000;
                    }

            }

            // Reached for any type other than Stock or Fund, which are charged no fee.
            return 0;
        }

        /// <summary>
        /// Returns the stock fee for a trade amount, never below the market's minimum commission.
        /// With the SH defaults, a buy of 10000 gives 10000 × 0.00032 = 3.2, which is raised to 5,
        /// while a buy of 100000 gives 32, which stands.
        /// </summary>
        public double GetStockFee(double balance, EntrustBS entrustBS, string market)
        {
            var fee = balance * GetFeeRate(market, entrustBS, UnderlyingTypeEnum.Stock);

            if (market.Contains(Consts.SH))
            {
                return Math.Max(fee, SHMinimumHandlingCharge);
            }
            else
            {
                return Math.Max(fee, SSMinimumHandlingCharge);
            }
        }

        /// <summary>
        /// Fund fees have no minimum. With the defaults, an SH buy of 10000 costs 10000 × 0.0003 =
        /// 3.
        /// </summary>
        public double GetFundFee(double balance, EntrustBS entrustBS, string market)
        {
            var fee = balance * GetFeeRate(market, entrustBS, UnderlyingTypeEnum.Fund);

            return fee;

        }
    }
}
