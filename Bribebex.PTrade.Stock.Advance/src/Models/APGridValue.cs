/*
 * Holds an integer grid defined by a start value, a step that may be fractional, and inclusive
 * upper and lower bounds. It is built either from the four numbers directly or from a
 * comma-separated string in the order initial, increase, max, min. Get turns an index into a
 * clamped value, and ToString writes the four numbers back in that same order. When the string
 * fails to parse, IsOK stays false, Remark says why, and the numeric properties keep their
 * defaults.
 */
using Newtonsoft.Json;
using System;

namespace Bribebex.PTrade.Stock.Advance.Models
{
    /// <summary>
    /// 网格值
    /// </summary>
    public class APGridValue
    {
        /// <summary>
        /// 初始值
        /// </summary>
        public int InitValue { get; private set; }
        /// <summary>
        /// 增长值，可以为小数
        /// </summary>
        public decimal IncreaseValue { get; private set; }
        /// <summary>
        /// 最大值
        /// </summary>
        public int MaxValue { get; private set; }
        /// <summary>
        /// 最小值
        /// </summary>
        public int MinValue { get; private set; }
        /// <summary>
        /// True only after a constructor finishes every check; when false, InitValue,
        /// IncreaseValue, MaxValue and MinValue are all zero.
        /// </summary>
        public bool IsOK { get; private set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; private set; }
        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; private set; }
        /// <summary>
        /// Nothing is checked here, so a minimum above the maximum or an initial value outside the
        /// range is still marked IsOK.
        /// </summary>
        public APGridValue(int initValue, decimal increaseValue, int maxValue, int minValue)
        {
            this.InitValue = initValue;
            this.IncreaseValue = increaseValue;
            this.MaxValue = maxValue;
            this.MinValue = minValue;
            this.IsOK = true;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure: four parts, a positive initial value,
        /// a parsable increase (zero or negative is allowed), a positive max, a positive min, then
        /// min ≤ initial ≤ max.
        /// </summary>
        [JsonConstructor]
        public APGridValue(string value)
        {
            // The raw input is kept even on failure, so ToString can hand it back unchanged.
            this.Value = value;
            if (string.IsNullOrEmpty(value))
            {
                this.Remark = "初始化时网格值不为空";
                return;
            }
            string[] temp = value.Split(',');
            if (temp.Length != 4)
            {
                this.Remark = "初始化时输入格式错误";
                return;
            }
            int initValue;
            if (!int.TryParse(temp[0], out initValue))
            {
                this.Remark = "初始化时输入格式错误";
                return;
            }
            if (initValue < 1)
            {
                this.Remark = "初始化时网格初始值大于0";
                return;
            }
            decimal increaseValue;
            if (!decimal.TryParse(temp[1], out increaseValue))
            {
                this.Remark = "初始化时输入格式错误";
                return;
            }
            int maxValue;
            if (!int.TryParse(temp[2], out maxValue))
            {
                this.Remark = "初始化时输入格式错误";
                return;
            }
            if (maxValue < 1)
            {
                this.Remark = "初始化时网格最大值大于0";
                return;
            }
            int minValue;
            if (!int.TryParse(temp[3], out minValue))
            {
                this.Remark = "初始化时输入格式错误";
                return;
            }
            if (minValue < 1)
            {
                this.Remark = "初始化时网格最小值大于0";
                return;
            }
            // Since the initial value must sit between the two bounds, this also rejects a minimum
            // larger than the maximum.
            if (initValue < minValue || initValue > maxValue)
            {
                this.Remark = "初始化时网格初始值应该在最小值和最大值之间";
                return;
            }
            this.InitValue = initValue;
            this.IncreaseValue = increaseValue;
            this.MaxValue = maxValue;
            this.MinValue = minValue;
            this.IsOK = true;
        }
        /// <summary>
        /// Computes floor(InitValue + IncreaseValue × index) and then clamps it to the range. With
        /// "10,0.5,20,5": index 3 gives 11.5, floored to 11; index 30 gives 25, capped at 20; index
        /// -20 gives 0, raised to 5. Floor rounds down, so -0.5 becomes -1. An object that failed
        /// to parse has all-zero fields and always returns 0.
        /// </summary>
        public int Get(int index)
        {
            int value = (int)Math.Floor(this.InitValue + this.IncreaseValue * index);
            if (value > this.MaxValue)
            {
                value = this.MaxValue;
            }
            else if (value < this.MinValue)
            {
                value = this.MinValue;
            }
            return value;
        }
        public override string ToString()
        {
            if (this.IsOK)
            {
                return $"{this.InitValue},{this.IncreaseValue},{this.MaxValue},{this.MinValue}";
            }
            // Only an object that failed string parsing reaches here, so the text it was given
            // comes back as is.
            return this.Value;
        }
    }
}
