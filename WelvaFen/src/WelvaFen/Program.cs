namespace WelvaFen
{
    #region enums
    /// <summary>
    /// 24节气
    /// </summary>
    public enum SolarTerm:int
    {
        /// <summary>
        /// Sentinel at 0 so that St_LiChun gets 1 and the solar terms run 1 to 24 in yearly order;
        /// a default-initialized SolarTerm is this marker, not a real term.
        /// </summary>
        St_InitValue = 0 ,

        /// <summary>
        /// 立春. 正月节.
        /// </summary>
        St_LiChun        ,
        /// <summary>
        /// 雨水. 正月中.
        /// </summary>
        St_YuShui        ,

        /// <summary>
        /// 惊蛰. 二月节.
        /// </summary>
        St_JingZhe       ,
        /// <summary>
        /// 春分. 二月中.
        /// </summary>
        St_ChunFen       ,

        /// <summary>
        /// 清明. 三月节.
        /// </summary>
        St_QingMing      ,
        /// <summary>
        /// 谷雨. 三月中.
        /// </summary>
        GrainRain        ,

        /// <summary>
        /// 立夏. 四月节.
        /// </summary>
        StartOfSummer    ,
        /// <summary>
        /// 小满. 四月中.
        /// </summary>
        GrainBuds        ,

        /// <summary>
        /// 芒种. 五月节.
        /// </summary>
        St_MangZhong     ,
        /// <summary>
        /// 夏至. 五月中.
        /// </summary>
        SummerSolstice   ,

        /// <summary>
        /// 小暑. 六月节.
        /// </summary>
        MinorHeat        ,
        /// <summary>
        /// 大暑. 六月中.
        /// </summary>
        MajorHeat        ,

        /// <summary>
        /// 立秋. 七月节.
        /// </summary>
        StartOfAutumn    ,
        /// <summary>
        /// 处暑. 七月中.
        /// </summary>
        EndOfHeat        ,

        /// <summary>
        /// 白露. 八月节.
        /// </summary>
        WhiteDew         ,
        /// <summary>
        /// 秋分. 八月中.
        /// </summary>
        AutumnEquinox    ,

        /// <summary>
        /// 寒露. 九月节.
        /// </summary>
        ColdDew          ,
        /// <summary>
        /// 霜降. 九月中.
        /// </summary>
        St_ShuangJiang   ,

        /// <summary>
        /// 立冬. 十月节.
        /// </summary>
        St_LiDong        ,
        /// <summary>
        /// 小雪. 十月中.
        /// </summary>
        MinorSnow        ,

        /// <summary>
        /// 大雪. 十一月节.
        /// </summary>
        MajorSnow        ,
        /// <summary>
        /// 冬至. 十一月中.
        /// </summary>
        St_DongZhi       ,

        /// <summary>
        /// 小寒. 十二月节.
        /// </summary>
        MinorCold        ,
        /// <summary>
        /// 大寒. 十二月中.
        /// </summary>
        MajorCold        ,
        
        /// <summary>
        /// End marker equal to 25, one past MajorCold; loops can run from St_InitValue + 1 while
        /// below St_End, so new terms must be added before it.
        /// </summary>
        St_End           ,
    }
    
    /// <summary>
    /// 8大节日
    /// </summary>
    public enum HolidayType:int
    {
        /// <summary>
        /// Sentinel at 0, so a default HolidayType names no holiday and Hd_YuanDan starts at 1.
        /// </summary>
        Hd_InitValue = 0,
        
        Hd_YuanDan  ,

        Hd_ChunJie,

        /// <summary>
        /// Shares its name with St_QingMing but is a separate value in a separate enum; casting
        /// between the two enums does not map one to the other.
        /// </summary>
        Hd_QingMing,

        Hd_LaoDong,

        Hd_DuanWu,

        Hd_ZhongQiu,

        Hd_GuoQing,

        /// <summary>
        /// End marker equal to 8, one past Hd_GuoQing; only seven real holidays sit between the two
        /// markers, though the summary says eight.
        /// </summary>
        Hd_End,
    }
    #endregion //end region enums
}
