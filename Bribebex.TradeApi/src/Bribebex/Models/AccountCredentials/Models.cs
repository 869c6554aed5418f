/*
 * Defines fixed-layout structs that mirror native records, so a callback pointer can be copied
 * into managed fields or a struct can be written out for a native call. Each struct uses the
 * default sequential layout and the default ANSI character set. Every ByValTStr field becomes an
 * inline byte array of SizeConst bytes and every char takes one byte. Int and double fields are
 * padded up to their own alignment. Field order, sizes and types therefore fix every offset, and
 * the Reserved fields hold space that the offsets and sizes after them depend on.
 */
using System.Runtime.InteropServices;

namespace Bribebex.Models.AccountCredentials
{
    /// <summary>
    /// These fields are byte strings only, so no padding enters and Marshal.SizeOf gives 11 + 16 +
    /// 41 + 41 = 109. A ByValTStr field holds at most SizeConst − 1 characters plus the terminating
    /// null, so Password keeps at most 15 and a longer value is cut when marshaled.
    /// </summary>
    internal struct CredentialRecord
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string UserId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Password;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string ClientName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string ClientAddress;
    }
}

namespace Bribebex.Models.Broker
{
    /// <summary>
    /// Byte strings only, so the record takes 11 + 13 + 4 = 28 bytes; BrokerCode holds at most 3
    /// characters.
    /// </summary>
    internal struct BrokerRecord
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string BrokerName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string BrokerCode;
    }
}

namespace Bribebex.Models.ContractInfo
{
    /// <summary>
    /// Byte strings only, so the record takes 11 + 13 + 31 = 55 bytes.
    /// </summary>
    internal struct ContractRecord
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string ContractCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string ExchangeCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string ContractName;
    }
}

namespace Bribebex.Models.InvestorAccountRecord
{
    /// <summary>
    /// Its first twelve fields, BrokerId through Volume, match TradeRecord2 in order, type and
    /// size. Both records therefore share every offset up to byte 100, as traced on TradeRecord2. A
    /// change made to that block in only one of them makes the two layouts diverge.
    /// </summary>
    internal struct InvestorAccountRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string InvestorId;
        /// <summary>
        /// Lands at offset 24 with no padding, because the two strings before it fill 11 + 13
        /// bytes, already a multiple of four.
        /// </summary>
        public int FrontId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string AccountNumber;
        public int SessionId;
        public int OrderRef;
        public int RequestTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string TradeDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ExchangeId;
        public char Direction;
        public double Price;
        public int Volume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string SettlementGroup;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string CurrencyCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ProductName;
        public int SequenceNo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string TraderId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string ClientId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Remark;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string UserCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string InstrumentName;
        public char IsActive;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string ErrorMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
        public string Description;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string ExtraInfo;
    }
}

namespace Bribebex.Models.BankAccountRecord
{
    /// <summary>
    /// Byte strings only, so Marshal.SizeOf is 11 + 16 + 11 + 17 + 33 = 88; BankAccount keeps at
    /// most 15 characters.
    /// </summary>
    internal struct BankAccountRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BankCode;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string BankAccount;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string CurrencyId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)]
        public string BankName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string BankBranch;
    }
}

namespace Bribebex.Models.CharFlagRecord
{
    /// <summary>
    /// 31 + 1 = 32 bytes with no padding, since the char is a single ANSI byte.
    /// </summary>
    internal struct CharFlagRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Label;
        public char Flag;
    }
}

namespace Bribebex.Models.AccountSummary
{
    /// <summary>
    /// Byte strings only: 31 + 9 + 31 + 31 = 102 bytes.
    /// </summary>
    internal struct AccountSummary2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Remark;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Code;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string Address;
    }
}

namespace Bribebex.Models.TradeRecord
{
    /// <summary>
    /// Traced layout: BrokerId 0–10, InvestorId 11–23, FrontId 24, AccountNumber 28–40, three
    /// padding bytes, SessionId 44, OrderRef 48, RequestTime 52, TradeDate 56–64, ExchangeId 65–85,
    /// Direction 86, one padding byte, Price 88, Volume 96, OrderSysId 100–115, TradeId 116–146.
    /// The double raises the struct's alignment to eight, so Marshal.SizeOf rounds 147 up to 152.
    /// </summary>
    internal struct TradeRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string InvestorId;
        public int FrontId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string AccountNumber;
        public int SessionId;
        public int OrderRef;
        public int RequestTime;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string TradeDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ExchangeId;
        public char Direction;
        /// <summary>
        /// Price must sit on an eight-byte boundary. A one-byte field inserted after Direction
        /// would fill the padding byte at 87 and move nothing, but anything larger pushes Price to
        /// 96 and shifts every later field.
        /// </summary>
        public double Price;
        public int Volume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string OrderSysId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string TradeId;
    }
}

