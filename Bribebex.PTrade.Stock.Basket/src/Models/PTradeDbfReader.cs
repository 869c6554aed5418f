/*
 * Reads rows of the client's DBF query tables into BasketImportEntrustInfo objects and builds SQL
 * text for in-memory entrust and deal tables. The constructor fills a reflection cache of
 * BasketImportEntrustInfo properties and four mapping dictionaries whose keys pair two names.
 * GetRecord walks one mapping, reads the row column named by Item1 and converts it through
 * SetValue into the property named by Item2. The SQL builders only return strings and never
 * execute them; quoted values pass through EscapeSqlValue, which doubles single quotes. The init
 * methods set every mapping Value to an empty string, and no method here reads Value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.Text;
using TORREBEX.Log;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 客户端DBF读取器(原柜台\TradeBin\DataService下的操作)
    /// </summary>
    public class PTradeDbfReader
    {
        /// <summary>
        /// 委托流水表(委托查询.dbf)的属性名与字段名映射
        /// Key.Item1 - 表中的列名 Key.Item2 - 列类型 Value - 对应BasketImportEntrustInfo中的属性名
        /// </summary>
        public Dictionary<Tuple<string, string>, string> WTMappingDict { get; set; }

        /// <summary>
        /// 成交流水表(成交明细.dbf)的属性名与字段名映射
        /// </summary>
        public Dictionary<Tuple<string, string>, string> CDMappingDict { get; set; }

        /// <summary>
        /// 内存中的委托数据表(stock_basket_entrust)的属性名与字段名映射
        /// </summary>
        public Dictionary<Tuple<string, string>, string> WTCXMappingDict { get; set; }

        /// <summary>
        /// 内存中的成交数据表(stock_basket_deal)的属性名与字段名映射
        /// </summary>
        public Dictionary<Tuple<string, string>, string> CJCXMappingDict { get; set; }

        /// <summary>
        /// Maps each public property name of BasketImportEntrustInfo to its PropertyInfo, so
        /// GetRecord can find the target property by the Item2 name of a mapping key without
        /// repeating the reflection lookup for every row.
        /// </summary>
        private readonly Dictionary<string, PropertyInfo> _properties;

        #region 属性
        #endregion

        #region 构造

        /// <summary>
        /// 构造
        /// </summary>
        public PTradeDbfReader()
        {
            // The cache must exist before Init_AttributeSemantic adds to it. The four mapping
            // initializers do not depend on each other or on the cache.
            _properties = new Dictionary<string, PropertyInfo>();
            //初始化对象属性语义字典
            Init_AttributeSemantic();

            //初始化WT属性映射字典
            Init_WTMapping();

            //初始化CD属性映射字典
            Init_CDMapping();

            //初始化WT2属性映射字典
            Init_WTCXMapping();

            //初始化CJCX属性映射字典
            Init_CJCXMapping();
        }

        /// <summary>
        /// 初始化对象属性语义字典
        /// </summary>
        private void Init_AttributeSemantic()
        {
            // Type.GetProperties() with no flags returns public instance and static properties, so
            // every one of them becomes a lookup target for GetRecord.
            foreach (PropertyInfo property in typeof(BasketImportEntrustInfo).GetProperties())
            {
                this._properties.Add(property.Name, property);
            }
        }

        /// <summary>
        /// 初始化WT属性映射字典
        /// </summary>
        private void Init_WTMapping()
        {
            // Maps DBF column names (Item1) to BasketImportEntrustInfo property names (Item2), for
            // use with GetRecord. Tuple keys compare by value, so adding the same pair twice would
            // throw ArgumentException.
            WTMappingDict = new Dictionary<Tuple<string, string>, string>();
            WTMappingDict.Add(Tuple.Create<string, string>("WTRQ", "EntrustDate"), "");
            // In this table the WTLSH column goes into EntrustNoDBF. The CD mapping sends the same
            // column name into EntrustNo instead.
            WTMappingDict.Add(Tuple.Create<string, string>("WTLSH", "EntrustNoDBF"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("QSBBH", "QuoteNo"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTSJ", "EntrustTime"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("ZQDM", "ComponentCode"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("BZ", "ExchangeType"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTFX", "EntrustDirection"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTLB", "EntrustProp"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTJG", "EntrustPrice"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTSL", "EntrustAmount"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("WTZT", "EntrustStatus"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("YCJSL", "WithdrawAmount"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("FSXX", "EntrustErrInfo"), "");
            WTMappingDict.Add(Tuple.Create<string, string>("ZH", "FundAccount"), "");
        }

        /// <summary>
        /// 初始化CD属性映射字典
        /// </summary>
        private void Init_CDMapping()
        {
            // Maps the deal DBF columns onto the same BasketImportEntrustInfo properties, so one
            // record type carries both entrust and deal rows.
            CDMappingDict = new Dictionary<Tuple<string, string>, string>();
            CDMappingDict.Add(Tuple.Create<string, string>("ZQDM", "ComponentCode"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("BZ", "ExchangeType"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("WTFX", "EntrustDirection"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("ZH", "FundAccount"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("QSBBH", "QuoteNo"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("WTLSH", "EntrustNo"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJRQ", "BusinessDate"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJJG", "BusinessPrice"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJSL", "BusinessAmount"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJJE", "BusinessBalance"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJBH", "BusinessId"), "");
            CDMappingDict.Add(Tuple.Create<string, string>("CJSJ", "BusinessTime"), "");
        }

        /// <summary>
        /// 初始化WT2属性映射字典
        /// </summary>
        private void Init_WTCXMapping()
        {
            // Used for the in-memory entrust table, whose column names match the property names,
            // so most pairs repeat the same name.
            WTCXMappingDict = new Dictionary<Tuple<string, string>, string>();
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustDate", "EntrustDate"), "");
            // These two pairs swap the numbers. The EntrustNoDBF column fills the EntrustNo
            // property, and the EntrustNo column fills EntrustNoDBF. This matches
            // GetInsertWTCXSql, which writes info.EntrustNoDBF into the EntrustNo column, so a row
            // written and then read back returns the value to EntrustNoDBF.
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustNoDBF", "EntrustNo"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustNo", "EntrustNoDBF"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustTime", "EntrustTime"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("ComponentCode", "ComponentCode"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("ExchangeType", "ExchangeType"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustDirection", "EntrustDirection"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustProp", "EntrustProp"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustPrice", "EntrustPrice"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustAmount", "EntrustAmount"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustStatus", "EntrustStatus"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("WithdrawAmount", "WithdrawAmount"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("EntrustErrInfo", "EntrustErrInfo"), "");
            WTCXMappingDict.Add(Tuple.Create<string, string>("FundAccount", "FundAccount"), "");
        }

        /// <summary>
        /// 初始化CJCX属性映射字典
        /// </summary>
        private void Init_CJCXMapping()
        {
            // Pairs in-memory deal table names with other names. If this mapping is passed to
            // GetRecord, each Item2 must be a property name of BasketImportEntrustInfo.
            CJCXMappingDict = new Dictionary<Tuple<string, string>, string>();
            CJCXMappingDict.Add(Tuple.Create<string, string>("InitDate", "EntrustDate"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("FundAccount", "ComponentCode"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("EntrustDirection", "ExchangeType"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("EntrustNo", "EntrustDirection"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("QuoteNo", "FundAccount"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("FundAccount", "QuoteNo"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("ExchangeType", "EntrustNo"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("StockCode", "InitDate"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("EntrustDirection", "BusinessId"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("BusinessAmount", "FundAccount"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("BusinessPrice", "EntrustDirection"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("BusinessBalance", "BusinessTime"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("TradeFee", "BusinessAmount"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("StampTax", "BusinessPrice"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("TransferFee", "BusinessBalance"), "");
            CJCXMappingDict.Add(Tuple.Create<string, string>("OtherFee", "BusinessTime"), "");
        }
        #endregion

        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="value">值</param>
        /// <param name="propertyInfo">属性信息</param>
        /// <param name="info"></param>
        private void SetValue(string value, PropertyInfo propertyInfo, BasketImportEntrustInfo info)
        {
            // Any failure while parsing or assigning is rethrown as a plain Exception whose
            // message names the property and the raw value, so a bad row can be found from the
            // log.
            try
            {
                //判断枚举
                if (propertyInfo.PropertyType.IsEnum)
                {
                    //如果枚举字段为Null，设置为0
                    if (string.IsNullOrEmpty(value))
                        value = 0.ToString();

                    // Enum.Parse accepts either a member name or a numeric string, so an empty
                    // value already replaced by "0" gives the enum's zero value even when no
                    // member is defined as 0.
                    object enumValue = Enum.Parse(propertyInfo.PropertyType, value);
                    propertyInfo.SetValue(info, enumValue);
                }
                else
                {
                    //判断是否是非字符串类型
                    if (propertyInfo.PropertyType.IsPrimitive && propertyInfo.PropertyType.IsValueType && propertyInfo.PropertyType.Name != "DateTime" && propertyInfo.PropertyType.Name != "Guid")
                    {
                        // The empty-to-"0" rule applies only to primitive types such as int or
                        // double. Decimal is not primitive, so an empty string for a decimal
                        // property reaches ChangeType unchanged.
                        if (string.IsNullOrEmpty(value))
                            value = 0.ToString();
                    }

                    // Convert.ChangeType parses the text with the current culture's format. A
                    // string property keeps the text as read, and an empty cell stays an empty
                    // string.
                    object paramValue = Convert.ChangeType(value, propertyInfo.PropertyType);
                    propertyInfo.SetValue(info, paramValue);
                }
            }
            catch
            {
                // The message keeps the value after any "0" substitution. For example, an empty
                // enum cell that fails shows value=0.
                throw new Exception(string.Format("Error occorred: field={0};value={1}", propertyInfo.Name, value));
            }
        }

        /// <summary>
        /// SQL字符串值中的单引号转义
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubling quotes lets a value sit inside '...' in SQL: O'Neil becomes O''Neil. Null
            // passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// SQL字符串值中的单引号转义
        /// </summary>
        /// <param name="values">值</param>
        /// <returns></returns>
        private static object[] EscapeSqlValues(params object[] values)
        {
            // Each argument is turned into text with ToString before escaping. A null stays null,
            // and string.Format then renders it as empty, so the insert gets ''.
            return values.Select(v => v == null ? null : (object)EscapeSqlValue(v.ToString())).ToArray();
        }

        /// <summary>
        /// 获取创建SQL索引
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="dict">属性映射</param>
        /// <returns></returns>
        public string GetCreateSql(string tableName, Dictionary<Tuple<string, string>, string> dict)
        {
            // Each key becomes a "name type" column definition, with Item1 as the column name and
            // Item2 as its type. For WTMappingDict this gives "CREATE TABLE T (WTRQ
            // EntrustDate,WTLSH EntrustNoDBF,...,ZH FundAccount)". Column order follows the
            // dictionary's enumeration order.
            StringBuilder sb = new StringBuilder();
            sb.Append("CREATE TABLE ");
            sb.Append(tableName);
            sb.Append(" (");
            foreach (Tuple<string, string> key in dict.Keys)
            {
                sb.Append(key.Item1);
                sb.Append(" ");
                sb.Append(key.Item2);
                sb.Append(",");
            }
            // Drops the trailing comma. The dictionary must not be empty, because otherwise this
            // would remove the opening "(".
            sb.Length--;
            sb.Append(")");

            return sb.ToString();
        }

        /// <summary>
        /// 获取查询SQL索引
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="conditionFields">查询条件(字段名,字段值,是否需要添加'符号)</param>
        /// <returns></returns>
        public string GetQuerySql(string tableName, List<Tuple<string, string, bool>> conditionFields)
        {
            StringBuilder sb = new StringBuilder();
            // Each condition Tuple is (column, value, quote flag). Quoted values are escaped, and
            // unquoted values are inserted as given, so they must already be valid SQL literals.
            sb.Append(string.Format("SELECT * FROM {0} WHERE ", tableName));
            
            foreach (var item in conditionFields)
            {
                sb.Append(item.Item1);
                if(item.Item3)
                    sb.Append(" = '");
                else 
                    sb.Append(" = ");
                // For example, ("ZH","12'3",true) and ("WTSL","100",false) build "SELECT * FROM T
                // WHERE ZH = '12''3' AND WTSL = 100".
                sb.Append(item.Item3 ? EscapeSqlValue(item.Item2) : item.Item2);
                if(item.Item3)
                    sb.Append("' AND ");
                else
                    sb.Append(" AND ");
            }

            // Removes the final " AND " (5 characters). At least one condition is needed, since
            // the trim assumes that text was the last thing appended.
            sb.Length = sb.Length - 5;

            return sb.ToString();
        }

        /// <summary>
        /// 获取更新SQL索引
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="setFields"></param>
        /// <param name="conditionFields"></param>
        /// <returns></returns>
        public string GetUpdateSql(string tableName, List<Tuple<string, string, bool>> setFields, List<Tuple<string, string, bool>> conditionFields)
        {
            StringBuilder sb = new StringBuilder();
            // The SET list and the WHERE list follow the same (column, value, quote flag) rules as
            // GetQuerySql.
            sb.Append(string.Format("UPDATE {0} SET ", tableName));

            foreach (var item in setFields)
            {
                sb.Append(item.Item1);
                if (item.Item3)
                    sb.Append(" = '");
                else
                    sb.Append(" = ");
                sb.Append(item.Item3 ? EscapeSqlValue(item.Item2) : item.Item2);
                if (item.Item3)
                    sb.Append("',");
                else
                    sb.Append(",");
            }

            // Removes the trailing comma of the SET list. setFields needs at least one entry.
            sb.Length = sb.Length - 1;

            sb.Append(" WHERE ");

            foreach (var item in conditionFields)
            {
                sb.Append(item.Item1);
                if (item.Item3)
                    sb.Append(" = '");
                else
                    sb.Append(" = ");
                sb.Append(item.Item3 ? EscapeSqlValue(item.Item2) : item.Item2);
                if (item.Item3)
                    sb.Append("' AND ");
                else
                    sb.Append(" AND ");
            }

            // Removes the last " AND ", so conditionFields also needs at least one entry.
            sb.Length = sb.Length - 5;

            return sb.ToString();
        }

        /// <summary>
        /// 获取插入委托表的命令
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetInsertWTCXSql(string tableName, BasketImportEntrustInfo info)
        {
            // Builds a fourteen-column insert whose values line up with the column list by
            // position: nine in the first format and five in the second. Every value is quoted,
            // numbers included, and enum or numeric properties are written through ToString.
            return
                string.Format(
                    "INSERT INTO {0} (EntrustDate,EntrustTime,EntrustNo,QuoteNo,FundAccount,ExchangeType,"
                    + "ComponentCode,EntrustDirection,EntrustProp,EntrustPrice,EntrustAmount,EntrustStatus,WithdrawAmount,EntrustErrInfo) VALUES ("
                    , tableName) +
                string.Format(
                    "'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',"
                    , EscapeSqlValues(info.EntrustDate, info.EntrustTime, info.EntrustNoDBF, info.QuoteNo, info.FundAccount,
                    info.ExchangeType, info.ComponentCode, info.EntrustDirection, info.EntrustProp)) +
                string.Format(
                    "'{0}','{1}','{2}','{3}','{4}')"
                    , EscapeSqlValues(info.EntrustPrice, info.EntrustAmount, info.EntrustStatus, info.WithdrawAmount, info.EntrustErrInfo));
        }

        /// <summary>
        /// 获取插入成交记录表的命令
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public string GetInsertCJCXSql(string tableName, DealReturn info)
        {
            // Fills the columns from a DealReturn by position, with eleven values in the first
            // format and three in the second. InitDate goes into EntrustDate and StockCode into
            // ComponentCode. Every value is quoted and escaped.
            return
                string.Format(
                    "INSERT INTO {0} (EntrustDate,BusinessId,FundAccount,EntrustDirection,EntrustNo,QuoteNo,FundAccount,"
                    + "ExchangeType,ComponentCode,EntrustDirection,BusinessAmount,BusinessPrice,BusinessBalance,BusinessTime) VALUES ("
                    , tableName) +
                string.Format(
                    "'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}','{9}','{10}',"
                    , EscapeSqlValues(info.InitDate, info.BusinessId, info.FundAccount, info.EntrustDirection, info.EntrustNo,
                    info.QuoteNo, info.FundAccount, info.ExchangeType, info.StockCode, info.EntrustDirection, info.BusinessAmount)) +
                string.Format(
                    "'{0}','{1}','{2}')"
                    , EscapeSqlValues(info.BusinessPrice, info.BusinessBalance, info.BusinessTime));
        }

        /// <summary>
        /// 获取制定行一行记录
        /// </summary>
        /// <param name="row">行数据</param>
        /// <param name="dict">属性映射表</param>
        /// <returns></returns>
        public BasketImportEntrustInfo GetRecord(DataRow row, Dictionary<Tuple<string, string>, string> dict)
        {
            // A new record is built for each call. Properties absent from the mapping keep their
            // defaults.
            BasketImportEntrustInfo entrustInfo = new BasketImportEntrustInfo();
            //过滤数据
            foreach (var valuePairs in dict)
            {
                Tuple<string, string> tuple = valuePairs.Key;
                // Item2 must be a property name of BasketImportEntrustInfo, or the lookup throws
                // KeyNotFoundException.
                PropertyInfo propertyInfo = _properties[tuple.Item2];
                // The DataRow indexer throws ArgumentException when the column named by Item1 is
                // missing. A DBNull cell gives "" through ToString, so SetValue's empty-value
                // rules apply.
                string value = row[tuple.Item1].ToString();
                // Mapping order decides assignment order. If two keys share an Item2, the later
                // one overwrites the earlier value.
                SetValue(value, propertyInfo, entrustInfo);
            }

            return entrustInfo;
        }
    }
}
