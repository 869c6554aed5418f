using System.IO;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Stock.Advance.Models;
using PTrade.Tests.Infrastructure;
using Xunit;

namespace PTrade.Tests.SystemSetting
{
    // What a settings page saves goes to the user settings, which the settings window writes to the
    // file beside the program as it closes (SystemSettingViewModel.OnClosed → Global.Save): the next
    // start (Global.Load) reads it from there.
    public class SettingFileTests
    {
        [Fact]
        public void ThePagesSaveIsOnDiskAfterTheWindowClosesAndReadAtTheNextStart()
        {
            // The reverse-repo page's repo type (AutoReverseRepoSettingViewModel.SaveConfig).
            const string repoType = "AutoReverserRepoPlugin.RepoType";
            var global = PTradeCore.CoreGlobal.Global;
            // The user's settings file, and the account's that the window writes beside it, as they were.
            var files = new[] { "BowXF.config", string.Format(@"data\BowXF.{0}.config", global.SecuUser?.FundAccount) };
            var before = files.Select(f => File.Exists(f) ? File.ReadAllBytes(f) : null).ToArray();
            try
            {
                // Under the program's settings and events (the save tells the pages of the change).
                var next = TradeDataTests.Run(() =>
                {
                    SettingService.Save(repoType, EntrustRepoEnum.BuyTwoDay);
                    global.Save();
                    var start = new Global();
                    start.Load();
                    return start;
                });
                Assert.Equal(nameof(EntrustRepoEnum.BuyTwoDay), next.UserConfig.GetItem(repoType)?.Value);
            }
            finally
            {
                global.UserConfig.Modules.RemoveAll(m => m.Key == repoType);
                for (int i = 0; i < files.Length; i++)
                {
                    if (before[i] != null) File.WriteAllBytes(files[i], before[i]);
                    else if (File.Exists(files[i])) File.Delete(files[i]);
                }
            }
        }
    }
}
