/*
 * Represents one stock line of a portfolio: its codes and name, quantity, market value, weight,
 * base price, rounding rule, five groups of settings and a flag for changed parameters. All of
 * these are stored through ViewModelBase's GetValue/SetValue, except the back-reference to the
 * owning ATPortfolio, which is also excluded from JSON. When RoundType changes and the owning
 * portfolio uses relative weights, OnWeightChanged turns this entry's relative weight into a share
 * of the portfolio's value and a rounded quantity, then asks the portfolio to update its detail
 * weights. Clone copies the values but shares the setting objects with the original.
 */
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioDetail : ViewModelBase, ICloneable
    {
        /// <summary>
        /// 포트폴리오
        /// </summary>
        [JsonIgnore]
        public ATPortfolio Portfolio { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        /// <summary>
        /// 종목코드
        /// </summary>
        public string StockCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => StockCode); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => StockCode, value); } }

        /// <summary>
        /// 종목명
        /// </summary>
        public string StockName { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => StockName); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => StockName, value); } }

        /// <summary>
        /// 시장코드
        /// </summary>
        public string MarketCode { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => MarketCode); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => MarketCode, value); } }

        /// <summary>
        /// 수량
        /// </summary>
        public int Amount { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Amount); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Amount, value); } }

        /// <summary>
        /// 금액
        /// </summary>
        public double MarketValue { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => MarketValue); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => MarketValue, value); } }

        /// <summary>
        /// 비중(%)
        /// </summary>
        public double Weight { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => Weight); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => Weight, value); } }

        /// <summary>
        /// 가중.상대비중
        /// </summary>
        public double RelativeWeight { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RelativeWeight); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => RelativeWeight, value); } }

        /// <summary>
        /// 기준가
        /// </summary>
        public double BasePrice { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => BasePrice); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => BasePrice, value); } }

        /// <summary>
        /// 반올림
        /// </summary>
        public RoundType RoundType { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => RoundType); } [MethodImpl(MethodImplOptions.NoInlining)] set { if (RoundType != value) { SetValue(() => RoundType, value); OnWeightChanged(); } } }

        /// <summary>
        /// 편출입 및 배분 설정
        /// </summary>
        public ATPortfolioTriggerSetting TriggerSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => TriggerSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => TriggerSetting, value); } }

        /// <summary>
        /// 가격 설정
        /// </summary>
        public ATPortfolioPriceSetting PriceSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => PriceSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => PriceSetting, value); } }

        /// <summary>
        /// 수량설정
        /// </summary>
        public ATPortfolioAmountSetting AmountSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AmountSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AmountSetting, value); } }

        /// <summary>
        /// 알고리즘
        /// </summary>
        public ATPortfolioAlgorithmSetting AlgorithmSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => AlgorithmSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => AlgorithmSetting, value); } }

        /// <summary>
        /// 기타설정
        /// </summary>
        public ATPortfolioOtherSetting OtherSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => OtherSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => OtherSetting, value); } }

        /// <summary>
        /// 파라미터 변경여부
        /// </summary>
        public bool IsModifyParam { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => IsModifyParam); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => IsModifyParam, value); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPortfolioDetail() : base()
        {
            // A new entry starts with its parameters marked as unchanged.
            this.IsModifyParam = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            // Portfolio is not copied, so the clone has no owner, and its RoundType setter never
            // recalculates weights until a Portfolio is assigned.
            var model = new ATPortfolioDetail();
            model.StockCode = this.StockCode;
            model.StockName = this.StockName;
            model.MarketCode = this.MarketCode;
            model.Amount = this.Amount;
            model.MarketValue = this.MarketValue;
            model.Weight = this.Weight;
            model.RelativeWeight = this.RelativeWeight;
            model.BasePrice = this.BasePrice;
            // Because Portfolio is still null on the new model, the call to OnWeightChanged made
            // by the RoundType setter does nothing here.
            model.RoundType = this.RoundType;
            // The five setting objects are assigned by reference, not cloned, so editing a setting
            // through the clone also changes the original entry, unlike the separate copies their
            // own Clone methods make.
            model.TriggerSetting = this.TriggerSetting;
            model.PriceSetting = this.PriceSetting;
            model.AmountSetting = this.AmountSetting;
            model.AlgorithmSetting = this.AlgorithmSetting;
            model.OtherSetting = this.OtherSetting;
            model.IsModifyParam = this.IsModifyParam;
            return model;
        }

        /// <summary>
        /// Within this file only the RoundType setter calls this, and only when the value changes.
        /// Nothing happens unless the entry has an owning portfolio whose WeightType is Relative.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWeightChanged()
        {
            if ((this.Portfolio != null) && (this.Portfolio.WeightType == WeightType.Relative))
            {
                // The portfolio's target value is index base price times portfolio amount times
                // the index multiplier times the ratio, for example 250 × 10 × 1000 × 0.5 =
                // 1,250,000.
                var margetValue = this.Portfolio.IndexBasePrice * this.Portfolio.Amount * this.Portfolio.Index.Multiplier * this.Portfolio.Ratio;
                // Includes this entry. If every relative weight is 0, the weight below is 0.
                var sum = this.Portfolio.Details.Sum(d => d.RelativeWeight);

                // Weight comes out as a fraction of 1. Relative weights 2, 3 and 5 sum to 10, so
                // an entry with 2 gets 0.2 and, with the total above, a MarketValue of 250,000.
                this.Weight = (sum == 0) ? 0 : this.RelativeWeight / sum;
                this.MarketValue = margetValue * this.Weight;
                // Utility.Round derives a quantity from the ideal value, the base price, the
                // rounding rule and 100. MarketValue is then rebuilt as Amount × BasePrice, so it
                // reflects the rounded quantity rather than the ideal 250,000.
                this.Amount = Utility.Round(this.MarketValue, this.BasePrice, this.RoundType, 100);
                this.MarketValue = this.Amount * this.BasePrice;

                // This call comes last, after this entry's Weight, Amount and MarketValue are set,
                // so the portfolio works from the updated values.
                this.Portfolio.UpdateDetailWeight();
            }
        }
    }
}
