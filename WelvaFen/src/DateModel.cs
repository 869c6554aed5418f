/// <summary>
/// 日期数据类
/// </summary>
public class DateModel
{
    #region 数据
    /// <summary>
    /// year
    /// </summary>
    public int Year { get; set; }
    /// <summary>
    /// month
    /// </summary>
    public int Month { get; set; }
    /// <summary>
    /// date
    /// </summary>
    public int Date { get; set; }
    /// <summary>
    /// isTradeDate
    /// </summary>
    public bool isTradeDate { get; set; }
    /// <summary>
    /// 日期时间戳 yyyyMMdd
    /// </summary>
    public int time { get; set; }
    /// <summary>
    /// 注释
    /// </summary>
    public string Remark { get; set; }
    #endregion

    /// <summary>
    /// 生成日期时间戳 yyyyMMdd
    /// </summary>
    public DateModel getTime()
    {
        // Packs the parts into one yyyyMMdd integer, for example 2024, 2, 9 gives 20240209; month
        // and day must be in range, since nothing here checks them.
        this.time = this.Year * 10000 + this.Month * 100 + this.Date;
        // Returns itself so the call can be chained right after the fields are set.
        return this;
    }
}
