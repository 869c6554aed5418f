/*
 * Reads delimited text through the VisualBasic TextFieldParser and copies each row onto a
 * BasketImportEntrustInfo. A caller hands over a reader with InputStream, takes the first row with
 * ReadHeader, then calls InitHeader so column names map to positions. Each Read then loads the
 * next row into shared state that the record methods read. GetRecord fills properties through
 * reflection, using the header-to-property map set by RegisterClassMap. GetRecordFaster instead
 * assigns fixed "[PTrade]" columns through typed helpers, where a missing column or a short row
 * gives an empty string or zero.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// CSV读取工具
    /// </summary>
    public class PTradeCsvReader
    {


        /// <summary>
        /// 实际表列所对应的实体字段
        /// key为实际文件表头列名
        /// value为实体字段的属性名
        /// </summary>
        private Dictionary<string, string> _actualHeadEntityMapping;
        /// <summary>
        /// 实际Csv表头字段与实际序列号对应关系
        /// </summary>
        private readonly Dictionary<string, int> _actualHeader2IndexMapping;


        /// <summary>
        /// 实体类字段属性缓存
        /// </summary>
        private readonly Dictionary<string, PropertyInfo> _propCache;

        /// <summary>
        /// 读取的实际表头列
        /// </summary>
        private string[] _actualHeader;
        /// <summary>
        /// 读取的实际表数据
        /// </summary>
        private string[] _actualRecord;

        /// <summary>
        /// csv读取对象
        /// </summary>
        private TextFieldParser _csvParser;
        /// <summary>
        /// 构造函数
        /// </summary>
        public PTradeCsvReader()
        {
            // The mapping starts empty, so GetRecord sets nothing until RegisterClassMap replaces
            // it with a map's dictionary.
            _actualHeadEntityMapping = new Dictionary<string, string>();
            _actualHeader2IndexMapping = new Dictionary<string, int>();
            _propCache = new Dictionary<string, PropertyInfo>();
        }

        /// <summary>
        /// 输入流
        /// 
        /// </summary>
        /// <param name="streamReader">流</param>
        /// <param name="splitStr">切分字符串</param>
        /// <returns></returns>
        public bool InputStream(TextReader streamReader, string splitStr = ",")
        {
            if (streamReader == null)
            {
                return false;
            }
            // A parser from an earlier stream is closed before being replaced; the
            // null-conditional calls let the first call pass with no parser yet.
            _csvParser?.Close();
            _csvParser?.Dispose();


            _csvParser = new TextFieldParser(streamReader);
            // With the default argument, fields are split on commas only.
            _csvParser.SetDelimiters(splitStr);

            return true;
        }

        /// <summary>
        /// 读取实际数据
        /// </summary>
        /// <returns></returns>
        public bool Read()
        {
            // False here means InputStream has not yet been given a non-null reader.
            if (_csvParser == null)
            {
                return false;
            }


            // Returning false at the end of the data lets callers loop with while (Read()).
            if (_csvParser.EndOfData)
            {
                return false;
            }
            // Each call overwrites the single current row, so GetRecord or GetRecordFaster must
            // run before the next Read.
            _actualRecord = _csvParser.ReadFields();

            return true;

        }
        /// <summary>
        /// 读取表头
        /// </summary>
        /// <returns></returns>
        public bool ReadHeader()
        {
            if (_csvParser == null)
            {
                return false;
            }
            if (_csvParser.EndOfData)
            {
                return false;
            }
            // The header is simply the next row, so ReadHeader must come before any Read;
            // otherwise a data row would become the header.
            _actualHeader = _csvParser.ReadFields();

            return true;
        }
        /// <summary>
        /// 初始化header
        /// </summary>
        /// <returns></returns>
        public bool InitHeader()
        {
            // The header is null if ReadHeader was never called or found no data.
            if (_actualHeader == null || _actualHeader.Count() == 0)
            {
                var mapRow = "表头Map配置错误";
                throw new Exception(mapRow);
            }
            // Clearing first lets InitHeader run again for a new stream without keeping old
            // positions.
            _actualHeader2IndexMapping.Clear();
            for (var i = 0; i < _actualHeader.Count(); i++)
            {
                // Dictionary.Add throws on a repeated key, so two columns with the same name make
                // InitHeader fail. For header "A,B,C", A maps to 0, B to 1 and C to 2.
                _actualHeader2IndexMapping.Add(_actualHeader[i], i);
            }

            return true;
        }

        /// <summary>
        /// 获取记录
        /// </summary>
        /// <param name="info"></param>
        public void GetRecord(BasketImportEntrustInfo info)
        {
            // Each map entry pairs a file column name with a property name; a column absent from
            // the header sends the property to SetEmptyValue instead.
            foreach (var dictItem in _actualHeadEntityMapping)
            {
                if (_actualHeader2IndexMapping.ContainsKey(dictItem.Key))
                {
                    var index = _actualHeader2IndexMapping[dictItem.Key];
                    var targetProperty = _propCache[dictItem.Value];



                    // For a short row the property keeps its current value rather than being
                    // emptied. With a five-column header and a three-field row, a column at index
                    // 4 is skipped.
                    if (index < _actualRecord.Count())
                    {
                        var val = _actualRecord[index];
                        SetValue(val, targetProperty, info);
                    }


                }
                else
                {//如果不存在map,设置为空
                    PropertyInfo targetProperty;
                    // TryGetValue skips map entries that name no property on the target class.
                    if (_propCache.TryGetValue(dictItem.Value, out targetProperty))
                    {
                        SetEmptyValue(targetProperty, info);
                    }
                }


            }

        }

        /// <summary>
        /// 获取记录
        /// </summary>
        /// <param name="info"></param>
        public void GetRecordFaster(BasketImportEntrustInfo info)
        {
            // These column names are fixed, and only the index mapping from InitHeader is used;
            // the registered class map plays no part here.
            info.QuoteNo = GetValue("[PTrade]QuoteID");
            info.OriQuoteNo = GetValue("[PTrade]OriQuoteID");
            // Enum.Parse takes a member name or a number, so an empty or unknown Dopt value throws
            // here. The enum type is read from the property's current value.
            info.EntrustBs = (EntrustBsEnum)Enum.Parse(info.EntrustBs.GetType(), GetValue("[PTrade]Dopt"));
            info.StockCodeStr = GetValue("[PTrade]Security");
            info.ExchangeTypeStr = GetValue("[PTrade]Market");
            info.EntrustPriceStr = GetValue("[PTrade]Price");
            info.EntrustAmountStr = GetValue("[PTrade]Volume");
            info.EntrustBSStr = GetValue("[PTrade]Dopt");
            info.EntrustNo = GetValue("[PTrade]Behalf");
            info.EntrustProp = GetValue("[PTrade]Heartbeat");
            info.CreateTime = GetIntValue("[PTrade]UFRTime");
            info.FundAccount = GetValue("[PTrade]Client");
            AlgoTypeEnum algoType;
            // TryParse lets an unknown or empty ButtEnd value fall back to AlgoTypeEnum.None.
            info.AlgoType = Enum.TryParse<AlgoTypeEnum>(GetValue("[PTrade]ButtEnd"),out algoType) ? algoType : AlgoTypeEnum.None;
            info.AlgorithmId = GetValue("[PTrade]TraceName");
            info.FexMinVolume = GetIntValue("[PTrade]StockTargetType");
            info.TradeDate = GetIntValue("[PTrade]BusinessDate");
            info.RelationName = GetValue("[PTrade]RelationName");
            info.RelationTel = GetValue("[PTrade]RelationTel");
            info.PropSeatNo = GetValue("[PTrade]PropSeatNo");
            info.CbpconferId = GetValue("[PTrade]CBPCONFERID");
            info.OppoAgency = GetValue("[PTrade]OPPO_AGENCY");
            info.OppoTraderId = GetValue("[PTrade]OPPO_TRADERID");
            info.EntrustPriceTypeStr = GetValue("[PTrade]DealMode");
            info.StockTargetTypeStr = GetValue("[PTrade]CloseType");
            info.BusinClassStr = GetValue("[PTrade]InvestPro");
            info.ParamStr = GetValue("[PTrade]IntelCode");
            info.EntrustHandicap = GetValue("[PTrade]TransGrpCode");
            info.OppoAgencyName = GetValue("[PTrade]OTrdSeatName");
            info.OppoBondInvestorId = GetValue("[PTrade]OTrdCode");
            info.TraderId = GetValue("[PTrade]TrdCode");
            info.AgencyNo = GetValue("[PTrade]TrdSeat");
            info.EntrustBalance = GetDoubleValue("[PTrade]CloseAmount");
            info.ExpireYearRate = GetDoubleValue("[PTrade]ExpireYearRate");
            info.RepurchaseDate = GetIntValue("[PTrade]CloseDate");
            info.OriginalDate = GetIntValue("[PTrade]OrignDate");
            info.OrigReportID = GetValue("[PTrade]OrigRpId");
            info.OppReportID = GetValue("[PTrade]OppRpId");
            info.SwapParamStr = GetValue("[PTrade]CloseNoList");
            info.Remark = GetValue("[PTrade]Remark");
            info.RefTerm = GetIntValue("[PTrade]EndDueDate");
            info.StockProperty = GetValue("[PTrade]BoardCode");
            info.StockAccount = GetValue("[PTrade]StkHolders");
            info.AdditionalInfo = GetValue("[PTrade]AdditionalInfo");
            info.MoneyType = GetValue("[PTrade]Currency");
            info.BondInvestorId = GetValue("[PTrade]CliBond");
            info.AnonymousFlag = GetValue("[PTrade]TradeManner");
            info.BidDealWay = GetValue("[PTrade]TradeMethod");
            info.BondInvestorType = GetValue("[PTrade]TradeMethod");
            info.OppoBondInvestorType = GetValue("[PTrade]CpMode");
            info.BidTradeDate = GetIntValue("[PTrade]AuctDate");
            info.SettlePeriod = GetValue("[PTrade]ClearSpd");
            info.OrderNo = GetValue("[PTrade]OrderNo");
            info.DisposalFlag = GetIntValue("[PTrade]HandFlag");
            info.GraceDays = GetIntValue("[PTrade]BorrowDays");
            info.BatchNum = GetValue("[PTrade]BatchNum");
            // UserType is derived from EntrustBs, so this must stay after EntrustBs is assigned
            // above.
            info.UserType = info.EntrustBs.GetUserType();


        }





        /// <summary>
        /// 获取字符串值
        /// </summary>
        /// <param name="csvHeader"></param>
        /// <returns></returns>
        private string GetValue(string csvHeader)
        {
            // A column missing from the header, or a row too short to reach it, yields an empty
            // string.
            var ret = "";
            if (_actualHeader2IndexMapping.ContainsKey(csvHeader))
            {
                var index = _actualHeader2IndexMapping[csvHeader];
                if (index < _actualRecord.Count())
                {
                    ret = _actualRecord[index];
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取整型值
        /// </summary>
        /// <param name="csvHeader"></param>
        /// <returns></returns>
        private int GetIntValue(String csvHeader)
        {
            var ret = 0;
            if (_actualHeader2IndexMapping.ContainsKey(csvHeader))
            {
                var index = _actualHeader2IndexMapping[csvHeader];
                if (index < _actualRecord.Count())
                {
                    // If parsing fails, TryParse leaves ret at 0, so "12a" or an empty field both
                    // give 0.
                    int.TryParse(_actualRecord[index], out ret);
                }
            }
            return ret;
        }

        /// <summary>
        /// 获取浮点型值
        /// </summary>
        /// <param name="csvHeader"></param>
        /// <returns></returns>
        private double GetDoubleValue(String csvHeader)
        {
            var ret = 0.0;
            if (_actualHeader2IndexMapping.ContainsKey(csvHeader))
            {
                var index = _actualHeader2IndexMapping[csvHeader];
                if (index < _actualRecord.Count())
                {
                    // This overload parses with the current culture, so the decimal separator
                    // expected in the file follows the machine's settings; a failed parse gives 0.
                    double.TryParse(_actualRecord[index], out ret);
                }
            }
            return ret;
        }

        /// <summary>
        /// 注册表头字段映射
        /// </summary>
        /// <param name="map"></param>
        public bool RegisterClassMap(BasketReaderMap map)
        {
            if (map == null)
            {
                return false;
            }
            // The cache is rebuilt from the public properties of the runtime type of
            // map.TargetClass. Dictionary.Add throws if two of those properties share a name.
            _propCache.Clear();
            // The dictionary is held by reference, so later changes to map.MappingDict are seen by
            // GetRecord.
            _actualHeadEntityMapping = map.MappingDict;
            foreach (
                var property in
                    map.TargetClass.GetType()
                        .GetProperties())
            {
                _propCache.Add(property.Name, property);
            }
            return true;
        }

        /// <summary>
        /// 设置实值
        /// </summary>
        /// <param name="val"></param>
        /// <param name="prop"></param>
        /// <param name="info"></param>
        private void SetValue(string val, PropertyInfo prop, BasketImportEntrustInfo info)
        {
            try
            {
                //若ENUM类型 尝试设置
                if (prop.PropertyType.IsEnum)
                {
                    // An empty enum field becomes "0", which Enum.Parse turns into the zero value
                    // even when no member is defined for it.
                    if (string.IsNullOrEmpty(val))
                    {
                        val = "0";
                    }
                    var newEnumValue = Enum.Parse(prop.PropertyType, val);

                    prop.SetValue(info, newEnumValue);
                }
                else
                {

                    // For numeric primitives such as int or double, an empty field becomes "0" and
                    // so converts to zero. A Boolean keeps its empty value, which
                    // Convert.ChangeType cannot convert, and that fails into the catch below.
                    if (prop.PropertyType.IsPrimitive && prop.PropertyType.IsValueType)
                    {//数字型或者布尔型
                        if (prop.PropertyType.Name != "Boolean"
                            && prop.PropertyType.Name != "String"
                            && string.IsNullOrEmpty(val))
                        {
                            val = "0";
                        }
                    }
                    // Convert.ChangeType formats through the current culture, the same as the
                    // double helper above.
                    var newValue = Convert.ChangeType(val, prop.PropertyType);
                    prop.SetValue(info, newValue);
                }


            }
            catch
            {
                // Any failure in parsing or setting is replaced by an exception carrying only the
                // property name and raw value; the original exception is not attached.
                var str = string.Format("属性{0}未知值{1}", prop.Name, val);
                throw new Exception(str);
            }
        }

        /// <summary>
        /// 设置实值
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="info"></param>
        private void SetEmptyValue(PropertyInfo prop, BasketImportEntrustInfo info)
        {
            // Strings become "" and enums their zero value; numeric and Boolean properties are
            // left as they were.
            if (prop.PropertyType.Name == "String")
            {
                prop.SetValue(info, "");
                return;
            }
            //若ENUM类型 尝试设置
            if (prop.PropertyType.IsEnum)
            {
                var newEnumValue = Enum.Parse(prop.PropertyType, "0");
                prop.SetValue(info, newEnumValue);
            }

        }
    }
}