namespace Bribebex.Models.InstrumentRecord
{
    /// <summary>
    /// The Reserved fields are not used by name here, but each one takes space in the record and
    /// counts toward Marshal.SizeOf. Dropping or resizing any of them moves every field after it
    /// and changes how many bytes PtrToStructure reads.
    /// </summary>
    internal struct InstrumentRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string InstrumentId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string InstrumentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string ExchangeId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string ProductId;
        public char ProductClass;
        public char IsTrading;
        /// <summary>
        /// The two margin ratios are five-byte strings, not numbers, so each holds at most four
        /// characters and must be parsed by whoever reads it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string LongMarginRatio;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string ShortMarginRatio;
        /// <summary>
        /// The bytes before StrikePrice total exactly 96, so it falls on an eight-byte boundary
        /// with no padding. If InstrumentName grew by one byte, the total would be 97 and
        /// StrikePrice would move to 104, shifting every later field by eight.
        /// </summary>
        public double StrikePrice;
        public int VolumeMultiple;
        public char OptionsType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string UnderlyingInstrId;
        public char PositionType;
        public int PriceTick;
        public char PositionDateType;
        /// <summary>
        /// PositionDateType sits at 124, so three padding bytes put this double at 128.
        /// </summary>
        public double UnderlyingMultiple;
        public char CombinationType;
        public int MaxLimitVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ProductNameAlias;
        public int DeliveryYear;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string DeliveryMonth;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string MaxMarketVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string MinMarketVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string MaxLimitOrderVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 31)]
        public string UnderlyingInstrumentName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ProductCode;
        public int ExpireDate;
        public char IsUseCombo;
        public int BaseDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string SpecialCode;
        public int MinOrderVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string ComboRemark;
        public char IsOpenClose;
        public char IsCfmmFlag;
        public char IsMarketOrder;
        public int OpenVolume;
        public int CloseVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved4;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved5;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved6;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Reserved7;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Reserved8;
        public int Reserved9;
        public int Reserved10;
        public int Reserved11;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Reserved12;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 81)]
        public string Reserved13;
        public int Reserved14;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Reserved15;
        public int Reserved16;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)]
        public string Reserved17;
        public int Reserved18;
        public int Reserved19;
    }
}

namespace Bribebex.Models.ClientRecord
{
    /// <summary>
    /// Byte strings only, so the record takes 11 + 13 + 4 + 4 = 32 bytes. ClientType and
    /// ClientStatus each hold at most 3 characters.
    /// </summary>
    internal struct ClientRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string ClientId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string ClientType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string ClientStatus;
    }
}

namespace Bribebex.Models.OrderDetailRecord
{
    /// <summary>
    /// Its string widths differ from the records above, such as a 9-byte BrokerId rather than 11,
    /// so its offsets do not line up with theirs. The five leading strings fill 86 bytes and two
    /// padding bytes put OrderPrice at 88. OrderStatus then takes 96–108 and the Reserved strings
    /// 109–153, and four-byte alignment rounds the size to 156.
    /// </summary>
    internal struct OrderDetailRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string InvestorId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string InstrumentId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string OrderRef;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 41)]
        public string UserId;
        /// <summary>
        /// OrderPrice is an int, unlike the double Price of TradeRecord2 and
        /// InvestorAccountRecord2, so a price carried over from either of them loses any fraction.
        /// </summary>
        public int OrderPrice;
        public int OrderVolume;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string OrderStatus;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved1;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved2;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved3;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved4;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string Reserved5;
    }
}

namespace Bribebex.Models.MarginRateRecord
{
    /// <summary>
    /// BrokerId and InvestorId fill 24 bytes, so the 21 doubles from LongMarginRatioByMoney through
    /// RiskLimit run from 24 to 191 with no padding. TradeUnit then takes 192–200, PriceDecimals
    /// sits at 204, and six doubles fill 208–255.
    /// </summary>
    internal struct MarginRateRecord2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string BrokerId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 13)]
        public string InvestorId;
        public double LongMarginRatioByMoney;
        public double LongMarginRatioByVolume;
        public double ShortMarginRatioByMoney;
        public double ShortMarginRatioByVolume;
        public double OpenFeeRatio;
        public double CloseFeeRatio;
        public double TodayOpenFeeRatio;
        public double TodayCloseFeeRatio;
        public double CloseTodayFeeRatio;
        public double OpenFeeByVolume;
        public double CloseFeeByVolume;
        public double OpenFeeRatioByMoney;
        public double CloseFeeRatioByMoney;
        public double MarginPerLot;
        public double StrikeMargin;
        public double ExchangeMargin;
        public double ExchangeFee;
        public double ClearingFee;
        public double RiskLevel;
        public double RiskRatio;
        public double RiskLimit;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 9)]
        public string TradeUnit;
        public int PriceDecimals;
        public double SpecialMargin;
        public double DeliveryMargin;
        public double DeliveryFee;
        public double ReserveRate1;
        public double ReserveRate2;
        public double ReserveRate3;
        /// <summary>
        /// Currency takes 256–259 and holds at most three characters. ReserveRate4 needs an
        /// eight-byte boundary, so four padding bytes put it at 264. The fourteen doubles from
        /// there end at 376, which is Marshal.SizeOf.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4)]
        public string Currency;
        public double ReserveRate4;
        public double ReserveRate5;
        public double ReserveRate6;
        public double ReserveRate7;
        public double ReserveRate8;
        public double ReserveRate9;
        public double ReserveRate10;
        public double ReserveRate11;
        public double ReserveRate12;
        public double ReserveRate13;
        public double ReserveRate14;
        public double ReserveRate15;
        public double ReserveRate16;
        public double ReserveRate17;
    }
}
