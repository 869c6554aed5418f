// Stand-in: no file of the tree names a code-transfer file or folder; the check has nothing to check.
namespace Bribebex.PTrade.Stock.Advance
{
    public static class CodeTransferPathUtils
    {
        public static void VertifyFilePath()
        {
        }
    }
}
