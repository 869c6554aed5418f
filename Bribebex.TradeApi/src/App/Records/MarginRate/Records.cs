/*
 * Defines value types that mirror unmanaged records for margin rates, short codes, code pairs and
 * contracts. With no StructLayout attribute, the fields are laid out sequentially in declaration
 * order with natural alignment. Reordering, adding or resizing any field therefore shifts every
 * later offset. Strings are fixed-size inline character buffers, and char fields take one ANSI
 * byte under the default struct character set.
 */
using System;
using System.Runtime.InteropServices;

namespace App.Records.MarginRate
{
    /// <summary>
    /// 保证金率记录
    /// </summary>
    internal struct MarginRateRecord2
    {
        /// <summary>
        /// ByValTStr with SizeConst 31 reserves 31 inline characters including the terminating
        /// null, so at most 30 characters survive marshaling and longer text is cut.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string InstrumentId;             //合约代码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;                 //经纪公司代码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string InvestorId;               //投资者代码
        /// <summary>
        /// Marshaled as one ANSI byte, not a two-byte UTF-16 unit, so the three char fields take 3
        /// bytes before RatioBasis is aligned to 4.
        /// </summary>
        public char MarginRateType;
        public char CalculateMode;
        public char PositionType;
        public int RatioBasis;
        public int PriorityLevel;
        public int RoundingMode;
        public int DecimalPlaces;
        public double LongMarginRatioByMoney;
        public double LongMarginRatioByVolume;
        /// <summary>
        /// An int between doubles: four padding bytes follow it so HedgeFlag and the next double
        /// keep their natural alignment, and moving fields changes that padding.
        /// </summary>
        public int ShortMarginRatioOffset;
        public int HedgeFlag;                   //套保标志
        public double ShortMarginRatioByMoney;
        public double ShortMarginRatioByVolume;
        public double ExchangeLongRatio;
        public double ExchangeShortRatio;
        public double ClosingFeeRatio;
        public double OpeningFeeRatio;
        public double CommissionRatio;
        public double FeeBasisAmount;
        public double MinimumMargin;
        public double MaximumMargin;
        public double PriceTickSize;
        public double ContractMultiplier;
        public double StrikeOffset;
        public double SettlementPrice;
        /// <summary>
        /// A 9-character buffer holds at most 8 characters plus the null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string ExchangeCode;             //交易所代码
        public int OrderLimit;
        public double UpperLimitPrice;
        public double LowerLimitPrice;
        public int PositionLimit;
        public int DayOfWeek;
        public int SessionCount;
        public double PreSettlementPrice;
        public double OpenInterest;
        public int VolumeMultiple;
        public double BidVolume;
        public double AskVolume;
        public int Sequence;
        public double Turnover;
        /// <summary>
        /// Version is the last field, so the native record ends here plus trailing padding up to an
        /// 8-byte multiple.
        /// </summary>
        public int Version;
    }
}

namespace App.Records.ShortCodeRecord
{
    /// <summary>
    /// 代码简称记录
    /// </summary>
    internal struct ShortCodeRecord2
    {
        /// <summary>
        /// The 4- and 5-character buffers keep at most 3 and 4 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string FirstCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string SecondCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 101)]
        public string Remark;
        /// <summary>
        /// The three strings take 4+5+101 = 110 bytes, so two padding bytes put ErrorCode at offset
        /// 112.
        /// </summary>
        public int ErrorCode;
    }
}

namespace App.Records.CodePair
{
    /// <summary>
    /// 代码对
    /// </summary>
    internal struct CodePairRecord
    {
        /// <summary>
        /// Same widths and order as the first two fields of ShortCodeRecord2, so the first 9 bytes
        /// of both records share one layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string FirstCodeText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string SecondCodeText;
    }
}

namespace App.Records.Contract
{
    /// <summary>
    /// 合约记录
    /// </summary>
    internal struct ContractRecord
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string ContractName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string ContractCode;             //合约代码
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ProductName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string UnderlyingName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string UnderlyingCode;
        /// <summary>
        /// The five strings take 31+9+21+31+31 = 123 bytes, so ProductClass sits at offset 123 and
        /// the next int lands on 124 with no padding.
        /// </summary>
        public char ProductClass;
        public int MaxMarketOrderVolume;
        public int MinMarketOrderVolume;
        public int MaxLimitOrderVolume;
        public int MinLimitOrderVolume;
        public int VolumeMultiple;
        public int PriceTickCount;
        public int ContractLifeDays;
        /// <summary>
        /// The ints end at 124+7*4 = 152, already a multiple of 8, so StrikePrice starts at 152
        /// without padding.
        /// </summary>
        public double StrikePrice;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string OptionTypeCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string ExpiryDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string StartDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string DeliveryDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string ListDate;
        /// <summary>
        /// The four date-like strings end at 160+45 = 205, so IsTrading sits at 205 and
        /// DeliveryYear is padded to 208.
        /// </summary>
        public char IsTrading;
        public int DeliveryYear;
        public char IsCombinable;
        public char IsTrendingFlag;
        public double BasePrice;
        public double UnderlyingMultiple;
        public char OptionRightType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string RelatedContractCode;
        public double ReferencePrice;
        public char IsPositionAllowed;
        public double ExerciseRatio;
        /// <summary>
        /// IsActive is the last field, so the record is padded after it to an 8-byte multiple.
        /// </summary>
        public char IsActive;
    }
}
