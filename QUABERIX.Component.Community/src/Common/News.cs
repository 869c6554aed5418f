namespace QUABERIX.Component.Community.Common
{
    /// <summary>
    /// 一条资讯：标题与正文
    /// </summary>
    public class News
    {
        public string Title { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
