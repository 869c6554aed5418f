using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;//xml操作使用
namespace WelvaFen
{
/// <summary>
/// Static trading-day calendar; the XML overrides are loaded once on first use and kept for the
/// process lifetime.
/// </summary>
public static class TradeDate
{
private static List<int> addDate { get; set; }
private static List<int> offDate { get; set; }
private static List<DateModel> timeList { get; set; }
[MethodImpl(MethodImplOptions.NoInlining)]
public static int GetTradeDateNum(int startDate, int endDate)
{
try
{
List<int> tradeDateList = TradeDate.GetTradeDateList(startDate, endDate);
bool flag = tradeDateList != null;
if (flag)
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
DateTime dateTime = DateTime.ParseExact(date.ToString(), "yyyyMMdd", null);
// Extra trading days are checked first, so they override weekends, holidays and off days.
bool flag = TradeDate.addDate == null || TradeDate.addDate.Count <= 0;
if (!flag)
{
using (List<int>.Enumerator enumerator = TradeDate.addDate.GetEnumerator())
{
while (enumerator.MoveNext())
{
int num = enumerator.Current;
bool flag2 = num == date;
if (flag2)
{
return true;
}
}
}
}
bool flag3 = TradeDate.offDate == null || TradeDate.offDate.Count <= 0;
if (!flag3)
{
using (List<int>.Enumerator enumerator2 = TradeDate.offDate.GetEnumerator())
{
while (enumerator2.MoveNext())
{
int num2 = enumerator2.Current;
bool flag4 = num2 == date;
if (flag4)
{
return false;
}
}
}
}
SingleYearHolidays singleYearHolidays = new SingleYearHolidays(dateTime.Year);
bool flag5 = singleYearHolidays.YearOffDays != null;
if (flag5)
{
// Off when the year's holidays contain the date, or it falls on Saturday or Sunday.
bool flag6 = !(!singleYearHolidays.YearOffDays.Contains(dateTime) && dateTime.DayOfWeek != DayOfWeek.Saturday) || dateTime.DayOfWeek == DayOfWeek.Sunday;
if (flag6)
{
return false;
}
return true;
}
// With no holiday data for the year, any date, including a weekend, counts as a trading day.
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
DateTime dateTime = DateTime.ParseExact(startDate.ToString(), "yyyyMMdd", null);
DateTime dateTime2 = DateTime.ParseExact(endDate.ToString(), "yyyyMMdd", null);
bool flag = dateTime2 < dateTime;
if (flag)
{
throw new Exception("错误　添加的交易日数据开始时间大于结束时间，无法计算交易日！");
}
// Only 2001 to 2099 are accepted for both ends.
bool flag2 = !(dateTime.Year >= 2001 && dateTime.Year <= 2099 && dateTime2.Year >= 2001 && dateTime2.Year <= 2099);
if (flag2)
{
throw new Exception("错误　不支持的时间范围：当前支持的历史数据年份为 " + 2001.ToString() + "-" + 2099.ToString());
}
// Whole days from start to end; the loop below covers start up to but not including end, so
// 20240101-20240105 checks four days.
int num = (int)(dateTime2 - dateTime).TotalDays;
int num2 = dateTime2.Year - dateTime.Year;
HashSet<DateTime> hashSet = new HashSet<DateTime>();
int i = 0;
while (i < num2 + 1)
{
SingleYearHolidays singleYearHolidays = new SingleYearHolidays(dateTime.Year + i);
bool flag3 = singleYearHolidays.YearOffDays != null;
if (flag3)
{
foreach (DateTime dateTime3 in singleYearHolidays.YearOffDays)
{
// Holidays on the end date are skipped, matching the half-open range used for weekdays.
bool flag4 = dateTime3 >= dateTime && dateTime3 < dateTime2;
if (flag4)
{
hashSet.Add(dateTime3);
}
}
}
i++;
}
int num3 = 0;
while (num3 < num)
{
DateTime dateTime4 = dateTime.AddDays((double)num3);
bool flag5 = dateTime4.DayOfWeek != DayOfWeek.Saturday && dateTime4.DayOfWeek != DayOfWeek.Sunday && !hashSet.Contains(dateTime4);
if (flag5)
{
int item = Convert.ToInt32(dateTime4.ToString("yyyyMMdd"));
list.Add(item);
}
num3++;
}
// Off days are removed before extra days are added, so a date listed in both files ends up counted
// as a trading day.
bool flag6 = TradeDate.offDate == null || TradeDate.offDate.Count <= 0;
if (!flag6)
{
foreach (int item2 in TradeDate.offDate)
{
bool flag7 = list.Contains(item2);
if (flag7)
{
list.Remove(item2);
}
}
}

bool flag8 = TradeDate.addDate == null || TradeDate.addDate.Count <= 0;
if (!flag8)
{
using (List<int>.Enumerator enumerator3 = TradeDate.addDate.GetEnumerator())
{
while (enumerator3.MoveNext())
{
int date = enumerator3.Current;
// Extra trading days use the same half-open range, compared as yyyyMMdd integers, and are appended
// after the computed days, so the list may not stay in date order.
bool flag9 = date >= startDate && date < endDate;
if (flag9)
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
// A non-null list means the file was already read; a failed open leaves it empty and is never
// retried.
bool flag = TradeDate.timeList == null;
if (flag)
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
XmlNode xmlNode = xmlDocument.SelectSingleNode("//Table");
XmlNodeList childNodes = xmlNode.ChildNodes;
foreach (XmlNode xmlNode2 in childNodes)
{
DateModel dateModel = new DateModel();
XmlElement xmlElement = (XmlElement)xmlNode2;
dateModel.Remark = xmlElement.GetAttribute("remark").ToString();
string attribute = xmlElement.GetAttribute("isTradeDate");
dateModel.isTradeDate = Convert.ToBoolean(attribute);
XmlNodeList childNodes2 = xmlElement.ChildNodes;
// Each entry needs at least three child elements in year, month, day order, or this throws.
string innerText = childNodes2.Item(0).InnerText;
string innerText2 = childNodes2.Item(1).InnerText;
string innerText3 = childNodes2.Item(2).InnerText;
dateModel.Year = Convert.ToInt32(innerText);
dateModel.Month = Convert.ToInt32(innerText2);
dateModel.Date = Convert.ToInt32(innerText3);
DateModel time = dateModel.getTime();
TradeDate.timeList.Add(time);
}
}
catch
{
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
// Splits the loaded entries into extra trading days and extra days off.
bool flag = TradeDate.timeList == null;
if (!flag)
{
// Builds the lists only when one is still null, so a later call never adds duplicates.
bool flag2 = TradeDate.addDate == null || TradeDate.offDate == null;
if (!flag2)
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
bool isTradeDate = dateModel.isTradeDate;
if (isTradeDate)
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
