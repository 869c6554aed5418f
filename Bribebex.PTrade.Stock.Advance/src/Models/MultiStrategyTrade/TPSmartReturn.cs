/*
 * Holds two plain data models: APData groups one APSign, a list of PowerLineData and a list of
 * APSign records, and SignParam carries two int bounds and two double coefficients with a
 * field-by-field comparison. Neither class computes anything. Both are mutable property bags whose
 * setters store whatever value they are given.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade
{
    /// <summary>
    /// AP特殊操作（暖区-微量买入、暖区-买入、热区-卖出）记录
    /// </summary>
    public class APData
    {
        public APData()
        {
            // Both lists start empty rather than null, so callers can Add straight away; the
            // setters can still replace either list with any value, including null.
            PowerLineList = new List<PowerLineData>();
            SignList = new List<APSign>();
        }

        APSign _Sign;
        public APSign Sign
        {
            get
            {
                return this._Sign;
            }
            set
            {
                this._Sign = value;
            }
        }

        List<PowerLineData> _PowerLineList;
        public List<PowerLineData> PowerLineList
        {
            get
            {
                return this._PowerLineList;
            }
            set
            {
                this._PowerLineList = value;
            }
        }

        List<APSign> _SignList;
        public List<APSign> SignList
        {
            get
            {
                return this._SignList;
            }
            set
            {
                this._SignList = value;
            }
        }
    }

    /// <summary>
    /// 分层买算法参数
    /// </summary>
    public class SignParam
    {
        public SignParam()
        {
            // The parameterless constructor fills fixed defaults. The four-argument overload sets
            // the same fields from its arguments with no range check, so BeginTime may be set
            // above EndTime.
            this.BeginTime = 933;
            this.EndTime = 1030;
            this.MM = 0.5;
            this.NN = 2.5;
        }

        public SignParam(int beginTime, int endTime, double mm, double nn)
        {
            this.BeginTime = beginTime;
            this.EndTime = endTime;
            this.MM = mm;
            this.NN = nn;
        }

        int _BeginTime;
        public int BeginTime
        {
            get
            {
                return this._BeginTime;
            }
            set
            {
                this._BeginTime = value;
            }
        }

        int _EndTime;
        public int EndTime
        {
            get
            {
                return this._EndTime;
            }
            set
            {
                this._EndTime = value;
            }
        }

        double _MM;
        public double MM
        {
            get
            {
                return this._MM;
            }
            set
            {
                this._MM = value;
            }
        }

        double _NN;
        public double NN
        {
            get
            {
                return this._NN;
            }
            set
            {
                this._NN = value;
            }
        }

        /// <summary>
        /// Compares all four fields by value and returns false for a null argument. MM and NN use
        /// exact double equality, so 0.5 and 0.5000000001 count as different. This overload does
        /// not override object.Equals or GetHashCode, so collections and dictionaries keep
        /// comparing instances by reference.
        /// </summary>
        public bool Equals(SignParam signParam)
        {
            if (signParam == null)
            {
                return false;
            }
            return (this.BeginTime == signParam.BeginTime
                && this.EndTime == signParam.EndTime
                && this.MM == signParam.MM
                && this.NN == signParam.NN);
        }
    }
}
