namespace QUABERIX.InformationAdapter.TortaRel
{
    /// <summary>
    /// 资讯时间的格式：服务端的完整格式与精确到分钟的格式，以及显示用的日期格式（表格）与时间格式（右侧）。
    /// </summary>
    internal static class Consts
    {
        public const string COMMON_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public const string COMMON_TIME_MINUTE_FORMAT = "yyyy-MM-dd HH:mm";

        public const string TABLE_TIME_FORMAT = "MM-dd";

        public const string RIGH_TIME_FORMAT = "HH:mm";
    }
}
