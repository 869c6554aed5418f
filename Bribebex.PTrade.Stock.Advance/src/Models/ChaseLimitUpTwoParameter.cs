/*
 * Holds one tool's settings as mutable properties over private backing fields, on top of the
 * ToolParameter base. There is no logic here: each getter returns its field and each setter stores
 * the incoming value unchanged, with no range checks, rounding or cross-field checks, so callers
 * own every constraint. No property reads or updates another, so setting one never changes the
 * rest. Every accessor and the constructor are marked NoInlining, so the JIT emits each as a real
 * method call instead of folding it into the caller.
 */
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Threading;
using Bribebex.PTrade.Core;
namespace Bribebex.PTrade.Stock.Advance.Models
{
    public class ChaseLimitUpTwoParameter : ToolParameter
    {
        /// <summary>
        /// Enum fields like this one start at the enum's zero value, which need not be a named
        /// member, until a setter runs.
        /// </summary>
        private BalanceType balanceType;
        /// <summary>
        /// Double fields start at 0.0 on a new instance, so a reader cannot tell an unset value
        /// from an explicit zero.
        /// </summary>
        private double entrustBalance;
        /// <summary>
        /// Starts as the '\0' character on a new instance; nothing here maps it to a default
        /// letter.
        /// </summary>
        private char entrustType;
        private double assetRatio;
        private double enableBalanceRatio;
        private double upDownPercent;
        /// <summary>
        /// Integer settings start at 0 and accept any int, from negatives up to int.MaxValue,
        /// without complaint.
        /// </summary>
        private int limitUpTime;
        private double businessBalance;
        private double changePctMin5;
        private GearValueType gearValueType;
        private int gearValue;
        private double gearBalance;
        private int offerOneAmountTime;
        private int beginTime;
        private int endTime;
        /// <summary>
        /// The four flags from here down all start false, so whatever they gate is off on a fresh
        /// instance until someone sets them.
        /// </summary>
        private bool enableCallAuction;
        private bool cancelReachedUpPrice;
        private bool enableRestart;
        private bool initializedAutoRestart;
        private int totalAmountTime;
        private int tailAmountTime;
        private double amountRate;
        private int tickNo;
        private double closureRate;
        private int closureCircleTime;
        private int closureAmount;
        /// <summary>
        /// Like the other enum fields, this defaults to the enum's zero value rather than to a
        /// member chosen here.
        /// </summary>
        private ClosureValueType closureValueType;
        private double closureBalance;
        public BalanceType BalanceType { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return balanceType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                balanceType = value;
            }
        }
        /// <summary>
        /// Accepts any double, including negatives, NaN and infinity. A stored NaN comes back as
        /// NaN, and &lt;, &gt; and == comparisons against it are all false.
        /// </summary>
        public double EntrustBalance { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return entrustBalance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                entrustBalance = value;
            }
        }
        /// <summary>
        /// Any char is accepted, including '\0', which is also what a fresh instance returns.
        /// </summary>
        public char EntrustType { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return entrustType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                entrustType = value;
            }
        }
        /// <summary>
        /// A value stored as 0.5 reads back as exactly 0.5, because no scaling to or from a
        /// percentage happens here. The unit is whatever the writer used.
        /// </summary>
        public double AssetRatio { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return assetRatio;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                assetRatio = value;
            }
        }
        public double EnableBalanceRatio { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return enableBalanceRatio;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                enableBalanceRatio = value;
            }
        }
        public double UpDownPercent { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return upDownPercent;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                upDownPercent = value;
            }
        }
        /// <summary>
        /// No range is enforced, so a negative or zero value is stored and returned as given.
        /// </summary>
        public int LimitUpTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return limitUpTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                limitUpTime = value;
            }
        }
        public double BusinessBalance { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return businessBalance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                businessBalance = value;
            }
        }
        public double ChangePctMin5 { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return changePctMin5;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                changePctMin5 = value;
            }
        }
        /// <summary>
        /// Writing this enum leaves GearValue and GearBalance untouched, so after a switch both
        /// still hold their earlier values.
        /// </summary>
        public GearValueType GearValueType { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return gearValueType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                gearValueType = value;
            }
        }
        public int GearValue { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return gearValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                gearValue = value;
            }
        }
        public double GearBalance { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return gearBalance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                gearBalance = value;
            }
        }
        public int OfferOneAmountTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return offerOneAmountTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                offerOneAmountTime = value;
            }
        }
        /// <summary>
        /// BeginTime and EndTime are set independently. Nothing checks that BeginTime is not after
        /// EndTime, and both read 0 until they are set.
        /// </summary>
        public int BeginTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return beginTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                beginTime = value;
            }
        }
        public int EndTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return endTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                endTime = value;
            }
        }
        public bool EnableCallAuction { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return enableCallAuction;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                enableCallAuction = value;
            }
        }
        public bool CancelReachedUpPrice { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return cancelReachedUpPrice;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                cancelReachedUpPrice = value;
            }
        }
        public bool EnableRestart { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return enableRestart;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                enableRestart = value;
            }
        }
        /// <summary>
        /// Has a public setter like every other property, so any holder of the instance can change
        /// it at any point. The class keeps no record of earlier values.
        /// </summary>
        public bool InitializedAutoRestart { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return initializedAutoRestart;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                initializedAutoRestart = value;
            }
        }
        public int TotalAmountTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return totalAmountTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                totalAmountTime = value;
            }
        }
        public int TailAmountTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return tailAmountTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                tailAmountTime = value;
            }
        }
        /// <summary>
        /// Stored as a plain double, so a value written as 1.5 reads back as 1.5 with no clamping
        /// to a 0–1 range.
        /// </summary>
        public double AmountRate { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return amountRate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                amountRate = value;
            }
        }
        /// <summary>
        /// An int with no lower bound, so 0 or negative values are kept exactly as written.
        /// </summary>
        public int TickNo { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return tickNo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                tickNo = value;
            }
        }
        public double ClosureRate { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return closureRate;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                closureRate = value;
            }
        }
        public int ClosureCircleTime { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return closureCircleTime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                closureCircleTime = value;
            }
        }
        public int ClosureAmount { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return closureAmount;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                closureAmount = value;
            }
        }
        /// <summary>
        /// Independent of ClosureAmount and ClosureBalance; switching it leaves both of those
        /// stored values as they were.
        /// </summary>
        public ClosureValueType ClosureValueType { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return closureValueType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                closureValueType = value;
            }
        }
        /// <summary>
        /// Last of the doubles. Like the others, it has no link to the enum above it beyond sharing
        /// an instance.
        /// </summary>
        public double ClosureBalance { [MethodImpl(MethodImplOptions.NoInlining)] get
            {
                return closureBalance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] set
            {
                closureBalance = value;
            }
        }
        /// <summary>
        /// The body is empty, so the base ToolParameter parameterless constructor runs first and
        /// every field here keeps its language default. Values arrive only through the setters
        /// afterwards, for example from an object initializer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChaseLimitUpTwoParameter()
        {
        }
    }
}
