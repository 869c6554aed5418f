namespace caM8D6FTqlAVeE9Rxy
{
    /// <summary>
    /// 按编号取界面文字的查表类；文字不在本程序中，返回由编号构成的不透明标记，同一编号总是同一标记。
    /// </summary>
    internal class QbNupE1rrQQTkBd7aO
    {
        internal static string Ur3aOjomiP(int index)
        {
            return "S" + index;
        }
    }
}
