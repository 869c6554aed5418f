/*
 * Holds one row of display data for a security: its code, name, market, quantity, weight share,
 * status and last price. Every property reads and writes through the inherited GetValue/SetValue
 * pair, keyed by a lambda that names the property itself. Because of that, the class declares no
 * backing fields and has no logic of its own.
 */
using TORREBEX.WPF.Core;
using System;

namespace SELLAFEN.FutureSpotArbitrage
{
    /// <summary>
    /// Datatemplate数据
    /// </summary>
    public class DetailComTemplateInfoList : ViewModelBase
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Code
        {
            get { return GetValue(() => Code); }

            set { SetValue(() => Code, value); }
        }
        /// <summary>
        /// 品种名称
        /// </summary>
        public string Name
        {
            get { return GetValue(() => Name); }
            set { SetValue(() => Name, value); }
        }
        /// <summary>
        /// 市场
        /// </summary>
        public string Market
        {
            get { return GetValue(() => Market); }
            set { SetValue(() => Market, value); }
        }

        /// <summary>
        /// 数量
        /// </summary>
        public Int64 Amount
        {
            get { return GetValue(() => Amount); }
            set { SetValue(() => Amount, value); }
        }

        /// <summary>
        /// 占比
        /// </summary>
        public double WeightPercent
        {
            get { return GetValue(() => WeightPercent); }
            set { SetValue(() => WeightPercent, value); }
        }

        /// <summary>
        /// 股票状态
        /// </summary>
        public SELLAFEN.Common.SecurityStatusEnum status
        {
            // Unlike its siblings this property name is lower-case. The same name appears inside
            // both lambdas, so a rename must change the property and both lambdas together.
            get { return GetValue(() => status); }
            set { SetValue(() => status, value); }
        }


        /// <summary>
        /// 最新价
        /// </summary>
        public double LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }
    }



}
