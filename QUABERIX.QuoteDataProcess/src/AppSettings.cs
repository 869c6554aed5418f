namespace Configuration
{
    /// <summary>
    /// 程序设置：按编号取出的设置串。编号背后的内容不在本程序中，取回的是由编号构成的不透明标记，同一编号总是同一标记。
    /// </summary>
    public static class AppSettings
    {
        public static string JS(int index)
        {
            return "JS#" + index;
        }
    }
}
