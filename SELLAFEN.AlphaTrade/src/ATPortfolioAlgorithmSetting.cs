/*
 * Describes which algorithm a portfolio order uses, with one TWAPSetting and one PoVSetting, each
 * stored through the base Setting's GetValue/SetValue. The constructor fills both parameter
 * objects, so a new instance never holds null for them. Clone builds a fresh instance, copies the
 * algorithm type and replaces both parameter objects with their own clones.
 */
using SELLAFEN.AlgoTrade;
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace SELLAFEN.AlphaTrade
{
    public class ATPortfolioAlgorithmSetting : Setting, ICloneable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ATPortfolioAlgorithmSetting() : base()
        {
            // Both parameter objects are created here because Clone calls Clone on each without a
            // null check, so assigning null to either later makes Clone throw.
            this.TWAPSetting = new TWAPSetting();
            this.PoVSetting = new PoVSetting();
        }

        /// <summary>
        /// 사용알고리즘
        /// </summary>
        public AlgorithmType AlgorithmType { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.AlgorithmType); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.AlgorithmType, value); } }

        /// <summary>
        /// TWAP 설정
        /// </summary>
        public TWAPSetting TWAPSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.TWAPSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.TWAPSetting, value); } }

        /// <summary>
        /// PoV 설정
        /// </summary>
        public PoVSetting PoVSetting { [MethodImpl(MethodImplOptions.NoInlining)] get { return GetValue(() => this.PoVSetting); } [MethodImpl(MethodImplOptions.NoInlining)] set { SetValue(() => this.PoVSetting, value); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Clone()
        {
            var model = new ATPortfolioAlgorithmSetting();
            model.AlgorithmType = this.AlgorithmType;
            model.TWAPSetting = (TWAPSetting)(this.TWAPSetting.Clone());
            model.PoVSetting = (PoVSetting)(this.PoVSetting.Clone());
            return model;
        }
    }
}
