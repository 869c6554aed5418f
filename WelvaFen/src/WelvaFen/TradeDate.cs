/*
 * Works out exchange trading days as yyyyMMdd integers, either listing them over a range or
 * checking one date. A day counts by default unless it is a weekend or appears in
 * SingleYearHolidays.YearOffDays. Override dates read once from datasource/jy.xml can force a day
 * open or closed. Every public method first calls GetDateModel, which fills timeList lazily and
 * then has GetDateList split it into the static addDate and offDate lists that all later calls
 * share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;//xml操作使用
namespace WelvaFen
{
public static class TradeDate
{
/// <summary>
/// Time values of XML entries whose isTradeDate is true; these count as trading days even on
/// weekends or holidays.
/// </summary>
private static List<int> addDate { get; set; }
/// <summary>
/// Time values of XML entries whose isTradeDate is false; these are treated as closed days.
/// </summary>
private static List<int> offDate { get; set; }
/// <summary>
/// Null means the XML has not been loaded; any non-null list, even an empty one, stops GetDateModel
/// from reading the file again.
/// </summary>
private static List<DateModel> timeList { get; set; }
[MethodImpl(MethodImplOptions.NoInlining)]
public static int GetTradeDateNum(int startDate, int endDate)
{
try
{
// Uses the same half-open range as GetTradeDateList, so endDate itself is never counted.
List<int> tradeDateList = TradeDate.GetTradeDateList(startDate, endDate);
if (tradeDateList != null)
{
return tradeDateList.Count<int>();
}
return 0;
}
catch (Exception ex)
{
throw ex;
}
}
/// <returns>判断日期是否为交易日</returns>
[MethodImpl(MethodImplOptions.NoInlining)]
public static bool IsTradeDate(int date)
{
try
{
TradeDate.GetDateModel();
// ParseExact throws a FormatException when the number is not a valid yyyyMMdd date.
DateTime dateTime = DateTime.ParseExact(date.ToString(), "yyyyMMdd", null);
bool noAddDates = TradeDate.addDate == null || TradeDate.addDate.Count <= 0;
// Forced trading days are checked before forced closed days, so a date in both lists counts as a
// trading day.
if (!noAddDates)
{
using (List<int>.Enumerator enumerator = TradeDate.addDate.GetEnumerator())
{
while (enumerator.MoveNext())
{
int addDay = enumerator.Current;
if (addDay == date)
{
return true;
}
}
}
}
bool noOffDates = TradeDate.offDate == null || TradeDate.offDate.Count <= 0;
if (!noOffDates)
{
using (List<int>.Enumerator enumerator = TradeDate.offDate.GetEnumerator())
{
while (enumerator.MoveNext())
{
int offDay = enumerator.Current;
if (offDay == date)
{
return false;
}
}
}
}
SingleYearHolidays singleYearHolidays = new SingleYearHolidays(dateTime.Year);
if (singleYearHolidays.YearOffDays != null)
{
// Returns false for a listed holiday, a Saturday or a Sunday; for example, an ordinary Saturday
// gives false.
if (!(!singleYearHolidays.YearOffDays.Contains(dateTime) && dateTime.DayOfWeek != DayOfWeek.Saturday) || dateTime.DayOfWeek == DayOfWeek.Sunday)
{
return false;
}
return true;
}
// When the year has no holiday set, weekends are not excluded either and every remaining date is a
// trading day.
return true;
}
catch (Exception ex)
{
throw ex;
}
}

/// <returns>获取日期区间的交易日</returns>
[MethodImpl(MethodImplOptions.NoInlining)]
public static List<int> GetTradeDateList(int startDate, int endDate)
{
try
{
TradeDate.GetDateModel();
List<int> list = new List<int>();
DateTime startDay = DateTime.ParseExact(startDate.ToString(), "yyyyMMdd", null);
DateTime endDay = DateTime.ParseExact(endDate.ToString(), "yyyyMMdd", null);
// Equal start and end dates pass this check and yield an empty list.
if (endDay < startDay)
{
throw new Exception("错误　添加的交易日数据开始时间大于结束时间，无法计算交易日！");
}
if (!(startDay.Year >= 2001 && startDay.Year <= 2099 && endDay.Year >= 2001 && endDay.Year <= 2099))
{
throw new Exception("错误　不支持的时间范围：当前支持的历史数据年份为 " + 2001.ToString() + "-" + 2099.ToString());
}
// For example, 20240101 to 20240108 gives 7, so the days from the 1st through the 7th are tested
// and the 8th is excluded.
int dayCount = (int)(endDay - startDay).TotalDays;
int yearSpan = endDay.Year - startDay.Year;
HashSet<DateTime> holidays = new HashSet<DateTime>();
int i = 0;
// Loads holidays for every calendar year the range touches, keeping only those in [startDay,
// endDay).
while (i < yearSpan + 1)
{
SingleYearHolidays singleYearHolidays = new SingleYearHolidays(startDay.Year + i);
if (singleYearHolidays.YearOffDays != null)
{
foreach (DateTime holiday in singleYearHolidays.YearOffDays)
{
if (holiday >= startDay && holiday < endDay)
{
holidays.Add(holiday);
}
}
}
i++;
}
int dayOffset = 0;
while (dayOffset < dayCount)
{
DateTime day = startDay.AddDays(dayOffset);
if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(day))
{
list.Add(Convert.ToInt32(day.ToString("yyyyMMdd")));
}
dayOffset++;
}
bool noOffDates = TradeDate.offDate == null || TradeDate.offDate.Count <= 0;
if (!noOffDates)
{
foreach (int offDay in TradeDate.offDate)
{
if (list.Contains(offDay))
{
list.Remove(offDay);
}
}
}

// Forced trading days within [startDate, endDate) are appended after the computed days without
// checking whether they are already present, so the result is not in date order when any apply.
bool noAddDates = TradeDate.addDate == null || TradeDate.addDate.Count <= 0;
if (!noAddDates)
{
using (List<int>.Enumerator enumerator = TradeDate.addDate.GetEnumerator())
{
while (enumerator.MoveNext())
{
int date = enumerator.Current;
if (date >= startDate && date < endDate)
{
list.Add(date);
}
}
}
}
return list;
}
catch (Exception ex)
{
throw ex;
}
}

/// <summary>
/// 读取交易日日期数据
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
private static void GetDateModel()
{
// timeList is set before the file is opened, so if opening fails an empty list stays, later calls
// never retry, and addDate and offDate remain null.
if (TradeDate.timeList == null)
{
TradeDate.timeList = new List<DateModel>();
}
else
{
return;
}
XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
xmlReaderSettings.IgnoreComments = true;
XmlReader xmlReader = null;
try
{
// The relative path is resolved against the process's current working directory.
xmlReader = XmlReader.Create("datasource/jy.xml", xmlReaderSettings);
}
catch (Exception ex)
{
Debug.Print("错误　" + ex.HelpLink + "  " + ex.Message);
return;
}
try
{
XmlDocument xmlDocument = new XmlDocument();
xmlDocument.Load(xmlReader);
XmlNode tableNode = xmlDocument.SelectSingleNode("//Table");
XmlNodeList childNodes = tableNode.ChildNodes;
// Each child of the first Table element supplies remark and isTradeDate attributes, and its first
// three child nodes hold the year, month and day.
foreach (XmlNode entryNode in childNodes)
{
DateModel dateModel = new DateModel();
XmlElement xmlElement = (XmlElement)entryNode;
dateModel.Remark = xmlElement.GetAttribute("remark").ToString();
dateModel.isTradeDate = Convert.ToBoolean(xmlElement.GetAttribute("isTradeDate"));
XmlNodeList dateParts = xmlElement.ChildNodes;
string yearText = dateParts.Item(0).InnerText;
string monthText = dateParts.Item(1).InnerText;
string dayText = dateParts.Item(2).InnerText;
dateModel.Year = Convert.ToInt32(yearText);
dateModel.Month = Convert.ToInt32(monthText);
dateModel.Date = Convert.ToInt32(dayText);
TradeDate.timeList.Add(dateModel.getTime());
}
}
catch
{
// Resetting to null lets the next call retry the load after a parse failure.
TradeDate.timeList = null;
throw;
}
finally
{
xmlReader.Close();
}
TradeDate.GetDateList();
}

/// <summary>
/// 生成待增减交易日的list列表
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
private static void GetDateList()
{
if (TradeDate.timeList != null)
{
// Rebuilds only while either list is still null.
if (!(TradeDate.addDate == null || TradeDate.offDate == null))
{
return;
}
TradeDate.addDate = new List<int>();
TradeDate.offDate = new List<int>();
using (List<DateModel>.Enumerator enumerator = TradeDate.timeList.GetEnumerator())
{
while (enumerator.MoveNext())
{
DateModel dateModel = enumerator.Current;
if (dateModel.isTradeDate)
{
TradeDate.addDate.Add(dateModel.time);
}
else
{
TradeDate.offDate.Add(dateModel.time);
}
}
return;
}
}
}
}
}
